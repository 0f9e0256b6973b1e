/*
 * Reads a table emoji event into the sender's id and an emoji enum cast from its integer code.
 */
using Newtonsoft.Json.Linq;
using System;

namespace EvleTra
{
    public class Emoji
    {
        public Emoji(JToken emojiDataJt)
        {
            JObject obj = emojiDataJt.Value<JObject>();
            SenderId = obj.Value<string>("sender");
            Type = (OKConstants.EmojiType)obj.Value<int>("emoji_type");

        }
        public string SenderId { get; set; }
        public OKConstants.EmojiType Type { get; set; }
    }
}
