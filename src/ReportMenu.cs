using EvleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The report entry on another player's profile; it hands over to the profile panel, which fills
/// and shows its ReportPopup.
/// </summary>
public class ReportMenu : MonoBehaviour
{
    public Button ReportButton;

    private void Start()
    {
        ReportButton.onClick.AddListener(Report);
    }

    public void Report()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        GetComponentInParent<ProfilPanel>().ReportUser();
    }
}
