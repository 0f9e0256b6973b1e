/*
 * Runs one shared modal alert panel, which is loaded from a Resources prefab on the first request
 * and moved under a Canvas on every request. Each Show method plays the popup sound, turns the
 * panel on and starts its slide-in, then fills in the header and description. It then rewires its
 * buttons so that ClosePanel runs before the caller's action, and sets all seven button objects on
 * or off for its layout. ClosePanel starts the slide-out, and when that finishes the panel is
 * turned off. Entry and exit share tweenId, so each new tween cancels the one still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Facebook.Unity;

using EvleTra;

public class AlertWindow : MonoBehaviour
{
    /// <summary>
    /// One cached instance for all callers. Unity's overloaded == treats a destroyed panel as null,
    /// so Instance() then loads a fresh copy.
    /// </summary>
    private static AlertWindow alertWindow;

    /// <summary>
    /// Its Image is the one whose alpha FadeInAlpha and FadeOutAlpha set directly.
    /// </summary>
    public GameObject alertWindowObject;
    /// <summary>
    /// The box that the tweens move: it starts 1.5 screen heights up, slides to the vertical
    /// centre, and slides back up on exit.
    /// </summary>
    public GameObject Container;
    public Text header;
    public Text description;
    public Text yesButtonText;
    public Text noButtonText;
    public Text fbButtonText;
    public Button yesButton;
    public Button noButton;
    public Button cancelButton;
    public Button fbButton;

    public Button GemConvertYes;
    public Button GemConvertCancel;
    public Text GemConvertYesText;
    public GameObject GemConverPanel;
    /// <summary>
    /// Id of the latest LeanTween on Container, used to cancel it before another one starts.
    /// </summary>
    int tweenId;

    public static AlertWindow Instance()
    {
        if(alertWindow == null)
        {
            // A new copy starts inactive because Awake hides it. It shows only when a Show method
            // is called.
            GameObject gameObject = Instantiate(Resources.Load("AlertWindowPanel")) as GameObject;
            alertWindow = gameObject.GetComponent<AlertWindow>();
        }
        // The window is moved on every call, so it sits under whatever Canvas is found at that
        // moment, not just the one that existed when it was created. Passing false to SetParent
        // keeps the prefab's local layout.
        Canvas canvas = FindObjectOfType(typeof(Canvas)) as Canvas;
        alertWindow.gameObject.transform.SetParent(canvas.transform, false);
        return alertWindow;
    }

    // Hidden as soon as it is made, so a Show in the same frame keeps it open.
    void Awake () 
    {
        gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnEnable()
    {
        // Each time the panel is shown it becomes the last sibling, so it draws above the other
        // children of the same canvas.
        transform.SetAsLastSibling();
    }

    public void ShowAlertGemConvertion(string headerStr, string descriptionStr, int requiredGem, UnityAction yesAction, UnityAction noAction)
    {
        // Unity's == is also true for a destroyed component whose C# reference is still held, so a
        // call on a torn-down window does nothing.
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup, 0);
        gameObject.SetActive(true);
        StartAnimation();
        header.text = headerStr;
        description.text = descriptionStr;

        // The same buttons are reused, so old runtime listeners are cleared first; without this,
        // actions from earlier alerts would stack up and run again. ClosePanel is added before the
        // caller's action, so an alert that the action opens on this shared window stays open.
        GemConvertYes.onClick.RemoveAllListeners();
        GemConvertYes.onClick.AddListener(ClosePanel);
        if (yesAction != null)
        {
            GemConvertYes.onClick.AddListener(yesAction);
        }
        // The required gem count is shown as the label of the confirm button.
        GemConvertYesText.text = requiredGem.FormatTR();

        GemConvertCancel.onClick.RemoveAllListeners();
        GemConvertCancel.onClick.AddListener(ClosePanel);
        if (noAction != null)
        {
            GemConvertCancel.onClick.AddListener(noAction);
        }

        // The ordinary buttons are hidden so that only the gem confirm and cancel controls show.
        // Every layout sets all seven objects, so nothing stays visible from a previous alert.
        yesButton.gameObject.SetActive(false);
        noButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        fbButton.gameObject.SetActive(false);

        GemConvertYes.gameObject.SetActive(true);
        GemConvertCancel.gameObject.SetActive(true);
        GemConverPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// noAction is optional. If it is null, the no button only closes the panel.
    /// </summary>
    public void ShowAlertYesNo(string headerStr, string descriptionStr, UnityAction yesAction, UnityAction noAction = null)
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup, 0);
        gameObject.SetActive(true);
        StartAnimation();
        header.text = headerStr;
        description.text = descriptionStr;

        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(ClosePanel);
        if (yesAction != null)
        {
            yesButton.onClick.AddListener(yesAction);
        }
        // Both labels are written on every call because the same Text fields keep the labels set
        // by the custom layouts.
        yesButtonText.text = "EVET";
        noButtonText.text = "HAYIR";

        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(ClosePanel);
        if (noAction != null)
        {
            noButton.onClick.AddListener(noAction);
        }

        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);
        fbButton.gameObject.SetActive(false);
        GemConvertYes.gameObject.SetActive(false);
        GemConvertCancel.gameObject.SetActive(false);
        GemConverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only yesButton is shown. The hidden no button's listeners and label are left as they were.
    /// </summary>
    public void ShowAlertOk(string headerStr, string descriptionStr, UnityAction okAction = null)
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup, 0);
        gameObject.SetActive(true);
        StartAnimation();
        header.text = headerStr;
        description.text = descriptionStr;

        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(ClosePanel);
        if (okAction != null)
        {
            yesButton.onClick.AddListener(okAction);
        }
        yesButtonText.text = "TAMAM";

        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        fbButton.gameObject.SetActive(false);
        GemConvertYes.gameObject.SetActive(false);
        GemConvertCancel.gameObject.SetActive(false);
        GemConverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses cancelButton rather than noButton for the second choice. No label is set for it here,
    /// so its text comes from the prefab.
    /// </summary>
    public void ShowAlertOkCancel(string headerStr, string descriptionStr, UnityAction okAction, UnityAction cancelAction)
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup, 0);
        gameObject.SetActive(true);
        StartAnimation();
        header.text = headerStr;
        description.text = descriptionStr;

        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(ClosePanel);
        if (okAction != null)
        {
            yesButton.onClick.AddListener(okAction);
        }
        yesButtonText.text = "TAMAM";

        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(ClosePanel);
        if (cancelAction != null)
        {
            cancelButton.onClick.AddListener(cancelAction);
        }

        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
        fbButton.gameObject.SetActive(false);
        GemConvertYes.gameObject.SetActive(false);
        GemConvertCancel.gameObject.SetActive(false);
        GemConverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same layout as ShowAlertYesNo, but the caller supplies both button labels.
    /// </summary>
    public void ShowCustomAlertWithTwoButton(string headerStr, string descriptionStr, string button1Text, string button2Text,
        UnityAction yesAction, UnityAction noAction)
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup, 0);
        gameObject.SetActive(true);
        StartAnimation();
        header.text = headerStr;
        description.text = descriptionStr;

        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(ClosePanel);
        if (yesAction != null)
        {
            yesButton.onClick.AddListener(yesAction);
        }
        yesButtonText.text = button1Text;

        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(ClosePanel);
        if (noAction != null)
        {
            noButton.onClick.AddListener(noAction);
        }
        noButtonText.text = button2Text;

        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);
        fbButton.gameObject.SetActive(false);
        GemConvertYes.gameObject.SetActive(false);
        GemConvertCancel.gameObject.SetActive(false);
        GemConverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same layout as ShowAlertOk, with a label chosen by the caller.
    /// </summary>
    public void ShowCustomAlertWithOneButton(string headerStr, string descriptionStr, string button1Text, UnityAction okAction)
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup, 0);
        gameObject.SetActive(true);
        StartAnimation();
        header.text = headerStr;
        description.text = descriptionStr;

        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(ClosePanel);
        if (okAction != null)
        {
            yesButton.onClick.AddListener(okAction);
        }
        yesButtonText.text = button1Text;

        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        fbButton.gameObject.SetActive(false);
        GemConvertYes.gameObject.SetActive(false);
        GemConvertCancel.gameObject.SetActive(false);
        GemConverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same layout as ShowAlertOkCancel, but the confirm label comes from the caller.
    /// </summary>
    public void ShowCustomAlertWithOneButtonAndCancel(string headerStr, string descriptionStr, string button1Text, UnityAction okAction, UnityAction cancelAction)
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup, 0);
        gameObject.SetActive(true);
        StartAnimation();
        header.text = headerStr;
        description.text = descriptionStr;

        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(ClosePanel);
        if (okAction != null)
        {
            yesButton.onClick.AddListener(okAction);
        }
        yesButtonText.text = button1Text;

        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(ClosePanel);
        if (cancelAction != null)
        {
            cancelButton.onClick.AddListener(cancelAction);
        }

        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
        fbButton.gameObject.SetActive(false);
        GemConvertYes.gameObject.SetActive(false);
        GemConvertCancel.gameObject.SetActive(false);
        GemConverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows only fbButton and cancelButton. cancelAction is optional, so by default cancel just
    /// closes the panel.
    /// </summary>
    public void ShowRegisterWithFacebook(string headerStr, string descriptionStr, string button1Text, 
        UnityAction fbAction, UnityAction cancelAction = null)
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup, 0);
        gameObject.SetActive(true);
        StartAnimation();
        header.text = headerStr;
        description.text = descriptionStr;


        fbButton.onClick.RemoveAllListeners();
        fbButton.onClick.AddListener(ClosePanel);
        if (fbAction != null)
        {
            fbButton.onClick.AddListener(fbAction);
        }

        fbButtonText.text = button1Text;

        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(ClosePanel);
        if (cancelAction != null)
        {
            cancelButton.onClick.AddListener(cancelAction);
        }

        yesButton.gameObject.SetActive(false);
        noButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
        fbButton.gameObject.SetActive(true);
        GemConvertYes.gameObject.SetActive(false);
        GemConvertCancel.gameObject.SetActive(false);
        GemConverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The panel stays active until the 0.3 s exit tween ends. A Show call made before then cancels
    /// that tween and keeps the panel open.
    /// </summary>
    public void ClosePanel()
    {
        ExitAnimation();
    }

    void StartAnimation()
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        // An alpha fade with zero duration snaps the backdrop to transparent. The next call then
        // fades it up to 0.15 over 0.2 s, so the screen is dimmed again on every show.
        gameObject.GetComponent<Image>().CrossFadeAlpha(0.0f, 0.0f, false);
        gameObject.GetComponent<Image>().CrossFadeAlpha(0.15f, 0.2f, false);
        // Screen.width / 2 uses integer division. On a 1080x1920 screen the box starts at (540,
        // 2880), 1.5 screen heights up, and the tween below brings it to y = 960.
        Container.transform.position = new Vector2(Screen.width / 2, Screen.height * 1.5f);
        // An exit tween still running is cancelled, so its clean-up does not hide this alert.
        LeanTween.cancel(tweenId);
        // easeOutBack goes slightly past the centre and then settles back over 0.5 s.
        tweenId = LeanTween.moveY(Container.gameObject, Screen.height / 2, 0.5f)
            .setEase(LeanTweenType.easeOutBack).id;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Reached only through ClosePanel. It fades the backdrop out as the box slides up.
    /// </summary>
    void ExitAnimation()
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose, 0);
        gameObject.GetComponent<Image>().CrossFadeAlpha(0.0f, 0.2f, false);
        // The entry tween is cancelled so it cannot keep pulling Container toward the centre
        // during the exit.
        LeanTween.cancel(tweenId);

        // Moves the box back to 1.5 screen heights in 0.3 s. The panel is deactivated only when
        // the tween completes.
        tweenId = LeanTween.moveY(Container.gameObject, Screen.height * 1.5f, 0.3f)
             .setEase(LeanTweenType.easeInBack)
             .setOnComplete(cleanUpAfterExitAnim)
             .id;
    }

    void cleanUpAfterExitAnim()
    {
        // tweenId still holds the exit tween that is just finishing, so cancelling it here simply
        // ends that tween.
        LeanTween.cancel(tweenId);
        // The panel may have been destroyed during the 0.3 s tween, so the Unity null check guards
        // the deactivation.
        if (this != null && gameObject != null)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the backdrop alpha to 0.15 at once rather than over time. The coroutine then waits one
    /// frame.
    /// </summary>
    IEnumerator FadeInAlpha()
    {
        Color resetColor = alertWindowObject.GetComponent<Image>().color;
        resetColor.a = 0.15f;
        alertWindowObject.GetComponent<Image>().color = resetColor;
        yield return null;
    }

    /// <summary>
    /// Sets the backdrop alpha to 0 at once and then waits one frame. This is the counterpart of
    /// FadeInAlpha.
    /// </summary>
    IEnumerator FadeOutAlpha()
    {
        Color resetColor = alertWindowObject.GetComponent<Image>().color;
        resetColor.a = 0.0f;
        alertWindowObject.GetComponent<Image>().color = resetColor;
        yield return null;
    }
}
