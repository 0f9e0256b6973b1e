/*
 * Runs the settings popup. Awake wires the sound, vibrate and invite rows to SettingsManager; Show
 * picks which account buttons to display and, if the panel was inactive, activates it and slides
 * the container in; Hide slides it out and cleanUpAfterExitAnim deactivates it. A static
 * GameObject reference keeps one panel registered at a time. In profile mode the account buttons
 * are hidden and the colors follow the profile's VIP flag.
 */
using Assets.Scripts.BaseObjects;
using UnityEngine;
using UnityEngine.UI;
using System;

using EvleTra;
using OKConstants;
using System.Text;
using AudioType = OKConstants.AudioType;

public class SettingsPanel : TELSAREXBaseMonoBehaviour
{

    /// <summary>
    /// Cleared in cleanUpAfterExitAnim, so a new panel can claim it after the old one closes.
    /// </summary>
    private static GameObject instance;

    public ContactPanel ContactPanelInstance;
    public GameObject Container;
    public SettingRow SoundRow, VibrateRow, InviteRow;
    public Text VersionText;
    public Button FBButton, LogoutButton;
    public Action FBClicked, LogoutClicked;

    public bool IsProfileSettings = false;
    public Image  Header;
    public GameObject VipHeaderDivider;
    public Sprite NormalDivider;
    public Image Body;

    private int tweenId;
    void Start()
    {
        if (instance == null)
        {
            instance = this.gameObject;
        }
        else
        {
            // A second panel whose Start runs while another is registered removes itself.
            Destroy(this.gameObject);
            return;
        }

        base.Start();
        // The scene is marked inactive while the popup is open (Show marks it again on a reopen)
        // and set active again in cleanUpAfterExitAnim.
        SceneManager.Instance.IsSceneActive = false;
        GameAnalyticsManager.Instance.TrackDesignEvent("PageView:" + this.GetType().Name);

        VersionText.text = "v" + Application.version;
    }

    void Awake()
    {
        // Runs before Start, so the rows are hooked up and show the stored values on first
        // display.
        SoundRow.OnClick = OnSoundClicked;
        VibrateRow.OnClick = OnVibrateClicked;
        InviteRow.OnClick = OnInviteClicked;

        SoundRow.SetData(SettingsManager.Instance.IsSoundEnabled);
        VibrateRow.SetData(SettingsManager.Instance.IsVibrateEnabled);
        InviteRow.SetData(SettingsManager.Instance.IsInviteEnabled);
    }

