/*
 * Drives the table chat side panel. It keeps an in-memory list of chat messages, serves them to a
 * TableView as its data source, and switches between the table chat, spectator and private chat
 * panels. Start restores the on/off state from PlayerPrefs, inserts a welcome log, subscribes to
 * notifications and requests page 0 from WSAPI. When a page arrives, TableChatMsgsLoaded
 * subscribes to live message notifications and puts the page ahead of the messages already held.
 * Every later append colors the sender name through GetNameColor and then calls ReloadData, which
 * does nothing until Start has set isInitialized.
 */
using Assets.Scripts;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Helpers;
using EvleTra;
using System;
using System.Collections.Generic;
using System.Linq;
using Prinovio;
using UnityEngine;
using UnityEngine.UI;
using UnityThreading;

public class UIChat : TELSAREXBaseMonoBehaviour, ITableViewDataSource
{
	/// <summary>
	/// A loaded page with fewer messages than this turns HasPaging off, so no further page is
	/// requested from row 0.
	/// </summary>
	private const int CHAT_MESSAGE_PAGE_SIZE = 20;

	[SerializeField]
	private UIChatMessageItem _messageItemPlayerPrefab;

	[SerializeField]
	private UIChatMessageItem _messageItemOtherPrefab;

	[SerializeField]
	private UIChatMessageItem _messageItemLogPrefab;

	[SerializeField]
	private UIChatMessageItem _messageItemEmojiPrefab;

	[SerializeField]
	private UIChatMessageItem _messageItemMyEmojiPrefab;

	[SerializeField]
	private UIChatMessageItem _messageItemGiftPrefab;

	[SerializeField]
	private UIChatMessageItem _messageItemMyGiftPrefab;

	[SerializeField]
	private UIChatMessageItem _messageItemUserJoinOrLeftPrefab;

	[SerializeField]
	private UnityEngine.UI.VerticalLayoutGroup _vLayout;

	[SerializeField]
	private InputFieldExtension _inputField;

	[SerializeField]
	private UnityEngine.UI.Text _loadingText;

	public UnityEngine.UI.Slider ChatCloseSlider;
	public Toggle ChatToggle;
	public Toggle SpectatorsToggle;
	public Toggle PrivateChatToggle;
	public ToggleGroup ToggleGroup;
	public GameObject ChatPanel;
	public UIPrivateChat PrivateChatPanel;
	public GameObject SpectatorsPanel;
	public ChatButtonScript ChatButton;
	public GameObject SpectatorList;
	public SpectatorCell SpectatorCellInstance;

	public Text ChatStatusText;
	public Text PlaceHolder;
	public GameObject TableNotification;
	public GameObject ChatNotification;

	/// <summary>
	/// Set while a scroll-triggered page request is outstanding; OnScroll starts no new request
	/// until StopLoadingOlderMessages clears it.
	/// </summary>
	bool IsLoadingInProgress;

	/// <summary>
	/// Sender-name colors by seat, chosen in GetNameColor; UIChatMessageItem compares against
	/// SPECTATOR_COLOR to decide whether to add a spectator suffix.
	/// </summary>
	public const string NORTH_COLOR = "#bafe00ff";
	public const string EAST_COLOR = "#ebaf2fff";
	public const string WEST_COLOR = "#e6523aff";
	public const string SOUTH_COLOR = "#92ebd3ff";
	public const string SPECTATOR_COLOR = "#8eb0ffff";

	public const string CHAT_STATUS_ON = "Sohbet:  <color=#8eb0ffff>Açık </color>";
	public const string CHAT_STATUS_OFF = "Sohbet:  <color=#e6523aff>Kapalı</color>";

	private List<UIChatMessageItem> _messageItems;

	private bool canLoadMore = false;

	/// <summary>
	/// Starts as an empty list rather than null, so local logs created before the first page
	/// arrives, such as the welcome message, survive and end up after the loaded page.
	/// </summary>
	private TableChatMsgs _messages = new TableChatMsgs ();

	/// <summary>
	/// Page index passed to GetTableChatMsgs; starts at 0 and is incremented only in
	/// GetCellForRowInTableView.
	/// </summary>
	private int page;

	public TableView MessageList;

	public VerticalLayoutGroup MessageLayout;

	public TableChatCell MessageCell;

	bool isInitialData;

	/// <summary>
	/// True only while MessageList.ReloadData runs, so rows built by a reload do not trigger page
	/// requests.
	/// </summary>
	bool isReloading;

	bool HasPaging;

	/// <summary>
	/// Gates ReloadData until Start has assigned the data source.
	/// </summary>
	bool isInitialized;

