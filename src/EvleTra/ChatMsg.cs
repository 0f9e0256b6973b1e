/*
 * Turns chat payloads and local table events into one message model for the table chat. Server
 * messages come through the JSON constructor and always get the UserMessage log type. System,
 * emoji, join, leave and gift entries are built with the empty constructor by the static Create
 * methods. Each of those sets isLog, a yellow name color and a timestamp adjusted by the
 * SettingsManager delta, so local entries line up with server ones.
 */
using Newtonsoft.Json.Linq;
using System;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    public class ChatMsg
    {
        /// <summary>
        /// Reads one message object; any missing scalar key leaves its default (null, 0), and Item,
        /// Receiver and EmojiType stay unset.
        /// </summary>
        public ChatMsg(JToken msgDataJT)
        {

            JObject obj = msgDataJT.Value<JObject>();
            Id = obj.Value<string>("id");
            FromId = obj.Value<string>("from_id");
            ToId = obj.Value<string>("to_id");
            CreatedAt = obj.Value<long>("created_at");
            Body = obj.Value<string>("body");
            // The integer emoji_type is cast straight to the enum, so an unknown number becomes an
            // unnamed enum value rather than an error.
            PCEmojiType = (OKConstants.PCEmojiType)obj.Value<int>("emoji_type");
            Type = SharedTransformers.TransformMessageType(obj.Value<string>("type"));
            // user_info is optional; without it Profile stays null, so code that reads Profile
            // must handle server messages that lack it.
            JToken userInfoJT = obj.Value<JToken>("user_info");
            if (userInfoJT != null)
            {
                Profile = new Profile(userInfoJT);
            }
            // Server messages get a black RGBA name color, while the Create methods use yellow to
            // mark log entries.
            NameColor = "#000000ff";
            isLog = false;
            LogType = OKConstants.ChatLogType.UserMessage;
        }

        public Item Item;
        public OKConstants.ChatLogType LogType;
        public OKConstants.EmojiType EmojiType;
        public OKConstants.PCEmojiType PCEmojiType;
        public OKConstants.MessageType Type;
        public string Id { get; set; }
        public string FromId { get; set; }
        public string ToId { get; set; }
        public long CreatedAt { get; set; }
        public Profile Profile { get; set; }
        public Profile Receiver { get; set; }
        public string Body { get; set; }
        public string NameColor { get; set; }
        public bool isLog { get; set; }
        /// <summary>
        /// Used by the Create methods, which fill only the fields their log type needs.
        /// </summary>
        public ChatMsg()
        {
            // Empty constructor for model
        }

        public static ChatMsg CreateSystemLog(string body)
        {
            ChatMsg ret = new ChatMsg();
            ret.FromId = "-1";
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Seconds since 1970 minus timestampDelta, e.g. 1,700,000,000 now and a delta of 30
            // give 1,699,999,970, keeping local entries on the same clock as server timestamps.
            ret.CreatedAt = (long)((DateTime.Now - epoch).TotalSeconds) - Singleton<SettingsManager>.Instance.timestampDelta;
            ret.Body = body;

            // System entries carry the local user's profile, while FromId "-1" marks them as not
            // sent by any player.
            ret.Profile = Singleton<ProfileViewModel>.Instance.MyProfile;
            ret.NameColor = "#ffff11ff";
            ret.isLog = true;
            ret.LogType = OKConstants.ChatLogType.SystemMessage;
            return ret;
        }

        /// <summary>
        /// Unlike the other logs, FromId is the sender's real Id and Body stays empty; the emoji
        /// itself is carried in EmojiType.
        /// </summary>
        public static ChatMsg CreateEmojiLog(Profile sender, OKConstants.EmojiType emojiType)
        {
            ChatMsg ret = new ChatMsg();
            ret.FromId = sender.Id;

            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            ret.CreatedAt = (long)((DateTime.Now - epoch).TotalSeconds) - Singleton<SettingsManager>.Instance.timestampDelta;
            ret.Body = string.Empty;

            ret.Profile = sender;
            ret.NameColor = "#ffff11ff";
            ret.isLog = true;
            ret.LogType = OKConstants.ChatLogType.Emoji;
            ret.EmojiType = emojiType;
            return ret;
        }

        public static ChatMsg CreateJoinTableLog(Profile profile)
        {
            ChatMsg ret = new ChatMsg();
            ret.FromId = "-1";
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            ret.CreatedAt = (long)((DateTime.Now - epoch).TotalSeconds) - Singleton<SettingsManager>.Instance.timestampDelta;
            // The profile name is passed through ToUpperTR before the fixed text is appended;
            // profile and its Name must not be null.
            ret.Body = profile.Name.ToUpperTR() + " masaya katıldı";

            ret.Profile = profile;
            ret.NameColor = "#ffff11ff";
            ret.isLog = true;
            ret.LogType = OKConstants.ChatLogType.UserJoin;
            return ret;
        }

        public static ChatMsg CreateLeftTableLog(Profile profile)
        {
            ChatMsg ret = new ChatMsg();
            ret.FromId = "-1";
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            ret.CreatedAt = (long)((DateTime.Now - epoch).TotalSeconds) - Singleton<SettingsManager>.Instance.timestampDelta;
            ret.Body = profile.Name.ToUpperTR() + " masadan ayrıldı";

            ret.Profile = profile;
            ret.NameColor = "#ffff11ff";
            ret.isLog = true;
            ret.LogType = OKConstants.ChatLogType.UserLeft;
            return ret;
        }

        /// <summary>
        /// Builds one gift line whose wording depends on whether the local user sent the gift,
        /// received it, or neither.
        /// </summary>
        public static ChatMsg CreateGiftLog(Profile sender, Profile receiver, Item item)
        {
            ChatMsg ret = new ChatMsg();
            ret.FromId = "-1";
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            ret.CreatedAt = (long)((DateTime.Now - epoch).TotalSeconds) - Singleton<SettingsManager>.Instance.timestampDelta;
            // The sender check runs first, so if the local user is both sender and receiver, the
            // "sent" wording is used.
            if (sender.Id == Singleton<ProfileViewModel>.Instance.MyProfile.Id)
            {
                // The item title is wrapped in a rich-text color tag, so Body holds markup and not
                // plain text.
                ret.Body = receiver.Name.ToUpperTR() + " isimli oyuncuya <color=#ffff77ff>" + item.Title + "</color> hediye ettin";
            }
            else if (receiver.Id == Singleton<ProfileViewModel>.Instance.MyProfile.Id)
            {
                ret.Body = sender.Name.ToUpperTR() + " sana <color=#ffff77ff>" + item.Title + "</color> hediye etti";
            }
            else
            {
                ret.Body = sender.Name.ToUpperTR() + ", " + receiver.Name.ToUpperTR() + " isimli oyuncuya <color=#ffff77ff>" + item.Title + "</color> hediye etti";
            }
            // Both profiles and the item are kept so the view can use them beyond the formatted
            // Body.
            ret.Profile = sender;
            ret.Receiver = receiver;
            ret.NameColor = "#ffff11ff";
            ret.isLog = true;
            ret.LogType = OKConstants.ChatLogType.Gift;
            ret.Item = item;
            return ret;
        }


    }
}
