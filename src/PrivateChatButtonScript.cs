using EvleTra;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Helpers;

/// <summary>
/// The private chat button on another player's profile, the twin of ChatButtonScript: it opens
/// the profile panel's private chat with that player and shows a badge while private messages are
/// unread.
/// </summary>
public class PrivateChatButtonScript : TELSAREXBaseMonoBehaviour
{
    public Image NotificationIcon;

    protected override void Awake()
    {
        base.Awake();
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatSessionsChanged, ChatSessionsChanged);
    }

    /// <summary>
    /// Catches unread private messages that arrived before this button subscribed.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        HideNotificationIcon();
        if (PrivateChatManager.Instance.IsInitialized)
        {
            ChatSessionsChanged(null);
        }
    }

    public void ShowChatPanel()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        HideNotificationIcon();
        GetComponentInParent<ProfilPanel>().PrivateChatPanel.ShowChatPanel();
    }

    void ChatSessionsChanged(Notification obj)
    {
        // Only shows the icon; clearing it is left to HideNotificationIcon.
        if (PrivateChatManager.Instance.HasUnreadMessages())
        {
            NotificationIcon.gameObject.SetActive(true);
        }
    }

    public void HideNotificationIcon()
    {
        NotificationIcon.gameObject.SetActive(false);
    }
}
