/*
 * Drives the main menu by wiring buttons, hint bubbles and popups, and by turning manager and
 * socket notifications into panels under the canvas or into scene changes. Awake runs first and
 * caches the alert window, the leaderboard prefab and the canvas, which Start and later handlers
 * use. It also queues the notification subscriptions through the thread dispatcher. Update counts
 * down the special offer and watches the back key. A game is joined either by quick play or by an
 * invitation: InviteReceived must store the invitation before JoinedRoom joins its table, and both
 * routes end by passing the table to the game scene.
 */
using System;
using System.Linq;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Helpers;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

public class MainSceneController : SceneController
{
	public Button SelectRoomButton;
    public Canvas canvas;
    public Image FriendCenterNotification;
	public Button SpecialOfferButton;
	public AdPanel AdPanel;
	
	public DBPopup DBPopup;
	public SettingsPanel SettingsPopup;
    public GameObject ActiveUserCount;
	public Text ActiveUserCountText;

	public HintsPanel DailybonusHint;
	public HintsPanel PotPanelHint;
	public HintsPanel CommunityHint;	

	private FriendsCenter friendsCenter;
	private AlertWindow alertWindow;
	private Campaign Campaign;
	/// <summary>
	/// Static, so they are shared by every instance and overwritten each time Awake runs.
	/// </summary>
	private static UnityEngine.Object LeaderboardPrefab;
	private static GameObject CanvasInstance;
	public Text DiscountText;
	public Text RemainingText;
	/// <summary>
	/// Unix epoch, used by the offer countdown in Update.
	/// </summary>
	private readonly DateTime EPOCH_DATE = new DateTime(1970, 1, 1);
	private SpecialOfferPanel offerPanel;

    /// <summary>
    /// Checked and cleared in ProfileChanged, together with hiding the connection alert.
    /// </summary>
    private bool isSocketDisconnected;
	/// <summary>
	/// Written by InviteReceived and read later by JoinedRoom. Without a prior invitation that read
	/// dereferences null.
	/// </summary>
	private TableInvitation tableInvitation;
	public SevenDayPupop SDayPopup;

	// Use this for initialization
	private void Start ()
	{
		FriendManager.Instance.WakeUp();

		PushNotificationManager.Instance.PromtForNotificationIfRequired();

	


		base.Start();

		// Hands these popups to their managers. SevenDaysBonusRecieved later shows the seven-day
		// popup through SevenDayManager rather than through SDayPopup directly.
		DailyBonusManager.Instance.Popup = DBPopup;
		SevenDayManager.Instance.Popup = SDayPopup;

		// The daily bonus and pot hints clear their flags as soon as they are set up. The
		// community hint clears its flag only in its callback, so it returns on later visits until
		// that callback runs.
		if(Singleton<HintsManager>.Instance.ShouldSeeDailybonusTip){
			DailybonusHint.SetData("GÜNLÜK GÖREVLER","Her gün geldiğinde görevleri tamamlayarak ödül kazanabilirsin. Görevler zorlaştıkça ödüller de büyüyor.",HintLocation.LeftCenter,null);
			Singleton<HintsManager>.Instance.ShouldSeeDailybonusTip = false;
		}

		if(Singleton<HintsManager>.Instance.ShouldSeePotPanelTip){
			PotPanelHint.SetData("ÇANAKLARIM","Sahip olduğun çanakları açmak için burayı kullanabilirsin. Eğer yoksa marketten istediğin büyüklükte çanak alabilirsin.",HintLocation.TopCenter,null);
			Singleton<HintsManager>.Instance.ShouldSeePotPanelTip = false;
		}

		if(Singleton<HintsManager>.Instance.ShouldSeeCommunityTip){
			CommunityHint.SetData("TOPLULUK","Oyunu oynayan herkesi burda bulabilirsin.",HintLocation.BottomCenter,() => { Singleton<HintsManager>.Instance.ShouldSeeCommunityTip = false; });
		}


		Singleton<InfoMessageManager>.Instance.DisplayWelcomeMessage();

		if (ProfileViewModel.Instance.MyProfile.LeaderboardReward != null) {

			// Parented to CanvasInstance, which Awake has already set because Awake runs before
			// Start.
			LeaderboardRewardPrefab prefab = Instantiate<LeaderboardRewardPrefab> (Resources.Load<LeaderboardRewardPrefab> ("LeaderboardRewardPrefab"));
			prefab.transform.SetParent (CanvasInstance.transform, false);

		}

		WSAPI.Instance.GetCruseJugData();

		WSAPI.Instance.Get7DayState ();

		// The friends badge shows when FriendManager asks for attention and hides once the
		// friends center opens.
		FriendCenterNotification.gameObject.SetActive (false);
		// The subscription is made before DoesNeedAttention asks, so an answer posted during that
		// call still shows the badge.
		subscribeToNotificationWithSelector (OKConstants.NotificationType.FriendsNeedAttention, n => FriendCenterNotification.gameObject.SetActive (true));
		FriendManager.Instance.DoesNeedAttention ();

	}

