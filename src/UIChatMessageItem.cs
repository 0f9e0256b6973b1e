/*
 * Fills one chat message cell from a ChatMsg. SetMessage serves table chat: it sets the body,
 * avatar and emoji or gift image, and builds a rich-text info line with the colored sender name
 * and the sent time. SetPrivateMessage serves private chat: it shows either an emoji or the body,
 * plus a short elapsed time. GetSentTime turns a Unix timestamp, shifted by a settings delta, into
 * a relative label.
 */
using System;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

public class UIChatMessageItem : MonoBehaviour
{
	[SerializeField]
	private Text _labelMessage;

	[SerializeField]
	private TELSAREXAvatarLoader _avatarLoader;

	[SerializeField]
	private Text _chatInfo;

	[SerializeField]
	private Image Emoji;

	[SerializeField]
	private Image Gift;

	/// <summary>
	/// Indexed by the emoji type cast to int, so the array order must match that enum; PCEmojis is
	/// indexed the same way by PCEmojiType.
	/// </summary>
	[SerializeField]
	private Sprite[] sprites;

	public Sprite[] PCEmojis;

	public Color MyColor;
	public Color ParticipantColor;
	public Color TimeColor;

	public void SetMessage (ChatMsg message)
	{
		_labelMessage.text = message.Body;
		_labelMessage.supportRichText = true;
		if (_avatarLoader != null) {
			_avatarLoader.SetAvatar (message.Profile, false, false);
		}
		if (message.isLog && message.LogType == OKConstants.ChatLogType.Emoji) {
			Emoji.sprite = sprites [(int)message.EmojiType];
			Emoji.SetNativeSize ();
		}
		if (message.isLog && message.LogType == OKConstants.ChatLogType.Gift) {
			Gift.sprite = Singleton<AssetBundleManager>.Instance.GetSprite ("item_" + message.Item.Id);
		}
		string chatInfo = string.Empty;
		string elapsedTime = GetSentTime (message.CreatedAt);
		string spectatorSuffix = string.Empty;
		// The spectator suffix depends on NameColor having been set by UIChat.GetNameColor.
		if (message.NameColor == UIChat.SPECTATOR_COLOR) {
			spectatorSuffix = "(seyirci)";
		}
		// Only other players' emoji and normal messages show a name; spectator names are cut to 6
		// characters to leave room for the suffix, other names to 12.
		if (message.Profile != null && message.Profile.Id != Singleton<ProfileViewModel>.Instance.MyProfile.Id) {
			if (message.LogType == OKConstants.ChatLogType.Emoji || message.LogType == OKConstants.ChatLogType.Normal) {
				chatInfo = "<size=28><color=" + message.NameColor + ">" + message.Profile.Name.Truncate (spectatorSuffix == string.Empty ? 12 : 6) + spectatorSuffix + "</color></size> " +
				"<size=27><color='#ffffffff'>" + elapsedTime + "</color></size>";
			} else {
				chatInfo = "<size=27><color='#ffffffff'>" + elapsedTime + "</color></size>";
			}
		} else {
			chatInfo = "<size=27><color='#ffffffff'>" + elapsedTime + "</color></size>";
		}
		_chatInfo.text = chatInfo;
	}

	public void SetPrivateMessage (ChatMsg message)
	{
		// Emoji messages set only the sprite and leave the label text unchanged.
		if (message.Type == OKConstants.MessageType.Emoji) {
			Emoji.sprite = PCEmojis [(int)message.PCEmojiType];
			Emoji.SetNativeSize ();
		} else {
			_labelMessage.text = message.Body;
			_labelMessage.supportRichText = true;
		}
		if (_avatarLoader != null) {
			_avatarLoader.SetAvatar (message.Profile, false, false);
		}
		string elapsedTime = message.CreatedAt.ShortElapsedTime ();
		_chatInfo.text = elapsedTime;
		_chatInfo.color = "#808080FF".ToColor ();
	}

	#region Utils

	public string GetSentTime (long unixTime)
	{
		// The epoch plus timestampDelta plus unixTime is compared with DateTime.Now. Elapsed whole
		// days choose the label: under 1 gives the clock time, exactly 1 adds a prefix, 2 to 6
		// gives a day count (for example 3 days 5 hours gives "3 gün önce "), exactly 7 gives one
		// label, and longer gives another.
		DateTime dtDateTime = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		dtDateTime = dtDateTime.AddSeconds (Singleton<SettingsManager>.Instance.timestampDelta);
		dtDateTime = dtDateTime.AddSeconds (unixTime);
		DateTime currentTime = DateTime.Now;
		TimeSpan elapsedTime = currentTime - dtDateTime;
		string timeString = string.Empty;
		if (elapsedTime.Days < 1) {
			timeString = dtDateTime.ToShortTimeString ();
		} else if (elapsedTime.Days == 1) {
			timeString = "Dün " + dtDateTime.ToShortTimeString ();
		} else if (elapsedTime.Days < 7) {
			timeString = elapsedTime.Days + " gün önce ";
		} else if (elapsedTime.Days == 7) {
			timeString = "1 hafta önce ";
		} else {
			timeString = "1 haftadan daha önce";
		}
		return timeString;
	}
	#endregion
}
