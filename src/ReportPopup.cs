using EvleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks why a player is reported and sends the report. A reason button of the popup picks the
/// reason; the report type sent is its number, starting at 1. ProfilPanel hides the popup when the
/// server answers.
/// </summary>
public class ReportPopup : MonoBehaviour
{
    private static readonly string[] Reasons =
    {
        "Küfür ve hakaret",
        "Uygunsuz kullanıcı adı",
        "Uygunsuz profil resmi",
        "Hile"
    };

    public GameObject Container;
    public Text ReasonText;
    public Button SendButton;
    public Button CloseButton;

    public string UserId;

    private int reason = -1;

    private void Start()
    {
        SendButton.onClick.AddListener(Send);
        CloseButton.onClick.AddListener(Hide);
    }

    public void Show()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup);
        reason = -1;
        ReasonText.text = "Şikayet sebebini seç";
        SendButton.interactable = true;
        gameObject.SetActive(true);

        // Slides in from half a screen above the top, like EquipPanel.
        Container.transform.position = new Vector2(Screen.width / 2, Screen.height * 1.5f);
        LeanTween.moveY(Container, Screen.height / 2, 0.5f).setEase(LeanTweenType.easeOutBack);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// index is the reason's place in the list, 0 for the first one.
    /// </summary>
    public void SelectReason(int index)
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        reason = index;
        ReasonText.text = Reasons[index];
    }

    /// <summary>
    /// The button stays off after sending, so one report goes out per opening.
    /// </summary>
    public void Send()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        if (reason < 0)
        {
            InfoMessageManager.Instance.DisplayNegativeMessage("Lütfen bir şikayet sebebi seç.", OKConstants.InfoMessageType.ConnectionError);
            return;
        }

        SendButton.interactable = false;
        WSAPI.Instance.ReportUser(UserId, reason + 1);
    }
}
