/*
 * A hint bubble with an arrow pointing from one of several locations. SetData sets the texts,
 * shows the matching arrow and queues the bubble with HintsManager. Show fades it in, starts a
 * bobbing motion and runs the OnShown callback. Hide fades it out once per showing, then
 * deactivates it and tells HintsManager to remove it. A press outside the bubble calls Hide.
 */
using Assets.Scripts;
using Assets.Scripts.BaseObjects;
using UnityEngine;
using UnityEngine.UI;

public class HintsPanel : MonoBehaviour
{
    public Image[] Arrows;
    public Text Header, Description;
    HintLocation location;
    System.Action OnShown;
    bool isHiding;

    public void SetData(string header, string desc, HintLocation loc, System.Action onShown = null)
    {
        OnShown = onShown;
        location = loc;
        HideArrows();
        Header.text = header;
        Description.text = desc;
        // Arrows is indexed by the HintLocation value, so it needs one entry for each location
        // used.
        Arrows[(int)loc].gameObject.SetActive(true);
        Singleton<HintsManager>.Instance.Add(this);
    }

    void HideArrows()
    {
        foreach (Image arrow in Arrows)
        {
            arrow.gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        isHiding = false;
        gameObject.SetActive(true);
        CanvasGroup cg = GetComponent<CanvasGroup>();

        // Top and bottom locations bob up and down by 10 units. All others bob sideways.
        switch (location)
        {
            case HintLocation.TopLeft:
            case HintLocation.TopCenter:
            case HintLocation.TopRight:
            case HintLocation.BottomLeft:
            case HintLocation.BottomCenter:
            case HintLocation.BottomRight:
                LeanTween.moveY(gameObject, transform.position.y + 10f, 1).setLoopPingPong();
                break;
            default:
                LeanTween.moveX(gameObject, transform.position.x + 10f, 1).setLoopPingPong();
                break;
        }
        LeanTween.alphaCanvas(cg, 1f, 0.3f);

        if (OnShown != null)
        {
            OnShown();
        }
    }

    public void Hide()
    {
        // One fade per showing, so the hint is taken off the queue once.
        if (isHiding)
        {
            return;
        }
        isHiding = true;
        CanvasGroup cg = GetComponent<CanvasGroup>();
        // Deactivation and removal from the queue wait for the fade to finish. The Unity null
        // checks skip them if the bubble was destroyed first.
        LeanTween.alphaCanvas(cg, 0f, 0.3f).setOnComplete(() => {
            if (this == null || gameObject == null) return;
            gameObject.SetActive(false);
            Singleton<HintsManager>.Instance.Remove();
        });
    }

    private void Update()
    {
        // Any press outside the bubble hides it; further presses during the fade do nothing.
        if (Input.GetMouseButtonDown(0) && !RectTransformUtility.RectangleContainsScreenPoint(transform.GetComponent<RectTransform>(), Input.mousePosition))
        {
            Hide();
        }
    }
}
