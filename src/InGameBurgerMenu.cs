/*
 * An in-game menu whose Container fades in and out. MenuButton toggles it, Show and Hide set it
 * directly, and a press outside the menu hides it. The stand and leave actions hide the menu and
 * raise their callbacks. A card dropped on the menu raises OnCardDropFailed. The stand button is
 * disabled and dimmed when the stored GameViewModel has no seat. All fades share one tween id, so
 * each new fade cancels the one before it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using Assets.Scripts;

public class InGameBurgerMenu : MonoBehaviour, IDropHandler
{
    public Image Container;
    public Button MenuButton, StandButton;
    /// <summary>
    /// The state the menu is heading to. Fade-out callbacks set Container's active state from it
    /// when they finish.
    /// </summary>
    bool isVisible;
    public Action StandTableClicked, LeaveTableClicked, OnCardDropFailed;
    GameViewModel gvm;
    int tweenId;

    void Start() { }

    /// <summary>
    /// Done in Awake so the menu is hidden before any Start runs.
    /// </summary>
    void Awake()
    {
        isVisible = false;
        Container.gameObject.SetActive(isVisible);
        MenuButton.onClick.AddListener(() => { ShowOrHide(); });
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && !RectTransformUtility.RectangleContainsScreenPoint(transform.GetComponent<RectTransform>(), Input.mousePosition))
        {
            Hide();
        }
    }

    void OnDestroy()
    {
        // Cancelling the fade stops its callback from running after the menu is destroyed.
        LeanTween.cancel(tweenId);
    }

    public void SetButtonsState(GameViewModel gvm)
    {
        this.gvm = gvm;
        updateButtonEnabledStatus();
    }

    void updateButtonEnabledStatus()
    {
        // The Unity null checks make this do nothing before a GameViewModel is given, or once the
        // button is destroyed.
        if (this == null || gameObject == null || StandButton == null || StandButton.gameObject == null || gvm == null) return;
        Text lb = StandButton.gameObject.GetComponentInChildren<Text>();
        // A MySeat of -1 means no seat, so standing is disabled.
        StandButton.enabled = !(gvm.MySeat == -1);
        // Only the label is dimmed, to alpha 0.3.
        lb.GetComponent<CanvasRenderer>().SetAlpha(StandButton.enabled ? 1.0f : 0.3f);
    }

    public void Hide()
    {
        isVisible = false;
        LeanTween.cancel(tweenId);
        CanvasGroup cg = Container.GetComponent<CanvasGroup>();
        // Container stays active during the 0.15 s fade and is deactivated when it ends.
        tweenId = LeanTween.alphaCanvas(cg, 0f, 0.15f).setOnComplete(()=> {
            if (this == null || gameObject == null) return;
            Container.gameObject.SetActive(isVisible);
        }).id;
        updateButtonEnabledStatus();
    }

    public void ShowOrHide()
    {
        // The fade-in starts from alpha 0 and takes 0.3 s. The fade-out takes 0.15 s.
        isVisible = !isVisible;
        LeanTween.cancel(tweenId);
        CanvasGroup cg = Container.GetComponent<CanvasGroup>();
        if (isVisible)
        {
            cg.alpha = 0f;
            Container.gameObject.SetActive(isVisible);
            tweenId = LeanTween.alphaCanvas(cg, 1f, 0.3f).id;
        } else
        {
            tweenId = LeanTween.alphaCanvas(cg, 0f, 0.15f).setOnComplete(()=> {
                if (this == null || gameObject == null) return;
                Container.gameObject.SetActive(isVisible);
            }).id;
        }
        updateButtonEnabledStatus();
    }

    public void Show()
    {
        isVisible = true;
        LeanTween.cancel(tweenId);
        CanvasGroup cg = Container.GetComponent<CanvasGroup>();
        if (isVisible)
        {
            cg.alpha = 0f;
            Container.gameObject.SetActive(isVisible);
            tweenId = LeanTween.alphaCanvas(cg, 1f, 0.3f).id;
        }
        updateButtonEnabledStatus();
    }

    public void StandTable()
    {
        Hide();
        if (StandTableClicked != null)
        {
            StandTableClicked();
        }
    }

    public void LeaveTable()
    {
        Hide();
        if (LeaveTableClicked != null)
        {
            LeaveTableClicked();
        }
    }

    /// <summary>
    /// Any drop on the menu raises OnCardDropFailed. The dropped object is not looked at.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (OnCardDropFailed != null)
        {
            OnCardDropFailed();
        }
    }
}
