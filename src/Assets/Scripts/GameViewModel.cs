/*
 * Keeps the client's view of one card table: its seats, which seat is the local player's, whose
 * turn it is and the four side stacks. Each handler for a server message writes into Table, and
 * where seats changed it calls SetData, which rebuilds FilledSeats, Me, MySeat and the
 * compass-placed players from the four seats. Initialize must run before any other method, since
 * they all read Table. Sides is rebuilt only while the status is Inplay, so PlayMove and
 * ChangeTurn depend on an earlier SetData made during play.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.BaseObjects;
using EvleTra;
using Assets.Scripts;

namespace Assets.Scripts {
    public class GameViewModel {
        /// <summary>
        /// Seat index 0 to 3 of the local player, or -1 while they are only watching; SetData
        /// resets it on every rebuild.
        /// </summary>
        public int MySeat;

        public GameViewModel () { }

        public Table Table { get; set; }
        public OKConstants.GameStatus Status { get; set; }
        public OKConstants.PlayerTableStatus PlayerState { get; set; }
        public Player NorthPlayer { get; set; }
        public Player WestPlayer { get; set; }
        public Player SouthPlayer { get; set; }
        public Player EastPlayer { get; set; }
        /// <summary>
        /// Node of the local player inside FilledSeats, so Previous and Next reach the neighbouring
        /// occupied seats; null while watching.
        /// </summary>
        public LinkedListNode<Player> Me { get; set; }
        /// <summary>
        /// Side stacks indexed by seat number 0 to 3.
        /// </summary>
        public Stack<Card>[] Sides { get; set; }

        /// <summary>
        /// Occupied seats in ascending seat order, with empty seats skipped.
        /// </summary>
        public LinkedList<Player> FilledSeats { get; set; }

        public void Initialize (Table t) {
            Table = t;
            MySeat = -1;
            SetData ();
        }

        public void SeatPlayer (Player player) {
            SetSeat (player.Seat, player);
            SetData ();
        }

        /// <summary>
        /// A spectator is any user in Table.Users whom TableSeats.HasSeat does not find in a seat.
        /// </summary>
        public List<Profile> GetSpectatorList () {
            List<Profile> spectators = new List<Profile> ();

            for (int i = 0; i < Table.Users.Count; i++) {
                if (!Table.TableSeats.HasSeat (Table.Users [i].Id)) {
                    spectators.Add (Table.Users [i]);
                }
            }

            return spectators;
        }

        /// <summary>
        /// Linear search over the table's users; returns null when no user has the id.
        /// </summary>
        public Profile GetProfileById (string id) {
            for (int i = 0; i < Table.Users.Count; i++) {
                if (Table.Users [i].Id == id) {
                    return Table.Users [i];
                }
            }
            return null;
        }

        /// <summary>
        /// The owner id is cleared only when the standing player owned the table, and the seat is
        /// emptied before the rebuild so that SetData no longer sees them.
        /// </summary>
        public void StandPlayer (Player player) {
            SetSeat (player.Seat, null);
            if (player.Id == Table.Owner) {
                Table.Owner = string.Empty;
            }
            SetData ();
        }

        /// <summary>
        /// Needs Me to be non-null, that is, the local player is seated.
        /// </summary>
        public void StandMe () {
            StandPlayer (Me.Value);
        }

        /// <summary>
        /// For GetCardLeft the mover takes the top card from the previous occupied seat's stack.
        /// With seats 0, 2 and 3 filled and seat 0 moving, the previous seat wraps to 3, so
        /// Sides[3] is popped.
        /// </summary>
        public void PlayMove (NextMoveData nm) {
            Table.Deck = nm.Deck;
            Table.DeckCardCount = nm.DeckCardCount;

            if (nm.CommandType == OKConstants.PlayCommandType.GetCardLeft) {
                int seat = FindPreviousSeat (nm.Seat);
                Sides [seat].Pop ();
            }
        }

        /// <summary>
        /// Previous occupied seat, wrapping from the first node to the last; returns -1 when the
        /// seat is not in FilledSeats.
        /// </summary>
        private int FindPreviousSeat (int seat) {
            for (var node = FilledSeats.First; node != null; node = node.Next) {
                if (node.Value.Seat == seat) {
                    if (node.Previous == null) {
                        return FilledSeats.Last.Value.Seat;
                    } else {
                        return node.Previous.Value.Seat;
                    }
                }
            }
            return -1;
        }

        public void ChangeTurn (NextTurnData nt) {
            Table.Turn = nt.Turn;
            Table.Deck = nt.Deck;
            Table.UpdatedAt = nt.UpdatedAt;
            Table.DeckCardCount = nt.DeckCardCount;

            // The card played by nt.Seat goes on top of that seat's own stack, where the next
            // player's GetCardLeft will pop it.
            Sides [nt.Seat].Push (nt.Card);
        }

        /// <summary>
        /// A null player means the local player is going double. Any other player is written into
        /// their seat as received, and SetData rebuilds the derived seat fields from the seats.
        /// </summary>
        public void GoDouble (Player player) {
            if (player == null) {
                Me.Value.GoingDouble = true;
                SetSeat (Me.Value.Seat, Me.Value);
            }
            else {
                SetSeat (player.Seat, player);
            }
            SetData ();
        }

        public void FinishGame (GameOverData god) {
            Table.Vault = god.Vault;
            Table.Pot = god.Pot;

            // LastPot records the pot together with the breaking player's profile only when the
            // pot was taken.
            if (god.PotTaken) {
                Table.LastPot = god.Pot;
                Table.LastPot.Breaker = god.Player.Profile;
            }

            Table.Status = (int)OKConstants.GameStatus.Ended;
            Table.UpdatedAt = 0;
            if (Me != null) {
                Me.Value.Hand = null;
            }
            Status = OKConstants.GameStatus.Ended;

            // A Result of -1 skips the seat write and the rebuild; any other value is used as the
            // seat index for god.Player.
            if (god.Result == -1) {
                return;
            }

            SetSeat (god.Result, god.Player);
            SetData ();
        }

        /// <summary>
        /// Rebuilds every seat-derived field from the four seats, so callers change seats through
        /// SetSeat and then call this.
        /// </summary>
        private void SetData () {
            FilledSeats = new LinkedList<Player> ();
            Me = null;
            MySeat = -1;

            Player[] players = new Player[] {
                Table.TableSeats.Seat0,
                Table.TableSeats.Seat1,
                Table.TableSeats.Seat2,
                Table.TableSeats.Seat3
            };

            for (var i = 0; i < 4; i++) {
                if (players [i] != null) {
                    if (players [i].IsMe ()) {
                        MySeat = i;
                        Me = new LinkedListNode<Player> (players [i]);
                        FilledSeats.AddLast (Me);
                    } else {
                        LinkedListNode<Player> node = new LinkedListNode<Player> (players [i]);
                        FilledSeats.AddLast (node);
                    }
                }
            }

            // While watching, seats map straight to compass positions: seat 0 is north, 1 is west,
            // 2 is south and 3 is east.
            if (Me == null) {
                NorthPlayer = players [0];
                WestPlayer = players [1];
                SouthPlayer = players [2];
                EastPlayer = players [3];
                PlayerState = OKConstants.PlayerTableStatus.Watching;
            } else {
                // Rotates the table so the local player is always south. With MySeat 1: north is
                // 3, west is 0 and east is 2.
                int north = (MySeat + 2) % 4;
                int west = (MySeat + 3) % 4;
                int east = (MySeat + 1) % 4;
                NorthPlayer = players [north];
                WestPlayer = players [west];
                EastPlayer = players [east];
                SouthPlayer = Me.Value;
                PlayerState = OKConstants.PlayerTableStatus.Seated;
            }

            Status = (OKConstants.GameStatus)Table.Status;

            // In any other status Sides keeps its previous value.
            if (Status == OKConstants.GameStatus.Inplay) {
                Sides = new Stack<Card>[] {
                    Table.TableSides.Side0,
                    Table.TableSides.Side1,
                    Table.TableSides.Side2,
                    Table.TableSides.Side3
                };
            }
        }

        public bool IsMyTurn () {
            // While watching MySeat is -1, so this is false unless Turn is also -1.
            return MySeat == Table.Turn;
        }

        public int GetPlayerCount () {
            int playerCount = 0;
            if (Table.TableSeats.Seat0 != null) {
                playerCount++;
            }
            if (Table.TableSeats.Seat1 != null) {
                playerCount++;
            }
            if (Table.TableSeats.Seat2 != null) {
                playerCount++;
            }
            if (Table.TableSeats.Seat3 != null) {
                playerCount++;
            }

            return playerCount;
        }

        /// <summary>
        /// A seat outside 0 to 3 matches no case and changes nothing.
        /// </summary>
        private void SetSeat (int seat, Player value) {
            switch (seat) {
            case 0:
                Table.TableSeats.Seat0 = value;
                break;
            case 1:
                Table.TableSeats.Seat1 = value;
                break;
            case 2:
                Table.TableSeats.Seat2 = value;
                break;
            case 3:
                Table.TableSeats.Seat3 = value;
                break;
            }
        }

        /// <summary>
        /// Items that are not presentable are ignored; otherwise the first seat whose player id
        /// matches takes the item as the profile's SelectedItem.
        /// </summary>
        public void SetGift (Item item, string userId) {
            if (!item.IsPresentable) {
                return;
            }
            if (Table.TableSeats.Seat0 != null && Table.TableSeats.Seat0.Id == userId) {
                Table.TableSeats.Seat0.Profile.SelectedItem = item;
            }
            else if (Table.TableSeats.Seat1 != null && Table.TableSeats.Seat1.Id == userId)
            {
                Table.TableSeats.Seat1.Profile.SelectedItem = item;
            }
            else if (Table.TableSeats.Seat2 != null && Table.TableSeats.Seat2.Id == userId)
            {
                Table.TableSeats.Seat2.Profile.SelectedItem = item;
            }
            else if (Table.TableSeats.Seat3 != null && Table.TableSeats.Seat3.Id == userId)
            {
                Table.TableSeats.Seat3.Profile.SelectedItem = item;
            }
        }
    }
}
