/*
 * Nickname change dialog with two states set through CanChange. The editable state has a focused
 * input, an exit button and a prompt; the read-only state greys the input, hides the exit button
 * and turns the OK button into a close button. didTapToContinue hands the trimmed text to
 * delegateAction. Close slides the container off the top and fades the backdrop, then only
 * deactivates the object, so the dialog reopens by being activated again, which OnEnable handles.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using EvleTra;
using UnityEngine.Events;

public class NickInputPanel : MonoBehaviour
{
    public InputFieldExtension inputField;
    public UnityAction<string> delegateAction;

    public GameObject Container;
    public Text TitleText, MessageText;

    public Button OkButton, ExitButton;
    public Text OkButtonText;

    public Sprite PositiveImage, NegativeImage;

    bool _canChange = false;
    string _title, _message;

    public bool CanChange
    {
        get
        {
            return _canChange;
        }
        set
        {
            _canChange = value;
            if (value)
            {
                inputField.readOnly = false;
                inputField.gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                OkButton.gameObject.GetComponent<Image>().sprite = PositiveImage;
                ExitButton.gameObject.SetActive(true);
                MessageText.color = new Color(1f, 1f, 1f, 1f);
                OkButtonText.text = "TAMAM";
                Title = "KULLANICI ADI DEĞİŞTİRME"; 
                Message = "Lütfen kullanıcı adınızı giriniz";
                inputField.Select();
                inputField.ActivateInputField();
                
            }
            else
            {
                // The read-only state leaves Message untouched, so it keeps whatever text was last
                // assigned.
                inputField.readOnly = true;
                inputField.GetComponent<Image>().color = new Color(0.42745098f, 0.3882353f, 0.44313726f, 1f);
                OkButton.gameObject.GetComponent<Image>().sprite = NegativeImage;
                ExitButton.gameObject.SetActive(false);
                MessageText.color = new Color(0.92156863f, 0.6862745f, 0.18431373f, 1f);
                OkButtonText.text = "KAPAT";
                Title = "KULLANICI ADI DEĞİŞTİRME";
            }
            
        }
    }

    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            TitleText.text = value;
        }
    }

    public string Message
    {
        get
        {
            return _message; 
        }
        set
        {
            _message = value;
            MessageText.text = value;
        }
    }

    void Start()
    {
         RectTransform rtrans = Container.GetComponent<RectTransform>();
         // The container sits at y = -20 when editable and at y = -370 when read-only.
         rtrans.anchoredPosition = new Vector2(rtrans.anchoredPosition.x, this.CanChange ? -20 : -370);
    }
    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup);
        transform.SetAsLastSibling();

        RectTransform rtrans = Container.GetComponent<RectTransform>();
        // Start runs only once, so this repeats the positioning on each reopen after the dialog
        // was deactivated.
        rtrans.anchoredPosition = new Vector2(rtrans.anchoredPosition.x, this.CanChange ? -20 : -370);
        // The backdrop faded out by ExitAnimation is shown again on every reopen.
        gameObject.GetComponent<Image>().CrossFadeAlpha(1f, 0f, false);
        gameObject.SetActive(true);
    }

    public void didEndEditingText()
    {
    }

    public void didTapToContinue()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        string s = inputField.text;
        s = s.Trim();
        // Whitespace-only input is rejected, and the trimmed text is what gets passed on.
        // delegateAction must already be set before this runs.
        if (!String.IsNullOrEmpty(s))
        {
            delegateAction(s);
        }
    }

    public void showPanel()
    {
    }

    public void Close()
    {
        ExitAnimation();
    }

    int tweenId;
    private void ExitAnimation()
    {
        if (this == null || gameObject == null)
            return;

        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);

        gameObject.GetComponent<Image>().CrossFadeAlpha(0, 0.2f, false);

        // Cancelling the running tween keeps a second Close from stacking another slide; the new
        // tween's id is stored for the next call.
        LeanTween.cancel(tweenId);
        // 1.5 times the screen height moves the container well past the top edge before it is
        // hidden.
        tweenId = LeanTween.moveY(Container.gameObject, Screen.height * 1.5f, .3f).setEase(LeanTweenType.easeInBack).setOnComplete(cleanUpAfterExitAnim).id;
    }

    private void cleanUpAfterExitAnim()
    {
        LeanTween.cancel(tweenId);

        // The object is deactivated, not destroyed, and the check skips this step when it was
        // destroyed during the tween.
        if (this != null && gameObject != null)
            gameObject.SetActive(false);
    }
}
