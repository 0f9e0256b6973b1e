/*
 * Runs the in-game table scene of a four-seat tile game. Start wires drop and drag callbacks on
 * the UI panels, then creates a GameManager whose delegates (join, seat, turn, play, game end,
 * chat, gifts, items) route server events into the handlers here. Most handlers rebuild the view
 * from the GameViewModel they receive by calling SetPlayers, SetSeatMap and SetSides in that
 * order, because each step reads what the previous one set on the seat panels. A card drag shares
 * state across methods: draggedCard, its start position and parent, cardOrigin and droppedZone are
 * set when the drag starts, kept while a server reply is pending, and cleared by OnCardDropped,
 * OnCardDropFailed or game end. canDrag, the deck lock and Middle.CanDrag form one drag gate that
 * OnCardMoveComplete reopens. LockGame and UnlockGame move LockPanel to the top or bottom of its
 * siblings while a request is in flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Helpers;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Model;
using EvleTra;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameSceneController : SceneController {
    /// <summary>
    /// Created in Start; every server-side game event reaches this controller through the delegates
    /// assigned on it there.
    /// </summary>
    private GameManager gm;
    /// <summary>
    /// Created as a ScriptableObject in Start and parented to the canvas; OnDestroy detaches and
    /// destroys it.
    /// </summary>
    private GameOverAnimationManager goam;

    public InGameBurgerMenu Menu;
    public UIChat ChatUI;
    public GameObject LockPanel;

    public Image HeaderLine;

    /// <summary>
    /// Each of these gets OnCardDropFailed in Start, so a card released over them is returned
    /// instead of left where it was dropped.
    /// </summary>
    public InvalidDropHandler Background;
    public InvalidDropHandler TopPanel;
    public InvalidDropHandler GamePanel;
    public InvalidDropHandler BottomPanel;

    /// <summary>
    /// Seat panels: SetPlayers fills North with seat 0, West with 1, South with 2 and East with 3.
    /// Me takes seat 2 in South's place while the local player is seated.
    /// </summary>
    public PlayerGamePanel North;
    public PlayerGamePanel East;
    public PlayerGamePanel West;
    public PlayerGamePanel South;
    public PlayerGamePanel Me;

    /// <summary>
    /// Discard piles between neighbouring seats; ResetSides links them to the seat panels as each
    /// panel's Next (throw) and Prev (draw) pile.
    /// </summary>
    public SidePanel NorthEast;
    public SidePanel SouthEast;
    public SidePanel SouthWest;
    public SidePanel NorthWest;
    public ChatBalloon ChatBalloonInstance;
    public Canvas CanvasInstance;
    public Image SendingGift;

    public TableGamePanel Middle;
    public Deck Deck;

    public OrderPanel OrderSerial;
    public OrderPanel OrderDouble;
    public Button GoDoubleButton;
    public GameStartingPanel GameStartingPopup;

    public GameEndPanel GameOverPopup;

    public HintsPanel GoDoubleHint;
    public HintsPanel DisplayThrownCardsHint;
    public HintsPanel PotNotAvailableHint;

    public LastPot LastPotBreaker;

    /// <summary>
    /// Stored in OnGameEnded and read in OnGameEndClosed to decide whether the cruse animation
    /// plays.
    /// </summary>
    private GameOverData GameEndData;
    /// <summary>
    /// Drag gate: false from the start of a drag until OnCardMoveComplete or a rebuild sets it back
    /// to true.
    /// </summary>
    private bool canDrag = true;

    /// <summary>
    /// Seat index to panel, rebuilt by SetSeatMap. Only filled seats are keys, so indexer lookups
    /// elsewhere expect the seat to be occupied.
    /// </summary>
    private Dictionary<int, PlayerGamePanel> seatMap;
    /// <summary>
    /// Player id to panel. Only SetSeatMap assigns it, so handlers that read it rely on a join or
    /// seat event having run first.
    /// </summary>
    private Dictionary<string, PlayerGamePanel> idMap;

    /// <summary>
    /// The card being dragged, with its world position and parent at drag start; OnCardDropFailed
    /// uses these to put a card back.
    /// </summary>
    private CardPanel draggedCard;
    private Vector2 draggedCardOrigin;
    private Transform draggedCardParent;

    /// <summary>
    /// Zone a card was dropped on and validated locally, kept until the server confirms;
    /// OnTurnChanged or OnMePlayed finishes that drop.
    /// </summary>
    private IDropRuleValidator droppedZone;

    /// <summary>
    /// Where the current drag began (Side, Middle or Deck). It selects the drop rules and how a
    /// failed drop is undone.
    /// </summary>
    private OKConstants.CardOrigin cardOrigin;
    private OKConstants.DropZone dropZone;

    private AlertWindow alertWindow;
    /// <summary>
    /// Tracks whether the deck layout (GamePanel raised, Middle shifted) is applied, so SetPlayers
    /// applies and undoes the shift only once each way.
    /// </summary>
    private OKConstants.GamePanelState gamePanelState;

    /// <summary>
    /// Friends panel created on the first invite click; while it exists, later clicks do nothing.
    /// </summary>
    private FacebookFriends fbf;

    /// <summary>
    /// Unity reports the Android back button as Escape, so that key toggles the burger menu, but
    /// only while the scene is active.
    /// </summary>
    private void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (SceneManager.Instance.IsSceneActive) {
                Menu.ShowOrHide();
            }
        }
    }

    /// <summary>
    /// A stored ChatStatus of 0 suppresses balloons. A missing key counts as enabled, so new
    /// installs see chat.
    /// </summary>
    private void TableChatMsgReceived(ChatMsg message) {
        if (PlayerPrefs.HasKey("ChatStatus") && PlayerPrefs.GetInt("ChatStatus") == 0) {
            return;
        }        
        ShowChatBalloon(message);
    }

    /// <summary>
    /// Applies the same ChatStatus check as TableChatMsgReceived before showing the balloon.
    /// </summary>
    private void TableChatMsgSended(ChatMsg message) {
        if (PlayerPrefs.HasKey("ChatStatus") && PlayerPrefs.GetInt("ChatStatus") == 0) {
            return;
        }
        ShowChatBalloon(message);
    }

    /// <summary>
    /// Places a chat balloon at the sender's seat and picks its direction. East opens left, North
    /// opens down, West and South use the default. An unknown sender or no view model opens left
    /// and down from the default point near the top-right corner, (Screen.width - 30, Screen.height
    /// - 50). Example: a message from EastPlayer's id moves the balloon to East's position and
    /// calls ToLeft.
    /// </summary>
    private void ShowChatBalloon(ChatMsg message) {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ChatMessage);
        var point = new Vector2(Screen.width - 30, Screen.height - 50);
        bool renderLeft = false;
        bool renderDown = false;
        bool dontFindSeat = false;
        GameViewModel gvm = gm.GetViewModel();

        if (gvm != null) {
            if (gvm.EastPlayer != null && message.Profile.Id == gvm.EastPlayer.Id) {
                point = East.transform.position;
                renderLeft = true;
            } else if (gvm.NorthPlayer != null && message.Profile.Id == gvm.NorthPlayer.Id) {
                point = North.transform.position;
                renderDown = true;
            } else if (gvm.WestPlayer != null && message.Profile.Id == gvm.WestPlayer.Id) {
                point = West.transform.position;
            } else if (gvm.SouthPlayer != null && message.Profile.Id == gvm.SouthPlayer.Id) {
                point = South.transform.position;
            } else {
                dontFindSeat = true;
            }
        }

        if (gvm == null) {
            dontFindSeat = true;
        }

        // Instantiated under the canvas without keeping its world position, then moved to the
        // chosen point; the fixed sibling index sets its draw order among canvas children.
        var balloon = Instantiate(ChatBalloonInstance, CanvasInstance.transform, false);
        balloon.transform.position = point;
        balloon.transform.SetSiblingIndex(5);

        balloon.SetMessage(message);
        if (renderLeft) {
            balloon.ToLeft();
        } else if (renderDown) {
            balloon.ToDown();
        } else if (dontFindSeat) {
            balloon.ToLeftAndDown();
        }

    }

    /// <summary>
    /// Seat 4 opens the local player's own profile panel (the VIP prefab when MyProfile.isVip) and
    /// returns. Seats 0 to 3 map to North, West, South, East, matching SetPlayers. For an empty or
    /// unknown seat, receiverId stays the local player's id.
    /// </summary>
    public void ShowGiftList(int seat) {
        if (seat == 4) {
            var prefabName = "ProfilPanel";
            if (ProfileViewModel.Instance.MyProfile.isVip) {
                prefabName = "ProfilPanelVip";
            }
            var profilPanel = Instantiate(Resources.Load<ProfilPanel>(prefabName), GameObject.Find("Canvas").transform, false);
            profilPanel.SetData(ProfileViewModel.Instance.MyProfile.Id);
            return;
        }
        var giftlist = Instantiate(Resources.Load<GiftList>("GiftList"), GameObject.Find("Canvas").transform, false);
        String receiverId = ProfileViewModel.Instance.MyProfile.Id;
        GameViewModel gvm = gm.GetViewModel();
        if (seat == 0 && gvm.NorthPlayer != null) {
            receiverId = gvm.NorthPlayer.Id;
        } else if (seat == 1 && gvm.WestPlayer != null) {
            receiverId = gvm.WestPlayer.Id;
        } else if (seat == 2 && gvm.SouthPlayer != null) {
            receiverId = gvm.SouthPlayer.Id;
        } else if (seat == 3 && gvm.EastPlayer != null) {
            receiverId = gvm.EastPlayer.Id;
        }
        giftlist.SetReceiverId(receiverId);
    }

    /// <summary>
    /// Adapt the notification-handler signature to the base class overlay methods.
    /// </summary>
    void ShowOverlay(Notification n) {
        showOverlay();
    }

    void HideOverlay(Notification n) {
        hideOverylay();
    }
    /// <summary>
    /// The order of steps matters. Drop handlers are wired before any card exists, and scene params
    /// are read and then removed. The gm delegates are assigned before gm.Initialize, so they are
    /// in place when it runs, while the sit-error and jug delegates are assigned after it.
    /// </summary>
    private void Start () {
        base.Start();
        subscribeToNotificationWithSelector(OKConstants.NotificationType.ShowOverlay, ShowOverlay);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.HideOverlay, HideOverlay);

        Menu.gameObject.SetActive(true);

        // Keeps the screen awake during play and disables multi-touch, so only one pointer can
        // drive a card drag.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.multiTouchEnabled = false;

        seatMap = new Dictionary<int, PlayerGamePanel>();

        // Releasing a card over the background, header, game area, bottom bar, menu or any gift
        // panel counts as a failed drop.
        Background.OnCardDropFailed = OnCardDropFailed;
        TopPanel.OnCardDropFailed = OnCardDropFailed;
        GamePanel.OnCardDropFailed = OnCardDropFailed;
        BottomPanel.OnCardDropFailed = OnCardDropFailed;
        Menu.GetComponent<InvalidDropHandler>().OnCardDropFailed = OnCardDropFailed;
        North.GiftPanel.GetComponent<InvalidDropHandler>().OnCardDropFailed = OnCardDropFailed;
        West.GiftPanel.GetComponent<InvalidDropHandler>().OnCardDropFailed = OnCardDropFailed;
        South.GiftPanel.GetComponent<InvalidDropHandler>().OnCardDropFailed = OnCardDropFailed;
        East.GiftPanel.GetComponent<InvalidDropHandler>().OnCardDropFailed = OnCardDropFailed;
        Me.GiftPanel.GetComponent<InvalidDropHandler>().OnCardDropFailed = OnCardDropFailed;

        // Each side pile reports drops, drag starts from the pile (which may be refused when the
        // gate is closed) and failed drops back here.
        NorthWest.InitializeUIActions(OnCardDropped, OnCardDraggedFromSide, OnCardDropFailed);
        SouthWest.InitializeUIActions(OnCardDropped, OnCardDraggedFromSide, OnCardDropFailed);
        SouthEast.InitializeUIActions(OnCardDropped, OnCardDraggedFromSide, OnCardDropFailed);
        NorthEast.InitializeUIActions(OnCardDropped, OnCardDraggedFromSide, OnCardDropFailed);

        // Middle and Deck stay hidden until SetSeatMap and SetPlayers decide they are needed.
        Middle.gameObject.SetActive(false);
        Deck.gameObject.SetActive(false);
        GameOverPopup.gameObject.SetActive(false);

        gamePanelState = OKConstants.GamePanelState.SouthShown;

        // Resets GamePanel's bottom offset and Middle's y to 0, the layout that matches the
        // SouthShown state set just above.
        RectTransform gt = GamePanel.GetComponent<RectTransform>();
        RectTransform m = Middle.GetComponent<RectTransform>();

        gt.offsetMin = new Vector2(gt.offsetMin.x, 0);

        m.anchoredPosition = new Vector3(m.anchoredPosition.x, 0);
        GoDoubleButton.gameObject.SetActive(false);

        GameOverPopup.Closed = OnGameEndClosed;

        // "seat" is optional and defaults to -1. "table" is required; a missing key or wrong type
        // throws here.
        var par = SceneManager.Instance.GetParams(this);

        var seat = par.ContainsKey("seat") ? (int)par["seat"] : -1;
        var table = (Table)par["table"];

        // VIP tables show the VIP background, motifs and line instead of the plain header line.
        VIPBgTable.SetActive(table.IsVip);
        VIPTableMotifs.SetActive(table.IsVip);
        VIPLine.gameObject.SetActive(table.IsVip);
        HeaderLine.gameObject.SetActive(!table.IsVip);

        // Params are removed after reading so a later scene load does not reuse them.
        SceneManager.Instance.RemoveParams(this);

        // The jug and cruse values arrive later through this notification, after the request made
        // at the end of Start.
        subscribeToNotificationWithSelector(OKConstants.NotificationType.CruseJugDataReady, CruseJugDataReady);
        goam = ScriptableObject.CreateInstance<GameOverAnimationManager>();
        goam.Parent = CanvasInstance.transform;

        gm = ScriptableObject.CreateInstance<GameManager>();
        gm.TableJoined = OnTableJoin;
        gm.TableSat = OnPlayerSeated;
        gm.TableStood = OnPlayerStand;
        gm.IStood = OnMeStand;
        gm.GameStarting = OnGameStarting;
        gm.GameStarted = OnGameStarted;
        gm.TurnChanged = OnTurnChanged;
        gm.TurnTimedOut = OnTurnTimedout;
        gm.IPlayed = OnMePlayed;
        gm.PlayerPlayed = OnPlayerPlayed;
        gm.GoingDouble = OnPlayerGoDouble;
        gm.GameEnded = OnGameEnded;
        gm.PlayError = OnPlayError;
        gm.TableReset = OnTableReset;
        gm.OwnerChanged = OnOwnerChanged;
        gm.SocketStateChanged = OnSocketStateChanged;
        gm.ReconnectedTable = OnTableReconnected;
        gm.EmojiSent = OnEmojiSent;
        gm.SendedTableChatMsg = TableChatMsgSended;
        gm.ReceivedTableChatMsg = TableChatMsgReceived;
        gm.GiftReceived = OnGiftReceived;
        gm.ChangedProfile = OnProfileChanged;
        gm.ChangedItem = OnItemChanged;
        gm.SelectedItem = OnItemSelected;
        gm.OnPlayerJoinedTable = OnPlayerJoinedTable;
        gm.OnPlayerLeftTable = OnPlayerLeftTable;
        // Starts the manager for this table and seat; -1 means no seat was requested.
        gm.Initialize(table, seat);

        gm.TableSitError = OnTableSitError;
        gm.TableSitVIPError = OnTableSitVIPError;
        gm.OnJugBroken = OnJugBroken;

        Menu.LeaveTableClicked = ShowLeaveAlert;
        Menu.StandTableClicked = ShowStandAlert;

        alertWindow = AlertWindow.Instance();

        // Exposes this controller statically only after every field above is set up.
        instance = this;
        CruseJugManager.Instance.GetCruseJugData();
    }

    /// <summary>
    /// Jug data is used unconditionally, while Cruse is optional; a null cruse leaves its panel
    /// unchanged.
    /// </summary>
    private void CruseJugDataReady(Notification notification) {
        CruseJugData cruseJugData = (CruseJugData)notification.Data;
        Jug.SetData(cruseJugData.Jug.Value, cruseJugData.Jug.RoomName);
        if (cruseJugData.Cruse != null) {
            Cruse.SetData(cruseJugData.Cruse.Value, string.Empty);
        }
    }

    /// <summary>
    /// Refreshes the chat's view model before logging, so the log entry is built against the
    /// current table.
    /// </summary>
    private void OnPlayerJoinedTable(Profile profile) {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.NewPlayerJoin);
        ChatUI.SetViewModel(gm.GetViewModel());
        ChatUI.CreateJoinTableLog(profile);
    }

    private void OnPlayerLeftTable(Profile profile) {
        ChatUI.SetViewModel(gm.GetViewModel());
        ChatUI.CreateLeftTableLog(profile);
    }

    /// <summary>
    /// A profile change redraws the hand, middle and all four piles so their card visuals update.
    /// </summary>
    private void OnProfileChanged() {
        Deck.UpdateUI();
        Middle.UpdateUI();
        NorthWest.UpdateUI();
        SouthWest.UpdateUI();
        SouthEast.UpdateUI();
        NorthEast.UpdateUI();
    }

    /// <summary>
    /// Shows a newly selected item on the local player's gift panel only when the item is
    /// presentable and the player has a panel in idMap.
    /// </summary>
    private void OnItemSelected(Item item) {
        if (idMap.ContainsKey(ProfileViewModel.Instance.MyProfile.Id)) {
            PlayerGamePanel panel = idMap[ProfileViewModel.Instance.MyProfile.Id];
            if (item.IsPresentable) {
                panel.GiftPanel.SetItem(item);
            }
        }
    }

    /// <summary>
    /// Same as OnItemSelected for any user at the table, with a sound; users without a panel are
    /// ignored.
    /// </summary>
    private void OnItemChanged(ItemChangedData itemChangedData) {
        string profileId = itemChangedData.UserId;
        Item item = itemChangedData.Item;
        if (idMap.ContainsKey(profileId)) {
            PlayerGamePanel panel = idMap[profileId];
            if (item.IsPresentable) {
                AudioManager.Instance.PlaySound(OKConstants.AudioType.WearItem);
                panel.GiftPanel.SetItem(item);
            }
        }
    }

    /// <summary>
    /// Logs the gift in chat, shows a presentable item on the receiver's panel and animates a
    /// flying gift image. The image scales from 0 to 1 in 0.3 s. After a 0.3 s delay it moves for
    /// 0.8 s and shrinks back to 0 over 1 s, then is destroyed. Without a receiver panel it flies
    /// to a point at 60% of screen width, 70% of the deck's height above the deck.
    /// </summary>
    private void OnGiftReceived(ReceivedGiftData giftData) {
        var sender = giftData.Sender;
        var receiverId = giftData.ToId;
        var item = giftData.Item;
        AudioManager.Instance.PlaySound(OKConstants.AudioType.GiftRecieve);
        Profile profileFrom = giftData.Sender;
        Profile profileTo = gm.GetViewModel().GetProfileById(receiverId);
        ChatUI.CreateGiftLog(profileFrom, profileTo, item);
        PlayerGamePanel receiverPanel = null;
        if (idMap.ContainsKey(receiverId)) {
            receiverPanel = idMap[receiverId];
            if (item.IsPresentable) {
                receiverPanel.GiftPanel.SetItem(item);
            }
        }
        GameObject parent = (receiverPanel == null) ? Deck.gameObject : receiverPanel.gameObject;
        PlayerGamePanel senderPanel = idMap.ContainsKey(sender.Id) ? idMap[sender.Id] : null;
        Image giftImage =
            Instantiate(SendingGift, CanvasInstance.transform, false);
        giftImage.sprite = AssetBundleManager.Instance.GetSprite("item_" + item.Id);
        giftImage.SetNativeSize();
        giftImage.transform.localScale = new Vector2(0, 0);

        giftImage.transform.SetSiblingIndex(4);

        // A sender with no panel (not seated) starts the gift from the top-right corner,
        // (Screen.width - 50, Screen.height - 50).
        giftImage.transform.position = senderPanel != null ? senderPanel.transform.position : new Vector3(Screen.width - 50, Screen.height - 50, 0);

        LeanTween.move(giftImage.gameObject,
            receiverPanel == null ? new Vector3(Screen.width * .6f, Deck.transform.position.y + Deck.gameObject.GetHeight() * .7f, 0) : receiverPanel.transform.position, .8f)
            .setEase(LeanTweenType.easeOutCubic).setDelay(.3f);

        LeanTween.scale(giftImage.gameObject, new Vector3(1, 1, 1), .3f);

        LeanTween.scale(giftImage.gameObject,
            new Vector3(0, 0, 0), 1f)
            .setDelay(.3f).setOnComplete(() => {
                // Unity's overloaded null check is true for destroyed objects, so a scene change
                // before the tween ends skips Destroy on objects already gone.
                if (this == null || gameObject == null || giftImage == null || (giftImage != null && giftImage.gameObject == null)) {
                    return;
                }
                Destroy(giftImage.gameObject);
            });
    }

    /// <summary>
    /// Moving LockPanel to the last sibling draws it above the other children; UnlockGame sends it
    /// to the back.
    /// </summary>
    private void LockGame() {
        LockPanel.transform.SetAsLastSibling();
    }

    private void UnlockGame() {
        LockPanel.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Lets gm release its own resources, then destroys the animation manager this controller
    /// created, before the base cleanup.
    /// </summary>
    private void OnDestroy() {
        if (gm != null) {
            gm.OnDestroy();
        }
        if (goam != null) {
            goam.Parent = null;
            Destroy(goam);
            goam = null;
        }
        base.OnDestroy();
    }

    private void ShowLeaveAlert() {
        alertWindow.ShowAlertYesNo("MASADAN ÇIK", "Masadan çıkmak istediğine emin misin?", LeaveTable, null);
    }

    /// <summary>
    /// MySeat is -1 when the local player has no seat, so the stand prompt appears only for a
    /// seated player.
    /// </summary>
    private void ShowStandAlert() {
        if (gm.GetViewModel().MySeat > -1) {
            alertWindow.ShowAlertYesNo("MASADAN KALK", "Masadan kalkmak istediğine emin misin?", StandTable, null);
        }
    }

    /// <summary>
    /// Leaving while seated first sends a stand request, then the leave request, then loads the
    /// rooms scene. The countdown panel and the two-button popups also use this as their leave
    /// action.
    /// </summary>
    private void LeaveTable() {
        GameViewModel gvm = gm.GetViewModel();
        if (gvm != null && gvm.MySeat > -1) {
            WSAPI.Instance.StandTable();
        }
        WSAPI.Instance.LeaveTable();
        SceneManager.Instance.GotoRoomsScene();
    }

    /// <summary>
    /// Seat -1 shows the emote on the chat button instead of a seat panel. Any other seat must be a
    /// seatMap key. The flag lets the emote show while the game-over popup is open.
    /// </summary>
    private void OnEmojiSent(int seat, OKConstants.EmojiType type, Emoji emoji) {
        var showEmojiBalloonInGameover = GameOverPopup.isActiveAndEnabled;
        if (seat == -1) {
            ChatUI.ChatButton.ShowEmote(type, showEmojiBalloonInGameover);
        } else {
            seatMap[seat].ShowEmote(type, showEmojiBalloonInGameover);
        }

        Profile prof = gm.GetViewModel().GetProfileById(emoji.SenderId);
        ChatUI.CreateEmojiLog(prof, type);
    }

    /// <summary>
    /// A null player means the local player went double. That case refreshes the double button and
    /// view-cards buttons and shows the thrown-cards tip once; the seat's double sign is then shown
    /// for either case.
    /// </summary>
    private void OnPlayerGoDouble(GameViewModel gvm, Player pl) {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.DoubleGame);
        int seat = -1;
        if (pl == null) {
            seat = gvm.MySeat;
            UpdateGoingDoubleUI(gvm);
            if (HintsManager.Instance.ShouldSeeDisplayingThrownCardsTip) {
                DisplayThrownCardsHint.SetData("TAŞLARI GÖR", "Taşların yanındaki butonlara basarak önceden atılmış taşları görebilirsin.", HintLocation.RightTop);
                HintsManager.Instance.ShouldSeeDisplayingThrownCardsTip = false;
            }
        } else {
            seat = pl.Seat;
        }

        if (seatMap[seat].DoubleSign != null) {
            seatMap[seat].DoubleSign.gameObject.SetActive(true);
        }
    }

    private void StandTable() {
        if (gm.GetViewModel().MySeat > -1) {
            WSAPI.Instance.StandTable();
        }
    }

    /// <summary>
    /// On reconnect, a profile with a last seat asks the server to return to it; otherwise the
    /// scene falls back to the rooms list. Disconnects need no action here.
    /// </summary>
    private void OnSocketStateChanged(bool isConnected, Profile myProfile) {
        if (isConnected) {
            if (myProfile.LastSeat != null) {
                WSAPI.Instance.GoLastSeat();
            } else {
                SceneManager.Instance.GotoRoomsScene();
            }
        }
    }

    /// <summary>
    /// Rebuilds the table after a reconnect in the same order as OnTableJoin. It first removes the
    /// last-pot banner and card panels stranded outside any pile or hand, and ends by reopening
    /// dragging and unlocking input.
    /// </summary>
    private void OnTableReconnected(GameViewModel gvm) {
        LastPotBreaker.gameObject.SetActive(false);
        ClearHomelessCards();

        if (Deck.IsInitialized) {
            Deck.UpdateHand(gvm.Me.Value.Hand);
        }

        Middle.ClearData(gvm);
        NorthWest.ClearData();
        SouthWest.ClearData();
        SouthEast.ClearData();
        NorthEast.ClearData();

        SetPlayers(gvm);
        SetSeatMap(gvm, true);
        SetSides(gvm, true);
        UpdateTimers(gvm);

        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);

        SouthWest.ChangeTurnState(gm.Me, gm.Turn, gm.TurnState);
        canDrag = true;

        UnlockGame();
    }

    /// <summary>
    /// Destroys card panels that hold a card but whose parent is neither a SidePanel nor a
    /// CardHolderPanel, such as a thrown card still parented to a seat panel during its move. The
    /// object named SignCard is kept.
    /// </summary>
    private void ClearHomelessCards() {
        CardPanel[] panels = FindObjectsOfType<CardPanel>();
        foreach (CardPanel panel in panels) {
            if (panel.GetCard() != null) {
                SidePanel panelSide = panel.transform.parent.GetComponent<SidePanel>();
                CardHolderPanel panelCardHolder = panel.transform.parent.GetComponent<CardHolderPanel>();
                if (panelSide == null && panelCardHolder == null && panel.name != "SignCard") {
                    Destroy(panel.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Unlike ClearHomelessCards, this destroys every card panel holding a card, hand and piles
    /// included, keeping only SignCard.
    /// </summary>
    private void ClearAllCards() {
        CardPanel[] panels = FindObjectsOfType<CardPanel>();
        foreach (CardPanel panel in panels) {
            if (panel.GetCard() != null && panel.name != "SignCard") {
                Destroy(panel.gameObject);
            }
        }
    }

    /// <summary>
    /// The local player may have become owner, so the start button is re-evaluated while the table
    /// is still in the pool.
    /// </summary>
    private void OnOwnerChanged(GameViewModel gvm) {
        if (gvm.Status == OKConstants.GameStatus.Inpool) {
            ShowStartGamePopup(gvm);
        }

        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);
    }

    /// <summary>
    /// Full refresh on joining, with isFromGameStart true so the middle and side piles are wired
    /// even for a seated player mid-game.
    /// </summary>
    private void OnTableJoin(GameViewModel gvm) {
        if (Deck.IsInitialized) {
            Deck.UpdateHand(gvm.Me.Value.Hand);
        }

        Middle.ClearData(gvm);
        NorthWest.ClearData();
        SouthWest.ClearData();
        SouthEast.ClearData();
        NorthEast.ClearData();

        SetPlayers(gvm);
        SetSeatMap(gvm, true);
        SetSides(gvm, true);
        UpdateTimers(gvm);

        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);

        SouthWest.ChangeTurnState(gm.Me, gm.Turn, gm.TurnState);

        // The last pot breaker is shown only if a previous pot exists and no game is currently in
        // play.
        if (gvm.Table.LastPot != null && gvm.Status != OKConstants.GameStatus.Inplay) {
            LastPotBreaker.SetData(gvm.Table.LastPot.Breaker);
        } else {
            LastPotBreaker.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refresh with isFromGameStart false, so SetSeatMap and SetSides rewire piles only for a
    /// spectator during play. Four players close any open alert and clear the popup flags, because
    /// the start and waiting popups only apply to two or three players.
    /// </summary>
    private void OnPlayerSeated(GameViewModel gvm) {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.NewPlayerJoin);
        hideOverylay();
        SetPlayers(gvm);
        SetSeatMap(gvm, false);
        SetSides(gvm, false);

        if (gvm.Status == OKConstants.GameStatus.Inpool) {
            ShowStartGamePopup(gvm);
        }

        if (gvm.GetPlayerCount() == 4) {
            AlertWindow.Instance().ClosePanel();

            if (isWaitingForOwnerVisible) {
                isWaitingForOwnerVisible = false;
            }

            if (isGameStartVisible) {
                isGameStartVisible = false;
            }
        }

        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);
    }

    private void OnTableSitVIPError() {
        hideOverylay();
        alertWindow.ShowAlertYesNo("Sadece VIP",
            "VIP masalarda sadece VIP üyeler oyun oynayabilir, sende VIP olup tüm ayrıcalıklardan yararlanmak ister misin?",
            GoToVIPStore, null);
    }

    /// <summary>
    /// The VIP-tab flag is set before instantiating the shop so the new panel can read it when it
    /// opens.
    /// </summary>
    private void GoToVIPStore() {
        ShopManager.Instance.ShouldOpenVIPTab = true;
        Instantiate(Resources.Load<ShopPanel>("ShopPanel"), GameObject.Find("Canvas").transform, false);
    }

    /// <summary>
    /// A failed sit only needs the overlay shown by OnSitClick removed.
    /// </summary>
    private void OnTableSitError() {
        hideOverylay();
    }

    /// <summary>
    /// Fewer than two players hide the start button and close popups. Otherwise the start button
    /// (for the owner) and the waiting popup (for the others) are re-evaluated.
    /// </summary>
    private void OnPlayerStand(GameViewModel gvm, int seat) {
        SetPlayers(gvm);
        SetSeatMap(gvm, false);
        SetSides(gvm, false);

        if (gvm.GetPlayerCount() < 2) {
            Deck.HideStart();
            AlertWindow.Instance().ClosePanel();

            if (isWaitingForOwnerVisible) {
                isWaitingForOwnerVisible = false;
            }

            if (isGameStartVisible) {
                isGameStartVisible = false;
            }
        } else {
            ShowStartGamePopup(gvm);
            ShowWaitingForOwnerPopup(gvm);
        }

        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);
    }

    /// <summary>
    /// After standing, all four piles are set to SideType.None so none of them stays throwable or
    /// receivable for the local player.
    /// </summary>
    private void OnMeStand(GameViewModel gvm) {
        SetPlayers(gvm);
        SetSeatMap(gvm, false);
        SetSides(gvm, false);

        NorthEast.Type = OKConstants.SideType.None;
        NorthWest.Type = OKConstants.SideType.None;
        SouthWest.Type = OKConstants.SideType.None;
        SouthEast.Type = OKConstants.SideType.None;

        AlertWindow.Instance().ClosePanel();

        if (isWaitingForOwnerVisible) {
            isWaitingForOwnerVisible = false;
        }

        if (isGameStartVisible) {
            isGameStartVisible = false;
        }

        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);
    }

    /// <summary>
    /// Closes pre-game popups and shows one countdown panel. isCountDownActive blocks duplicates if
    /// this event repeats and is cleared only by the panel's close callback.
    /// </summary>
    private void OnGameStarting(int totalTime) {
        AlertWindow.Instance().ClosePanel();
        if (isWaitingForOwnerVisible) {
            isWaitingForOwnerVisible = false;
        }

        if (isGameStartVisible) {
            isGameStartVisible = false;
        }

        Deck.HideStart();
        GameOverPopup.Close();

        if (!isCountDownActive) {
            isCountDownActive = true;
            GameStartingPanel gs = Instantiate(GameStartingPopup);
            gs.showPanelWithCountDownTime(totalTime, null, LeaveTable, OnCountDownClosed);
        }

    }

    private void OnCountDownClosed() {
        isCountDownActive = false;
    }

    /// <summary>
    /// Full rebuild for a new game with isFromGameStart true. It reopens dragging, the deck and
    /// input, and shows each tip once, guarded by the HintsManager flags.
    /// </summary>
    private void OnGameStarted(GameViewModel gvm) {
        Deck.HideStart();

        GameOverPopup.Close();

        SetPlayers(gvm);
        SetSeatMap(gvm, true);
        SetSides(gvm, true);
        UpdateTimers(gvm);

        AlertWindow.Instance().ClosePanel();

        if (isWaitingForOwnerVisible) {
            isWaitingForOwnerVisible = false;
        }

        if (isGameStartVisible) {
            isGameStartVisible = false;
        }

        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);
        UpdateAllPlayerGamePanelUI(gvm);

        canDrag = true;
        UnlockGame();
        Deck.Unlock();

        if (HintsManager.Instance.ShouldSeeGoDoubleTip && gvm.Me != null) {
            GoDoubleHint.SetData("ÇİFTE GİT", "Sol üst köşedeki butonu kullanarak çifte gidebilirsin.", HintLocation.TopLeft);
            HintsManager.Instance.ShouldSeeGoDoubleTip = false;
        }

        // The closed-pot tip needs a pot of type NA and a seated local player.
        if (gvm.Table.Pot.Type == OKConstants.PotType.NA && HintsManager.Instance.ShouldSeePotNATip && gvm.Me != null) {
            PotNotAvailableHint.SetData("ÇANAK KAPALI", "Sadece 4 kişilik masalarda çanak kırılabilir.", HintLocation.TopLeft);
            HintsManager.Instance.ShouldSeePotNATip = false;
        }

        LastPotBreaker.gameObject.SetActive(false);
    }

    /// <summary>
    /// Seat index i matches TableSeats.Seat0 to Seat3. Only filled seats have a panel, and seats
    /// without a profile are skipped.
    /// </summary>
    private void UpdateAllPlayerGamePanelUI(GameViewModel gvm) {
        for (int i = 0; i < 4; i++) {
            if (seatMap.ContainsKey(i)) {
                PlayerGamePanel panel = seatMap[i];
                if (panel != null) {
                    if (i == 0 && gvm.Table.TableSeats.Seat0 != null && gvm.Table.TableSeats.Seat0.Profile != null) {
                        panel.UpdateUI(gvm.Table.TableSeats.Seat0.Profile);
                    } else if (i == 1 && gvm.Table.TableSeats.Seat1 != null && gvm.Table.TableSeats.Seat1.Profile != null) {
                        panel.UpdateUI(gvm.Table.TableSeats.Seat1.Profile);
                    } else if (i == 2 && gvm.Table.TableSeats.Seat2 != null && gvm.Table.TableSeats.Seat2.Profile != null) {
                        panel.UpdateUI(gvm.Table.TableSeats.Seat2.Profile);
                    } else if (i == 3 && gvm.Table.TableSeats.Seat3 != null && gvm.Table.TableSeats.Seat3.Profile != null) {
                        panel.UpdateUI(gvm.Table.TableSeats.Seat3.Profile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Treats nt.Seat as the seat that just threw nt.Card. Middle deck and turn state are refreshed
    /// first.
    /// </summary>
    private void OnTurnChanged(GameViewModel gvm, NextTurnData nt) {
        Middle.SetDeck(gvm);
        Middle.TurnState = gm.TurnState;

        SouthWest.ChangeTurnState(gm.Me, gm.Turn, gm.TurnState);
        UpdateTimers(gvm);

        // The server confirmed the local throw: the pending card animates to the accepted zone.
        // The callback completes the drop, clears droppedZone and destroys the dragged object.
        if (gvm.MySeat == nt.Seat) {
            if (droppedZone != null) {
                draggedCard.MoveToDropZone(droppedZone, () => {
                    droppedZone.HandleCardDrop(draggedCard, cardOrigin, OnCardMoveComplete);
                    droppedZone = null;
                    OnCardMoveComplete();
                    OnCardDropped();
                });
            } else {
                OnCardDropped();
            }

            Deck.LastCardTaken = null;
            UnlockGame();
        } else {
            AudioManager.Instance.PlaySound(OKConstants.AudioType.AudioCardThrown);
            if (gm.Me != null) {
                if (gm.Me.Seat == gm.Turn && SettingsManager.Instance.IsVibrateEnabled) {
                    AudioManager.Instance.PlaySound(OKConstants.AudioType.TimerCountDown);
                    Handheld.Vibrate();
                }
            }
            PlayerGamePanel panel = seatMap[nt.Seat];
            SidePanel side = panel.Next;
            CardPanel newCard = Instantiate(Resources.Load<CardPanel>("CardPanel"));
            newCard.Initialize(nt.Card, false);
            newCard.transform.SetParent(panel.gameObject.transform, false);
            newCard.MoveToSide(side);
            ChatUI.SetViewModel(gvm);
            Menu.SetButtonsState(gvm);
        }
    }

    /// <summary>
    /// The turn timed out, and the local hand is reconciled with what the server played, using
    /// gm.TurnState before it is reset below. In the draw state a dragged side card goes back, and
    /// Middle throws its card to the local throw pile. Otherwise the thrown card nt.Card is located
    /// among the dragged card, the last taken card and the deck.
    /// </summary>
    private void OnTurnTimedout(GameViewModel gvm, NextTurnData nt) {
        Middle.TurnState = OKConstants.TurnState.None;
        SouthWest.ChangeTurnState(gm.Me, gm.Turn, OKConstants.TurnState.None);
        // seatMap[gvm.MySeat] is the local panel, so this handler expects the local player to be
        // seated; its Next pile receives the auto-thrown card.
        SidePanel southSide = seatMap[gvm.MySeat].Next;

        if (draggedCard != null) {
            if (gm.TurnState == OKConstants.TurnState.CardDraw) {
                if (cardOrigin == OKConstants.CardOrigin.Side) {
                    OnCardDropFailed();
                }

                Middle.ThrowToSide(southSide, OnCardMoveComplete);
            } else {
                // No card taken this turn: the dragged card itself is moved to the throw pile and
                // can no longer be dragged.
                if (Deck.LastCardTaken == null) {
                    draggedCard.IsDraggable = false;
                    draggedCard.MoveToSide(southSide, OnCardMoveComplete);
                } else if (Deck.LastCardTaken.GetCard().Equals(nt.Card)) {
                    if (draggedCard == Deck.LastCardTaken) {
                        draggedCard.IsDraggable = false;
                        draggedCard.MoveToSide(southSide, OnCardMoveComplete);
                    } else {
                        Deck.ThrowToSide(southSide);
                    }
                } else {
                    // The thrown card is looked up in the hand; if it is not there it must be the
                    // dragged card, which is then moved.
                    CardPanel card = Deck.FindCard(nt.Card);
                    if (card == null) {
                        if (draggedCard.GetCard().Equals(nt.Card)) {
                            draggedCard.IsDraggable = false;
                            draggedCard.MoveToSide(southSide, OnCardMoveComplete);
                        }
                    } else {
                        card.IsDraggable = false;
                        card.MoveToSide(southSide, OnCardMoveComplete);
                    }
                }
            }
        } else if (gm.TurnState == OKConstants.TurnState.CardDraw || gm.TurnState == OKConstants.TurnState.None) {
            Middle.ThrowToSide(southSide);
        } else {
            Deck.ThrowToSide(southSide);
        }
        // Reset only after the branches above, which read the old turn state.
        gm.TurnState = OKConstants.TurnState.None;
        Middle.SetDeck(gvm);

        UpdateTimers(gvm);
        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);
        canDrag = true;
        Deck.Unlock();
        
        UnlockGame();
        Middle.CanDrag = true;
        Deck.LastCardTaken = null;
    }

    /// <summary>
    /// Another player's draw: a deck draw animates Middle's card to their panel, and a left draw
    /// removes the top card of their Prev pile. Throws are shown in OnTurnChanged, so ThrowCard
    /// does nothing here.
    /// </summary>
    private void OnPlayerPlayed(GameViewModel gvm, NextMoveData nm) {
        Middle.SetDeck(gvm);
        PlayerGamePanel panel = seatMap[nm.Seat];
        SidePanel side = panel.Prev;

        switch (nm.CommandType) {
            case OKConstants.PlayCommandType.ThrowCard:
                break;
            case OKConstants.PlayCommandType.GetCardDeck:
                Middle.GetCard(panel);
                break;
            case OKConstants.PlayCommandType.GetCardLeft:
                side.RemoveCard(panel);
                break;
            case OKConstants.PlayCommandType.GetCardRight:
                break;
            case OKConstants.PlayCommandType.GetDiscardRight:
                break;
        }
        AudioManager.Instance.PlaySound(OKConstants.AudioType.AudioCardDrawn);
        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);
    }

    /// <summary>
    /// Server confirmation of a local move. A deck draw turns the card face up and, unless the
    /// player is still holding it, moves it into the hand. A left draw takes the top card of
    /// SouthWest, which ResetSides links as Me's Prev pile.
    /// </summary>
    private void OnMePlayed(GameViewModel gvm, NextMoveData nm) {
        Middle.SetDeck(gvm);
        Middle.TurnState = gm.TurnState;
        SouthWest.ChangeTurnState(gm.Me, gm.Turn, gm.TurnState);

        switch (nm.CommandType) {
            case OKConstants.PlayCommandType.ThrowCard:
                break;
            case OKConstants.PlayCommandType.GetCardDeck:
                if (draggedCard != null) {
                    draggedCard.SetReversed(false);

                    if (!draggedCard.IsDragged) {
                        draggedCard.MoveToDeck(Deck, OnCardMoveComplete);
                    }
                }

                break;
            case OKConstants.PlayCommandType.GetCardLeft:
                SouthWest.RemoveCard(null, OnCardMoveComplete);
                break;
            case OKConstants.PlayCommandType.GetCardRight:
                break;
            case OKConstants.PlayCommandType.GetDiscardRight:
                break;
        }

        // Finishes a drop left pending by OnCardDropped, such as a side card dropped on the deck;
        // the callback reopens dragging and destroys the dragged object.
        if (droppedZone != null) {
            droppedZone.HandleCardDrop(draggedCard, cardOrigin, () => {
                OnCardMoveComplete();
                OnCardDropped();
                droppedZone = null;
            });
        }

        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);
        UnlockGame();
    }

    /// <summary>
    /// Coroutine that repeats the table cleanup and chat result log of OnGameEnded, waiting time
    /// seconds first only when the pot was taken.
    /// </summary>
    private IEnumerator waitforAnimation(int time, GameViewModel gvm, GameOverData god) {
        if (god.PotTaken) {
            yield return new WaitForSeconds(time);
        }

        AudioManager.Instance.PlaySound(OKConstants.AudioType.AudioEndGame);

        Middle.ClearData(gvm);
        Deck.ClearData();
        NorthWest.ClearData();
        SouthWest.ClearData();
        SouthEast.ClearData();
        NorthEast.ClearData();

        if (draggedCard != null) {
            Destroy(draggedCard.gameObject);
        }
        draggedCard = null;
        draggedCardOrigin = Vector2.zero;
        draggedCardParent = null;
        droppedZone = null;

        if (gm.Me != null) {
            UpdateGoingDoubleUI(gvm);
        }
        North.DoubleSign.gameObject.SetActive(false);
        South.DoubleSign.gameObject.SetActive(false);
        East.DoubleSign.gameObject.SetActive(false);
        West.DoubleSign.gameObject.SetActive(false);

        UpdateTimers(gvm);
        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);

        if (god.PotTaken) {
            Middle.ClearPot();
        }

        string gameEndLog = string.Empty;
        if (!god.Player.IsMe()) {
            if (god.PotTaken) {
                gameEndLog = god.Player.Profile.Name.ToUpperTR() + " okey ile bitip <color=#ffffffff>" + god.Pot.GetPotTitle() + "</color> kazandı.";
            } else {
                gameEndLog = "Oyunu " + god.Player.Profile.Name.ToUpperTR() + " kazandı.";
            }
        } else {
            if (god.PotTaken) {
                gameEndLog = "Okey ile bitip <color=#ffffffff>" + god.Pot.GetPotTitle() + "</color> kazandın.";
            } else {
                gameEndLog = "Oyunu sen kazandın.";
            }
        }
        ChatUI.CreateSystemLog(gameEndLog, false);
    }

    /// <summary>
    /// Coroutine that waits 3 s when the pot was taken, then unlocks input, fills the game-over
    /// popup and refreshes the winner's panel.
    /// </summary>
    private IEnumerator showEndPanel(GameOverData god) {
        if (god.PotTaken) {
            yield return new WaitForSeconds(3f);
        }

        UnlockGame();
        GameOverPopup.SetData(god);

        if (seatMap.ContainsKey(god.Result)) {
            PlayerGamePanel panel = seatMap[god.Result];

            if (panel != null) {
                panel.UpdateUI(god.Player.Profile);
            }
        }
    }

    /// <summary>
    /// Animations are disabled until the game-over popup closes (OnGameEndClosed re-enables them).
    /// When the ending seat is the local one, the held card is destroyed first. Then every card
    /// panel except SignCard is destroyed, and the piles, hand and double signs are reset.
    /// </summary>
    private void OnGameEnded(GameViewModel gvm, GameOverData god) {
        goam.SetCanNotAnimate();

        GameEndData = god;
        UnlockGame();

        if (god.Seat == gvm.MySeat) {
            OnCardDropped();
        }
        ClearAllCards();

        // A Result of -1 means no winner and only an alert is shown; any other value is the
        // winner's seat, used with seatMap.
        if (god.Result == -1) {
            AlertWindow.Instance().ShowAlertOk("MAÇ BİTTİ", "Taşlar bitti. Birazdan yeni oyun başlayacak");
        } else {
            GameOverPopup.SetData(god);

            if (seatMap.ContainsKey(god.Result)) {
                PlayerGamePanel panel = seatMap[god.Result];

                if (panel != null) {
                    panel.UpdateUI(god.Player.Profile);
                }
            }
        }

        AudioManager.Instance.PlaySound(OKConstants.AudioType.AudioEndGame);

        Middle.ClearData(gvm);
        Deck.ClearData();
        NorthWest.ClearData();
        SouthWest.ClearData();
        SouthEast.ClearData();
        NorthEast.ClearData();

        if (draggedCard != null) {
            Destroy(draggedCard.gameObject);
        }
        draggedCard = null;
        draggedCardOrigin = Vector2.zero;
        draggedCardParent = null;
        droppedZone = null;

        if (gm.Me != null) {
            UpdateGoingDoubleUI(gvm);
        }

        North.DoubleSign.gameObject.SetActive(false);
        South.DoubleSign.gameObject.SetActive(false);
        East.DoubleSign.gameObject.SetActive(false);
        West.DoubleSign.gameObject.SetActive(false);

        UpdateTimers(gvm);
        ChatUI.SetViewModel(gvm);
        Menu.SetButtonsState(gvm);

        if (god.PotTaken) {
            Middle.ClearPot();
        }

        // The chat log and sound depend on whether the winner is the local player and whether the
        // pot was taken, giving lose, win, or win-with-pot.
        string gameEndLog = string.Empty;
        if (!god.Player.IsMe()) {
            AudioManager.Instance.PlaySound(OKConstants.AudioType.LoseGame);
            if (god.PotTaken) {
                gameEndLog = god.Player.Profile.Name.ToUpperTR() + " okey ile bitip <color=#ffffffff>" + god.Pot.GetPotTitle() + "</color> kazandı.";
            } else {
                gameEndLog = "Oyunu " + god.Player.Profile.Name.ToUpperTR() + " kazandı.";
            }
        } else {
            if (god.PotTaken) {
                AudioManager.Instance.PlaySound(OKConstants.AudioType.WonGameWithPot);
                gameEndLog = "Okey ile bitip <color=#ffffffff>" + god.Pot.GetPotTitle() + "</color> kazandın.";
            } else {
                AudioManager.Instance.PlaySound(OKConstants.AudioType.WonGame);
                gameEndLog = "Oyunu sen kazandın.";
            }
        }
        ChatUI.CreateSystemLog(gameEndLog, false);

        // After a game, the last pot breaker appears only if a previous pot exists and the table
        // is not in play.
        if (gvm.Table.LastPot != null && gvm.Status != OKConstants.GameStatus.Inplay) {
            LastPotBreaker.SetData(gvm.Table.LastPot.Breaker);
            LastPotBreaker.gameObject.SetActive(true);
        } else {
            LastPotBreaker.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The two known error codes show a warning; any error rolls the drag back with isServerError
    /// true, so a card drawn from the middle is discarded and input is fully unlocked.
    /// </summary>
    private void OnPlayError(string error) {
        if (error == "cannot_finish") {
            InfoMessageManager.Instance.DisplayInfoMessage("Lütfen tüm perlerin doğru dizilmiş ve aralarında boşluk olduğundan emin olun", OKConstants.InfoMessageType.InGameWarning);
        } else if (error == "cannot_throw") {
            InfoMessageManager.Instance.DisplayInfoMessage("Soldan aldığın taşı atamazsın!", OKConstants.InfoMessageType.InGameWarning);
        }

        OnCardDropFailed(true);
        UnlockGame();
    }

    /// <summary>
    /// Returns the table to the waiting state: popups are re-evaluated and the drag gate, deck and
    /// input are reopened.
    /// </summary>
    private void OnTableReset(GameViewModel gvm) {
        GameOverPopup.Close();
        UpdateTimers(gvm);
        ShowStartGamePopup(gvm);
        ChatUI.SetViewModel(gvm);
        ShowWaitingForOwnerPopup(gvm);
        SetPlayers(gvm);
        canDrag = true;

        UnlockGame();
        Deck.Unlock();
        Middle.CanDrag = true;
    }

    // UI Events        
    public void ShowCards(int side) {
        SidePanel sp = null;

        switch (side) {
            case 0:
                sp = NorthWest;
                break;
            case 1:
                sp = SouthWest;
                break;
            case 2:
                sp = SouthEast;
                break;
            case 3:
                sp = NorthEast;
                break;
        }

        if (sp.stack != null) {
            sp.ShowCards();
        }
    }

    /// <summary>
    /// The overlay stays up until OnPlayerSeated or a sit error hides it.
    /// </summary>
    public void OnSitClick(int seat) {
        showOverlay();
        gm.Sit(seat);
    }

    public void OnInviteClick(int seat) {
        if (fbf == null) {
            fbf = Instantiate(Resources.Load<FacebookFriends>("FriendsPanel"));
            fbf.getData(FacebookFriends.calledFrom.GameScene);
            fbf.transform.SetParent(CanvasInstance.transform, false);
        }
    }

    /// <summary>
    /// Going double is offered only during play and needs a yes on the confirmation before
    /// gm.GoDouble is sent.
    /// </summary>
    public void OnGoDoubleClicked() {
        if (gm.GetViewModel().Status == OKConstants.GameStatus.Inplay) {
            AlertWindow.Instance().ShowAlertYesNo("ÇİFTE GİT", "Çifte gittikten sonra geri dönemezsin. Çifte gitmek istediğine emin misin?", () => gm.GoDouble());
        }
    }

    /// <summary>
    /// Flips a card only if it matches the sign card's type with a value one higher, wrapping 13 to
    /// 1. Example: sign value 7 flips the same-type card with value 8, and sign value 13 flips
    /// value 1.
    /// </summary>
    public void OnCardDoubleTapped(CardPanel cp) {
        var okeyCard = Middle.SignCard.GetCard();
        if (cp.GetCard().Equals(new Card { CardType = okeyCard.CardType, CardValue = okeyCard.CardValue == 13 ? 1 : okeyCard.CardValue + 1 })) {
            cp.SetReversed(!cp.IsReversed);
        }
    }

    /// <summary>
    /// Records the drag's card, parent and start position, then closes the drag gate on all three
    /// sources until the move completes.
    /// </summary>
    public void OnCardDragged(CardPanel cp, Transform parent) {
        draggedCard = cp;
        draggedCardParent = parent;
        draggedCardOrigin = cp.gameObject.transform.position;
        canDrag = false;
        Deck.Lock();
        Middle.CanDrag = false;
    }

    /// <summary>
    /// Returns false to refuse the drag when the gate is closed; cardOrigin is set before the
    /// shared drag setup.
    /// </summary>
    public bool OnCardDraggedFromSide(CardPanel cp, Transform parent) {
        if (canDrag) {
            cardOrigin = OKConstants.CardOrigin.Side;
            OnCardDragged(cp, parent);
            AudioManager.Instance.PlaySound(OKConstants.AudioType.AudioCardDrawn);
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Refuses a second middle drag while one is pending. The middle card is requested from the
    /// server at drag start, not at drop, and input stays locked until the reply.
    /// </summary>
    public bool OnCardDraggedFromMiddle(CardPanel cp, Transform parent) {
        if (draggedCard != null && cardOrigin == OKConstants.CardOrigin.Middle) {
            return false;
        }
        if (canDrag) {
            OnCardDragged(cp, parent);
            LockGame();
            cardOrigin = OKConstants.CardOrigin.Middle;
            gm.GetCardFromMiddle();
            AudioManager.Instance.PlaySound(OKConstants.AudioType.AudioCardDrawn);
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Hand drags need only the open gate; no server call is made until the card is dropped.
    /// </summary>
    public bool OnCardDraggedFromDeck(CardPanel cp, Transform parent) {
        if (canDrag) {
            cardOrigin = OKConstants.CardOrigin.Deck;
            OnCardDragged(cp, parent);
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Reopens all three drag sources together; the animation callbacks across this class pass this
    /// method.
    /// </summary>
    public void OnCardMoveComplete() {
        canDrag = true;
        Deck.Unlock();
        Middle.CanDrag = true;
    }

    /// <summary>
    /// Deactivating before Destroy hides the card in this frame, because Unity destroys objects
    /// only at the end of the frame.
    /// </summary>
    public void OnCardDropped() {
        if (draggedCard != null && draggedCard.gameObject != null) {
            draggedCard.gameObject.SetActive(false);
            Destroy(draggedCard.gameObject);
            draggedCard = null;
            draggedCardOrigin = Vector2.zero;
            draggedCardParent = null;
        }
    }

    /// <summary>
    /// Ignores drops with no drag or a card still animating, then lets the target zone validate the
    /// move against the current turn and origin.
    /// </summary>
    public void OnCardDropped(CardPanel cp, IDropRuleValidator zone) {
        if (draggedCard == null || draggedCard.IsMoving) {
            return;
        }

        if (zone.Validate(gm.Me, gm.Turn, gm.TurnState, cardOrigin, Deck)) {
            switch (zone.DropZone) {
                // Throw: the card stays locked and undraggable until OnTurnChanged confirms the
                // throw and finishes the pending drop.
                case OKConstants.DropZone.Side:
                    LockGame();
                    droppedZone = zone;
                    Card thrownCard = draggedCard.GetCard();
                    // Will get moved according to server response for throw card.
                    draggedCard.IsDraggable = false;
                    gm.ThrowCard(thrownCard);
                    AudioManager.Instance.PlaySound(OKConstants.AudioType.AudioCardThrown);
                    break;

                // Finish attempt: sends the card with the hand's pairs, and the gate reopens at
                // once; a rejection arrives as OnPlayError.
                case OKConstants.DropZone.Middle:
                    LockGame();
                    Card c = draggedCard.GetCard();
                    // Will get moved after end game is approved or rejected.
                    gm.EndGame(c, Deck.GetHandPairs(draggedCard));
                    OnCardMoveComplete();
                    break;

                case OKConstants.DropZone.Deck:
                    // A side card dropped on the hand needs server approval through
                    // GetCardFromLeft; OnMePlayed completes it.
                    if (cardOrigin == OKConstants.CardOrigin.Side) {
                        LockGame();
                        droppedZone = zone;
                        draggedCard.IsDraggable = false;
                        gm.GetCardFromLeft();
                    } else {
                        // A middle card is placed into the hand only once the turn state is
                        // CardThrow, after the server has granted the draw; before that the drop
                        // does nothing.
                        if (cardOrigin == OKConstants.CardOrigin.Middle) {
                            if (gm.TurnState == OKConstants.TurnState.CardThrow) {
                                draggedCard.IsDraggable = false;
                                zone.HandleCardDrop(draggedCard, cardOrigin, () => {
                                    OnCardMoveComplete();
                                    OnCardDropped();
                                });
                            }
                        } else {
                            // Rearranging the hand is local only: the card is placed and the gate
                            // reopens when the move ends.
                            draggedCard.IsDraggable = false;
                            zone.HandleCardDrop(draggedCard, cardOrigin, () => {
                                OnCardMoveComplete();
                                OnCardDropped();
                            });
                        }
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        } else {
            OnCardDropFailed();
        }
    }

    /// <summary>
    /// Undoes a rejected drop according to where the card came from. A middle card not yet granted
    /// (draw or idle state) is discarded on a server error and otherwise left waiting; once the
    /// draw is granted it goes into the hand. Side and hand cards animate back to their start
    /// position and parent, and the drag fields are cleared.
    /// </summary>
    public void OnCardDropFailed(bool isServerError = false) {
        if (draggedCard == null) {
            return;
        }

        draggedCard.IsDraggable = true;

        if (cardOrigin == OKConstants.CardOrigin.Middle) {
            if (gm.TurnState == OKConstants.TurnState.CardDraw || gm.TurnState == OKConstants.TurnState.None) {
                if (isServerError) {
                    Destroy(draggedCard.gameObject);
                    draggedCard = null;
                    draggedCardOrigin = Vector2.zero;
                    draggedCardParent = null;
                    canDrag = true;
                    Deck.Unlock();
                    UnlockGame();
                    Middle.CanDrag = true;
                } else {
                    return;
                }
            } else {
                draggedCard.MoveToDeck(Deck, OnCardMoveComplete);
            }
        } else {
            draggedCard.MoveToOrigin(draggedCardOrigin, OnCardMoveComplete);
            draggedCard.transform.SetParent(draggedCardParent, false);

            draggedCard = null;
            draggedCardOrigin = Vector2.zero;
            draggedCardParent = null;
        }
    }

    /// <summary>
    /// Shows the reshuffle popup, re-enables the animations blocked in OnGameEnded, and plays the
    /// cruse animation when the ended game's cruse value is above 0.
    /// </summary>
    private void OnGameEndClosed() {
        ShowGameWillStartPopup();
        goam.SetCanAnimate();
        if (GameEndData.CruseValue > 0) {
            goam.PlayCruseBrokenAnimation(GameEndData.CruseValue);
        }
    }

    private void OnJugBroken(Jug jug) {
        goam.PlayJugBrokenAnimation(jug.Value);
    }

    // UI Helpers
    private void SetPlayers(GameViewModel gvm) {
        North.SetData(gvm.NorthPlayer, 0, gvm.Status, gvm.PlayerState, OnSitClick, OnInviteClick);
        West.SetData(gvm.WestPlayer, 1, gvm.Status, gvm.PlayerState, OnSitClick, OnInviteClick);
        East.SetData(gvm.EastPlayer, 3, gvm.Status, gvm.PlayerState, OnSitClick, OnInviteClick);
        South.SetData(gvm.SouthPlayer, 2, gvm.Status, gvm.PlayerState, OnSitClick, OnInviteClick);
        Me.SetMe(gvm.Me != null ? gvm.Me.Value : null, 2);

        if (gvm.PlayerState == OKConstants.PlayerTableStatus.Seated) {
            Me.gameObject.SetActive(true);
            South.gameObject.SetActive(false);

            if (gamePanelState == OKConstants.GamePanelState.SouthShown) {
                RectTransform gt = GamePanel.GetComponent<RectTransform>();
                RectTransform m = Middle.GetComponent<RectTransform>();

                gt.offsetMin = new Vector2(gt.offsetMin.x, gt.offsetMin.y + 300);

                m.anchoredPosition = new Vector3(m.anchoredPosition.x, -40);
                gamePanelState = OKConstants.GamePanelState.DeckShown;
            }
            Deck.gameObject.SetActive(true);

            // The hand is filled once, on the first seated call during play; later updates go
            // through Deck.UpdateHand.
            if (gvm.Status == OKConstants.GameStatus.Inplay && !Deck.IsInitialized) {
                Deck.SetData(gvm.Me.Value.Hand, OnCardDropped, OnCardDraggedFromDeck, OnCardDoubleTapped);
            }
        } else {
            if (gamePanelState == OKConstants.GamePanelState.DeckShown) {
                RectTransform gt = GamePanel.GetComponent<RectTransform>();
                RectTransform m = Middle.GetComponent<RectTransform>();

                gt.offsetMin = new Vector2(gt.offsetMin.x, 0);

                m.anchoredPosition = new Vector3(m.anchoredPosition.x, 0);

                Debug.Log(m.anchoredPosition);
                gamePanelState = OKConstants.GamePanelState.SouthShown;
            }
            Me.gameObject.SetActive(false);
            Deck.gameObject.SetActive(false);
            South.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Maps are rebuilt from the players the seat panels now hold, so SetPlayers must run first.
    /// Piles are wired when a game is in play for a non-seated viewer, or when the caller passes
    /// isFromGameStart.
    /// </summary>
    private void SetSeatMap(GameViewModel gvm, bool isFromGameStart) {
        seatMap = new Dictionary<int, PlayerGamePanel>();
        idMap = new Dictionary<string, PlayerGamePanel>();

        SetSeat(North);
        SetSeat(West);
        SetSeat(East);

        if (gvm.PlayerState == OKConstants.PlayerTableStatus.Seated) {
            SetSeat(Me);
        } else {
            SetSeat(South);
        }

        if (gvm.Status == OKConstants.GameStatus.Inplay && gvm.PlayerState != OKConstants.PlayerTableStatus.Seated || isFromGameStart) {
            canDrag = true;

            Middle.Initialize(gvm);
            Middle.TurnState = gm.TurnState;
            UnlockGame();
            ResetSides();

            // Spectator: each filled seat draws from the previous node's throw pile, wrapping from
            // first to last. With nodes A, B, C, A's Prev becomes C's Next.
            if (gvm.MySeat == -1) {
                for (LinkedListNode<Player> node = gvm.FilledSeats.First; node != null;
                    node = node.Next) {
                    Player pl = node.Value;
                    int seat = pl.Seat;
                    PlayerGamePanel panel = seatMap[seat];
                    int priorseat = (node.Previous ?? gvm.FilledSeats.Last).Value.Seat;
                    panel.Prev = seatMap[priorseat].Next;
                }
            } else {
                int mySeat = gvm.MySeat;

                for (LinkedListNode<Player> node = gvm.FilledSeats.First; node != null;
                    node = node.Next) {
                    Player pl = node.Value;

                    int seat = pl.Seat;
                    PlayerGamePanel panel = seatMap[seat];
                    int priorseat = (node.Previous ?? gvm.FilledSeats.Last).Value.Seat;
                    int nextseat = (node.Next ?? gvm.FilledSeats.First).Value.Seat;

                    // The local panel keeps ResetSides' links; the player just before the local
                    // seat throws onto the local Prev pile, so the local player draws what they
                    // throw.
                    if (seat != mySeat) {
                        if (nextseat == mySeat) {
                            panel.Next = seatMap[mySeat].Prev;
                        }
                        panel.Prev = seatMap[priorseat].Next;
                    }
                }

                UpdateGoingDoubleUI(gvm);
            }

            Middle.OnCardDragged = OnCardDraggedFromMiddle;
            Middle.OnCardDropped = OnCardDropped;

            OrderSerial.SignCard = gvm.Table.Sign;
            OrderDouble.SignCard = gvm.Table.Sign;

            Middle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Default ring of piles: North throws to NorthWest, West to SouthWest, South to SouthEast,
    /// East to NorthEast, and each seat draws from the previous seat's pile. The four piles are
    /// emptied afterwards.
    /// </summary>
    private void ResetSides() {
        North.Next = NorthWest;
        West.Prev = NorthWest;
        West.Next = SouthWest;
        South.Prev = SouthWest;
        South.Next = SouthEast;
        East.Prev = SouthEast;
        East.Next = NorthEast;
        North.Prev = NorthEast;
        // Me stands in for South when I am seated, so it throws and draws on South's piles.
        Me.Next = SouthEast;
        Me.Prev = SouthWest;

        NorthEast.ClearData();
        NorthWest.ClearData();
        SouthWest.ClearData();
        SouthEast.ClearData();
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate seat or id, so two panels holding the same player would
    /// abort the rebuild.
    /// </summary>
    private void SetSeat(PlayerGamePanel panel) {
        Player pl = panel.GetPlayer();
        if (pl != null) {
            seatMap.Add(pl.Seat, panel);
            idMap.Add(pl.Id, panel);
        }
    }

    /// <summary>
    /// Skips when no game is in play, or when a seated player's refresh is not a start or join. A
    /// spectator during play always gets the piles refreshed.
    /// </summary>
    private void SetSides(GameViewModel gvm, bool isFromGameStart) {
        if (gvm.Status != OKConstants.GameStatus.Inplay ||
            gvm.Status == OKConstants.GameStatus.Inplay && gvm.PlayerState == OKConstants.PlayerTableStatus.Seated && !isFromGameStart) {
            return;
        }

        // Only the local player's own throw pile accepts drops and only its draw pile can be taken
        // from.
        if (gvm.Me != null) {
            PlayerGamePanel myPanel = seatMap[gvm.Me.Value.Seat];
            myPanel.Next.Type = OKConstants.SideType.Throwable;
            myPanel.Prev.Type = OKConstants.SideType.Receivable;
        }

        for (LinkedListNode<Player> node = gvm.FilledSeats.First; node != null; node = node.Next) {
            Player pl = node.Value;
            int seat = pl.Seat;
            PlayerGamePanel panel = seatMap[seat];

            // Each filled seat's throw pile is loaded from gvm.Sides for that seat along with the
            // current turn info.
            panel.Next.Initialize(gvm.Sides[seat], gm.TurnState, gm.Me, gm.Turn);
        }
    }

    /// <summary>
    /// Updates every seated panel's timer; the hand's timer is updated only when the local player
    /// is in the game.
    /// </summary>
    private void UpdateTimers(GameViewModel gvm) {
        foreach (PlayerGamePanel panel in seatMap.Values) {
            panel.UpdateTimer(gvm);
        }

        if (gm.Me != null) {
            Deck.UpdateTimer(gvm);
        }
    }

    /// <summary>
    /// Shown after the game-over popup closes, only for a seated player at a table with at least
    /// two players.
    /// </summary>
    private void ShowGameWillStartPopup() {
        GameViewModel gvm = gm.GetViewModel();
        if (gvm.GetPlayerCount() >= 2 && gvm.PlayerState == OKConstants.PlayerTableStatus.Seated) {
            AlertWindow.Instance().ShowCustomAlertWithTwoButton("TAŞLAR KARIŞTIRILIYOR", "Oyun birazdan başlayacak", "DEVAM ET", "KALK", null, LeaveTable);
        }
    }

    /// <summary>
    /// The start button is offered only to the seated owner while the table is in the pool with two
    /// or three players; in every other case it is hidden.
    /// </summary>
    private void ShowStartGamePopup(GameViewModel gvm) {

        if (gm.Me != null && gm.Me.Id == gvm.Table.Owner && gvm.GetPlayerCount() >= 2 &&
            gvm.GetPlayerCount() < 4 && gvm.Status == OKConstants.GameStatus.Inpool && gvm.PlayerState == OKConstants.PlayerTableStatus.Seated) {

            Deck.StartGameClicked = () => {
                gm.StartGame();
            };

            Deck.ShowStart();
        } else {
            Deck.HideStart();
        }
    }

    /// <summary>
    /// Shown at most once at a time to seated non-owners; handlers that close the alert window
    /// reset the flag.
    /// </summary>
    private void ShowWaitingForOwnerPopup(GameViewModel gvm) {
        if (isWaitingForOwnerVisible) {
            return;
        }

        if (gm.Me != null && gm.Me.Id != gvm.Table.Owner && gvm.GetPlayerCount() >= 2 &&
            gvm.GetPlayerCount() < 4 && gvm.Status == OKConstants.GameStatus.Inpool && gvm.PlayerState == OKConstants.PlayerTableStatus.Seated) {

            AlertWindow.Instance().ShowCustomAlertWithTwoButton("BEKLENİYOR", "Masa sahibinin oyunu başlatması bekleniyor...", "DEVAM ET", "KALK", null, LeaveTable);
            isWaitingForOwnerVisible = true;
        }
    }

    /// <summary>
    /// The double button is visible during play until the local player goes double; after that the
    /// view-cards buttons replace it on all four piles.
    /// </summary>
    private void UpdateGoingDoubleUI(GameViewModel gvm) {
        bool isGoingDouble = gvm.Me != null && gvm.Me.Value.GoingDouble;

        GoDoubleButton.gameObject.SetActive(!isGoingDouble && gvm.Status == OKConstants.GameStatus.Inplay);

        if (isGoingDouble && gvm.Status == OKConstants.GameStatus.Inplay) {
            NorthWest.ShowViewCardsButton();
            NorthEast.ShowViewCardsButton();
            SouthWest.ShowViewCardsButton();
            SouthEast.ShowViewCardsButton();
        } else {
            NorthWest.HideViewCardsButton();
            NorthEast.HideViewCardsButton();
            SouthWest.HideViewCardsButton();
            SouthEast.HideViewCardsButton();
        }
    }

    private bool isGameStartVisible;
    /// <summary>
    /// Set by ShowWaitingForOwnerPopup and cleared by each handler that closes the alert window.
    /// </summary>
    private bool isWaitingForOwnerVisible;

    /// <summary>
    /// Assigned at the end of Start.
    /// </summary>
    public static GameSceneController instance;

    float mouseDownTime;
    Vector2 mouseDownPos;
    bool isMouseDownSet;

    public GameObject VIPBgTable;
    public GameObject VIPTableMotifs;
    public Image VIPLine;

    /// <summary>
    /// Filled by CruseJugDataReady; Cruse is updated only when the data includes a cruse.
    /// </summary>
    public TableCruseJugPanel Jug;
    public TableCruseJugPanel Cruse;

    /// <summary>
    /// Guards OnGameStarting against opening a second countdown panel; OnCountDownClosed clears it.
    /// </summary>
    bool isCountDownActive;
    public void PunchTable(float power) {
    }
}
