using System;
using Assets.Scripts.APIs;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Own avatar, nickname and privacy: choose one of the preset avatars, change the nickname once
/// per ConfigManager.NickNameUpdatePeriod (seconds since SettingsManager.NicknameUpdatedAt, on
/// the server's clock) through NickInputPanel, and switch the private profile setting.
/// </summary>
public class AvatarPanel : TELSAREXBaseMonoBehaviour
{
    public GameObject Container;
    public Transform AvatarList;
    public AvatarItem AvatarItemPrefab;
    public Text NickNameText;
    public NickInputPanel NickPanel;
    public SettingRow PrivacyRow;

    private string requestedNickName;

    protected override void Start()
    {
        base.Start();
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GeneralPopup);

        subscribeToNotificationWithSelector(OKConstants.NotificationType.AvatarChanged, AvatarChanged);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.SetNickNameRecieved, NickNameChanged);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.PrivacyStatusRecieved, PrivacyStatusChanged);

        NickNameText.text = ProfileViewModel.Instance.MyProfile.Name.ToUpperTR();
        NickPanel.delegateAction = ChangeNickName;
        NickPanel.gameObject.SetActive(false);
        PrivacyRow.OnClick = OnPrivacyClicked;
        PrivacyRow.SetData(SettingsManager.Instance.IsPrivate);

        HTTPAPI.Instance.GetAvatars(AvatarsReceived, error => { });

        // Drops from half a screen above the top, like SettingsPanel.
        Container.transform.position = new Vector2(Screen.width / 2, Screen.height * 1.5f);
        LeanTween.moveY(Container, Screen.height / 2, 0.5f).setEase(LeanTweenType.easeOutBack);
    }

    public void Close()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.PopupClose);
        LeanTween.moveY(Container, Screen.height * 1.5f, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            // The panel may already be destroyed, for example by a scene change.
            if (this == null || gameObject == null)
            {
                return;
            }
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Opens the nickname dialog, read-only with the waiting time while the period has not passed.
    /// </summary>
    public void ShowNickNamePanel()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        NickPanel.gameObject.SetActive(true);
        // The dialog passes its text on only when it is not blank, in the read-only state too.
        NickPanel.inputField.text = ProfileViewModel.Instance.MyProfile.Name;
        long remaining = NickNameChangeRemainingSeconds();
        if (remaining <= 0)
        {
            NickPanel.CanChange = true;
        }
        else
        {
            NickPanel.CanChange = false;
            NickPanel.Message = "Kullanıcı adını " + FormatRemaining(remaining) + " sonra değiştirebilirsin.";
        }
    }

    /// <summary>
    /// The dialog's button ends here in both of its states; the read-only one only closes it.
    /// </summary>
    void ChangeNickName(string nickName)
    {
        if (NickNameChangeRemainingSeconds() > 0)
        {
            NickPanel.Close();
            return;
        }

        requestedNickName = nickName.Trim();
        WSAPI.Instance.SetNickName(requestedNickName);
        NickPanel.Close();
    }

    /// <summary>
    /// Seconds left until the nickname may change again; zero or less when it may change now.
    /// </summary>
    long NickNameChangeRemainingSeconds()
    {
        long now = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
        long allowedAt = SettingsManager.Instance.NicknameUpdatedAt + ConfigManager.Instance.NickNameUpdatePeriod + SettingsManager.Instance.timestampDelta;
        return allowedAt - now;
    }

    static string FormatRemaining(long seconds)
    {
        if (seconds >= 86400)
        {
            return (long)Math.Ceiling(seconds / 86400f) + " gün";
        }
        if (seconds >= 3600)
        {
            return (long)Math.Ceiling(seconds / 3600f) + " saat";
        }
        return (long)Math.Ceiling(seconds / 60f) + " dakika";
    }

    void AvatarsReceived(AvatarData avatars)
    {
        // The reply can arrive after the panel was closed.
        if (this == null || gameObject == null || avatars.data == null)
        {
            return;
        }

        foreach (EvleTra.Avatar avatar in avatars.data)
        {
            AvatarItem item = Instantiate(AvatarItemPrefab, AvatarList, false);
            item.SetData(avatar, OnAvatarSelected);
        }
    }

    void OnAvatarSelected(string name)
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        WSAPI.Instance.SetAvatar(name);
    }

    void OnPrivacyClicked(float value)
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        WSAPI.Instance.SetPrivateStatus(value == 1f);
    }

    /// <summary>
    /// The profile panels and the level panel load the new avatar themselves.
    /// </summary>
    void AvatarChanged(Notification notification)
    {
        InfoMessageManager.Instance.DisplayPositiveMessage("Avatarın değiştirildi.", OKConstants.InfoMessageType.AvatarUploadSuccess);
    }

    /// <summary>
    /// A refusal carries the server's nickname and change time, which replace the local ones.
    /// </summary>
    void NickNameChanged(Notification notification)
    {
        SetNickNameResult result = (SetNickNameResult)notification.Data;
        if (result.error)
        {
            if (result.nickname != null)
            {
                SettingsManager.Instance.NicknameUpdatedAt = result.nick_updated_at;
            }
            InfoMessageManager.Instance.DisplayNegativeMessage("Kullanıcı adın değiştirilemedi.", OKConstants.InfoMessageType.ChangeNickNameError);
            return;
        }

        if (requestedNickName == null)
        {
            return;
        }

        long now = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
        SettingsManager.Instance.NicknameUpdatedAt = (int)(now - SettingsManager.Instance.timestampDelta);
        ProfileViewModel.Instance.MyProfile.Name = requestedNickName;
        NickNameText.text = requestedNickName.ToUpperTR();
        NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ProfileChanged, ProfileViewModel.Instance.MyProfile);
        InfoMessageManager.Instance.DisplayPositiveMessage("Kullanıcı adın değiştirildi.", OKConstants.InfoMessageType.AvatarUploadSuccess);
    }

    /// <summary>
    /// A refused change puts the row back to the stored setting.
    /// </summary>
    void PrivacyStatusChanged(Notification notification)
    {
        SetPrivacyStatusResult result = (SetPrivacyStatusResult)notification.Data;
        if (result.error)
        {
            PrivacyRow.SetData(SettingsManager.Instance.IsPrivate);
            InfoMessageManager.Instance.DisplayNegativeMessage("Gizlilik ayarın değiştirilemedi.", OKConstants.InfoMessageType.ChangePrivacySuccess);
            return;
        }

        SettingsManager.Instance.IsPrivate = result.status;
        PrivacyRow.SetData(result.status);
        InfoMessageManager.Instance.DisplayPositiveMessage("Gizlilik ayarın güncellendi.", OKConstants.InfoMessageType.ChangePrivacySuccess);
    }
}
