/*
 * Holds a table's chat history as a list of ChatMsg. The JSON constructor parses an array and
 * reverses it, while the empty constructor starts a blank list. Count and GetMessageAtIndex treat
 * a null list as empty and return null for an index out of range.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    public class TableChatMsgs
    {
        public TableChatMsgs(JToken tableChatMsgsJt)
        {
            var idMessages = tableChatMsgsJt.Value<JArray>();
            messages = new List<ChatMsg>();
            for (int i = 0; i < idMessages.Count; i++)
            {
                messages.Add(new ChatMsg(idMessages[i]));
            }
            // Reverses the array order: the first JSON element ends up last in messages.
            messages.Reverse();
        }
        public TableChatMsgs()
        {
            messages = new List<ChatMsg>();
        }

        public List<ChatMsg> messages { get; set; }
        public int Count
        {
            get
            {
                // Guards against messages being set to null through its public setter.
                return messages != null ? messages.Count() : 0;
            }
        }

        public ChatMsg GetMessageAtIndex(int index)
        {
            // Any index below 0 or at or beyond Count returns null instead of throwing.
            if (messages != null && index > -1 && index < Count)
            {
                return messages[index];
            }
            return null;
        }

    }
}