	GameViewModel gvm;






	// Use this for initialization
	void Start ()
	{
		StopLoadingOlderMessages ();
		page = 0;

		// The stored value is the 0 or 1 written by ToggleChatSlider; with no stored value the
		// chat starts switched on.
		if (PlayerPrefs.HasKey ("ChatStatus")) {
			ChatCloseSlider.value = PlayerPrefs.GetInt ("ChatStatus");
		} else {
			ChatCloseSlider.value = 1f;
		}
		_inputField.enabled = ChatCloseSlider.value == 1f;

		SpectatorsPanel.SetActive (false);
		ChatToggle.isOn = true;
		ChatStatusText.text = ChatCloseSlider.value == 1f ? CHAT_STATUS_ON : CHAT_STATUS_OFF;
		// Inserted at index 0 so it stays the first row; it is not drawn yet because isInitialized
		// is still false here.
		CreateSystemLog ("Hoşgeldin " + Singleton<ProfileViewModel>.Instance.MyProfile.Name.ToUpperTR () + "!", true);

		// Subscriptions run through the main-thread dispatcher; if the private chat manager is
		// already initialized the handler runs once so unread state is shown immediately.
		UnityThreadHelper.Dispatcher.Dispatch (() => {
			subscribeToNotificationWithSelector (OKConstants.NotificationType.TableChatMsgs, TableChatMsgsLoaded);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.ChatSessionsChanged, ChatSessionsChanged);
			if (Singleton<PrivateChatManager>.Instance.IsInitialized) {
				ChatSessionsChanged (null);
			}
		});
	
