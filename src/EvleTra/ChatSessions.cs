namespace EvleTra
{
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json.Linq;

    /// <summary>
    ///     The chat sessions.
    /// </summary>
    public class ChatSessions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChatSessions"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public ChatSessions(JToken data)
        {
            // The token must itself be an array; a null or non-array token throws here.
            var sessionArray = data.Value<JArray>();
            this.Sessions = new List<ChatSession>();
            for (var i = 0; i < sessionArray.Count; i++)
            {
                this.Sessions.Add(new ChatSession(sessionArray[i]));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatSessions"/> class.
        /// </summary>
        public ChatSessions()
        {
        }

        /// <summary>
        ///     Gets or sets the sessions.
        /// </summary>
        public List<ChatSession> Sessions { get; set; }
    }

    /// <summary>
    ///     The chat session.
    /// </summary>
    public class ChatSession
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ChatSession" /> class.
        /// </summary>
        /// <param name="data">
        ///     The data.
        /// </param>
        public ChatSession(JToken data)
        {
            // Participant and last message are always built, even when their keys are missing.
            this.Participant = new Profile(data.Value<JToken>("participant_info"));
            this.LastMessage = new ChatMsg(data.Value<JToken>("last_msg"));
            this.FirstMessageId = data.Value<string>("first_msg_id");

            // last_read_msg_id sent as the text "undefined" becomes null, which never equals a
            // real message id.
            this.LastReadMessageId = SharedTransformers.TransformString(data.Value<string>("last_read_msg_id"));

            // A session counts as read when its last message is the last one read, or when the
            // current user sent it; this requires the profile singleton to be loaded before any
            // session is parsed.
            this.IsRead = this.LastMessage.Id == this.LastReadMessageId
                          || this.LastMessage.FromId == Assets.Scripts.BaseObjects.Singleton<ProfileViewModel>.Instance.MyProfile.Id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatSession"/> class.
        /// </summary>
        public ChatSession()
        {
        }

        /// <summary>
        ///     Gets or sets the participant.
        /// </summary>
        public Profile Participant { get; set; }

        /// <summary>
        ///     Gets or sets the last message.
        /// </summary>
        public ChatMsg LastMessage { get; set; }

        /// <summary>
        ///     Gets or sets the first message id.
        /// </summary>
        public string FirstMessageId { get; set; }

        /// <summary>
        ///     Gets or sets the last read message id.
        /// </summary>
        public string LastReadMessageId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is read.
        /// </summary>
        public bool IsRead { get; set; }
    }

    /// <summary>
    ///     The chat session info.
    /// </summary>
    public class ChatSessionInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChatSessionInfo"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public ChatSessionInfo(JToken data)
        {
            // can_chat is kept as raw text, not converted to a bool.
            this.CanChat = data.Value<string>("can_chat");
            this.Reason = data.Value<string>("reason");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatSessionInfo"/> class.
        /// </summary>
        public ChatSessionInfo()
        {
        }

        /// <summary>
        ///     Gets or sets the can chat.
        /// </summary>
        public string CanChat { get; set; }

        /// <summary>
        ///     Gets or sets the reason.
        /// </summary>
        public string Reason { get; set; }
    }

    /// <summary>
    ///     The chat messages.
    /// </summary>
    public class ChatMessages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChatMessages"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public ChatMessages(JToken data)
        {
            // The messages are reversed after loading, so the list order is the opposite of the
            // order the server sent.
            var messageArray = data.Value<JArray>();
            this.Messages = new List<ChatMsg>();
            for (var i = 0; i < messageArray.Count; i++)
            {
                this.Messages.Add(new ChatMsg(messageArray[i]));
            }

            this.Messages.Reverse();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatMessages"/> class.
        /// </summary>
        public ChatMessages()
        {
        }

        /// <summary>
        ///     Gets or sets the messages.
        /// </summary>
        public List<ChatMsg> Messages { get; set; }
    }
}
