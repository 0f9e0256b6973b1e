using System.Linq;
using EvleTra;
using Assets.Scripts.BaseObjects;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Keeps the private chat session list. It is asked for once the profile is known (sessions
    /// compare senders with the player's id) and again whenever a message comes in or goes out or a
    /// session is deleted.
    /// Every new list, and every session marked read, is announced with ChatSessionsChanged.
    /// </summary>
    public class PrivateChatManager : Singleton<PrivateChatManager>
    {
        private PrivateChatManager()
        {
        }

        public ChatSessions ChatSessions { get; private set; }

        /// <summary>
        /// True once the first session list has arrived.
        /// </summary>
        public bool IsInitialized
        {
            get { return ChatSessions != null; }
        }

        public void WakeUp()
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileReceived, RequestSessions);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatMessageReceived, RequestSessions);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatMesssageSent, RequestSessions);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatSessionDeleted, RequestSessions);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ChatSessionsReceived, ChatSessionsReceived);
        }

        private void RequestSessions(Notification notification)
        {
            Singleton<WSAPI>.Instance.GetChatSessions();
        }

        private void ChatSessionsReceived(Notification notification)
        {
            ChatSessions = (ChatSessions)notification.Data;
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ChatSessionsChanged);
        }

        public bool HasUnreadMessages()
        {
            return IsInitialized && ChatSessions.Sessions.Any(session => !session.IsRead);
        }

        public void SetAsRead(string participantId)
        {
            if (!IsInitialized)
            {
                return;
            }
            ChatSession session = ChatSessions.Sessions.FirstOrDefault(s => s.Participant.Id == participantId);
            if (session != null && !session.IsRead)
            {
                session.IsRead = true;
                Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ChatSessionsChanged);
            }
        }
    }
}
