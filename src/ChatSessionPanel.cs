/*
 * Fills one chat list row from a ChatSession with the avatar, the upper-cased name, the last
 * message text or its emoji, a read or unread colour and a short elapsed time. Clicking the row
 * passes the stored session to the select callback.
 */
using EvleTra;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChatSessionPanel : MonoBehaviour {
    public TELSAREXAvatarLoader Avatar;
    public Text UserName;
    public Text LastMessage;
    public Image LastEmoji;
    public Text MessageDate;

    public Sprite[] Emojis;

    public Color ReadColor;
    public Color UnreadColor;

    private ChatSession session;
    private Action<ChatSession> OnSelect;

    public void SetData(ChatSession cs, Action<ChatSession> onSelect)
    {
        OnSelect = onSelect;
        session = cs;

        Avatar.SetAvatar(cs.Participant);

        UserName.text = cs.Participant.Name.ToUpperTR();
        if (cs.LastMessage.Type == OKConstants.MessageType.Emoji)
        {
            // The emoji type's numeric value indexes Emojis, so the array order has to follow that
            // enum.
            LastEmoji.sprite = Emojis[(int)cs.LastMessage.PCEmojiType];

            LastMessage.gameObject.SetActive(false);
            LastEmoji.gameObject.SetActive(true);
        }
        else
        {
            LastMessage.text = cs.LastMessage.Body;

            LastEmoji.gameObject.SetActive(false);
            LastMessage.gameObject.SetActive(true);
        }
        LastMessage.color = cs.IsRead ? ReadColor : UnreadColor;
        MessageDate.text = cs.LastMessage.CreatedAt.ShortElapsedTime();
    }
	
	public void OnClick()
    {
        if (OnSelect != null)
        {
            OnSelect(session);
        }
    }
}
