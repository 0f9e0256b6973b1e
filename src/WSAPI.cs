/*
 * Keeps the client's single WebSocket link to the game server, turns each incoming JSON frame into
 * typed NotificationCenter posts, and builds the outgoing commands. StartConnection creates the
 * socket and wires its handlers, then the Connect coroutine retries every three seconds until
 * OnOpen marks the link up. Received frames go through ParseMessage, which splits replies to sent
 * commands from server-pushed events and hands popups to Unity's main thread through
 * UnityThreadHelper's dispatcher. Shared flags decide whether a close leads to a reconnect, and
 * every send method ends in Send, so StartConnection must run first.
 */
using UnityEngine;
using System;
using System.Text;
using WebSocketSharp;
using UnityEngine.SceneManagement;
using EvleTra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityThreading;
using System.Collections;

/// <summary>
/// Other code reaches the object through WSAPI.Instance, as JoinRoomAfterRoomFull does; the private
/// constructor below stops direct construction with new.
/// </summary>
public class WSAPI : Assets.Scripts.BaseObjects.Singleton<WSAPI>
{
	/// <summary>
	/// Null until StartConnection runs; each StartConnection call assigns a new socket with fresh
	/// handlers, while Reconnect and the Connect loop reuse whatever instance is current.
	/// </summary>
	private WebSocket ws = null;

	/// <summary>
	/// Within this class it is set true by the OnOpen handler and false by OnClose; Connect,
	/// Disconnect, ConnectToSocket and the OnClose guard all read it, and the socket callbacks that
	/// write it run off Unity's main thread.
	/// </summary>
	public bool IsConnected = false;
	/// <summary>
	/// When true, OnClose clears IsConnected but neither closes again nor posts SocketDisconnected,
	/// so no reconnect starts. OnOpen and the connected branch of ConnectToSocket reset it to
	/// false; nothing in this class sets it true.
	/// </summary>
	public bool isDisconnectManual = false;

	/// <summary>
	/// Switch for reconnection: Connect exits at once and Reconnect does nothing while it is false.
	/// LogoutUser and DisconnectFromSocket clear it; ConnectToSocket sets it.
	/// </summary>
	public bool shouldConnectToSocket = true;

	/// <summary>
	/// Marks a delayed disconnect pending in the Disconnect coroutine; clearing it before the delay
	/// ends cancels that disconnect, which the connected branch of ConnectToSocket does.
	/// </summary>
	private bool isDisconnectInProgress = false;
	/// <summary>
	/// Set when the server pushes the disconnect event and cleared by OnOpen; OnClose forwards its
	/// value as the payload of SocketDisconnected, so listeners can tell a second-session close
	/// from an ordinary drop.
	/// </summary>
	public bool IsMultipleConnections = false;

    /// <summary>
    /// Holds the message of the most recent OnError callback; each new error overwrites it.
    /// </summary>
    private string errorMessage = null;
	
	public bool IsFacebookPause = false;

	/// <summary>
	/// Gem count read from the last insufficient-funds reply whose Data was a number.
	/// ConvertGemAction reads it when the user confirms the conversion alert, so a newer reply
	/// arriving before the click replaces the amount that will be sent.
	/// </summary>
	private int requiredGem = 0;

	// singleton
	private WSAPI(){}

	/// <summary>
	/// Repeats the subscriptions Awake makes: SocketDisconnected goes to Reconnect and
	/// MultipleConnections goes to LogoutUser.
	/// </summary>
	public void WakeUp(){

		subscribeToNotificationWithSelector (OKConstants.NotificationType.SocketDisconnected, Reconnect);
		subscribeToNotificationWithSelector (OKConstants.NotificationType.MultipleConnections, LogoutUser);
	}

	#region MonoBehaviour
	/// <summary>
	/// Unity calls this when the component loads; from then on a posted SocketDisconnected or
	/// MultipleConnections reaches Reconnect or LogoutUser.
	/// </summary>
	void Awake () {
		subscribeToNotificationWithSelector (OKConstants.NotificationType.SocketDisconnected, Reconnect);
		subscribeToNotificationWithSelector (OKConstants.NotificationType.MultipleConnections, LogoutUser);
    }

	#endregion

	/// <summary>
	/// Handles SocketDisconnected by restarting the Connect loop on the existing socket, which
	/// keeps its handlers. The notification payload is ignored, and nothing happens once
	/// shouldConnectToSocket has been cleared, as LogoutUser and DisconnectFromSocket do.
	/// </summary>
	private void Reconnect(Notification obj)
	{
		if (shouldConnectToSocket) {
			StartCoroutine (Connect ());
		}
	}

	/// <summary>
	/// Handles MultipleConnections. Clearing shouldConnectToSocket first means that a
	/// SocketDisconnected posted after this point finds Reconnect disabled. The alert's OK button
	/// calls OkAction, which turns reconnection back on.
	/// </summary>
	private void LogoutUser(Notification not)
	{
		shouldConnectToSocket = false;
		AlertWindow.Instance ().ShowAlertOk ("BAĞLANTI SORUNU", "Bu kullanıcı ile başka bir oturum açıldı", OkAction);
	}

	/// <summary>
	/// OK callback of the second-session alert; ConnectToSocket re-enables reconnection and opens a
	/// new socket if the old link is down.
	/// </summary>
	void OkAction()
	{
		ConnectToSocket();
	}

	/// <summary>
	/// Entry point for connecting. With no link up it builds a fresh socket through
	/// StartConnection. With a link already up it clears the manual and pending disconnect flags,
	/// which cancels a Disconnect coroutine that is still waiting, and reposts SocketConnected so
	/// listeners run their connected logic again without a new handshake.
	/// </summary>
	public void ConnectToSocket()
	{
		shouldConnectToSocket = true;
		if (!IsConnected)
			StartConnection ();
		else {
			isDisconnectManual = false;
			isDisconnectInProgress = false;
			NotificationCenter.Instance.PostNotification (this, OKConstants.NotificationType.SocketConnected);
		}
	}

	/// <summary>
	/// Turns reconnection off before closing. isDisconnectManual stays false here, so the OnClose
	/// handler still posts SocketDisconnected, but it reaches a Reconnect that now does nothing.
	/// With ws still null the close is skipped and the flags are updated anyway.
	/// </summary>
	public void DisconnectFromSocket()
	{
		shouldConnectToSocket = false;
		if (ws != null) {
			ws.Close ();
		}
		// Also reached from the Disconnect coroutine; clearing the flag here ends that pending
		// request.
		isDisconnectInProgress = false;
	}

	/// <summary>
	/// Creates a socket for the URL LaunchManager supplies, attaches the open, message, error and
	/// close handlers, and starts the Connect loop. Each call assigns a new WebSocket to ws, so
	/// later Send, Close and Connect calls go to the newest instance.
	/// </summary>
	public void StartConnection()
	{
		ws = new WebSocket (LaunchManager.Instance.GetWSURL());
		// Limits the TLS handshake to TLS 1.2; the setting applies only when the URL uses the
		// secure wss scheme.
		ws.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
		// Fires once the handshake succeeds. It resets the close-related flags before listeners
		// hear SocketConnected, and the Connect loop stops at its next check because IsConnected
		// is now true.
		ws.OnOpen += (sender, e) =>
		{
			IsConnected = true;			
			IsMultipleConnections = false;
			isDisconnectManual = false;
			NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SocketConnected);
		};