		// The data source and isInitialized must be set before the first page request, so that the
		// response can reload the list.
		MessageList.dataSource = this;
		isInitialized = true;
		Singleton<WSAPI>.Instance.GetTableChatMsgs (page);
	}

	void ChatSessionsChanged (Notification obj)
	{
		// Only switches the notification on; ShowPrivateChat switches it off.
		if (Singleton<PrivateChatManager>.Instance.HasUnreadMessages ()) {
			ChatNotification.SetActive (true);
		}
	}

	/// <summary>
	/// With isFirst the log goes to index 0 instead of the end; no reload happens, so it shows on
	/// the next ReloadData.
	/// </summary>
	public void CreateSystemLog (string logMessage, bool isFirst = false)
	{
		ChatMsg chatMessage = ChatMsg.CreateSystemLog (logMessage);
		chatMessage.NameColor = GetNameColor (chatMessage);
		if (isFirst) {
			_messages.messages.Insert (0, chatMessage);
		} else {
			_messages.messages.Add (chatMessage);	
		}
	}

	/// <summary>
	/// Each Create*Log method appends a colored log and reloads with scroll position 0, the bottom
	/// of the ScrollRect's normalized range.
	/// </summary>
	public void CreateEmojiLog (Profile sender, OKConstants.EmojiType emojiType)
	{
		ChatMsg chatMessage = ChatMsg.CreateEmojiLog (sender, emojiType);
		chatMessage.NameColor = GetNameColor (chatMessage);
		_messages.messages.Add (chatMessage);
		ReloadData (0f);
	}

	public void CreateJoinTableLog (Profile profile)
	{
		ChatMsg chatMessage = ChatMsg.CreateJoinTableLog (profile);
		chatMessage.NameColor = GetNameColor (chatMessage);
		_messages.messages.Add (chatMessage);
		ReloadData (0f);
	}

	public void CreateLeftTableLog (Profile profile)
	{
		ChatMsg chatMessage = ChatMsg.CreateLeftTableLog (profile);
		chatMessage.NameColor = GetNameColor (chatMessage);
		_messages.messages.Add (chatMessage);
		ReloadData (0f);
	}

	public void CreateGiftLog (Profile sender, Profile receiver, Item item)
	{
		ChatMsg chatMessage = ChatMsg.CreateGiftLog (sender, receiver, item);
		chatMessage.NameColor = GetNameColor (chatMessage);
		_messages.messages.Add (chatMessage);
		ReloadData (0f);
	}

	public void ShowChat ()
	{
		// Panels change only when the toggle is on, but the level check below always updates the
		// input field.
		if (ChatToggle.isOn) {
			PrivateChatPanel.gameObject.SetActive (false);
			SpectatorsPanel.SetActive (false);
			ChatPanel.SetActive (true);
			PrivateChatPanel.CleanUp ();
			TableNotification.SetActive (false);
		}
		// Players below the configured minimum level see the level requirement in the placeholder
		// and cannot type.
		if (Singleton<ProfileViewModel>.Instance.MyProfile.Level < Singleton<ConfigManager>.Instance.MinLevelForTableChat) {
			PlaceHolder.text = "Masa sohbeti, seviye " + Singleton<ConfigManager>.Instance.MinLevelForTableChat + "'de açılır!";
			_inputField.enabled = false;
		} else {
			PlaceHolder.text = "Yazmak için dokun";
			_inputField.enabled = true;
		}
	}

	public void ShowSpectators ()
	{
		// Needs a view model because the spectator list comes from gvm.
		if (SpectatorsToggle.isOn && gvm != null) {
			UpdateSpectatorList ();
			PrivateChatPanel.gameObject.SetActive (false);
			SpectatorsPanel.SetActive (true);
			ChatPanel.SetActive (false);
			PrivateChatPanel.CleanUp ();
		}
	}

	public void ShowPrivateChat ()
	{
		if (PrivateChatToggle.isOn) {
			PrivateChatPanel.gameObject.SetActive (true);
			SpectatorsPanel.SetActive (false);
			ChatPanel.SetActive (false);
			PrivateChatPanel.OnOpened ();
			ChatNotification.SetActive (false);
		}
		// Private chat enables input regardless of level or of the chat slider.
		PlaceHolder.text = "Yazmak için dokun";
		_inputField.enabled = true;
	}

	void UpdateSpectatorList ()
	{
		// Old cells are destroyed before the list is rebuilt, so repeated calls do not duplicate
		// entries.
		foreach (Transform child in SpectatorList.transform) {
			Destroy (child.gameObject);
		}
		if (gvm != null) {
			List<Profile> spectators = gvm.GetSpectatorList ();
			for (int i = 0; i < spectators.Count; i++) {
				var obj = Instantiate (SpectatorCellInstance, SpectatorList.transform, false);
				obj.SetData (spectators [i]);
			}
		}
	}

	void Awake ()
	{
	}
	#region Masterclass+

	public void ToggleChatSlider ()
	{
		// Flips between 0 and 1 and persists the result as an int for Start to read back.
		ChatCloseSlider.value = ChatCloseSlider.value == 0f ? 1 : 0;
		_inputField.enabled = ChatCloseSlider.value == 1f;
		PlayerPrefs.SetInt ("ChatStatus", (int)ChatCloseSlider.value);
		PlayerPrefs.Save ();
		ChatStatusText.text = ChatCloseSlider.value == 1f ? CHAT_STATUS_ON : CHAT_STATUS_OFF;
	}

	public void SetViewModel (GameViewModel gvm)
	{
		this.gvm = gvm;
		UpdateSpectatorList ();
	}

	/// <summary>
	/// Checks the message profile Id against East, North, West and South in that order; anyone not
	/// seated, and every message when there is no view model, gets the spectator color.
	/// </summary>
	string GetNameColor (ChatMsg message)
	{
		if (gvm != null) {
			if (gvm.EastPlayer != null && message.Profile.Id == gvm.EastPlayer.Id) {
				return EAST_COLOR;
			} else if (gvm.NorthPlayer != null && message.Profile.Id == gvm.NorthPlayer.Id) {
				return NORTH_COLOR;
			} else if (gvm.WestPlayer != null && message.Profile.Id == gvm.WestPlayer.Id) {
				return WEST_COLOR;
			} else if (gvm.SouthPlayer != null && message.Profile.Id == gvm.SouthPlayer.Id) {
				return SOUTH_COLOR;
			}
		}
		return SPECTATOR_COLOR;
	}

	void TableChatMsgReceived (Notification n)
	{
		// Messages arriving while chat is switched off are dropped, not queued.
		if (ChatCloseSlider.value == 0f) {
			Debug.Log ("CHAT CLOSED");
			return;
		}
		ChatMsg chatMessage = (ChatMsg)n.Data;
		chatMessage.NameColor = GetNameColor (chatMessage);
		_messages.messages.Add (chatMessage);
		ReloadData (0f);
		TableNotification.SetActive (true);
	}

	void TableChatMsgsLoaded (Notification n)
	{
		// Subscribed even with the chat switched off, so messages show once it is switched on.
		UnityThreadHelper.Dispatcher.Dispatch (() => {
			subscribeToNotificationWithSelector (OKConstants.NotificationType.TableChatMsgReceived, TableChatMsgReceived);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.TableChatMsgSended, TableChatMsgSended);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.EmojiSent, EmojiSent);
		});
		// With chat off the page is discarded and HasPaging and _messages stay unchanged.
		if (ChatCloseSlider.value == 0f) {
			return;
		}
		TableChatMsgs chatMessages = (TableChatMsgs)n.Data;
		// For example, a page of 20 messages sets HasPaging, while a page of 7 clears it.
		if (chatMessages.messages.Count < CHAT_MESSAGE_PAGE_SIZE) {
			HasPaging = false;
		} else {
			HasPaging = true;
		}
		// The newly loaded page, holding older messages, is placed first and the current messages
		// are appended after it; the page object then becomes the store.
		if (_messages != null) {
			chatMessages.messages.AddRange (_messages.messages);
			_messages = chatMessages;
			isInitialData = false;
		} else {
			_messages = chatMessages;
			isInitialData = true;
		}
		// Height before the reload; ReloadData sets the normalized scroll to oldH / newH, for
		// example 1000 / 2000 = 0.5.
		float oldH = MessageLayout.gameObject.GetHeight ();
		if (isInitialData) {
			ReloadData (0f);
		} else {
			// The -1 is used only if the measured height is 0, because a positive oldHeight takes
			// the ratio branch.
			ReloadData (-1, oldH);
		}
	}

	/// <summary>
	/// Appends the player's own sent message like a received one, but without raising the table
	/// notification.
	/// </summary>
	void TableChatMsgSended (Notification n)
	{
		if (ChatCloseSlider.value == 0f) {
			return;
		}
		ChatMsg chatMessage = (ChatMsg)n.Data;
		chatMessage.NameColor = GetNameColor (chatMessage);
		_messages.messages.Add (chatMessage);
		ReloadData (0f);
	}

	void EmojiSent (Notification obj)
	{
		HideChatPanel ();
	}

	public void ShowChatPanel ()
	{
		// Places the panel its own width beyond the right screen edge, then slides it to x =
		// Screen.width over 0.3 s; the list reloads to the bottom when the tween completes.
		gameObject.transform.position = new Vector2 (Screen.width + gameObject.GetWidth (), transform.position.y);
		gameObject.SetActive (true);
		LeanTween.moveX (gameObject, Screen.width, 0.3f).setEase (LeanTweenType.easeOutQuad).setOnComplete (() => {
			ReloadData (0f);
		});
	}

	public void HideChatPanel ()
	{
		// Cancels any running tween on this object, such as an unfinished show, so the two moves
		// do not overlap.
		LeanTween.cancel (gameObject);
		ChatButton.HideNotificationIcon ();
		LeanTween.moveX (gameObject, Screen.width + gameObject.GetWidth (), 0.3f).setEase (LeanTweenType.easeInQuad).setOnComplete (() => {
			// The callback can fire after this object is destroyed; Unity's overloaded == reports
			// destroyed objects as null.
			if (this == null || gameObject == null) {
				return;
			}
			gameObject.SetActive (false);
		});
	}

	/// <summary>
	/// Requests the current page value; this method does not advance page.
	/// </summary>
	public void StartLoadingOlderMessages ()
	{
		IsLoadingInProgress = true;
		_loadingText.gameObject.SetActive (true);
		Singleton<WSAPI>.Instance.GetTableChatMsgs (page);
	}

	public void StopLoadingOlderMessages ()
	{
		IsLoadingInProgress = false;
		_loadingText.gameObject.SetActive (false);
	}

	/// <summary>
	/// Emoji, gift and normal messages use different prefabs for the local player and for others;
	/// join and leave share one prefab, and any other log type uses the log prefab.
	/// </summary>
	GameObject GetCellForMessage (ChatMsg message)
	{
		if (message.LogType == OKConstants.ChatLogType.Emoji) {
			return message.Profile.Id == Singleton<ProfileViewModel>.Instance.MyProfile.Id ? _messageItemMyEmojiPrefab.gameObject : _messageItemEmojiPrefab.gameObject;
		} else if (message.LogType == OKConstants.ChatLogType.UserJoin || message.LogType == OKConstants.ChatLogType.UserLeft) {
			return _messageItemUserJoinOrLeftPrefab.gameObject;
		} else if (message.LogType == OKConstants.ChatLogType.Gift) {
			return message.Profile.Id == Singleton<ProfileViewModel>.Instance.MyProfile.Id ? _messageItemMyGiftPrefab.gameObject : _messageItemGiftPrefab.gameObject;
		} else if (message.LogType == OKConstants.ChatLogType.Normal) {
			return message.Profile.Id == Singleton<ProfileViewModel>.Instance.MyProfile.Id ? _messageItemPlayerPrefab.gameObject : _messageItemOtherPrefab.gameObject;
		}
		return _messageItemLogPrefab.gameObject;
	}
	#endregion

	#region Utils

	public void SendMessage ()
	{
		if (ChatCloseSlider.value == 0f) {
			return;
		}
		// Nothing is appended to _messages here; TableChatMsgSended appends the message when that
		// notification arrives.
		string message = _inputField.text;
		if (!string.IsNullOrEmpty (message)) {
			Singleton<WSAPI>.Instance.SendTableChatMsg (message);
			_inputField.text = string.Empty;
		}
	}

	public void OnClickSendMessageButton ()
	{
		SendMessage ();
	}

	// Update is called once per frame
	void Update ()
	{
		// Return sends through whichever chat toggle is on; nothing is sent while the spectator
		// tab is selected.
		if (Input.GetKeyDown (KeyCode.Return)) {
			if (ChatToggle.isOn) {
				SendMessage ();
			} else if (PrivateChatToggle.isOn) {
				PrivateChatPanel.SendMessage ();
			}
		}
		// Any left click outside this panel's rect hides the panel.
		if (Input.GetMouseButtonDown (0) && !RectTransformUtility.RectangleContainsScreenPoint (transform.GetComponent<RectTransform> (), Input.mousePosition)) {
			HideChatPanel ();
		}
	}

	public void OnScroll (Vector2 position)
	{
		if (!canLoadMore) {
			return;
		}
		if (IsLoadingInProgress) {
			return;
		}
		// A normalized y above 1 means the list is pulled past its top, so the older page is
		// requested.
		if (position.y > 1f) {
			StartLoadingOlderMessages ();
		}
	}

	#endregion

	#region TableView
	public int GetNumberOfRowsForTableView (TableView tableView)
	{
		if (_messages == null) {
			return 0;
		}
		return _messages.messages.Count;
	}

	public float GetHeightForRowInTableView (TableView tableView, int row)
	{
		if (_messages == null) {
			return 0f;
		}
		ChatMsg message = _messages.messages [row];
		// A message with an empty body gets a fixed height.
		if (string.IsNullOrEmpty (message.Body)) {
			return 150f;
		}
		// Each newline-separated line counts ceil(length / 23) rows; for lines of 10 and 30 chars
		// that is 1 + 2 = 3 rows, giving (3 - 1) * 50 + 120 = 220. Empty lines count 0.
		float count = 0;
		var lines = message.Body.Split ('\n');
		foreach (var line in lines) {
			count += (float)Math.Ceiling (line.Length / 23f);
		}
		if (count <= 1) {
			return 120f;
		}
		return ((count - 1) * 50f) + 120f;
	}

	public TableViewCell GetCellForRowInTableView (TableView tableView, int row)
	{
		if (_messages == null) {
			return null;
		}	

		// Building row 0 outside a reload means the oldest loaded message is being shown; if the
		// last page was full, the next page is requested and page advances each time.
		if (row == 0 && HasPaging && !isReloading) {
			page++;
			Singleton<WSAPI>.Instance.GetTableChatMsgs (page);
		}


		TableChatCell cell = MessageList.GetReusableCell (MessageCell.reuseIdentifier) as TableChatCell;

		if (cell == null) {
			cell = Instantiate (MessageCell);
		}

		ChatMsg item = _messages.messages [row];
		// The color is recomputed at display time so that it follows the current seat assignments.
		item.NameColor = GetNameColor (item);

		cell.SetData (item, GetCellForMessage (item));
		return cell;
	}

	public void TableViewCellVisibilityChanged (int row, bool isVisible)
	{
		if (isVisible) {
			PrivateChatCell cell = (PrivateChatCell)MessageList.GetCellAtRow (row);
			cell.NotifyBecameVisible ();
		}
	}

	void ReloadData (float scrollPos, float oldHeight = 0f)
	{
		if (!isInitialized) {
			return;
		}
		// isReloading suppresses the row-0 page request while every row is rebuilt.
		isReloading = true;
		MessageList.ReloadData (); 
		isReloading = false;

		if (oldHeight > 0) {
			float newH = MessageLayout.gameObject.GetHeight ();
			MessageList.GetComponent<ScrollRect> ().verticalNormalizedPosition = oldHeight / newH;
		} else {
			// Shifts scrollY by 0.5, then restores it after a 0.01 s delay and applies scrollPos
			// as the normalized position.
			var curScroll = MessageList.scrollY;
			MessageList.scrollY -= 0.5f;
			LeanTween.delayedCall (0.01f, () => {
				MessageList.scrollY = curScroll;
				MessageList.GetComponent<ScrollRect> ().verticalNormalizedPosition = scrollPos;
			});
		}
	}
	#endregion
}