    // Update is called once per frame
    void Update()
    {
        // In Unity, Escape is also the Android back button; either one closes the panel with the
        // exit animation.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    public void OnCloseClick()
    {
        Hide();
    }

    public void OnFBConnectClick()
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);
        FBClicked();
    }

    public void OnFBLogoutClick()
    {
        LogoutClicked();
    }

    public void OnSoundClicked(float value)
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);
        // The rows send only 0 or 1, so 1 turns the setting on and 0 turns it off.
        SettingsManager.Instance.IsSoundEnabled = value == 1f;
    }

    public void OnInviteClicked(float value)
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);
        SettingsManager.Instance.IsInviteEnabled = value == 1f;
    }

    public void OnVibrateClicked(float value)
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);
        SettingsManager.Instance.IsVibrateEnabled = value == 1f;
    }

    public void Show()
    {
       
        AudioManager.Instance.PlaySound(AudioType.GeneralPopup);
        if (IsProfileSettings == true)
        {
            LogoutButton.gameObject.SetActive(false);
            FBButton.gameObject.SetActive(false);
        }
        else
        {
            // Facebook users see logout; other users see the Facebook connect button instead.
            if (UserManager.Instance.Credentials.LoginType == LoginType.Facebook)
            {
                LogoutButton.gameObject.SetActive(true);
                FBButton.gameObject.SetActive(false);
            }
            else
            {
                LogoutButton.gameObject.SetActive(false);
                FBButton.gameObject.SetActive(true);
            }
        }

        // Only an inactive panel is activated and animated, so calling Show while open just
        // refreshes the buttons and colors.
        if (isActiveAndEnabled == false)
        {
            gameObject.SetActive(true);
            SceneManager.Instance.IsSceneActive = false;
            StartAnimation();
        }

       

        if (IsProfileSettings == true)
        {
            ChangeViewType(ProfileViewModel.Instance.MyProfile.isVip == true ? ProfileType.VIP : ProfileType.Normal);
        }

    }

    public void ChangeViewType(ProfileType type)
    {
        if(type == ProfileType.Normal)
        {
            Header.color = Color.white;
            Body.color = Color.white;
            VipHeaderDivider.SetActive(false);

            // Searches the whole scene for objects tagged Divider, restyling only those named
            // "rowDivider".
            var rowDividers = GameObject.FindGameObjectsWithTag("Divider");
            foreach(var divider in rowDividers)
            {
                if(divider.name == "rowDivider")
                {
                    // Switching back to normal resets the sprite and the 0.35 alpha set for VIP.
                    divider.GetComponent<Image>().sprite = NormalDivider;
                    divider.GetComponent<Image>().color = Color.white;
                }
            }

        }else if(type == ProfileType.VIP)
        {
            Header.color = Color.black;
            Body.color = Color.black;
            VipHeaderDivider.SetActive(true);

            var dividerNames = new StringBuilder();
            var rowDividers = GameObject.FindGameObjectsWithTag("Divider");
            foreach (var divider in rowDividers)
            {
                // Collects every tagged divider's name, written out as one warning after the loop.
                dividerNames.Append(divider.name + Environment.NewLine);

                if (divider.name == "rowDivider")
                {   
                    divider.GetComponent<Image>().sprite = VipHeaderDivider.GetComponent<Image>().sprite;
                    divider.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.35f);
                    
                }
            }

            Debug.LogWarning(dividerNames.ToString());
        }
    }

    public void Hide()
    {
        ExitAnimation();
    }

    public void ShowPrivacy()
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);
        // Closes at once, without the exit animation, before leaving the app for the link.
        cleanUpAfterExitAnim();
        Application.OpenURL(ConfigManager.Instance.PolicyURL);
    }

    public void ShowConditions()
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);
        cleanUpAfterExitAnim();
        Application.OpenURL(ConfigManager.Instance.TermsURL);
    }

    public void ShowContactPanel()
    {
        this.Hide();
        // The contact panel is placed under the scene object named "Canvas".
        Instantiate<ContactPanel>(ContactPanelInstance, GameObject.Find("Canvas").transform, false);
    }

    public void ShowAvatarPanel()
    {
        var prefab = Resources.Load<AvatarPanel>("AvatarPanel");
        Instantiate<AvatarPanel>(prefab, GameObject.Find("Canvas").transform, false);
    }

    private void StartAnimation()
    {
        // Jumps the backdrop to transparent, then fades it to 0.15 alpha over 0.2 seconds.
        gameObject.GetComponent<Image>().CrossFadeAlpha(0, 0, false);
        gameObject.GetComponent<Image>().CrossFadeAlpha(0.15f, 0.2f, false);
        // Example: on a 1920-pixel-tall screen the container starts at y 2880, above the screen,
        // and eases to 960 in 0.5 seconds.
        Container.transform.position = new Vector2(Screen.width / 2, Screen.height * 1.5f);
        tweenId = LeanTween.moveY(Container.gameObject, Screen.height / 2, 0.5f).setEase(LeanTweenType.easeOutBack).id;
    }

    private void ExitAnimation()
    {

        AudioManager.Instance.PlaySound(AudioType.PopupClose);
        gameObject.GetComponent<Image>().CrossFadeAlpha(0, 0.2f, false);
        // Stops the entry tween first so two tweens do not move the container at once.
        LeanTween.cancel(tweenId);
        tweenId = LeanTween.moveY(Container.gameObject, Screen.height * 1.5f, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(cleanUpAfterExitAnim).id;
    }

    private void cleanUpAfterExitAnim()
    {
        LeanTween.cancel(tweenId);

        // Unity's null check also catches a destroyed object, so a tween finishing after
        // destruction does nothing here.
        if (this != null && gameObject != null)
        {
            gameObject.SetActive(false);
            instance = null;
            SceneManager.Instance.IsSceneActive = true;
        }
    }
}