		// The payload is decoded as UTF-8 before parsing. Any exception thrown while parsing or
		// inside a notification handler is caught and logged here and the message is dropped, so
		// the socket keeps receiving.
		ws.OnMessage += (sender, e) =>
		{
			try
			{
                string message = Encoding.UTF8.GetString(e.RawData);
                ParseMessage(message);
            }
            catch (Exception ex)
			{
				Debug.LogWarning(ex);
			}
		};

		// Only records the text. No flag changes and no notification are made here, so recovery
		// depends on OnClose or on the Connect loop.
		ws.OnError += (sender, e) =>
		{
			errorMessage = e.Message;
		};

		// Closes that arrive before OnOpen ever fired are ignored, so failed attempts are retried
		// only by the Connect loop. Closes not started by a manual disconnect post
		// SocketDisconnected, which Reconnect handles. IsConnected is cleared before that
		// notification is posted, so Reconnect's Connect loop does not take the link for open.
		ws.OnClose += (sender, e) =>
		{
			if (!IsConnected)
				return;
			
			IsConnected = false;
			if (!isDisconnectManual)
            {
                ws.Close();
                // IsMultipleConnections is passed as the payload and is true when the server's
                // disconnect event came before this close.
                NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SocketDisconnected, IsMultipleConnections);
			}
		};

		// The first attempt starts at once; later attempts come from Connect restarting itself.
		StartCoroutine(Connect());
	}

	/// <summary>
	/// Makes one connection attempt and, three seconds later, starts a fresh copy of itself if
	/// OnOpen has not yet set IsConnected. The chain stops as soon as the link is up or
	/// shouldConnectToSocket is false. For example, if the first two attempts fail and the third
	/// succeeds, attempts start at 0, 3 and 6 seconds, and the check at 9 seconds ends the chain.
	/// </summary>
	IEnumerator Connect()
	{
		if (IsConnected || !shouldConnectToSocket)
			yield break;
		// ws.Connect blocks until the handshake finishes or fails, so it runs as a thread-pool
		// task to keep frames running. The task is not awaited; its outcome shows only through
		// IsConnected changing in OnOpen.
		System.Threading.Tasks.Task.Run(ws.Connect);

		// WaitForSeconds counts scaled game time, so the gap between attempts follows
		// Time.timeScale.
		yield return new WaitForSeconds (3.0f);

		// Starting a new coroutine instead of looping lets this one end; each restart checks both
		// flags again at its top.
		if (!IsConnected)
			StartCoroutine (Connect ());
	}

	/// <summary>
	/// Closes the link after delay seconds unless the pending flag is cleared first. For example,
	/// Disconnect(10) followed by ConnectToSocket four seconds later clears isDisconnectInProgress,
	/// so at the ten-second mark the check fails and the socket stays open. Nothing happens when
	/// not connected.
	/// </summary>
	IEnumerator Disconnect(int delay)
	{
		if (!IsConnected)
			yield break;

		isDisconnectInProgress = true;

		yield return new WaitForSeconds(delay);

		if (isDisconnectInProgress)
			DisconnectFromSocket();
	}

	/// <summary>
	/// Instantiates the ShopPanel prefab under the scene object named Canvas. The work is
	/// dispatched to the main thread because Unity objects are created there. Several alerts in
	/// this class use it as their button action.
	/// </summary>
	private void GotoShop()
	{
		UnityThreadHelper.Dispatcher.Dispatch (() => {
			UnityEngine.Object.Instantiate (Resources.Load<ShopPanel> ("ShopPanel"), GameObject.Find ("Canvas").transform, false);
		});
	}

	/// <summary>
	/// Chooses the funds popup for an error reply. With no Data it plays the not-enough-coin sound
	/// and offers the shop for insufficient_gem or insufficient_coin, and any other error gets the
	/// sound only. With Data present, Data is read as the gems needed: a nonzero count opens the
	/// conversion alert, and zero shows nothing and plays no sound. Several reply cases send every
	/// error not matched earlier to this method, so unrelated errors with null Data still play the
	/// sound.
	/// </summary>
	private void ShowUnsufficientCoinPopup(WSMessage msg)
	{				
		UnityThreadHelper.Dispatcher.Dispatch(() => {

			if (msg.Data == null) {
				AudioManager.Instance.PlaySound (OKConstants.AudioType.NotEnoughCoin, 0);			
				if (msg.Error == "insufficient_gem") {					
					AlertWindow.Instance ().ShowCustomAlertWithOneButtonAndCancel ("YETERSİZ ELMAS", "Bu işlem için yeterli elmasın yok. Satın almak ister misin?", "SATIN AL", GotoShop, null);
				} else if (msg.Error == "insufficient_coin") {
					AlertWindow.Instance ().ShowCustomAlertWithOneButtonAndCancel ("YETERSİZ ALTIN", "Bu işlem için yeterli altının yok. Satın almak ister misin?", "SATIN AL", GotoShop, null);
				} 
				return;
			}

			// Value<int>() on the token itself converts Data to an int. A Data of 25 stores 25,
			// and confirming the alert sends convert_gem_to_coin with gem 25.
			requiredGem = msg.Data.Value<int> ();

			if (requiredGem != 0) {			
				// FormatTR formats the count for the message text; the raw requiredGem is also
				// passed to the alert.
				AlertWindow.Instance ().ShowAlertGemConvertion ("YETERSİZ ALTIN", "Bu işlem için yeterli altının yok.\n" + requiredGem.FormatTR () + " elmas karşılığında tamamlamak ister misin?", requiredGem, ConvertGemAction, null);
			}
		});
	}

	/// <summary>
	/// Shows an OK alert on the main thread; its button retries through JoinRoomAfterRoomFull,
	/// which sends join_room without a room id.
	/// </summary>
	private void ShowRoomFullPopup()
	{
		UnityThreadHelper.Dispatcher.Dispatch(() =>
			{
				AlertWindow.Instance().ShowAlertOk("ODA DOLU!", "Oda şuan dolu, başka bir oda da oynayabilir veya daha sonra tekrar deneyebilirsin.", JoinRoomAfterRoomFull);
			});
	}

	/// <summary>
	/// Shows a negative info message on the main thread. Its callback sets ShopManager's
	/// ShouldOpenVIPTab before instantiating the shop panel, so the flag is already set when the
	/// panel is created.
	/// </summary>
	private void ShowGiftVipErrorMEssage()
	{
		UnityThreadHelper.Dispatcher.Dispatch(() =>
			{
				InfoMessageManager.Instance.DisplayNegativeMessage("Bu hediyeyi gönderebilmeniz için VIP üye olmalısın !", OKConstants.InfoMessageType.SendVipGiftError,
					()=>
					{
						ShopManager.Instance.ShouldOpenVIPTab = true;
						UnityEngine.Object.Instantiate(Resources.Load<ShopPanel>("ShopPanel"), GameObject.Find("Canvas").transform, false);
					}
				);
			}
		);
	}

	/// <summary>
	/// Alert callback; sends the parameterless join_room request through the singleton instance.
	/// </summary>
	void JoinRoomAfterRoomFull()
	{
		WSAPI.Instance.JoinRoom ();
	}

	/// <summary>
	/// Confirmation action of the conversion alert. It reads requiredGem when clicked, not when the
	/// alert opened.
	/// </summary>
	void ConvertGemAction()
	{
		ConvertGemToCoin (requiredGem);
	}

	/// <summary>
	/// Deserializes one frame into a WSMessage and routes it. Replies to commands this class sent
	/// are matched on Reply, and events the server pushes unasked are matched on Name; a value with
	/// no case is dropped without notice. Exceptions from deserializing or reading Data propagate
	/// to the OnMessage handler, which logs them. Notifications are posted on the thread that
	/// delivered the frame, and only popups move to the main thread.
	/// </summary>
	private void ParseMessage(string message)
	{
		WSMessage msg = JsonConvert.DeserializeObject<WSMessage>(message);

		// A maintenance error is checked before anything else, so even a login reply carrying it
		// only shows the maintenance alert.
		if (msg.Error != null && msg.Error == "maintenance") {			          
			LaunchManager.Instance.ShowMaintenanceAlert ();			            
			return;
		}

		// IsEvent selects between the two switches below; only replies get their Reply name
		// logged.
		if (!msg.IsEvent())
		{
			Debug.LogWarning(msg.Reply);
			switch (msg.Reply)
			{
				#region login
				// Success posts LoginInfo deserialized from Data, not_found posts the raw error
				// string, and banned still reads Data, as LoginBanInfo. Any other error is only
				// logged and posts no notification.
				case "login":

					if (!msg.HasError())
					{						
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.LoggedIn, msg.Data.ToObject(typeof(LoginInfo)));
					}
					else if (msg.Error == "not_found")
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.LoginError, msg.Error);
					}
					else if (msg.Error == "banned")
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.LoginBanned, msg.Data.ToObject(typeof(LoginBanInfo)));
					}
					else
					{
						Debug.Log("Login Error : " + msg.Error);
					}

					break;
				#endregion

				#region profile
				// Splits one reply into four notifications, posted in this order: profile,
				// settings, extra, then the blocked array, each read from the matching key of
				// Data.
				case "my_profile":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ProfileReceived, new Profile(msg.Data.Value<JToken>("profile")));
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ProfileSettingsRecieved, new ProfileSettings(msg.Data.Value<JToken>("settings")));
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ProfileExtraReceived, new ProfileExtra(msg.Data.Value<JToken>("extra")));
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ProfileBlockedReceived, msg.Data.Value<JArray>("blocked"));				
					}

					break;

				case "lobby":
					if (!msg.HasError()) {                    
                        Debug.LogWarning(msg.Data);
                        NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.LobbyReceived, new Lobby(msg.Data));
					}
					break;
				#endregion

				#region join_room

				// room_full offers a retry that sends join_room with no room id, insufficient_coin
				// goes to the funds popup, and other join_room errors post nothing.
				case "join_room":
					if (!msg.HasError()) {                        
                        Debug.LogWarning(msg.Data);                        
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.JoinedRoom, new Room(msg.Data));

					}
					else if (msg.Error == "room_full")
                    {
						ShowRoomFullPopup();
                    }
                    else if (msg.Error == "insufficient_coin")
                    {
                        ShowUnsufficientCoinPopup(msg);
                    }

					break;
				#endregion

				#region leave_room

				case "leave_room":
					if (!msg.HasError()) {                        
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.LeftRoom);
					}

					break;
				#endregion

				#region join_table
				// Every join_table error posts JoinTableError with the error text and then goes to
				// the funds popup. The popup shows something only for the two insufficient-funds
				// errors or for a gem count in Data.
				case "join_table":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.JoinedTable, new Table(msg.Data));
					else
					{
						NotificationCenter.Instance.PostNotification (this, OKConstants.NotificationType.JoinTableError, msg.Error);
						ShowUnsufficientCoinPopup (msg);
					}

					break;
				#endregion

				#region sit_table
				// not_vip gets its own notification and no funds popup; every other error posts
				// SitTableError and then goes to the funds popup. On success Data is wrapped in a
				// Player.
				case "sit_table":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SitTable, new Player(msg.Data));
					else
					{
						if(msg.Error == "not_vip")
							NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SitTableErrorNotVIP, msg.Error);
						else
						{
							NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SitTableError, msg.Error);
							ShowUnsufficientCoinPopup (msg);
						}
					}

					break;
				#endregion

				#region stand_table
				case "stand_table":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.StandTable);

					break;
				#endregion

				#region go_to_table
				// Errors follow the join_table pattern: GoToTableError is posted before the funds
				// popup runs.
				case "go_to_table":
					if (!msg.HasError())
                    {
                        
                        NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GoToTable, new Table(msg.Data));
                    }
					else
					{
						NotificationCenter.Instance.PostNotification (this, OKConstants.NotificationType.GoToTableError, msg.Error);
						ShowUnsufficientCoinPopup (msg);
					}

					break;
				#endregion

				#region start_game
				case "start_game":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.StartGameResult);

					break;
				#endregion

				#region quick_play

				// Every error posts QuickPlayError first. table_not_found then shows an alert
				// whose single button opens the shop through GotoShop; any other error goes to the
				// funds popup.
				case "quick_play":
					if (!msg.HasError())
					{                        
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.QuickPlayResult, new Table(msg.Data));
                    }
					else
                    {
                        NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.QuickPlayError, msg.Error);
						if (msg.Error == "table_not_found") {
							
							UnityThreadHelper.Dispatcher.Dispatch (() => {
									AlertWindow.Instance ().ShowCustomAlertWithOneButtonAndCancel ("MASA YOK", "Sana uygun bir masa bulunamadı.", "KAPAT", GotoShop, null);
							});
						}
						else
						{
							ShowUnsufficientCoinPopup (msg);
						}
                    }

                    break;
				#endregion

				#region go_last_seat
				// Errors post GoLastSeatError with no payload, so the error text is not passed on.
				case "go_last_seat":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GoLastSeat, new Table(msg.Data));
					else
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GoLastSeatError);

					break;
				#endregion

				#region go_double
				case "go_double":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GoDouble);

					break;
				#endregion

				#region table_chat
				case "get_table_chat_msgs":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.TableChatMsgs, new TableChatMsgs(msg.Data));

					break;

				case "send_table_chat_msg":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.TableChatMsgSended, new ChatMsg(msg.Data));					

					break;
				#endregion

				#region send_emoji
				case "send_emoji":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.EmojiSent);

					break;
				#endregion

				#region play
				
				// A play reply carries the game step in Name. next_move, next_turn and game_over
				// are posted with the same notification types the pushed events use, so listeners
				// receive both routes the same way; other names are ignored. An error posts
				// PlayError with the text.
				case "play":
					if (!msg.HasError())
					{
						switch (msg.Name)
						{
							case "next_move":
								NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.NextMove, new NextMoveData(msg.Data));
								break;
							case "next_turn":
								NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.NextTurn, new NextTurnData(msg.Data));
								break;
							case "game_over":
								NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GameOver, new GameOverData(msg.Data));
								break;
						}
					}
					else NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.PlayError, msg.Error);

					break;
				#endregion

				#region iap_purchase
				case "iap_purchase":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.IAPurchase, new PurchaseData(msg.Data));
					else
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.IAPurchaseFailed, msg.Error);

					break;
				#endregion

				#region store_purchase
				case "store_purchase":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.StorePurchase, new PurchaseData(msg.Data));
					else
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.StorePurchaseFailed, msg.Error);

					break;
				#endregion

				#region get_leaderboard
				case "get_leaderboard":
					if(!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.LeaderboardDataReceived, new LeaderboardData(msg.Data));
					else
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.LeaderboardError, msg.Error);

					break;
				#endregion

				#region daily_bonus

				case "get_db_states":
					if (!msg.HasError())
                    {
						
                        NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.DailyBonusReceived, new DailyBonusData(msg.Data));
                    }
                        break;

				// claim and claim_next both post DailyBonusClaimed with ClaimData, so a listener
				// cannot tell from the notification which request produced it.
				case "claim":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.DailyBonusClaimed, new ClaimData(msg.Data));

					break;
				
				case "claim_next":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.DailyBonusClaimed, new ClaimData(msg.Data));

					break;

				case "claim_banner_reward":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.BannerRewardClaimed, new BannerClaimData(msg.Data));
					
					break;
				#endregion

				#region invite_table

				case "get_table_invite_list":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.TableInviteListReceived, new TableInviteList(msg.Data));

					break;

				case "invite_table":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.InviteTableOk);

					break;

				#endregion

				#region get_friends_data

				case "get_friends_data":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendsDataReceived, new FriendsData(msg.Data));
					}

					break;
				#endregion

				#region get_friends_leaderboard

				case "get_friends_leaderboard":
					if (!msg.HasError())					
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendsLeaderboardReceived, new FriendsLeaderboard(msg.Data));

					break;
				#endregion

				#region guest transition

				case "guest_can_transform":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GuestCanTransformOk);
					else
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GuestCanTransformError, msg.Error);

					break;

				case "transform_guest_fb":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GuestTransformFbOk);
					else
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GuestTransformFbError, msg.Error);

					break;

				#endregion

				#region send gift
				// Errors post SendGiftError first. not_vip then shows the VIP info message with a
				// shortcut to the shop's VIP tab, and any other error goes to the funds popup.
				case "send_gift":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SendGiftResult, new Item(msg.Data));
					else
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SendGiftError, msg.Error);
						if (msg.Error == "not_vip")
						{
							ShowGiftVipErrorMEssage();
						}
						else
						{
							ShowUnsufficientCoinPopup (msg);
						}
					}

					break;
				#endregion

				#region break_pot
				case "break_pot":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.BreakPotData, new BreakPotData(msg.Data));

					break;
				#endregion

				#region select_item
				case "select_item":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ItemSelected, new Item(msg.Data));

					break;
				#endregion

				#region upgrade_item
				// Errors post no notification and go straight to the funds popup.
				case "upgrade_item":
					if (!msg.HasError()) {						
							NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.UpgradeItemData, new UpgradeItemData(msg.Data));												
					}
					else
						ShowUnsufficientCoinPopup (msg);

					break;
				#endregion

				#region convert_gem_to_coin

				// ConvertGemData is built twice from the same Data: ret feeds the alert text and a
				// second instance is posted. The alert is dispatched to the main thread and shown
				// half a second later through LeanTween.delayedCall. Math.Abs drops the sign of
				// the gem delta, so a DeltaGem of -25 with a DeltaCoin of 5000 shows 25 and 5000.
				// Errors post nothing.
				case "convert_gem_to_coin":
					if (!msg.HasError()) {
						ConvertGemData ret = new ConvertGemData (msg.Data);
						NotificationCenter.Instance.PostNotification (this, OKConstants.NotificationType.ConvertGemDataReceived, new ConvertGemData (msg.Data));
						UnityThreadHelper.Dispatcher.Dispatch (() => {
							LeanTween.delayedCall (0.5f, () => {
									AlertWindow.Instance ().ShowAlertOk ("TEBRİKLER", Math.Abs (ret.DeltaGem).ToString () + " gem karşılığında " + ret.DeltaCoin.ToString () + " coin hesabına yüklendi.");
							});
						});
					}

					break;

				#endregion

				#region get_table_game_state				
				case "get_table_game_state":
					if (!msg.HasError())
					{
							NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GameStateReceived, new TableGameState(msg.Data));
					}

					break;
				#endregion

				#region register_gcm
				// The GCM registration reply is consumed with no action, whether it succeeded or
				// failed. A register_apns reply has no case and falls out of the switch.
				case "register_gcm":
					break;
				#endregion

				#region set_avatar
				// Posted only on success, so the error flag passed to SetAvatarResult is false
				// here; errors post nothing.
				case "set_avatar":
					if (!msg.HasError()) {

						NotificationCenter.Instance.PostNotification (this, OKConstants.NotificationType.AvatarChanged, new SetAvatarResult (msg.Data, msg.HasError ()));
					}
					break;
				#endregion

				#region set_nickname
				// Posted for both outcomes. On success null is passed in place of Data, on error
				// Data is passed on, and HasError tells SetNickNameResult which case applies.
				case "set_nickname":
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SetNickNameRecieved, new SetNickNameResult(!msg.HasError() ? null : msg.Data, msg.HasError()));
					}
					break;
				#endregion

				#region set_private_status
				// Posted for both outcomes. Data goes through Convert.ToBoolean, so it must be
				// convertible to a bool, and the error flag is passed with it.
				case "set_private_status":
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.PrivacyStatusRecieved, new SetPrivacyStatusResult(Convert.ToBoolean(msg.Data), msg.HasError()));
					}
					break;
				#endregion

				#region get_dlb_state
				case "get_dlb_state":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SevenDaysBonusRecieved, msg.Data.ToObject(typeof(SevenDayData)));
					}
					break;
				#endregion

				#region claim_dlb
				// Both outcomes post SevenDaysBonusClaimResult. Success deserializes Data into
				// SevenDayRewardResult, and an error builds one through the constructor with true,
				// so listeners handle a single notification type.
				case "claim_dlb":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SevenDaysBonusClaimResult, msg.Data.ToObject(typeof(SevenDayRewardResult)));
					}
					else
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SevenDaysBonusClaimResult, new SevenDayRewardResult(true));
					}
					break;
				#endregion                

				#region get_top_100
				case "get_top_100":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.Top100Received, new Top100Data(msg.Data));
					}
					break;
				#endregion

				#region get_invited_friends
				// Posts only the invited_friends array from Data, not the whole object.
				case "get_invited_friends":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.InvitedFriendsReceived, msg.Data.Value<JArray>("invited_friends"));
					}
					break;
				#endregion

				#region invite_friends
				case "invite_friends":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.InviteFriendsResultReceived, msg.Data.ToObject(typeof(InviteFriendsResult)));
					}
					break;
				#endregion
				
				#region get_friend_requests
				case "get_friend_requests":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendRequestsReceived, new FriendRequests(msg.Data));
					}
					break;
				#endregion

				#region accept_friend_request
				// The accepted friend's profile comes from the friend key of Data;
				// reject_friend_request below reads the same key.
				case "accept_friend_request":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendRequestAccepted, new Profile(msg.Data.Value<JToken>("friend")));
					}
					break;

				#endregion

				#region reject_friend_request
				case "reject_friend_request":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendRequestRejected, new Profile(msg.Data.Value<JToken>("friend")));
					}
					break;

				#endregion
				
				#region like_profile
				case "like_profile":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ProfileLiked);
					}
					break;

				#endregion
				
				#region unlike_profile
				case "unlike_profile":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ProfileUnliked);
					}
					break;

				#endregion
				
				#region add_friend
				// add_friend and remove_friend both answer the one AddFriend send method, which
				// picks the command by its bool.
				case "add_friend":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendRequestSent, new FriendRequest(msg.Data));
					}
					break;

				#endregion

				#region remove_friend
				case "remove_friend":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendRemoved);
					}
					break;

				#endregion

				#region report
				// Success posts UserReported with no payload; an error posts UserReportErr with
				// the error text.
				case "report":
					if (!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.UserReported);
					}
					else
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.UserReportErr, msg.Error);
					}
					break;

				#endregion

				#region get_like_list
				case "get_like_list":
					if(!msg.HasError())
                    {
                        NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.LikeListReceived, new ProfileList(msg.Data));
                    }
                    break;
				#endregion

				#region get_chat_sessions

				case "get_chat_sessions":
                    if(!msg.HasError())
                    {
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ChatSessionsReceived, new ChatSessions(msg.Data));
                    }
					break;
				#endregion

				#region get_chat_session_info

				case "get_chat_session_info":
					if(!msg.HasError())
                    {
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ChatSessionInfoReceived, new ChatSessionInfo(msg.Data));
                    }
					break;
				#endregion

				#region get_chat_session_msgs
					
				case "get_chat_session_msgs":
					if(!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ChatMessagesReceived, new ChatMessages(msg.Data));
					}
					break;
				#endregion

				#region send_chat_msg
				
				case "send_chat_msg":
					if(!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ChatMesssageSent, new ChatMsg(msg.Data));
					}
					else
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.SendChatMessageError, msg.Error);
					}
					break;
				#endregion

				#region block
				// Posts only the user_id string from Data; unblock below does the same with
				// UserUnblocked.
				case "block":
					if(!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.UserBlocked, msg.Data.Value<string>("user_id"));
					}
					break;
				#endregion

				#region unblock
				case "unblock":
					if(!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.UserUnblocked, msg.Data.Value<string>("user_id"));
					}
					break;
				#endregion

				#region delete_chat_session

				case "delete_chat_session":
					if(!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ChatSessionDeleted);
					}
					break;
				#endregion

				#region get_cruse_jug_data

				case "get_cruse_jug_data":
					if(!msg.HasError())
					{
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.CruseJugDataRecieved, new CruseJugData(msg.Data));
					}
					break;
				#endregion
			}
		}
		else {
			// Pushed events. Some cases check HasError before posting and others post
			// unconditionally; an unknown name falls out of the switch.
			switch (msg.Name)
			{
				#region user_joined_table
				// user_info carries the joining player's profile, while user_left_table passes
				// only the leaving user's id.
				case "user_joined_table":
                    NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.PlayerJoined, new Profile(msg.Data.Value<JToken>("user_info")));
					break;
				#endregion

				#region user_left_table
				case "user_left_table":
                    NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.PlayerLeft, msg.Data.Value<string>("user_id"));
					break;
				#endregion

				#region player_sit / player_stand
				case "player_sit":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.PlayerSit, new Player(msg.Data));
					break;
				case "player_stand":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.PlayerStand, new Player(msg.Data));
					break;
				#endregion

				#region start_count_down
				// Data is cast straight to an int through Newtonsoft's explicit JToken conversion,
				// so the payload must be a bare number. Any other value throws, and OnMessage's
				// catch drops the frame.
				case "start_count_down":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.CountDownForStart, (int)msg.Data);
					break;
				#endregion

				#region start_game
				case "start_game":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.StartGame, new Table(msg.Data));
					break;
				#endregion

				#region next_move / next_turn / timeout_turn / game_over
				case "next_move":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.NextMove, new NextMoveData(msg.Data));
					break;
				case "next_turn":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.NextTurn, new NextTurnData(msg.Data));
					break;
				case "timeout_turn":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.TimeoutTurn, new NextTurnData(msg.Data));
					break;
				case "game_over":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.GameOver, new GameOverData(msg.Data));
					break;
				#endregion

				#region room_player_sit / room_player_stand
				case "room_player_sit_table":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.RoomPlayerSit, new RoomPlayerSitData(msg.Data));
					break;
				case "room_player_stand_table":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.RoomPlayerStand, new RoomPlayerStandData(msg.Data));
					break;
				#endregion

				#region owner_changed
				// Posts the raw Data token with no wrapper type.
				case "owner_changed":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.OwnerChanged, msg.Data);
					break;
				#endregion

				#region reset_table
				case "reset_table":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ResetTable, new Table(msg.Data));
					break;
				#endregion

				#region room_table_game_start / room_table_game_ended
				case "room_table_game_started":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.RoomTableGameStarted, new Table(msg.Data));
					break;
				case "room_table_game_ended":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.RoomTableGameEnded, new Table(msg.Data));
					break;
				#endregion

				#region player_going_double
				case "player_going_double":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.PlayerGoingDouble, new Player(msg.Data));
					break;
				#endregion

				#region received_table_msg
				case "received_table_msg":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.TableChatMsgReceived, new ChatMsg(msg.Data));
					break;
				#endregion

				#region received_emoji
				case "received_emoji":
					if(!msg.HasError())
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.EmojiReceived, new Emoji(msg.Data));
					break;
				#endregion

				#region invite_table_received
				// With invites turned off in settings the method returns without posting; this
				// acts like break because nothing follows the switch.
				case "invite_table_received":
					if (!msg.HasError()) {
						if (!SettingsManager.Instance.IsInviteEnabled) {
							return;
						}

						NotificationCenter.Instance.PostNotification (this, OKConstants.NotificationType.InviteTableReceived, new TableInvitation (msg.Data));
					}
					break;
				#endregion

				#region received_gift
				case "received_gift":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ReceivedGift, new ReceivedGiftData(msg.Data));

					break;
				#endregion

				#region item_changed
				case "item_changed":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ItemChanged, new ItemChangedData(msg.Data));

					break;
				#endregion

				#region item_selected
				case "item_selected":
					if (!msg.HasError())
						NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ItemSelected, new Item(msg.Data));

					break;
				#endregion


				#region disconnect
				// Sets the flag before posting, so LogoutUser can stop reconnection and the
				// OnClose that follows passes true with SocketDisconnected.
				case "disconnect":
					IsMultipleConnections = true;
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.MultipleConnections);
					break;
				#endregion

				#region kicked_from_table
				case "kicked_from_table":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.KickedFromTable);
					break;
				#endregion

				#region friend_request_received
				// The profile is marked IsFriendRequest before it is posted; friend_logged_in
				// below posts its profile unmarked.
				case "friend_request_received":
					Profile friend = new Profile(msg.Data);
					friend.IsFriendRequest = true;
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendRequestReceived, friend);
					break;
				#endregion

				#region friend_logged_in
				case "friend_logged_in":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.FriendLoggedIn, new Profile(msg.Data));
					break;
				#endregion


				#region chat_msg_received
				case "chat_msg_received":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.ChatMessageReceived, new ChatMsg(msg.Data));
					break;
				#endregion

				#region cruse_broken
				case "cruse_broken":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.CruseBroken, new CruseData(msg.Data));
					break;
				#endregion

				#region jug_broken
				case "jug_broken":
					NotificationCenter.Instance.PostNotification(this, OKConstants.NotificationType.JugBroken, new Jug(msg.Data));
					break;
				#endregion
			}
		}
	}

	#region Send Methods

	/// <summary>
	/// Builds the login payload and sends it; a null credential sends nothing. The platform field
	/// is ios or android on those runtimes and keeps its default string everywhere else, the editor
	/// and desktop builds included. The device's unique identifier and Application.version go with
	/// every login.
	/// </summary>
	public void Login(Credentials cred)
	{				
		if (cred == null)
			return;
		
		string platform = "facebook";
		
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			platform = "ios";
		} else if (Application.platform == RuntimePlatform.Android) {
			platform = "android";
		}
		
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		
		JObject data = new JObject ();
		data.Add("method", cred.LoginTypeStr);
		data.Add("credential1", cred.Credential1);
		data.Add("credential2", cred.Credential2);
		data.Add("platform", platform);
		data.Add("device_id", deviceID);
		data.Add ("version", Application.version);
		
		WSCommand cmd = new WSCommand("login", data);

		Send(cmd);
	}

	public void Profile() {
		WSCommand cmd = new WSCommand("my_profile");
		Send(cmd);
	}

	public void Lobby() {
		WSCommand cmd = new WSCommand("lobby");
		Send(cmd);
	}

	/// <summary>
	/// Sends join_room with no data, the form JoinRoomAfterRoomFull uses; the overload below adds
	/// room_id.
	/// </summary>
	public void JoinRoom()
	{
		WSCommand cmd = new WSCommand("join_room");
		Send(cmd);
	}
	public void JoinRoom(int roomId)
	{
        JObject data = new JObject();

        data.Add("room_id", roomId);

        WSCommand cmd = new WSCommand("join_room", data);
		Send(cmd);
	}

	public void LeaveRoom()
	{
        WSCommand cmd = new WSCommand("leave_room");
		Send(cmd);
	}

	public void JoinTable(int tableId)
	{
        JObject data = new JObject();

        data.Add("table_id", tableId);

        WSCommand cmd = new WSCommand("join_table", data);
		Send(cmd);
	}

	public void GoToTable(int roomId, int tableId)
	{
        JObject data = new JObject();

        data.Add("room_id", roomId);
        data.Add("table_id", tableId);

        WSCommand cmd = new WSCommand("go_to_table", data);
		Send(cmd);

    }

	public void LeaveTable()
	{
        WSCommand cmd = new WSCommand("leave_table");
		Send(cmd);
	}

	public void StandTable()
	{
        WSCommand cmd = new WSCommand("stand_table");
		Send(cmd);
	}

	public void SitTable(int seat)
	{
        JObject data = new JObject();

        data.Add("seat", seat);

        WSCommand cmd = new WSCommand("sit_table", data);
		Send(cmd);
	}

	public void QuickPlay()
	{
        WSCommand cmd = new WSCommand("quick_play");
		Send(cmd);
	}

	public void StartGame()
	{
        WSCommand cmd = new WSCommand("start_game");
		Send(cmd);
	}

	public void GoLastSeat()
	{
        WSCommand cmd = new WSCommand("go_last_seat");
		Send(cmd);
	}

	/// <summary>
	/// Game actions are not sent directly. Each one builds a name and data object and hands it to
	/// Play, which nests it under cmd inside a play command; drawing a card sends an empty data
	/// object.
	/// </summary>
	public void GetCardFromDeck()
	{
        JObject cmd = new JObject();
        cmd.Add("name", "get_card_deck");
        cmd.Add("data", new JObject());
        Play(cmd);
	}

	public void GetCardFromLeft()
	{
        JObject cmd = new JObject();
        cmd.Add("name", "get_card_left");
        cmd.Add("data", new JObject());
        Play(cmd);
	}

	/// <summary>
	/// The card goes under card in its ToObject form.
	/// </summary>
	public void ThrowCard(Card card)
	{
        JObject data = new JObject();
        data.Add("card", card.ToObject());

        JObject cmd = new JObject();
        cmd.Add("name", "throw_card");
        cmd.Add("data", data);
        
        Play(cmd);
    }

	/// <summary>
	/// Copies the jagged array into nested JArrays and keeps the grouping, so two groups of three
	/// cards become [[c,c,c],[c,c,c]]. The finishing card is sent beside it. A null group or card
	/// throws before anything is sent.
	/// </summary>
	public void FinishGame(Card card, Card[][] PairedHand)
	{
        JArray paired_hand = new JArray();

        for (int i = 0; i < PairedHand.Length; i++)
        {
            JArray temp = new JArray();
            for (int j = 0; j < PairedHand[i].Length; j++)
            {
                temp.Add(PairedHand[i][j].ToObject());
            }
            paired_hand.Add(temp);
        }
                
		JObject data = new JObject();
        data.Add("card", card.ToObject());
        data.Add("paired_hand", paired_hand);

		JObject cmd = new JObject();
        cmd.Add("name", "finish");
        cmd.Add("data", data);

        Play(cmd);
	}

	/// <summary>
	/// Final envelope for game actions: the name and data object goes under cmd in a play
	/// WSCommand. The reply arrives in the play case of ParseMessage, with the step in Name.
	/// </summary>
	public void Play(JObject gameCmd)
	{
        JObject data = new JObject();
        data.Add("cmd", gameCmd);

        WSCommand cmd = new WSCommand("play", data);
		Send(cmd);
	}

	public void GoDouble()
	{
        WSCommand cmd = new WSCommand("go_double");
		Send(cmd);
	}

	/// <summary>
	/// The page number is passed through without any range check.
	/// </summary>
	public void GetTableChatMsgs(int Page)
	{
        JObject data = new JObject();
        data.Add("page", Page);

        WSCommand cmd = new WSCommand("get_table_chat_msgs", data);
		Send(cmd);
	}

	public void SendTableChatMsg(string Msg)
	{
        JObject data = new JObject();
        data.Add("body", Msg);

        WSCommand cmd = new WSCommand("send_table_chat_msg", data);
		Send(cmd);
	}

	public void GetLeaderboard()
	{
        WSCommand cmd = new WSCommand("get_leaderboard");
		Send(cmd);
	}

	/// <summary>
	/// The enum goes out as its integer value, so the number sent depends on each member's value.
	/// </summary>
	public void SendEmoji(OKConstants.EmojiType EmojiType)
	{
        JObject data = new JObject();
        data.Add("type", (int)EmojiType);

        WSCommand cmd = new WSCommand("send_emoji", data);
		Send(cmd);
	}

	/// <summary>
	/// The store enum maps Android to android and every other value to ios.
	/// </summary>
	public void IAPurchase(string corrId, OKConstants.StoreType store, string productId, string receipt)
	{
        JObject data = new JObject();
        data.Add("corr_id", corrId);
        data.Add("store", (store == OKConstants.StoreType.Android) ? "android" : "ios");
        data.Add("product_id", productId);
        data.Add("receipt", receipt);

        WSCommand cmd = new WSCommand("iap_purchase", data);
		Send(cmd);
	}

	public void StorePurchase(string productId)
	{
        JObject data = new JObject();
        data.Add("product_id", productId);

        WSCommand cmd = new WSCommand("store_purchase", data);
		Send(cmd);
	}
		
	public void GetDailyBonus()
	{
        WSCommand cmd = new WSCommand("get_db_states");
		Send(cmd);
	}

	public void ClaimDailyBonus()
	{
        WSCommand cmd = new WSCommand("claim");
		Send(cmd);
	}

	/// <summary>
	/// banner_seen is the only field sent.
	/// </summary>
	public void ClaimDailyBonusNext(bool isBannerSeen)
	{
        JObject data = new JObject();
        data.Add("banner_seen", isBannerSeen);

        WSCommand cmd = new WSCommand("claim_next", data);
		Send(cmd);
	}

	public void ClaimBannerReward()
	{
        WSCommand cmd = new WSCommand("claim_banner_reward");
		Send(cmd);
	}

	public void GetTableInviteList(JArray installedFriends)
	{        
        JObject data = new JObject();
        data.Add("installed_friends", installedFriends);

        WSCommand cmd = new WSCommand("get_table_invite_list", data);
		Send(cmd);
	}

	/// <summary>
	/// This overload and the next send the same invite_table command, one with a single user_id and
	/// one with a user_ids array; both replies post InviteTableOk.
	/// </summary>
	public void InviteTable(string userId)
	{
        JObject data = new JObject();
        data.Add("user_id", userId);

        WSCommand cmd = new WSCommand("invite_table", data);
		Send(cmd);
	}

	public void InviteTable(JArray userIds)
	{
        JObject data = new JObject();
        data.Add("user_ids", userIds);

        WSCommand cmd = new WSCommand("invite_table", data);
		Send(cmd);
	}

	public void GetFriendsData(JArray installedFriends)
	{
        JObject data = new JObject();
        data.Add("installed_friends", installedFriends);

        WSCommand cmd = new WSCommand("get_friends_data", data);
		Send(cmd);
	}

	public void GetFriendsLeaderboard(JArray installedFriends)
	{
        JObject data = new JObject();
        data.Add("installed_friends", installedFriends);

        WSCommand cmd = new WSCommand("get_friends_leaderboard", data);
		Send(cmd);
	}

	/// <summary>
	/// The token goes under device_token here but under reg_id for GCM below.
	/// </summary>
	public void RegisterAPNS(string deviceToken)
	{
        JObject data = new JObject();
        data.Add("device_token", deviceToken);

        WSCommand cmd = new WSCommand("register_apns", data);
		Send(cmd);
	}

	public void RegisterGCM(string deviceToken)
	{
        JObject data = new JObject();
        data.Add("reg_id", deviceToken);

        WSCommand cmd = new WSCommand("register_gcm", data);
		Send(cmd);
	}

	/// <summary>
	/// type is always fb, sent with the given id as credential.
	/// </summary>
	public void GuestCanTransform(string fbId)
	{
        JObject data = new JObject();
        data.Add("credential", fbId);
        data.Add("type", "fb");

        WSCommand cmd = new WSCommand("guest_can_transform", data);
		Send(cmd);
	}

	/// <summary>
	/// profileJson is parsed into an object before sending, so malformed JSON throws here and no
	/// command goes out.
	/// </summary>
	public void TransformGuestFb(string fbId, string accessToken, string profileJson)
	{
        JObject data = new JObject();
        data.Add("fb_id", fbId);
        data.Add("access_token", accessToken);
        data.Add("profile", JObject.Parse(profileJson));

        WSCommand cmd = new WSCommand("transform_guest_fb", data);
		Send(cmd);
	}

	public void SendGift(string ToId, int ItemId)
	{
        JObject data = new JObject();
        data.Add("to_id", ToId);
        data.Add("item_id", ItemId);

        WSCommand cmd = new WSCommand("send_gift", data);
		Send(cmd);
	}

	public void BreakPot(OKConstants.PotType type)
	{
        JObject data = new JObject();
        // The pot type goes out as its enum integer value.
        data.Add("type", (int)type);

        WSCommand cmd = new WSCommand("break_pot", data);
		Send(cmd);
	}
		
	public void SelectItem(int itemId)
	{
        JObject data = new JObject();
        data.Add("item_id", itemId);

        WSCommand cmd = new WSCommand("select_item", data);
		Send(cmd);
	}

	public void UpgradeItem(int ItemId)
	{
        JObject data = new JObject();
        data.Add("item_id", ItemId);

        WSCommand cmd = new WSCommand("upgrade_item", data);
		Send(cmd);
	}

	/**
	* Gets the state of end current game. Can be used to reaload game screen.
	*/
	public void GetGameState()
	{
        WSCommand cmd = new WSCommand("get_table_game_state");
		Send(cmd);
	}

	/**
	 * gem: number
	 */
	public void ConvertGemToCoin(int Gem)
	{
        // Called directly or from the conversion alert with requiredGem; the reply is handled by
        // the convert_gem_to_coin case, which shows the result alert.
        JObject data = new JObject();
        data.Add("gem", Gem);

        WSCommand cmd = new WSCommand("convert_gem_to_coin", data);
		Send(cmd);
	}

	public void SetAvatar(string name)
	{
        JObject data = new JObject();
        data.Add("name", name);

        WSCommand cmd = new WSCommand("set_avatar", data);
		Send(cmd);
	}

	public void GetTop100()
	{
        WSCommand cmd = new WSCommand("get_top_100");
		Send(cmd);
	}

	public void GetInvitedFriends()
	{
        WSCommand cmd = new WSCommand("get_invited_friends");
		Send(cmd);
	}

	public void InviteFriends(JArray friends)
	{
        JObject data = new JObject();
        data.Add("friends", friends);

        WSCommand cmd = new WSCommand("invite_friends", data);
		Send(cmd);
	}
	
	public void GetFriendRequests()
	{
        WSCommand cmd = new WSCommand("get_friend_requests");
		Send(cmd);
	}
	
	public void AcceptFriendRequest(string FriendId)
	{
        JObject data = new JObject();
        data.Add("friend_id", FriendId);

        WSCommand cmd = new WSCommand("accept_friend_request", data);
		Send(cmd);
	}

	public void RejectFriendRequest(string FriendId)
	{
        JObject data = new JObject();
        data.Add("friend_id", FriendId);

        WSCommand cmd = new WSCommand("reject_friend_request", data);
		Send(cmd);
	}

	public void SetNickName(string nick)
	{
        JObject data = new JObject();
        data.Add("nickname", nick);

        WSCommand cmd = new WSCommand("set_nickname", data);
		Send(cmd);
	}
	
	public void SetPrivateStatus(bool status)
	{
        JObject data = new JObject();
        data.Add("status", status);

        WSCommand cmd = new WSCommand("set_private_status", data);
		Send(cmd);
	}

	public void LikeProfile(string userId, bool isLike)
	{
        JObject data = new JObject();
        data.Add("user_id", userId);

        // The bool picks the command name; both commands carry only user_id.
        WSCommand cmd = new WSCommand(isLike ? "like_profile" : "unlike_profile", data);
		Send(cmd);
	}

	public void AddFriend(string friendId, bool isAdd)
	{
        JObject data = new JObject();
        data.Add("friend_id", friendId);

        // Same pattern: isAdd false sends remove_friend with the same friend_id payload.
        WSCommand cmd = new WSCommand(isAdd ? "add_friend" : "remove_friend", data);
		Send(cmd);
	}

	public void GetLikeList(int page)
	{
		JObject data = new JObject();
        data.Add("page", page);

        WSCommand cmd = new WSCommand("get_like_list", data);
		Send(cmd);
	}

	public void ReportUser(string userId, int type)
	{
        JObject data = new JObject();
        // The target user goes under reported_id, not user_id.
        data.Add("reported_id", userId);
        data.Add("type", type);

        WSCommand cmd = new WSCommand("report", data);
		Send(cmd);
	}

	public void Send(WSCommand cmd)
	{
		// Every send method ends here. ws is created by StartConnection, and while it is still
		// null this line throws NullReferenceException.
		ws.Send (cmd.ToJSON ());
	}

	/**
	 * 7-day bonus
	 */
	public void Get7DayState()
	{
        // Replies arrive in the get_dlb_state and claim_dlb cases, which post
        // SevenDaysBonusRecieved and SevenDaysBonusClaimResult.
        WSCommand cmd = new WSCommand("get_dlb_state");
		Send(cmd);
	}

	public void Claim7DayBonus()
	{
        WSCommand cmd = new WSCommand("claim_dlb");
		Send(cmd);
	}

	/**
	 * Chat-related
	 */
	public void GetChatSessions()
	{
        // The reply is posted as ChatSessionsReceived with a ChatSessions built from Data.
        WSCommand cmd = new WSCommand("get_chat_sessions");
		Send(cmd);
	}

	public void GetChatSessionInfo(string participantId)
	{
        JObject data = new JObject();
        data.Add("participant_id", participantId);

        WSCommand cmd = new WSCommand("get_chat_session_info", data);
		Send(cmd);
	}

	public void GetChatSessionMessages(string participantId, string beforeMessageId = "")
	{
        JObject data = new JObject();
        data.Add("participant_id", participantId);

        // The default empty id leaves before_msg_id out. Any other value, null included because
        // null is not equal to string.Empty, adds the key.
        if(beforeMessageId != string.Empty)
        {
            data.Add("before_msg_id", beforeMessageId);
        }

        WSCommand cmd = new WSCommand("get_chat_session_msgs", data);
		Send(cmd);
	}

	public void DeleteChatSession(string participantId)
	{
        JObject data = new JObject();
        data.Add("participant_id", participantId);

        WSCommand cmd = new WSCommand("delete_chat_session", data);
		Send(cmd);
	}

	public void SetLastReadMessageId(string participantId, string msgId)
	{
        JObject data = new JObject();
        data.Add("participant_id", participantId);
        data.Add("msg_id", msgId);

        // ParseMessage has no case for set_last_read_msg_id, so any reply is dropped; the same
        // holds for accept_chat_session below.
        WSCommand cmd = new WSCommand("set_last_read_msg_id", data);
		Send(cmd);
	}

	public void AcceptChatSession(string participantId)
	{
        JObject data = new JObject();
        data.Add("participant_id", participantId);

        WSCommand cmd = new WSCommand("accept_chat_session", data);
		Send(cmd);
	}

	/// <summary>
	/// Text and emoji messages share one payload shape: text sends emoji_type -1 with its body, and
	/// the emoji overload below sends an empty body with the emoji's integer value.
	/// </summary>
	public void SendChatMessage(string toId, string body, string corrId)
	{
        JObject data = new JObject();
        data.Add("participant_id", toId);
        data.Add("type", "text");
        data.Add("body", body);
        data.Add("emoji_type", -1);
        data.Add("corr_id", corrId);

        WSCommand cmd = new WSCommand("send_chat_msg", data);
		Send(cmd);
	}

	public void SendChatMessage(string toId, OKConstants.PCEmojiType type, string corrId)
	{
		JObject data = new JObject ();
		data.Add ("participant_id", toId);
		data.Add ("type", "emoji");
		data.Add ("body", string.Empty);
		data.Add("emoji_type", (int)type);
		data.Add ("corr_id", corrId);

		WSCommand cmd = new WSCommand ("send_chat_msg", data);
		Send (cmd);
	}

	public void BlockUser(string userId)
	{
		JObject data = new JObject();
        data.Add("user_id", userId);

        WSCommand cmd = new WSCommand("block", data);
		// The reply is handled by the block case, which posts UserBlocked with the user_id from
		// Data.
		Send(cmd);
	}

	public void UnblockUser(string userId)
	{
		JObject data = new JObject();
        data.Add("user_id", userId);

        WSCommand cmd = new WSCommand("unblock", data);
		Send(cmd);
	}

	/**
	 * Cruse Jug
	 */
	public void GetCruseJugData()
	{
		// The reply is posted as CruseJugDataRecieved with a CruseJugData built from Data.
		WSCommand cmd = new WSCommand("get_cruse_jug_data");
		Send(cmd);
	}

	#endregion
}
