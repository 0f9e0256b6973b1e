/*
 * Runs a private chat panel that either lists chat sessions or shows one conversation, depending
 * on PanelMode. Data arrives through notifications: Start and SubscribeToEvents route session
 * lists, session info, message pages, sent and received messages, errors and block changes to
 * handlers that update lastSelectedSession, lastSessionMessages and the paging flags. Selecting a
 * session asks WSAPI for session info, and that answer decides whether input is on before the
 * first message page is requested. Older pages are requested when the table view builds its top
 * row, and each one is put in front of the loaded messages. Leaving a conversation, closing the
 * panel or destroying it reports the newest loaded message id as read and resets the message
 * state.
 */
using System;
using System.Collections.Generic;

using Assets.Scripts.BaseObjects;
using Assets.Scripts.Helpers;
using System.Linq;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;
using Prinovio;

public partial class UIPrivateChat : EvleTra.TELSAREXBaseMonoBehaviour ,ITableViewDataSource
{
    /// <summary>
    /// Size of a full message page. ChatMessagesReceived compares each page against it: a page of
    /// 25 keeps HasPaging on, while a page of 24 turns it off because no older history can follow.
    /// </summary>
    private const int CHAT_MESSAGE_PAGE_SIZE = 25;

    public EmojiChatPanel EmojiChatPanel;

    public GameObject SessionContainer;
    public GameObject NoSessionPanel;
    public GameObject MessageContainer;
    public GameObject InputContainer;
    public GameObject FirstSessionContainer;
    public Text ChatRequestText;
    public GameObject LoadingPanel;

    public VerticalLayoutGroup SessionList;
    
    public TableView MessageList;
    public VerticalLayoutGroup MessageLayout;

    public Text MessageHeader;
    public Button BackButton;
    public Button BlockButton;

    public InputFieldExtension InputField;

    public Text LoadingText;

    public PrivateChatCell MessageCell;

    public PrivateChatButtonScript ChatButton;
    
    /// <summary>
    /// Root object that is slid in and out. Update does nothing while it is null, and a click
    /// outside its RectTransform closes the panel.
    /// </summary>
    public GameObject Self;

    /// <summary>
    /// List shows the session list first and waits for ChatSessionsChanged. Any other mode opens
    /// straight on one conversation, set through SetSelectedSession, with the back button hidden.
    /// </summary>
    public OKConstants.ChatMode PanelMode = OKConstants.ChatMode.List;

    public Sprite Blocked;
    public Sprite NotBlocked;

    /// <summary>
    /// The open conversation. Null means none is open, and most notification handlers return early
    /// in that case.
    /// </summary>
    private ChatSession lastSelectedSession;
    /// <summary>
    /// Loaded messages in display order: each older page is put in front, and received or sent
    /// messages are appended at the end. It stays null until the first page arrives, which handlers
    /// use to tell that no history is shown yet.
    /// </summary>
    private ChatMessages lastSessionMessages;
    /// <summary>
    /// True when the latest page was the first page of this conversation. It picks the scroll
    /// behaviour in ChatMessagesReceived.
    /// </summary>
    private bool isInitialData = false;
    /// <summary>
    /// True only while MessageList.ReloadData runs, so that GetCellForRowInTableView does not
    /// request a page during the rebuild.
    /// </summary>
    private bool isReloading = false;
    /// <summary>
    /// Whether an older page may still exist. It is set from each page's size and switched off as
    /// soon as a page request is made.
    /// </summary>
    private bool HasPaging = false;

