/*
 * Chat button that lights a notification icon when a table message arrives or private chats have
 * unread messages, and hides it when the chat panel opens. It also spawns emoji that slide 180
 * units down from the button.
 */
using EvleTra;
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Helpers;

public class ChatButtonScript : TELSAREXBaseMonoBehaviour
{
    public Image NotificationIcon;
    public UIChat ChatPanel;

    // Use this for initialization
    void Start()
    {
        HideNotificationIcon();
    }

    void Awake()
    {
        // The subscriptions run through the thread dispatcher. If private chat is already set up,
        // the handler runs once so that unread messages which arrived earlier still light the
        // icon.
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.TableChatMsgReceived, TableChatMsgReceived);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatSessionsChanged, ChatSessionsChanged);
            
            if (PrivateChatManager.Instance.IsInitialized)
            {
                ChatSessionsChanged(null);
            }
        });


    }
    
    // Update is called once per frame
    void Update()
    {

    }

    public void ShowChatPanel()
    {
        EvleTra.AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        HideNotificationIcon();
        ChatPanel.ShowChatPanel();
    }

    void TableChatMsgReceived(Notification n)
    {
        // Table messages light the icon unless the stored chat setting is 0; with no stored
        // setting, chat counts as on.
        if (PlayerPrefs.HasKey("ChatStatus"))
        {
            var chatOn = PlayerPrefs.GetInt("ChatStatus");
            if (chatOn == 0)
            {
                return;
            }
        }

        NotificationIcon.gameObject.SetActive(true);
    }

    void ChatSessionsChanged(Notification obj)
    {
        // Only ever shows the icon; opening the panel is what hides it.
        if (PrivateChatManager.Instance.HasUnreadMessages())
        {
            NotificationIcon.gameObject.SetActive(true);            
        }
    }

    public void HideNotificationIcon()
    {
        NotificationIcon.gameObject.SetActive(false);
    }

    public void ShowEmote(OKConstants.EmojiType emoteType, bool isGameEndShowing = false)
    {
        // Ordinary and game-end emoji use different prefabs but the same start point and the same
        // end point 180 units below the button.
        if (isGameEndShowing == false)
        {
            var emojiPanel = Instantiate(Resources.Load<EmojiPanel>("EmojiPanel"));
            Vector3 endPos = transform.position;
            endPos = new Vector3(endPos.x, endPos.y - 180);
            emojiPanel.Type = emoteType;
            emojiPanel.transform.position = transform.position;
            emojiPanel.Show(4);
            emojiPanel.MoveToPosition(endPos);
        }
        else
        {
            var gameEndEmoji = Instantiate(Resources.Load<GameEndEmoji>("GameEndEmoji"));
            Vector3 endPos = transform.position;
            endPos = new Vector3(endPos.x, endPos.y - 180);
            gameEndEmoji.transform.position = transform.position;
            gameEndEmoji.Show(emoteType);
            gameEndEmoji.MoveToPosition(endPos);
        }
    }
}