	private void Awake()
	{
		alertWindow = AlertWindow.Instance ();
		LeaderboardPrefab = Resources.Load<LeaderBoard> ("LeaderBoard");
		CanvasInstance = GameObject.Find ("Canvas");

		// The subscriptions are queued on the dispatcher and take effect only when it runs the
		// action, not at once inside Awake.
		UnityThreadHelper.Dispatcher.Dispatch (() => {
			subscribeToNotificationWithSelector (OKConstants.NotificationType.QuickPlayResult, QuickPlay);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.ProfileChanged, ProfileChanged);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.LeaderboardDataReceived, LeaderboardDataReceived);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.InviteTableReceived, InviteReceived);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.JoinedRoom, JoinedRoom);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.JoinedTable, JoinedTable);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.QuickPlayError, HideOverlay);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.SevenDaysBonusRecieved, SevenDaysBonusRecieved);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.LeaderboardError, LeaderboardError);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.FriendCenterClosed, CheckFBRedirect);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.IAPurchase, HandleIAPForCampaign);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.CruseBroken,CruseBroken);

			// ShopDataReady is needed only while the shop is still loading. Otherwise the campaign
			// check at the end of Awake already set the offer button.
			if (!ShopManager.Instance.isDataLoaded) {
				subscribeToNotificationWithSelector (OKConstants.NotificationType.ShopDataReady, HandleShopData);
			}
			subscribeToNotificationWithSelector (OKConstants.NotificationType.CruseJugDataRecieved, CruseDataRecieved);
			subscribeToNotificationWithSelector (OKConstants.NotificationType.CruseJugDataReady, CruseDataReady);
			// Where a push notification sends the player (LaunchManager.HandleRemoteNotification).
			subscribeToNotificationWithSelector (OKConstants.NotificationType.DisplayLeaderboard, n => GotoLeaderboard ());
			subscribeToNotificationWithSelector (OKConstants.NotificationType.DisplayShop, n => ShowShop ());
			subscribeToNotificationWithSelector (OKConstants.NotificationType.DisplayFriends, n => ShowFriends ());
			subscribeToNotificationWithSelector (OKConstants.NotificationType.DisplayProfile, DisplayProfile);
	});

		SettingsPopup.FBClicked = GuestRegisterWithFacebook;
		SettingsPopup.LogoutClicked = Logout;

		ActiveUserCountText.text = LaunchManager.Instance.TotalUserCount.FormatTR() + " aktif oyuncu";
		// The count text is always filled in, but it is visible only when LaunchManager.ShowCount
		// is true.
		ActiveUserCount.SetActive (LaunchManager.Instance.ShowCount);
		SpecialOfferButton.gameObject.SetActive (ShopManager.Instance.GetCampaign () != null);
	}

	private void CruseDataReady(Notification notification){
		CruseJugData data = (CruseJugData)notification.Data;

		// Reuses the first PotJugCruse-tagged panel or creates one. Either way it goes one index
		// before DBPopup so the daily bonus popup draws above it.
		GameObject[] cruseElements = GameObject.FindGameObjectsWithTag ("PotJugCruse");
		if (cruseElements.Length > 0) {
			GameObject panel = cruseElements.First ();
			panel.GetComponent<JugCruseInfoPanel> ().SetData (data.Cruse);

			panel.GetComponent<RectTransform> ().SetSiblingIndex (DBPopup.GetComponent<RectTransform> ().GetSiblingIndex ()-1);
		} else {
			JugCruseInfoPanel prefab = Instantiate<JugCruseInfoPanel> (Resources.Load<JugCruseInfoPanel> ("JugCruseInfoPanel"));
			prefab.transform.SetParent (GameObject.Find("Canvas").transform, false);
			prefab.SetData (data.Cruse);

			prefab.GetComponent<RectTransform> ().SetSiblingIndex (DBPopup.GetComponent<RectTransform> ().GetSiblingIndex ()-1);
		}

		if (data.Cruse.Profile != null) {

			GameObject[] notifications = GameObject.FindGameObjectsWithTag ("Notification");
			// The cruse notice is rebuilt when no Notification-tagged object exists, or when the
			// profile id or LastPotCount differs from CruseJugManager's stored data. For example,
			// a LastPotCount of 5 against a stored 4 replaces the existing notices.
			if (notifications.Length == 0
				|| data.Cruse.Profile.Id != CruseJugManager.Instance.GetData ().Cruse.Profile.Id
				|| data.Cruse.LastPotCount != CruseJugManager.Instance.GetData ().Cruse.LastPotCount) {

				for (int i = 0; i < notifications.Length; i++) {
					Destroy (notifications [i]);
				}

				PotJugPanel prefabPotJugCruse = Instantiate<PotJugPanel> (Resources.Load<PotJugPanel> ("PotJugPanel"));	
				prefabPotJugCruse.transform.SetParent (GameObject.Find ("Canvas").transform, false);
				prefabPotJugCruse.SetData (data.Cruse.Profile, OKConstants.JackPotType.CRUSE, PotJugPanel.SnapType.SNAP_TO_BOTTOM_RIGHT);

				// Placed at DBPopup's own index, which pushes DBPopup up one slot, so the popup
				// still draws on top.
				prefabPotJugCruse.GetComponent<RectTransform> ().SetSiblingIndex (DBPopup.GetComponent<RectTransform> ().GetSiblingIndex ());
					
			}


		}

	}

	private void CruseBroken(Notification notification) {

		// Unlike CruseDataReady, this always clears every Notification-tagged object and shows a
		// new cruse panel.
		CruseData data = (CruseData)notification.Data;

		GameObject[] notifications = GameObject.FindGameObjectsWithTag ("Notification");
		for (int i = 0; i < notifications.Length; i++) {
			Destroy (notifications [i]);
		}

		PotJugPanel prefabPotJugCruse = Instantiate<PotJugPanel> (Resources.Load<PotJugPanel> ("PotJugPanel"));	
		prefabPotJugCruse.transform.SetParent (GameObject.Find ("Canvas").transform, false);
		prefabPotJugCruse.SetData (data.Profile, OKConstants.JackPotType.CRUSE, PotJugPanel.SnapType.SNAP_TO_BOTTOM_RIGHT);

		prefabPotJugCruse.GetComponent<RectTransform> ().SetSiblingIndex (DBPopup.GetComponent<RectTransform> ().GetSiblingIndex ()-1);
	}

	private void DisplayProfile(Notification notification){
		ProfilPanel panel = Instantiate<ProfilPanel> (Resources.Load<ProfilPanel> ("ProfilPanel"), CanvasInstance.transform, false);
		// With no id in the notification, the player's own profile is shown.
		panel.SetData ((string)notification.Data ?? ProfileViewModel.Instance.MyProfile.Id);
	}

	private void CruseDataRecieved(Notification notification){
	}

	void HandleIAPForCampaign(Notification n)
	{
		PurchaseData purchase = (PurchaseData)n.Data;
		// Only campaign purchases are handled here: the campaign is dropped, the offer button is
		// hidden and an open offer panel is closed.
		if (purchase.Type == OKConstants.SectionType.Campaign) {
		
			ShopManager.Instance.RemoveCampaign ();
			SpecialOfferButton.gameObject.SetActive (false);

			if (offerPanel != null && offerPanel.gameObject.activeInHierarchy) {
				offerPanel.Close ();
				offerPanel = null;
			}

			Campaign campaign = purchase.Campaign;
			if (campaign.Contents != null && campaign.Contents.Count > 0) {
				for (int i = 0; i < campaign.Contents.Count; i++) {
					CampaignProduct cp = campaign.Contents[i];
					// Only the first VIP reward matters; break keeps it to one VIP panel per
					// purchase.
					if (cp.CampaignRewardType == OKConstants.PotRewardType.VIP) {
						VIPEnabledPanel prefab = Instantiate<VIPEnabledPanel> (Resources.Load<VIPEnabledPanel> ("VIPEnabledPanel"));
						prefab.transform.SetParent (FindObjectOfType<Canvas> ().transform, false);
						prefab.SetData (0L, "TEBRİKLER, VIP ÜYELİĞİN BAŞLAMIŞTIR!");
						break;
					}
				}
			}
		}
	}

	void HandleShopData (Notification n)
	{
		// Only ever turns the button on, never off.
		if (ShopManager.Instance.GetCampaign () != null) {
			SpecialOfferButton.gameObject.SetActive (true);
		}
	}

	public void ShowSpecialOffer(){
		// The reference is kept so HandleIAPForCampaign can close the panel after a campaign
		// purchase.
		offerPanel = Instantiate<SpecialOfferPanel>(Resources.Load<SpecialOfferPanel>("SpecialOfferPanel"), CanvasInstance.transform, false);
	}

	void SevenDaysBonusRecieved(Notification notification){

		SevenDayData SDmodel = (SevenDayData)notification.Data;

		// Each reward's IndexNo is set to its list position before the data is stored on the
		// profile.
		for (int i = 0; i < SDmodel.states_data.state_rewards.Count; i++) {
			SDmodel.states_data.state_rewards [i].IndexNo = i;
		}

		ProfileViewModel.Instance.MyProfile.SevenDayData = SDmodel;


		// The popup opens only when can_claim is true; otherwise the data is just stored.
		if(SDmodel.can_claim) {
			SevenDayManager.Instance.Popup.Show(SDmodel);
		}
	}

    void CheckFBRedirect(Notification n) {
        // Data must carry a boxed bool; any other value makes the cast throw.
        bool isRedirectToFB = (bool)n.Data;
        if(isRedirectToFB) {
            GuestRegisterWithFacebook();
        }
    }

	void LeaderboardDataReceived(Notification n) {
		LeaderboardData data = (LeaderboardData)n.Data;
		// The cached prefab is instantiated under the canvas and given the Facebook callback, and
		// then the overlay raised by GotoLeaderboard is hidden.
		LeaderBoard panelInstance = (LeaderBoard)GameObject.Instantiate (LeaderboardPrefab, CanvasInstance.transform, false);
		panelInstance.GetComponent<LeaderBoard>().SetData(data);
		panelInstance.GetComponent<LeaderBoard> ().GuestRegisterWithFacebook = GuestRegisterWithFacebook;
		hideOverylay ();
	}

	void ProfileChanged(Notification n) {
        if(this.isSocketDisconnected) {
            this.isSocketDisconnected = false;
            this.hideConnectionAlert();
        }

		// Runs on every profile change, whatever the socket flag is.
		WSAPI.Instance.Get7DayState ();
	}

    void CloseApplication() {
        Application.Quit();
    }

	// Update is called once per frame
	private void Update ()
	{
        base.Update();

		if (SpecialOfferButton.gameObject.activeInHierarchy) {
			// The campaign is looked up lazily and cached until it expires. The discount label is
			// filled only while it is still empty.
			if (Campaign == null) {
				Campaign = ShopManager.Instance.GetCampaign ();
			}

			if (Campaign != null) {

				if (DiscountText.text == string.Empty) {
					DiscountText.text = "%" + Campaign.Discount;
				}

				// Whole seconds left until Campaign.EndsAt, a Unix timestamp in seconds, measured
				// against the device clock in UTC.
				double diff = Campaign.EndsAt - Math.Floor ((DateTime.UtcNow - EPOCH_DATE).TotalSeconds);
				// Shows whole days, then whole hours, then mm:ss. For example, 90000 seconds shows
				// "1 GÜN" and 3725 seconds shows "1 SAAT".
				if (diff > 0) {

					int days = (int)(diff/86400);
					if(days > 0){
						RemainingText.text = days + " GÜN";
					}else{
						int hours = (int)(diff/3600);
						if (hours > 0) {
							RemainingText.text = hours + " SAAT";
						}else{
							// %= overwrites diff with the remainder inside the hour before secs
							// reads it. For example, 125 gives 2 and 5, shown as "02:05".
							double mins = Math.Floor((diff %= 3600) / 60);
							double secs = Math.Floor(diff % 60);
							RemainingText.text = mins.ToString ("00") + ":" + secs.ToString ("00");
						}
					}
						
				} else {
					// Once the offer has expired the button is hidden and the cache is cleared, so
					// this block stops running.
					SpecialOfferButton.gameObject.SetActive (false);
					Campaign = null;
				}
			}
			
		}

        // The quit confirmation appears only while the scene manager reports the scene as active.
        if(Input.GetKeyDown(KeyCode.Escape) && Singleton<SceneManager>.Instance.IsSceneActive) {
            alertWindow.ShowAlertYesNo("OYUNU KAPAT", "Oyundan çıkmak istediğine emin misin?", CloseApplication, null);
        }
	}

	void QuickPlay(Notification n) {
        GameAnalyticsManager.Instance.TrackDesignEvent("Funnel:FirstSession:JoinTable");

		Table table = (Table)n.Data;
			SceneManager.Instance.SetParam(typeof(GameSceneController), "table_id", table.Id);

		// Stays -1 when none of the four seats IsMe; it is passed on to the game scene anyway.
		int seatID = -1;
		if (table.TableSeats.Seat0.IsMe ()) {
			seatID = 0;
		} else if (table.TableSeats.Seat1.IsMe ()) {
			seatID = 1;
		} else if (table.TableSeats.Seat2.IsMe ()) {
			seatID = 2;
		} else if (table.TableSeats.Seat3.IsMe ()) {
			seatID = 3;
		}

		SceneManager.Instance.SetParam(typeof(GameSceneController), "seat", seatID);
		SceneManager.Instance.SetParam(typeof(GameSceneController), "table", table);
		SceneManager.Instance.GotoGameScene();

	}

	// *********
	// Facebook connect related methods
	// *********

	private void GuestRegisterWithFacebook() {

		// Hides settings and raises the overlay. Both callbacks below end up hiding the overlay.
		SettingsPopup.Hide ();

		showOverlay ();
		RegisterLoginManager.Instance.CanGuestTransformToFacebook (UserAlreadyExit, GuestToFBEnded);
	}

	private void GuestToFBEnded() {
		hideOverylay ();
	}

	private void UserAlreadyExit(string cr1, string cr2)  {
        
		// Both credentials present means the account already exists, so the player must confirm
		// before the guest progress is given up. OK and Cancel both hide the overlay.
		if (cr1 != null && cr2 != null) {
			alertWindow.ShowAlertOkCancel ("Facebook İle Bağlan", "Bu hesap mevcut bir OkeyKolik kullanıcısına ait. \nDevam edersen misafir olarak oynadığın oyunlar kaybolacak!\nDevam Et?", delegate {
				hideOverylay();
				LoginWithFacebook(cr1, cr2);
			},delegate {
				hideOverylay();
			});
		} else {
			hideOverylay ();
		}
	}


	private void LeaderboardError(Notification n) {
		Singleton<InfoMessageManager>.Instance.DisplayInfoMessage("Lig yeniden oluşturuluyor, lütfen daha sonra tekrar deneyin.", OKConstants.InfoMessageType.InGameWarning, null);
		hideOverylay ();
	}

    private void HideOverlay(Notification n){
        hideOverylay();
    }

	private void LoginWithFacebook(string cr1, string cr2) {
		Singleton<UserManager>.Instance.Credentials = new Credentials {
			LoginType = OKConstants.LoginType.Facebook,
			Credential1 = cr1,
			Credential2 = cr2
		};

		// The disconnect is marked manual before the socket is dropped, and login then starts with
		// the Facebook credentials just stored.
		Singleton<WSAPI>.Instance.isDisconnectManual = true;
		Singleton<WSAPI>.Instance.DisconnectFromSocket ();

		Singleton<RegisterLoginManager>.Instance.StartLoginProcess ();
	}

	private void Logout() {
		FacebookManager.Instance.LogoutFacebook ();
		// Clears local state in order: Facebook session, all PlayerPrefs, socket, credentials. It
		// then moves to the register scene and announces LoggedOut.
		PlayerPrefs.DeleteAll ();

		Singleton<WSAPI>.Instance.DisconnectFromSocket ();

		Singleton<UserManager>.Instance.Credentials = null;

		Singleton<SceneManager>.Instance.GotoRegisterScene ();

		NotificationCenter.Instance.PostNotification (this, OKConstants.NotificationType.LoggedOut);
	}

	void InviteReceived(Notification notification){
		tableInvitation = (TableInvitation)notification.Data;

		// Yes only joins the room; the JoinedRoom notification then joins the invited table.
		alertWindow.ShowAlertYesNo ("DAVET", tableInvitation.Sender.Name.ToUpperTR() + " seni " + tableInvitation.Bet.FormatTR() + " altın girişli bir oyuna davet ediyor. \n Oynamak ister misin?", delegate {
			WSAPI.Instance.JoinRoom(tableInvitation.Sender.GameState.RoomId);
		}, null);
	}

	void JoinedRoom(Notification notification) {
		WSAPI.Instance.JoinTable(tableInvitation.Sender.GameState.TableId);
	}

	void JoinedTable(Notification notification){
        GameAnalyticsManager.Instance.TrackDesignEvent("Funnel:FirstSession:JoinTable");

		Table table = (Table)notification.Data;
		SceneManager.Instance.SetParam(typeof(GameSceneController), "table", table);
		SceneManager.Instance.GotoGameScene();
	}

	public void SelectRoom(){
		AudioManager.Instance.PlaySound (OKConstants.AudioType.UIButton);
		showOverlay ();
		SceneManager.Instance.GotoRoomsScene ();

        GameAnalyticsManager.Instance.TrackDesignEvent("ButtonClick:Main:SelectRoom");
	}

	public void QuickPlay(){
		AudioManager.Instance.PlaySound (OKConstants.AudioType.UIButton);
		// With fewer coins than MinBet, the shop is offered instead; no overlay is shown and no
		// request is sent.
		if (ProfileViewModel.Instance.MyProfile.Coin < ConfigManager.Instance.MinBet) {
			AlertWindow.Instance ().ShowCustomAlertWithOneButtonAndCancel ("YETERSİZ ALTIN", "Bu işlem için yeterli altının yok. Satın almak ister misin?", "SATIN AL", ShowShop,null);
			return;
		}
		// The overlay stays up until QuickPlayResult changes the scene or QuickPlayError hides it.
		showOverlay ();
		WSAPI.Instance.QuickPlay();

        GameAnalyticsManager.Instance.TrackDesignEvent("ButtonClick:Main:QuickPlay");
	}

	public void CreateTable(){
	}

	public void ShowShop(){
		Instantiate<ShopPanel>(Resources.Load<ShopPanel>("ShopPanel"), GameObject.Find("Canvas").transform, false);
	}

	public void ShowSettings(){
		AudioManager.Instance.PlaySound (OKConstants.AudioType.UIButton);
		SettingsPopup.Show ();
	}

	public void GotoLeaderboard() {
		showOverlay ();
		WSAPI.Instance.GetLeaderboard();
	}

    public void ShowFriends() {
        // Opening the friends center clears the badge that FriendsNeedAttention set.
        FriendCenterNotification.gameObject.SetActive(false);

        friendsCenter = GameObject.Instantiate<FriendsCenter>(Resources.Load<FriendsCenter>("FriendsCenter"));
        friendsCenter.transform.SetParent(canvas.transform, false);
	}

	public void ShowCommunity() {
		AudioManager.Instance.PlaySound (OKConstants.AudioType.UIButton);
		Instantiate<CommunityList>(Resources.Load<CommunityList>("CommunityList"), GameObject.Find("Canvas").transform, false);
	}
		
	public void GetDailyBonus(){
		WSAPI.Instance.GetDailyBonus ();
	}
}