    // Use this for initialization
    void Start ()
    {
        LoadingPanel.SetActive(false);
        base.Start();

        // In list mode, conversation-level subscriptions are made later by ChatSessionsReceived,
        // not here.
        if (PanelMode == OKConstants.ChatMode.List)
        {
            SessionContainer.SetActive(true);
            MessageContainer.SetActive(false);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatSessionsChanged, ChatSessionsReceived);
            // If the manager already holds sessions, the list is built now instead of waiting for
            // the next ChatSessionsChanged. Passing null works because the handler does not read
            // the payload.
            if (PrivateChatManager.Instance.IsInitialized)
            {
                ChatSessionsReceived(null);
            }
       
        }
        else
        {
            // Single-conversation mode: both containers stay hidden until OnOpened shows the
            // message container.
            SessionContainer.SetActive(false);
            MessageContainer.SetActive(false);
            BackButton.gameObject.SetActive(false);

            SubscribeToEvents();
        }
		// The table asks this object for rows from now on. Every row callback returns empty values
		// until a session and its first page exist.
		MessageList.dataSource = this;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Needs at least one loaded message. Last() is the newest one, and its id is sent as the
        // last read id before the participant is marked read.
        if (lastSelectedSession != null && lastSessionMessages != null && lastSessionMessages.Messages.Count > 0)
        {
            Singleton<WSAPI>.Instance.SetLastReadMessageId(lastSelectedSession.Participant.Id,lastSessionMessages.Messages.Last().Id);
            Singleton<PrivateChatManager>.Instance.SetAsRead(lastSelectedSession.Participant.Id);
        }
    }

    void Update()
    {
        if (Self == null)
        {
            return;
        }

        // Return sends the current input whatever control has focus. SendMessage ignores blank
        // text.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            SendMessage();
        }

        // A left click whose screen position falls outside Self's rectangle closes the whole
        // panel.
        if (Input.GetMouseButtonDown(0) && !RectTransformUtility.RectangleContainsScreenPoint(Self.transform.GetComponent<RectTransform>(), Input.mousePosition))
        {
            HideChatPanel();
        }
    }


    /// <summary>
    /// Registers the conversation-level handlers. In list mode this runs on every
    /// ChatSessionsReceived call; otherwise it runs once from Start.
    /// </summary>
    private void SubscribeToEvents()
    {
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatMessagesReceived, ChatMessagesReceived);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatSessionInfoReceived, ChatSessionInfoReceived);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatSessionDeleted, ChatSessionDeleted);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatMesssageSent, ChatMessageSent);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.SendChatMessageError, ChatMessageError);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatMessageReceived, ChatMessageReceived);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.UserBlocked, UserBlocked);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.UserUnblocked, UserUnblocked);
    }

    /// <summary>
    /// Rebuilds the session list from PrivateChatManager.Instance.ChatSessions rather than from the
    /// notification. When the list is empty, only NoSessionPanel is shown.
    /// </summary>
    private void ChatSessionsReceived(Notification not)
    {
        ClearSessions();
        var sessions = PrivateChatManager.Instance.ChatSessions;
        
        if (sessions.Sessions.Count > 0)
        {
            NoSessionPanel.SetActive(false);
            for (int i = 0; i < sessions.Sessions.Count; i++)
            {
                // Each session gets a new ChatSessionPanel from the Resources prefab, and its
                // callback opens that conversation through SessionSelected.
                var session = Instantiate<ChatSessionPanel>(Resources.Load<ChatSessionPanel>("ChatSessionPanel"));
                // Passing false keeps the prefab's local layout values, so the VerticalLayoutGroup
                // places the panel.
                session.transform.SetParent(SessionList.transform, false);
                session.SetData(sessions.Sessions[i], (cs) =>
                {
                    this.SessionSelected(cs);
                });
            }
        }
        else
        {
            NoSessionPanel.SetActive(true);
        }

        SubscribeToEvents();
    }

    private void ChatMessagesReceived(Notification not)
    {
        // Pages that arrive while no conversation is open are dropped.
        if (lastSelectedSession == null)
        {
            return;
        }

        // Hides the loading panel that LoadChatSessionMessages showed.
        LoadingPanel.SetActive(false);

        ChatMessages messages = (ChatMessages)not.Data;
        if (messages.Messages.Count < CHAT_MESSAGE_PAGE_SIZE)
        {
            HasPaging = false;
        }
        else
        {
            HasPaging = true;
        }

        SessionContainer.SetActive(false);
        MessageContainer.SetActive(true);
        // An older page goes in front of what is loaded. For example, 25 loaded messages plus a
        // 25-message older page give 50, with the new page at indices 0 to 24.
        if (lastSessionMessages != null)
        {
            messages.Messages.AddRange(lastSessionMessages.Messages);
            lastSessionMessages = messages;
            this.isInitialData = false;
        }
        else
        {
            lastSessionMessages = messages;
            this.isInitialData = true;
        }

        // The layout height is measured before the reload, so the old-to-new height ratio can keep
        // the view in place after a page is prepended.
        float oldHeight = this.MessageLayout.gameObject.GetHeight();

        if (isInitialData)
        {
            // The first page scrolls to normalized position 0, the bottom of the ScrollRect, where
            // the newest messages are.
            ReloadData(0f);
        }
        else
        {
            ReloadData(-1, oldHeight);
        }
    }

    /// <summary>
    /// "ok" sets up the input for the reason given and then loads the first page. "error" hands the
    /// reason to HandleChatError. Any other CanChat value changes nothing.
    /// </summary>
    private void ChatSessionInfoReceived(Notification not)
    {

        if (lastSelectedSession == null)
        {
            return;
        }

        var response = (ChatSessionInfo)not.Data;
        switch (response.CanChat)
        {
            case "ok":
            {
                switch (response.Reason)
                {
                    case "new_session":
                    case "existing_session":
                    case "accepted_session":
                        {
                            InputContainer.SetActive(true);
                            FirstSessionContainer.SetActive(false);
                            InputField.enabled = true;
                            EmojiChatPanel.SetEnabled(true);
                            break;
                        }
                        // The other side opened this session, so the accept and reject panel
                        // replaces the input until AcceptRequest or RejectRequest runs.
                        case "reply_to_continue":
                        {
                            InputContainer.SetActive(false);
                            FirstSessionContainer.SetActive(true);
                            // The participant's name is upper-cased with ToUpperTR before being
                            // put into the request text.
                            ChatRequestText.text = string.Format("{0} sana sohbet isteği gönderdi.", lastSelectedSession.Participant.Name.ToUpperTR());
                            InputField.enabled = false;
                            EmojiChatPanel.SetEnabled(false);
                            break;
                        }
                    default:
                    {
                        InputContainer.SetActive(true);
                        FirstSessionContainer.SetActive(false);
                        InputField.enabled = true;
                        EmojiChatPanel.SetEnabled(true);
                        break;
                    }
                }

                // Every "ok" reason loads the latest page, after the input state has been set.
                LoadChatSessionMessages(lastSelectedSession.Participant.Id);
                break;
            }
            case "error":
            {
                HandleChatError(response.Reason);
                break;
            }
        }
    }

    /// <summary>
    /// Turns off typing and the emoji panel, then shows a message for each known reason. Some
    /// reasons still load the history, when none is shown yet, so the conversation stays readable;
    /// a shown one is kept as it is. The level and VIP limits add a link that opens the VIP shop.
    /// not_vip turns text input back on, so only emoji sending stays off. Unknown reasons leave
    /// the input turned off and show no message.
    /// </summary>
    private void HandleChatError(string error)
    {
        // The input is turned off first, so each case below only turns back on what it allows.
        InputField.enabled = false;
        EmojiChatPanel.SetEnabled(false);
        InputContainer.SetActive(true);
        FirstSessionContainer.SetActive(false);

        switch (error)
        {
            case "participant_not_found":
            {
                Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("Kullanıcı bulunamadı.", OKConstants.InfoMessageType.PrivateChatError);
                break;
            }
            case "waiting_opponent_response":
            {
                Singleton<InfoMessageManager>.Instance.DisplayInfoMessage("Kullanıcı sohbet isteğini kabul etmeden yeni mesaj gönderemezsin.", OKConstants.InfoMessageType.PrivateChatError);
                if (lastSessionMessages == null)
                {
                    LoadChatSessionMessages(lastSelectedSession.Participant.Id);
                }
                break;
            }
            case "insufficient_xp":
            {
                // The level is read from ConfigManager when the message is shown, and OpenVipTab
                // is given as the message's action.
                Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("Mesaj atabilmek için en az " +Singleton<ConfigManager>.Instance.MinLevelForPrivateChat + ". seviye veya VIP üyesi olman gerekli", OKConstants.InfoMessageType.PrivateChatError,OpenVipTab);
                break;
            }
            case "same_table":
            {
                Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("Aynı masada olduğun oyuncular ile özel sohbette konuşamazsın.", OKConstants.InfoMessageType.PrivateChatError);
                if (lastSessionMessages == null)
                {
                    LoadChatSessionMessages(lastSelectedSession.Participant.Id);
                }
                break;
            }
            case "daily_active_session_limit_reached":
            {
                // The daily limit also comes from ConfigManager, and this message also links to
                // the VIP shop.
                Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("VIP üyesi olmayan oyuncular günde " + Singleton<ConfigManager>.Instance.DailyActiveSessionLimit + " sohbet isteği gönderebilir.", OKConstants.InfoMessageType.PrivateChatError,
                    OpenVipTab);
                break;
            }
            case "blocked":
            {
                Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("Bu kullanıcı tarafından bloklandığın için mesaj atamazsın.", OKConstants.InfoMessageType.PrivateChatError);
                if (lastSessionMessages == null)
                {
                    LoadChatSessionMessages(lastSelectedSession.Participant.Id);
                }
                break;
            }
            case "not_vip":
                {
                    Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("Yalnızca VIP üyeleri özel sohbette ifade gönderebilir.", OKConstants.InfoMessageType.PrivateChatError,OpenVipTab);
                    InputField.enabled = true;
                    break;
                }
        }
    }

    /// <summary>
    /// Only messages from the open participant are added to the list. Messages from other users do
    /// not change this view. Before the first page has come (the panel hidden, or the history not
    /// loaded) a message is left for the page that loads the history.
    /// </summary>
    private void ChatMessageReceived(Notification not)
    {
        var msg = (ChatMsg)not.Data;
        if (lastSelectedSession == null || lastSessionMessages == null)
        {
            return;
        }
        // Only messages whose FromId equals the open participant's id are added. The table is then
        // rebuilt and scrolled to the bottom.
        if (msg.FromId == lastSelectedSession.Participant.Id)
        {
            lastSessionMessages.Messages.Add(msg);
            this.ReloadData(0f);
        }
    }

    /// <summary>
    /// The sent message comes back through this notification. SendMessage does not add its own
    /// local copy to the list. Before the first page has come it is left for that page, as in
    /// ChatMessageReceived.
    /// </summary>
    private void ChatMessageSent(Notification not)
    {
        if (lastSelectedSession == null || lastSessionMessages == null)
        {
            return;
        }
        var msg = (ChatMsg)not.Data;
        lastSessionMessages.Messages.Add(msg);
        this.ReloadData(0f);
    }

    /// <summary>
    /// The payload is turned into a reason string with ToString and handled like a session info
    /// error.
    /// </summary>
    private void ChatMessageError(Notification not)
    {
        if (lastSelectedSession == null)
        {
            return;
        }

        string error = not.Data.ToString();
        HandleChatError(error);
    }

    /// <summary>
    /// The payload is not read. Any deletion that arrives while a conversation is open returns to
    /// the session list.
    /// </summary>
    private void ChatSessionDeleted(Notification obj)
    {
        if (lastSelectedSession == null)
        {
            return;
        }
        HideMessageList();
    }

    /// <summary>
    /// Only the block button sprite and a message change here; the payload is not read.
    /// </summary>
    private void UserUnblocked(Notification obj)
    {
        Singleton<InfoMessageManager>.Instance.DisplayPositiveMessage("Kullanıcı bloğu kaldırıldı.", OKConstants.InfoMessageType.ChangePrivacySuccess);
        BlockButton.GetComponent<Image>().sprite = NotBlocked;
    }

    private void UserBlocked(Notification obj)
    {
        Singleton<InfoMessageManager>.Instance.DisplayPositiveMessage("Kullanıcı bloklandı.", OKConstants.InfoMessageType.ChangePrivacySuccess);
        BlockButton.GetComponent<Image>().sprite = Blocked;
    }

    #region Mock

    /// <summary>
    /// Posts a hand-built "ok" / "reply_to_continue" session info through NotificationCenter, so
    /// ChatSessionInfoReceived takes the request-panel branch.
    /// </summary>
    private void MockSessionInfo()
    {
        var info = new ChatSessionInfo();
        info.CanChat = "ok";
        info.Reason = "reply_to_continue";

        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ChatSessionInfoReceived, info);
    }

    /// <summary>
    /// Builds a ChatSessions list with hand-written entries and posts it under the
    /// ChatSessionsReceived notification type.
    /// </summary>
    private void MockSessionData()
    {
        var mockSessions = new ChatSessions {Sessions = new List<ChatSession>()};

        var session1 = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Baba naber gorunmuyorsun", CreatedAt = 1475497078},
            Participant = new Profile {Name = "Kerem", AvatarURL = "https://cdn.example/avatar/4/ok_avt2.png"},
            IsRead = true
        };
        mockSessions.Sessions.Add(session1);

        var session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            FirstMessageId = "0",
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);
        session = new ChatSession
        {
            LastMessage = new ChatMsg {Body = "Güzel oyundu hocam tebrikler!", CreatedAt = 1489508749},
            Participant = new Profile {Name = "TAYFUN", AvatarURL = "https://cdn.example/okpi/4/00000000-0000-4000-8000-000000000001.jpg"},
            IsRead = false
        };
        mockSessions.Sessions.Add(session);

        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ChatSessionsReceived, mockSessions);
    }

    /// <summary>
    /// Posts a 31-message page: one from the local profile and 30 from a fixed sender id. Because
    /// 31 is at least CHAT_MESSAGE_PAGE_SIZE, paging would stay on. It needs lastSelectedSession to
    /// be set, since each message copies its participant.
    /// </summary>
    private void MockMessageData()
    {

        var chatMessageData = new ChatMessages
        {
            Messages = new List<ChatMsg>()
        };

        var cm = new ChatMsg
        {
            Id = "30",
            FromId = ProfileViewModel.Instance.MyProfile.Id,
            Body = "Baba naber gorunmuyorsun",
            CreatedAt = 1475497078,
            Profile = ProfileViewModel.Instance.MyProfile
        };
        chatMessageData.Messages.Add(cm);

        for (int i = 0; i < 30; i++)
        {
            cm = new ChatMsg
            {
                Id = (i + 31) + "",
                FromId = "00000000-0000-4000-8000-000000000001",
                Body = "napak be haci, is guc",
                CreatedAt = 1475493400,
                Profile = lastSelectedSession.Participant
            };
            chatMessageData.Messages.Add(cm);
        }

        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ChatMessagesReceived, chatMessageData);
    }

    /// <summary>
    /// Posts a 32-message page: one text and one emoji message from the local profile, then 30 from
    /// a fixed sender id.
    /// </summary>
    private void MockPagingMessageData()
    {

        var chatMessageData = new ChatMessages
        {
            Messages = new List<ChatMsg>()
        };

        var cm = new ChatMsg()
        {
            Id = "0",
            FromId = ProfileViewModel.Instance.MyProfile.Id,
            Body = "Hocam guzel oyundu eline saglik ne cikti canaktan?",
            CreatedAt = 1475497078,
            Profile = ProfileViewModel.Instance.MyProfile
        };
        chatMessageData.Messages.Add(cm);

        cm = new ChatMsg()
        {
            Id = "1",
            FromId = ProfileViewModel.Instance.MyProfile.Id,
            EmojiType = OKConstants.EmojiType.Congratulate,
            CreatedAt = 1475493400,
            Profile = ProfileViewModel.Instance.MyProfile
        };
        chatMessageData.Messages.Add(cm);

        for (int i = 0; i < 30; i++)
        {
            cm = new ChatMsg()
            {
                Id = (i + 1) + "",
                FromId = "00000000-0000-4000-8000-000000000001",
                Body = "eyvallah abicim guzel el geldi",
                CreatedAt = 1475493400,
                Profile = lastSelectedSession.Participant
            };
            chatMessageData.Messages.Add(cm);
        }

        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ChatMessagesReceived, chatMessageData);
    }
    #endregion Mock

    /// <summary>
    /// Opens a conversation: it stores the session, points the emoji panel at the participant, and
    /// sets the header and block sprite from ProfileViewModel.BlockedUsers.
    /// </summary>
    private void SessionSelected(ChatSession cs )
    {
        lastSelectedSession = cs;
        EmojiChatPanel.ParticipantId = cs.Participant.Id;

        MessageHeader.text = lastSelectedSession.Participant.Name.ToUpperTR();
        if (ProfileViewModel.Instance.BlockedUsers.Contains(lastSelectedSession.Participant.Id))
        {
            this.BlockButton.GetComponent<Image>().sprite = Blocked;
        }
        else
        {
            this.BlockButton.GetComponent<Image>().sprite = NotBlocked;
        }
        SessionContainer.SetActive(false);
        MessageContainer.SetActive(true);
        // When the component is not active, for example because SetSelectedSession ran on a hidden
        // panel, the info request is left to OnOpened.
        if (isActiveAndEnabled)
        {
            Singleton<WSAPI>.Instance.GetChatSessionInfo(lastSelectedSession.Participant.Id);
        }
    }

    #region Events

    public void OnClickSendMessageButton()
    {
        SendMessage();
    }

    /// <summary>
    /// Only sends the request. The view closes when ChatSessionDeleted arrives.
    /// </summary>
    public void DeleteSession()
    {
        if (lastSelectedSession == null)
        {
            return;
        }
        Singleton<WSAPI>.Instance.DeleteChatSession(lastSelectedSession.Participant.Id);
    }

    /// <summary>
    /// Chooses unblock or block from ProfileViewModel.BlockedUsers. The sprite changes when
    /// UserBlocked or UserUnblocked arrives.
    /// </summary>
    public void BlockParticipant()
    {
        if (lastSelectedSession == null)
        {
            return;
        }

        if (ProfileViewModel.Instance.BlockedUsers.Contains(lastSelectedSession.Participant.Id))
        {
            Singleton<WSAPI>.Instance.UnblockUser(lastSelectedSession.Participant.Id);
        }
        else
        {
            Singleton<WSAPI>.Instance.BlockUser(lastSelectedSession.Participant.Id);
        }
        
    }

    #endregion Events

    /// <summary>
    /// The read id is reported here, before lastSelectedSession is cleared. CleanMessages reports
    /// only while a session is set, so clearing it first keeps the report from being sent twice.
    /// </summary>
    public void HideMessageList()
    {
        MessageContainer.SetActive(false);
        SessionContainer.SetActive(true);

        if (lastSessionMessages != null && lastSessionMessages.Messages.Count > 0)
        {
            Singleton<WSAPI>.Instance.SetLastReadMessageId(lastSelectedSession.Participant.Id, lastSessionMessages.Messages.Last().Id);
        }
        Singleton<PrivateChatManager>.Instance.SetAsRead(lastSelectedSession.Participant.Id);
        // Scrolls back to the bottom, so the next conversation does not open at the old position.
        MessageList.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        EmojiChatPanel.ParticipantId = string.Empty;
        lastSelectedSession = null;
        CleanMessages();
    }

    /// <summary>
    /// Sends the accept and turns the input on at once, without waiting for a reply.
    /// </summary>
    public void AcceptRequest()
    {
        Singleton<WSAPI>.Instance.AcceptChatSession(lastSelectedSession.Participant.Id);
        FirstSessionContainer.SetActive(false);
        InputContainer.SetActive(true);
        InputField.enabled = true;
        EmojiChatPanel.SetEnabled(true);

    }

    /// <summary>
    /// Deletes the session, asks for a fresh session list, then returns to the list.
    /// </summary>
    public void RejectRequest()
    {
        Singleton<WSAPI>.Instance.DeleteChatSession(lastSelectedSession.Participant.Id);
        Singleton<WSAPI>.Instance.GetChatSessions();
        HideMessageList();
    }

    /// <summary>
    /// Input that is only whitespace is not sent, but a message with content is sent untrimmed. The
    /// shown list only updates from the ChatMessageSent notification.
    /// </summary>
    public void SendMessage()
    {
        string text = InputField.text;
        if (!String.IsNullOrEmpty(text.Trim()) && lastSelectedSession != null)
        {
            Singleton<WSAPI>.Instance.SendChatMessage(lastSelectedSession.Participant.Id, text, string.Empty);
            // The field is cleared only after a message was actually sent, so blank input stays in
            // place.
            InputField.text = string.Empty;
        }
    }

    /// <summary>
    /// Sets ShouldOpenVIPTab, then creates a ShopPanel under the object named "Canvas".
    /// </summary>
    private void OpenVipTab()
    {
        Singleton<ShopManager>.Instance.ShouldOpenVIPTab = true;
        Instantiate(Resources.Load<ShopPanel>("ShopPanel"), GameObject.Find("Canvas").transform, false);
    }

    #region Table View Methods

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        if (lastSessionMessages == null || lastSelectedSession == null)
        {
            return 0;
        }
        return lastSessionMessages.Messages.Count;
    }

    /// <summary>
    /// Emoji rows are a fixed 150. A text row counts ceil(length / 23) for each line of its body. A
    /// count of 1 or less gives 100, and each further count adds 58.5. For example, a 5-character
    /// line and a 30-character line count 1 + 2 = 3, giving 2 * 58.5 + 100 = 217. An empty line
    /// counts 0.
    /// </summary>
    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        if (lastSessionMessages == null || lastSelectedSession == null)
        {
            return 0;
        }
        var cellMessage = lastSessionMessages.Messages[row];
        if (cellMessage.Type == OKConstants.MessageType.Emoji)
        {
            return 150f;
        }

        float height = 0;
        var lines = cellMessage.Body.Split('\n');
        foreach (string line in lines)
        {
            height += (float)Math.Ceiling((line.Length/23f));
        }

        if (height <= 1)
        {
            return 100f;
        }
        return (height - 1) * 58.5f + 100f;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        if (lastSessionMessages == null || lastSelectedSession == null)
        {
            return null;
        }

        // Showing the topmost row is what requests the next older page, keyed by the oldest loaded
        // message id. HasPaging and isReloading keep this from firing when there is no more
        // history or while the table is rebuilding; HasPaging is off until that page answers, so
        // a rebuilt top row does not ask for the same page again.
        if (row == 0 && HasPaging && !isReloading)
        {
            HasPaging = false;
            LoadChatSessionMessages(lastSelectedSession.Participant.Id,lastSessionMessages.Messages[0].Id);
        }

        // A pooled cell is reused by its identifier, and a copy of the MessageCell template is
        // made only when the pool has none.
        var cell = MessageList.GetReusableCell(MessageCell.reuseIdentifier) as PrivateChatCell;
        if (cell == null)
        {
            cell = Instantiate(MessageCell);
        }

        // The cell gets the message together with the participant profile.
        cell.SetData(lastSessionMessages.Messages[row], lastSelectedSession.Participant);
        return cell;
    }

    /// <summary>
    /// Only cells that become visible are told; cells that become hidden get no call.
    /// </summary>
    public void TableViewCellVisibilityChanged(int row, bool isVisible)
    {
        if (isVisible)
        {
            var cell = (PrivateChatCell)MessageList.GetCellAtRow(row);
            cell.NotifyBecameVisible();  
        }
    }
    #endregion Table View Methods

    /// <summary>
    /// Builds a session holding only the participant, so its other fields keep their defaults. It
    /// then opens it as if it had been selected.
    /// </summary>
    public void SetSelectedSession(Profile participant)
    {
        var session = new ChatSession {Participant = participant};
        SessionSelected(session);
    }

    public void ShowChatPanel()
    {
        if (Self == null)
        {
            return;
        }
        // Self starts one width past the right screen edge and slides to Screen.width over 0.3
        // seconds. OnOpened runs when the slide ends.
        Self.transform.position = new Vector2 (Screen.width + Self.GetWidth() ,transform.position.y);
        gameObject.SetActive(true);
        LeanTween.moveX(Self,Screen.width , 0.3f)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnComplete(OnOpened);
    }

    public void HideChatPanel()
    {
        if (Self == null)
        {
            return;
        }
        // Any running tween on Self, such as an unfinished opening slide, is stopped before the
        // closing slide starts.
        LeanTween.cancel(Self);
        if (ChatButton != null)
        {
            ChatButton.HideNotificationIcon();
        }

        // Message state is cleared and the read id reported before the slide, not when it ends.
        CleanUp();

        LeanTween.moveX(Self, Screen.width + Self.GetWidth(), 0.3f)
            .setEase(LeanTweenType.easeInQuad)
            .setOnComplete(() =>
            {
                // The component or Self may be destroyed during the 0.3-second slide. Unity's null
                // comparison catches a destroyed object, so it is not deactivated then.
                if (this == null || Self == null)
                {
                    return;
                }
                Self.SetActive(false);
            });

    }

    /// <summary>
    /// Restores container visibility for the mode. In conversation mode it also refreshes the
    /// header and block sprite and requests session info, which starts the page load.
    /// </summary>
    public void OnOpened()
    {
        if (PanelMode == OKConstants.ChatMode.List)
        {
            SessionContainer.SetActive(true);
            MessageContainer.SetActive(false);
        }
        else
        {
            SessionContainer.SetActive(false);
            MessageContainer.SetActive(true);
            BackButton.gameObject.SetActive(false);
            if (lastSelectedSession != null)
            {
                MessageHeader.text = lastSelectedSession.Participant.Name.ToUpperTR();

                if (ProfileViewModel.Instance.BlockedUsers.Contains(lastSelectedSession.Participant.Id))
                {
                    this.BlockButton.GetComponent<Image>().sprite = Blocked;
                }
                else
                {
                    this.BlockButton.GetComponent<Image>().sprite = NotBlocked;
                }
                Singleton<WSAPI>.Instance.GetChatSessionInfo(lastSelectedSession.Participant.Id);
            }

        }
    }

    /// <summary>
    /// List mode also forgets the open session and hides the request panel. Conversation mode keeps
    /// lastSelectedSession, so OnOpened can resume with the same participant.
    /// </summary>
    public void CleanUp()
    {
        if (PanelMode == OKConstants.ChatMode.List)
        {
            
            CleanMessages();
            lastSelectedSession = null;
            FirstSessionContainer.SetActive(false);

        }
        else
        {
            CleanMessages();
        }
    }

    /// <summary>
    /// Reports the read id only while a session is set, then resets all message and paging state.
    /// </summary>
    private void CleanMessages()
    {
        if (lastSelectedSession != null)
        {
            if (lastSessionMessages != null && lastSessionMessages.Messages.Count > 0)
            {
                Singleton<WSAPI>.Instance.SetLastReadMessageId(lastSelectedSession.Participant.Id, lastSessionMessages.Messages.Last().Id);
            }
            Singleton<PrivateChatManager>.Instance.SetAsRead(lastSelectedSession.Participant.Id);
        }
        if (lastSessionMessages != null)
        {
            // The list is emptied and the table rebuilt while the field is still non-null, so the
            // table reads zero rows. The field is set to null only afterwards.
            lastSessionMessages.Messages.Clear();
            this.ReloadData(0);
        }
        lastSessionMessages = null;
        this.isInitialData = false;
        this.isReloading = false;
        HasPaging = false;
        FirstSessionContainer.SetActive(false);
        LoadingPanel.SetActive(false);
        MessageContainer.SetActive(false);
        
    }


    /// <summary>
    /// Pairs isReloading around MessageList.ReloadData, then sets the scroll position.
    /// </summary>
    private void ReloadData(float scrollPos,float oldHeight=0)
    {
        this.isReloading = true;
        this.MessageList.ReloadData();
        this.isReloading = false;
        // With a measured old height, the normalized position becomes old / new height. For
        // example, 1000 / 2000 gives 0.5.
        if (oldHeight > 0)
        {
            var newHeight = MessageLayout.gameObject.GetHeight();
            this.MessageList.GetComponent<ScrollRect>().verticalNormalizedPosition = (oldHeight / newHeight);
        }
        else
        {

            // scrollY is moved by 0.5. After a 0.01-second LeanTween delay it is put back, and the
            // normalized position is then set to scrollPos.
            float curScroll = this.MessageList.scrollY;
            this.MessageList.scrollY -= 0.5f;
            LeanTween.delayedCall(0.01f, () =>
            {
                this.MessageList.scrollY = curScroll;
                this.MessageList.GetComponent<ScrollRect>().verticalNormalizedPosition = scrollPos;

            });
     
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so panels added in the same frame
    /// exist next to the old ones until then.
    /// </summary>
    private void ClearSessions()
    {
        foreach (Transform child in SessionList.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// An empty beforeMsgId asks for the latest page; otherwise it asks for messages before that
    /// id. The request uses lastSelectedSession's participant id, and the loading panel stays up
    /// until ChatMessagesReceived hides it.
    /// </summary>
    private void LoadChatSessionMessages(string participantId, string beforeMsgId = "")
    {
        LoadingPanel.SetActive(true);
        Singleton<WSAPI>.Instance.GetChatSessionMessages(lastSelectedSession.Participant.Id, beforeMsgId);
    }



}
