/*
 * Keeps the client-side state of one game table in step with server notifications and turns them
 * into events for the UI. Awake registers a handler for each notification type. Each handler casts
 * the notification's Data, updates the shared GameViewModel held in gvm, copies seat and turn
 * values into Me, Turn and TurnState where needed, then invokes one of the public Action fields.
 * Outgoing actions such as sitting, drawing, throwing and finishing are forwarded to
 * WSAPI.Instance, and their results come back later as notifications. Initialize must run before
 * table notifications are handled, because it is what first creates gvm.
 */
using System;
using Assets.Scripts.BaseObjects;
using EvleTra;

namespace Assets.Scripts.Helpers
{
    public class GameManager : TELSAREXBaseScriptableObject
    {
        /// <summary>
        /// The view model every handler reads and changes. CreateViewModel creates it on Initialize
        /// and replaces it on a table reset; game start and last-seat reconnection update it in
        /// place.
        /// </summary>
        private GameViewModel gvm;

        public OKConstants.GameStatus Status { get; set; }

        public int Turn { get; set; }

        public Player Me { get; set; }

        /// <summary>
        /// Set from hand size and the seat comparison at game start, reconnection and view-model
        /// creation. After that, NextTurn notifications move it to the before-draw state and
        /// NextMove notifications move it to the after-draw state.
        /// </summary>
        public OKConstants.TurnState TurnState { get; set; }

        public int TableId { get; set; }

        public Table TableData { get; set; }

        /// <summary>
        /// The seat passed to Initialize; -1 means join without sitting, otherwise JoinedTable
        /// sends a sit request for it.
        /// </summary>
        public int Seat { get; set; }

        /// <summary>
        /// Events are invoked directly, so each one needs a subscriber attached before its
        /// notification can arrive.
        /// </summary>
        public Action<GameViewModel> TableJoined;

        public Action<GameViewModel> TableSat;

        public Action TableSitError;

        public Action TableSitVIPError;

        public Action<GameViewModel, int> TableStood;

        public Action<GameViewModel> IStood;

        public Action<int> GameStarting;

        public Action<GameViewModel> GameStarted;

        public Action<GameViewModel, NextTurnData> TurnChanged;

        public Action<GameViewModel, NextTurnData> TurnTimedOut;

        public Action<GameViewModel, NextMoveData> PlayerPlayed;

        public Action<GameViewModel, NextMoveData> IPlayed;

        public Action<GameViewModel, Player> GoingDouble;

        public Action<GameViewModel, GameOverData> GameEnded;

        public Action<string> PlayError;

        public Action<GameViewModel> TableReset;

        public Action<GameViewModel> OwnerChanged;

        public Action<bool, Profile> SocketStateChanged;

        public Action<GameViewModel> ReconnectedTable;

        public Action<int, OKConstants.EmojiType, Emoji> EmojiSent;

        public Action<ChatMsg> ReceivedTableChatMsg;
        public Action<ChatMsg> SendedTableChatMsg;

        public Action<ReceivedGiftData> GiftReceived;

        public Action ChangedProfile;

        public Action<ItemChangedData> ChangedItem;

        public Action<Profile> OnPlayerJoinedTable;
        public Action<Profile> OnPlayerLeftTable;

        public Action<Item> SelectedItem;

        public Action<Jug> OnJugBroken;

