/*
 * Runs the room screen: it joins a room over WSAPI, reacts to server notifications, and keeps a
 * local copy of the current room's tables in step with the slider that draws them. Awake
 * subscribes the handlers through the dispatcher, and Start joins the saved room or a default one.
 * JoinedRoom stores the room and requests the lobby; each lobby reply builds the tab bar and
 * tables and schedules another lobby request five seconds later. Seat and game-state notifications
 * patch one table and redraw them all, while table joins and quick play hand a table to the game
 * scene. A dropped socket stops the polling, and the next profile change rejoins the room.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using EvleTra;
using System.Collections;
using Newtonsoft.Json;
using OKConstants;
using UnityThreading;
using Assets.Scripts.BaseObjects;



public class RoomSceneController : EvleTra.SceneController
{
	public Canvas CanvasInstance;
	public ScrollableTabBar TabBar;
	public GameObject TabContainer;
	public GameObject TableSlider;

	private Lobby lobby;
	private ScrollableTabBar tabbar;

	/// <summary>
	/// Holds the room from the last JoinedRoom, so a change of Id between the two can clear
	/// notification objects.
	/// </summary>
	private Room currentRoom;
	private Room previousRoom;

	/// <summary>
	/// Guards GetLobby so only one delayed lobby request waits at a time.
	/// </summary>
	bool isLobbyGetterCoroutineExecuting = false;
	bool isSocketDisconnected;

	/// <summary>
	/// Set by the invite alert's accept callback and read by the next JoinedRoom, which then joins
	/// the invited table instead of loading the lobby.
	/// </summary>
	private TableInvitation tableInvitation;
	private bool isInviteReceived;

	private AlertWindow alertWindow;

	/// <summary>
	/// The previous jug data, compared with the next to decide whether the last-winner panel must
	/// be rebuilt.
	/// </summary>
	private CruseJugData lastCruseJugData;

	void Start()
	{
		base.Start();
		showSmallOverlay();
		// The value -1 is treated as no saved room, so the parameterless JoinRoom is used.
		if(ProfileViewModel.Instance.RoomId != -1)
		{
			WSAPI.Instance.JoinRoom(ProfileViewModel.Instance.RoomId);
		}
		else
		{
			WSAPI.Instance.JoinRoom();
		}
	}

	void Update()
	{
		// The IsSceneActive check keeps Escape from leaving the room while the scene is not
		// active.
		if (Input.GetKeyDown(KeyCode.Escape) && SceneManager.Instance.IsSceneActive)
		{
			GoBack();
		}
	}

	void Awake()
	{
		alertWindow = AlertWindow.Instance();
		// Three error notifications share HideOverlay, so a failed table join, quick play or sit
		// all clear the overlay.
		UnityThreadHelper.Dispatcher.Dispatch(() =>
			{
				subscribeToNotificationWithSelector(NotificationType.JoinedRoom, JoinedRoom);
				subscribeToNotificationWithSelector(NotificationType.LobbyReceived, LobbyReceived);
				subscribeToNotificationWithSelector(NotificationType.JoinedTable, JoinedTable);
				subscribeToNotificationWithSelector(NotificationType.QuickPlayResult, QuickPlay);
				subscribeToNotificationWithSelector(NotificationType.RoomPlayerSit, RoomPlayerSit);
				subscribeToNotificationWithSelector(NotificationType.RoomPlayerStand, RoomPlayerStand);
				subscribeToNotificationWithSelector(NotificationType.RoomTableGameStarted, RoomTableGameStarted);
				subscribeToNotificationWithSelector(NotificationType.RoomTableGameEnded, RoomTableGameEnded);
				subscribeToNotificationWithSelector(NotificationType.SocketDisconnected, SocketDisconnected);
				subscribeToNotificationWithSelector(NotificationType.ProfileChanged, ProfileChanged);
				subscribeToNotificationWithSelector(NotificationType.InviteTableReceived, InviteReceived);
				subscribeToNotificationWithSelector(NotificationType.ShowOverlay, ShowOverlay);
				subscribeToNotificationWithSelector(NotificationType.JoinTableError, HideOverlay);
				subscribeToNotificationWithSelector(NotificationType.QuickPlayError, HideOverlay);
				subscribeToNotificationWithSelector(NotificationType.SitTableError, HideOverlay);
				subscribeToNotificationWithSelector(NotificationType.CruseJugDataReady, CruseJugDataReady);
		});
	}

	void CruseJugDataReady(Notification notification)
	{
		CruseJugData data = (CruseJugData)notification.Data;

		// An existing PotJugCruse-tagged panel is reused. Only when none exists is one loaded from
		// Resources and parented to the object named Canvas. In both cases it is placed one index
		// before the tab container in the sibling order, so it draws behind it.
		if (data.Jug != null) {
			GameObject[] jugPots = GameObject.FindGameObjectsWithTag ("PotJugCruse");
			if (jugPots.Length > 0) {
				var jugPot = jugPots.First();
				jugPot.GetComponent<JugCruseInfoPanel> ().SetData (data.Jug, data.LastJug);
				jugPot.GetComponent<RectTransform>().SetSiblingIndex (TabContainer.GetComponent<RectTransform > ().GetSiblingIndex() - 1);
			} else {
				JugCruseInfoPanel go = Instantiate (Resources.Load<JugCruseInfoPanel> ("JugCruseInfoPanel"), GameObject.Find ("Canvas").transform, false);
				go.SetData (data.Jug, data.LastJug);
				go.GetComponent<RectTransform>().SetSiblingIndex (TabContainer.GetComponent<RectTransform > ().GetSiblingIndex() - 1);
			}
		}

		if (data.LastJug != null && data.LastJug.Profile != null) {
			GameObject[] lastJugs = GameObject.FindGameObjectsWithTag ("Notification");

			// The last-winner panel is rebuilt when there is no earlier data to compare, no
			// Notification-tagged object exists, or the winner's profile Id or value changed.
			// Example: the same Id with value 500 and then 800 rebuilds it, while the same Id and
			// value twice keeps it. Rebuilding first destroys every Notification-tagged object,
			// not only the old panel.
			if (lastCruseJugData == null || lastJugs.Length == 0 || lastCruseJugData.LastJug == null || lastCruseJugData.LastJug.Profile == null || data.LastJug.Profile.Id != lastCruseJugData.LastJug.Profile.Id || data.LastJug.Value != lastCruseJugData.LastJug.Value) {
				for (int i = 0; i < lastJugs.Length; i++) {
					Destroy (lastJugs [i]);
				}

				PotJugPanel go = Instantiate (Resources.Load<PotJugPanel> ("PotJugPanel"), GameObject.Find ("Canvas").transform, false);
				go.SetData (data.LastJug.Profile, JackPotType.JUG, PotJugPanel.SnapType.SNAP_TO_TOP_LEFT);
				// The new panel is the last child, so taking the container's index shifts the
				// container up by one and leaves this panel just behind it.
				go.GetComponent<RectTransform>().SetSiblingIndex (TabContainer.GetComponent<RectTransform > ().GetSiblingIndex());
			}
		}

		// This is stored even when Jug and LastJug are null, so a later non-null winner always
		// counts as changed.
		lastCruseJugData = data;
	}

	void HideOverlay(Notification n)
	{
		hideOverylay ();
	}

	void ShowOverlay(Notification n)
	{
		showSmallOverlay ();
	}

	void ProfileChanged(Notification n)
	{
		// Only the first profile change after a disconnect rejoins; clearing the flag stops later
		// profile changes from joining again.
		if (isSocketDisconnected)
		{
			isSocketDisconnected = false;
			hideConnectionAlert();
			if(ProfileViewModel.Instance.RoomId != -1)
			{
				WSAPI.Instance.JoinRoom(ProfileViewModel.Instance.RoomId);
			}
			else
			{
				WSAPI.Instance.JoinRoom();
			}
		}
	}

	void SocketDisconnected(Notification n)
	{
		isSocketDisconnected = true;
		// The poll was started from an enumerator, so stopping it by name does nothing; the flag is cleared
		// so the lobby reply after the reconnect starts it again.
		StopAllCoroutines ();
		isLobbyGetterCoroutineExecuting = false;
	}

	void RoomTableGameEnded(Notification n)
	{
		if(currentRoom == null)
		{
			return;
		}

		// Updates from other rooms and unknown table Ids are ignored. A matching table is replaced
		// by the received object, not merged, and the whole slider is rebuilt from the array.
		Table table = (Table)n.Data;
		if(table.RoomId != currentRoom.Id)
		{
			return;
		}
		for (int i = 0; i< currentRoom.Tables.Length; i++)
		{
			Table tbl = currentRoom.Tables [i];
			if(tbl.Id == table.Id)
			{
				currentRoom.Tables[i] = table;
				Slider slider = TableSlider.GetComponent<Slider>();
				if(slider != null)
				{
					slider.CreateTables(currentRoom.Tables);
				}
				break;
			}
		}
	}

	void RoomTableGameStarted(Notification n)
	{
		if(currentRoom == null)
		{
			return;
		}

		Table table = (Table)n.Data;
		if(table.RoomId != currentRoom.Id)
		{
			return;
		}
		for (int i = 0; i< currentRoom.Tables.Length; i++)
		{
			Table tbl = currentRoom.Tables [i];
			if(tbl.Id == table.Id)
			{
				// The same replace-and-redraw as when a game ends.
				currentRoom.Tables[i] = table;
				Slider slider = TableSlider.GetComponent<Slider>();
				if(slider != null)
				{
					slider.CreateTables(currentRoom.Tables);
				}
				break;
			}
		}
	}
		
	void RoomPlayerStand(Notification n)
	{
		if(currentRoom == null)
		{
			return;
		}
		
		RoomPlayerStandData data = (RoomPlayerStandData)n.Data;
		if(data.RoomId != currentRoom.Id)
		{
			return;
		}
		for (int i = 0; i< currentRoom.Tables.Length; i++)
		{
			Table table = currentRoom.Tables [i];
			if(table.Id == data.TableId)
			{
				Player player = data.Player;
				// Seat values 0 to 3 map to the four seat fields. Any other value clears nothing,
				// but the slider is still redrawn.
				if(player.Seat == 0)
				{
					currentRoom.Tables[i].TableSeats.Seat0 = null;
				}
				else if(player.Seat == 1)
				{
					currentRoom.Tables[i].TableSeats.Seat1 = null;
				}
				else if(player.Seat == 2)
				{
					currentRoom.Tables[i].TableSeats.Seat2 = null;
				}
				else if(player.Seat == 3)
				{
					currentRoom.Tables[i].TableSeats.Seat3 = null;
				}
				Slider slider = TableSlider.GetComponent<Slider>();
				if(slider != null)
				{
					slider.CreateTables(currentRoom.Tables);
				}
				break;
			}
		}
	}

	void RoomPlayerSit(Notification n)
	{
		if(currentRoom == null)
		{
			return;
		}

		RoomPlayerSitData data = (RoomPlayerSitData)n.Data;
		if(data.RoomId != currentRoom.Id)
		{
			return;
		}
		for (int i = 0; i< currentRoom.Tables.Length; i++)
		{
			Table table = currentRoom.Tables [i];
			if(table.Id == data.TableId)
			{
				Player player = data.Player;
				if(player.Seat == 0)
				{
					currentRoom.Tables[i].TableSeats.Seat0 = player;
				}
				else if(player.Seat == 1)
				{
					currentRoom.Tables[i].TableSeats.Seat1 = player;
				}
				else if(player.Seat == 2)
				{
					currentRoom.Tables[i].TableSeats.Seat2 = player;
				}
				else if(player.Seat == 3)
				{
					currentRoom.Tables[i].TableSeats.Seat3 = player;
				}
				Slider slider = TableSlider.GetComponent<Slider>();
				if(slider != null)
				{
					slider.CreateTables(currentRoom.Tables);
				}
				break;
			}
		}
		// The overlay is hidden after a sit even when no table had the Id. A different room
		// returns earlier and leaves the overlay as it was.
		hideOverylay();
	}

	void QuickPlay(Notification n)
	{
		AudioManager.Instance.PlaySound(AudioType.UIButton);
		GameAnalyticsManager.Instance.TrackDesignEvent("Funnel:FirstSession:JoinTable");
		Table table = (Table)n.Data;
		// The seat stays -1 if none of the four seats is the local player. The game scene receives
		// it as the seat parameter, next to the table.
		int seat = -1;
		if(table.TableSeats.Seat0.IsMe())
		{
			seat = 0;
		}
		else if(table.TableSeats.Seat1.IsMe())
		{
			seat = 1;
		}
		else if(table.TableSeats.Seat2.IsMe())
		{
			seat = 2;
		}
		else if(table.TableSeats.Seat3.IsMe())
		{
			seat = 3;
		}
		SceneManager.Instance.SetParam (typeof(GameSceneController), "seat", seat);
		SceneManager.Instance.SetParam (typeof(GameSceneController), "table", table);
		SceneManager.Instance.GotoGameScene ();
		hideOverylay();
	}

	void JoinedTable(Notification n)
	{
		GameAnalyticsManager.Instance.TrackDesignEvent("Funnel:FirstSession:JoinTable");
		Table table = (Table)n.Data;

		SceneManager.Instance.SetParam (typeof(GameSceneController), "table", table);
		SceneManager.Instance.GotoGameScene ();
		hideOverylay();
	}

	void LobbyReceived(Notification n)
	{
		// Lobby replies that arrive before any room is stored are dropped, and in that case no
		// further poll is scheduled.
		if(currentRoom == null)
		{
			return;
		}

		lobby = (Lobby)n.Data;

		if(tabbar == null)
		{
			// The tab bar is created once and refilled on each reply.
			tabbar = Instantiate(TabBar, TabContainer.transform, false);
		}
		tabbar.SetCurrentRoom(currentRoom);
		tabbar.SetData(lobby.Rooms);

		Slider slider = TableSlider.GetComponent<Slider>();
		if(slider != null)
		{
			slider.CreateTables(currentRoom.Tables);
		}

		// Each reply schedules the next request, which keeps the lobby refreshing every five
		// seconds.
		StartCoroutine (GetLobby());
		hideOverylay();
	}

	void InviteReceived(Notification notification)
	{
		// Only the latest invitation is kept, so accepting an older alert acts on whichever
		// invitation arrived last.
		tableInvitation = (TableInvitation)notification.Data;
		alertWindow.ShowAlertYesNo("DAVET", tableInvitation.Sender.Name.ToUpperTR() + " seni " + tableInvitation.Bet.FormatTR() + " altın girişli bir oyuna davet ediyor. \n Oynamak ister misin?", delegate 
			{
				isInviteReceived = true;
				// The sender's room is joined first. JoinedRoom then sees the flag and joins the
				// sender's table.
				WSAPI.Instance.JoinRoom(tableInvitation.Sender.GameState.RoomId);
			});
	}

	IEnumerator GetLobby()
	{
		// A second start while one request is waiting ends at once, so at most one delayed request
		// is pending.
		if(isLobbyGetterCoroutineExecuting)
		{
			yield break;
		}
		isLobbyGetterCoroutineExecuting = true;
		yield return new WaitForSeconds (5);
		WSAPI.Instance.Lobby();
		isLobbyGetterCoroutineExecuting = false;
	}

	void JoinedRoom(Notification n)
	{
		// After an invite, currentRoom is not replaced and no lobby is requested, so the local
		// room copy stays as it was.
		if(isInviteReceived)
		{
			WSAPI.Instance.JoinTable(tableInvitation.Sender.GameState.TableId);
			isInviteReceived = false;
		}
		else
		{
			currentRoom = (Room)n.Data;
			WSAPI.Instance.Lobby ();
		}

		// The rating prompt appears on every room join while the flag is set. The first button
		// clears the flag and opens a URL, and the second keeps the flag set.
		if (HintsManager.Instance.ShouldSeeRatePopup) {
			alertWindow.ShowCustomAlertWithTwoButton("GÖRÜŞLERİN", "Oyunumuzu beğendiysen bizi destekler misin?", "OY VER", "HATIRLAT", delegate 
				{
					HintsManager.Instance.ShouldSeeRatePopup = false;
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.dalmevex.okeykolik");
				}, 	delegate
				{
					HintsManager.Instance.ShouldSeeRatePopup = true;
				});
		}

		// Notification objects are cleared only when moving between two known rooms, not on the
		// first join.
		if(currentRoom != null && previousRoom != null && currentRoom.Id!= previousRoom.Id)
		{
			GameObject[] notifications = GameObject.FindGameObjectsWithTag ("Notification");
			for (int i = 0; i < notifications.Length; i++)
			{
				Destroy(notifications[i]);
			}
		}
		previousRoom = currentRoom;
	}

	public void QuickPlay()
	{
		// Below the configured minimum bet, the player is offered the shop instead of a quick play
		// request. The overlay is only shown when the request is actually sent.
		if (ProfileViewModel.Instance.MyProfile.Coin < ConfigManager.Instance.MinBet) 
		{
			AlertWindow.Instance().ShowCustomAlertWithOneButtonAndCancel("YETERSİZ ALTIN", "Bu işlem için yeterli altının yok. Satın almak ister misin?", "SATIN AL", delegate 
				{
					ShowShop();	
				}, null);
		} 
		else 
		{
			showSmallOverlay ();
			WSAPI.Instance.QuickPlay ();
		}
	}
		
	public void ShowShop()
	{
		Instantiate (Resources.Load<ShopPanel> ("ShopPanel"), GameObject.Find ("Canvas").transform, false);
	}

	public void GoBack()
	{
		// Sliding is stopped before leaving the room and loading the main scene.
		TableSlider.GetComponent<Slider> ().stopSliding ();
		WSAPI.Instance.LeaveRoom();
		SceneManager.Instance.GotoMainScene();
	}
}