        private void Awake()
        {
            // Some notification types share a handler: SitTable and PlayerSit both go to
            // SatAtTable, and GoDouble and PlayerGoingDouble both go to GoDoubleReceived.
            subscribeToNotificationWithSelector(OKConstants.NotificationType.CountDownForStart, CountDownReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.StartGame, StartedGame);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.SitTable, SatAtTable);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.SitTableError, SitTableError);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.SitTableErrorNotVIP, NotVIPError);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.PlayerSit, SatAtTable);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.PlayerStand, StoodFromTable);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.PlayerJoined, PlayerJoinedTable);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.PlayerLeft, PlayerLeftTable);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.StandTable, IStoodFromTable);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.KickedFromTable, KickedFromTable);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.NextMove, NextMoveReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.NextTurn, NextTurnReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.GoDouble, GoDoubleReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.PlayerGoingDouble, GoDoubleReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.TimeoutTurn, TurnTimeoutReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.GameOver, GameOverReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.PlayError, PlayErrorReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.ResetTable, TableResetReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.OwnerChanged, OwnerChangedReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.SocketDisconnected, SocketDisconnectedReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChangedReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.GoLastSeat, GoLastSeatReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.GoLastSeatError, GoLastSeatErrorReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.EmojiReceived, EmojiReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.TableChatMsgReceived, TableChatMsgReceived);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.TableChatMsgSended, TableChatMsgSended);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.ReceivedGift, ReceivedGift);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.ItemChanged, ItemChanged);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ItemSelected, ItemSelected);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.JugBroken, JugBroken);
        }

        private void JugBroken(Notification n)
        {
            Jug jug = (Jug)n.Data;
            // Only breaks belonging to the local profile raise OnJugBroken; the rest are ignored.
            if (jug.Profile.Id == ProfileViewModel.Instance.MyProfile.Id)
            {
                OnJugBroken(jug);
            }
        }

        private void ItemSelected(Notification n)
        {
            Item gift = (Item)n.Data;
            // The selection is recorded against the local player's id before subscribers run, so
            // they see the updated view model.
            gvm.SetGift(gift, ProfileViewModel.Instance.MyProfile.Id);
            SelectedItem(gift);
        }

        private void GoLastSeatErrorReceived(Notification n)
        {
            // Failing to return to the last seat sends the user back to the main scene with no
            // event raised.
            SceneManager.Instance.GotoMainScene();
        }

        private void ItemChanged(Notification n)
        {
            ItemChangedData data = (ItemChangedData)n.Data;
            gvm.SetGift(data.Item, data.UserId);
            ChangedItem(data);
        }

        private void ProfileChanged(Notification n)
        {
            ChangedProfile();
        }

        private void PlayerLeftTable(Notification not)
        {
            string playerId = not.Data.ToString();
            // The lookup runs before RemoveUser changes the table, and its result is what
            // OnPlayerLeftTable receives.
            Profile profile = gvm.GetProfileById(playerId);
            gvm.Table.RemoveUser(playerId);
            OnPlayerLeftTable(profile);
        }

        private void PlayerJoinedTable(Notification not)
        {
            Profile profile = (Profile)not.Data;
            gvm.Table.Users.Add(profile);
            OnPlayerJoinedTable(profile);
        }

        private void ReceivedGift(Notification n)
        {
            ReceivedGiftData gift = (ReceivedGiftData)n.Data;
            // The gift is attached to the recipient, ToId, not to the sender.
            gvm.SetGift(gift.Item, gift.ToId);
            GiftReceived(gift);
        }

        private void TableChatMsgReceived(Notification n)
        {
            ChatMsg msg = (ChatMsg)n.Data;
            ReceivedTableChatMsg(msg);
        }

        private void TableChatMsgSended(Notification n)
        {
            ChatMsg msg = (ChatMsg)n.Data;
            SendedTableChatMsg(msg);
        }

        private void CountDownReceived(Notification not)
        {
            int milliseconds = (int)not.Data;
            // Integer division truncates: 4500 ms reaches GameStarting as 4 seconds, and anything
            // under 1000 ms as 0.
            GameStarting(milliseconds / 1000);
        }

        private void EmojiReceived(Notification not)
        {
            Emoji emoji = (Emoji)not.Data;

            // The positions are checked north, west, south, east and the first match wins; the
            // seat stays -1 when the sender matches none of the four.
            int seat = -1;
            if (gvm.NorthPlayer != null && gvm.NorthPlayer.Id == emoji.SenderId)
            {
                seat = gvm.NorthPlayer.Seat;
            }
            else if (gvm.WestPlayer != null && gvm.WestPlayer.Id == emoji.SenderId)
            {
                seat = gvm.WestPlayer.Seat;
            }
            else if (gvm.SouthPlayer != null && gvm.SouthPlayer.Id == emoji.SenderId)
            {
                seat = gvm.SouthPlayer.Seat;
            }
            else if (gvm.EastPlayer != null && gvm.EastPlayer.Id == emoji.SenderId)
            {
                seat = gvm.EastPlayer.Seat;
            }

            EmojiSent(seat, emoji.Type, emoji);
        }

        private void GoDoubleReceived(Notification not)
        {
            Player player = not.Data as Player;
            // Data is cast with as, so a payload that is not a Player reaches GoDouble and
            // GoingDouble as null.
            gvm.GoDouble(player);
            GoingDouble(gvm, player);
        }

        private void GoLastSeatReceived(Notification not)
        {
            var table = (Table) not.Data;
            // Reinitialises the existing view model in place, so references subscribers already
            // hold stay current, unlike TableResetReceived, which builds a new one.
            gvm.Initialize(table);

            if (gvm.Status == OKConstants.GameStatus.Inplay && gvm.Me != null) {
                Me = gvm.Me.Value;
                Turn = gvm.Table.Turn;
                TurnState = Me.Hand.Length == 15
                    ? OKConstants.TurnState.MyTurnAfterDeckOrLeft
                    : Turn == Me.Seat
                        ? OKConstants.TurnState.MyTurnBeforeDeckOrLeft
                        : OKConstants.TurnState.NotMyTurn;
            }

            ReconnectedTable(gvm);
        }

        private void ProfileChangedReceived(Notification not) {
            var profile = (Profile)not.Data;

            // A profile notification after a disconnect is treated as the reconnection signal: the
            // flag is cleared and SocketStateChanged reports true with that profile.
            // ChangedProfile fires either way.
            if (isSocketDisconnected) {
                isSocketDisconnected = false;
                SocketStateChanged(!isSocketDisconnected, profile);
            }
            ChangedProfile();
        }

        /// <summary>
        /// True between a SocketDisconnected notification and the next ProfileChanged notification.
        /// </summary>
        bool isSocketDisconnected = false;
        private void SocketDisconnectedReceived(Notification obj) {
            isSocketDisconnected = true;
            // Reports false, meaning disconnected, with no profile.
            SocketStateChanged(!isSocketDisconnected, null);
        }

        private void OwnerChangedReceived(Notification not) {
            // The new owner arrives as the notification's data and is stored in its string form.
            gvm.Table.Owner = not.Data.ToString();
            OwnerChanged(gvm);
        }

        public void Initialize(Table table, int seat)
        {
            // Order matters: TableData and Seat must be set before JoinedTable, which builds the
            // view model from TableData and may sit at Seat.
            TableData = table;
            Seat = seat;
            JoinedTable();
        }

        public void Sit(int seat)
        {
            // Only sends the request; the outcome returns as a SitTable, SitTableError or
            // SitTableErrorNotVIP notification.
            WSAPI.Instance.SitTable(seat);
        }

        public void Invite(int seat)
        {

        }

        public void GetCardFromLeft() {
            WSAPI.Instance.GetCardFromLeft();
        }

        public void GetCardFromMiddle() {
            WSAPI.Instance.GetCardFromDeck();
        }

        public void GoDouble() {
            WSAPI.Instance.GoDouble();
        }

        public void ThrowCard(Card card) {
            WSAPI.Instance.ThrowCard(card);
        }

        public void StartGame()
        {
            WSAPI.Instance.StartGame();
        }

        public void EndGame(Card card, Card[][] pairedHand)
        {
            WSAPI.Instance.FinishGame(card, pairedHand);
        }

        private void JoinedTable()
        {
            CreateViewModel(TableData);
            // Subscribers see the joined table before any sit request is sent.
            TableJoined(gvm);
            // Sits only when the view model shows no seat for the local player (MySeat is -1) and
            // a seat was requested, so rejoining a table the player already sits at sends nothing.
            if (gvm.MySeat == -1 && Seat != -1)
            {
                Sit(Seat);
            }
        }

        private void CreateViewModel(Table table) {
            // A fresh instance each time, so a table reset drops whatever the previous view model
            // held.
            gvm = new GameViewModel();
            gvm.Initialize(table);
            // Me, Turn and TurnState are refreshed only when a game is in play and the local
            // player is seated; otherwise they keep their earlier values.
            if (gvm.Status == OKConstants.GameStatus.Inplay && gvm.Me != null) {
                Me = gvm.Me.Value;
                Turn = gvm.Table.Turn;
                // Example: with Me.Seat 2 and 14 tiles, the state is MyTurnBeforeDeckOrLeft when
                // Turn is 2 and NotMyTurn when Turn is 3; any 15-tile hand gives
                // MyTurnAfterDeckOrLeft.
                TurnState = Me.Hand.Length == 15
                    ? OKConstants.TurnState.MyTurnAfterDeckOrLeft
                    : Turn == Me.Seat
                        ? OKConstants.TurnState.MyTurnBeforeDeckOrLeft
                        : OKConstants.TurnState.NotMyTurn;
            }
        }

        /// <summary>
        /// Handles both the local player's sit and another player's sit. Me is refreshed whenever
        /// the view model now has a local player, and it is never cleared here.
        /// </summary>
        public void SatAtTable(Notification not)
        {
            var player = (Player)not.Data;
            gvm.SeatPlayer(player);
            if (gvm.Me != null)
            {
                Me = gvm.Me.Value;
            }
            TableSat(gvm);
        }

        public void SitTableError(Notification not)
        {
            TableSitError();
        }

        private void NotVIPError(Notification n)
        {
            TableSitVIPError();
        }

        public void StoodFromTable(Notification not)
        {
            var player = (Player)not.Data;
            gvm.StandPlayer(player);
            // The seat comes from the notification's player, not from the view model after
            // StandPlayer.
            TableStood(gvm, player.Seat);
        }

        public void IStoodFromTable(Notification not)
        {
            gvm.StandMe();
            // Clearing Me makes later NextMove and NextTurn handlers compute NotMyTurn.
            Me = null;
            IStood(gvm);
        }

        /// <summary>
        /// Being kicked is handled exactly like standing up, including raising IStood.
        /// </summary>
        public void KickedFromTable(Notification not)
        {
            gvm.StandMe();
            Me = null;
            IStood(gvm);
        }

        private void StartedGame(Notification not)
        {
            var table = (Table)not.Data;
            gvm.Initialize(table);
            // At game start a 15-tile hand has already drawn; any other hand must still draw on its
            // own turn and waits on another seat's.
            if (gvm.Status == OKConstants.GameStatus.Inplay && gvm.Me != null)
            {
                Me = gvm.Me.Value;
                Turn = gvm.Table.Turn;
                TurnState = Me.Hand.Length == 15
                    ? OKConstants.TurnState.MyTurnAfterDeckOrLeft
                    : Turn == Me.Seat
                        ? OKConstants.TurnState.MyTurnBeforeDeckOrLeft
                        : OKConstants.TurnState.NotMyTurn;
            }
            GameStarted(gvm);
        }

        private void NextMoveReceived(Notification not)
        {
            var data = (NextMoveData)not.Data;
            gvm.PlayMove(data);
            // Turn is not refreshed here, so this compares against the value set by the last turn
            // change. A move made on the local player's turn moves TurnState to after-draw.
            TurnState = Me != null && Me.Seat == Turn
                ? OKConstants.TurnState.MyTurnAfterDeckOrLeft
                : OKConstants.TurnState.NotMyTurn;
            // Decided by comparing the move's seat with the view model's seat for the local
            // player.
            if (gvm.MySeat == data.Seat)
            {
                IPlayed(gvm, data);
            }
            else
            {
                PlayerPlayed(gvm, data);
            }
        }

        private void TurnTimeoutReceived(Notification not) {
            var data = (NextTurnData)not.Data;
            // Only Turn is refreshed; unlike in NextTurnReceived, TurnState keeps its previous
            // value.
            gvm.ChangeTurn(data);
            Turn = gvm.Table.Turn;
            TurnTimedOut(gvm, data);
        }

        private void NextTurnReceived(Notification not)
        {
            var data = (NextTurnData) not.Data;
            gvm.ChangeTurn(data);
            Turn = gvm.Table.Turn;
            // A new turn begins before the draw, so the local player's turn maps to
            // MyTurnBeforeDeckOrLeft.
            TurnState = Me != null && Me.Seat == Turn
                ? OKConstants.TurnState.MyTurnBeforeDeckOrLeft
                : OKConstants.TurnState.NotMyTurn;
            TurnChanged(gvm, data);
        }

        private void GameOverReceived(Notification not)
        {
            var data = (GameOverData)not.Data;
            gvm.FinishGame(data);
            GameEnded(gvm, data);
        }

        private void PlayErrorReceived(Notification not)
        {
            // The error payload is passed on in its string form.
            var data = not.Data.ToString();
            PlayError(data);
        }

        private void TableResetReceived(Notification not)
        {
            // Replaces gvm. Subscribers get the new instance through TableReset's argument, and
            // any reference to the old one no longer tracks the table.
            CreateViewModel((Table)not.Data);
            TableReset(gvm);
        }

        public GameViewModel GetViewModel()
        {
            // Null until Initialize has run.
            return gvm;
        }
    }
}
