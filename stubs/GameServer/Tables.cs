// The game server stand-in: rooms, tables and the hand itself, with stand-in opponents (bots)
// that sit beside a player and take their turns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class ServerState
    {
        const int WinXp = 100;
        const int EndXp = 20;

        bool HandleTable(Session s, User u, string name, JsonObject d)
        {
            Table t = u.Table;
            switch (name)
            {
                case "lobby":
                    Ok(s, name, new JsonArray(Rooms.Select(r => (JsonNode)RoomJson(r, u)).ToArray()));
                    return true;
                case "join_room":
                    JoinRoom(s, u, d["room_id"] != null ? Rooms.FirstOrDefault(r => r.Id == (int)d["room_id"]) : AutoRoom(u));
                    return true;
                case "leave_room":
                    u.Room?.Members.Remove(u);
                    u.Room = null;
                    Ok(s, name);
                    return true;
                case "join_table":
                case "go_to_table":
                    t = FindTable((int)d["table_id"]);
                    // Following a player: an empty table means they have left it.
                    if (t == null || name == "go_to_table" && t.Users.Count == 0)
                    {
                        Fail(s, name, "table_not_found");
                        return true;
                    }
                    JoinTable(u, t);
                    Ok(s, name, TableJson(t, u));
                    return true;
                case "leave_table":
                    if (t != null)
                    {
                        LeaveTable(u);
                    }
                    Ok(s, name);
                    return true;
                case "stand_table":
                    if (t == null || u.Seat < 0)
                    {
                        Fail(s, name, "not_seated");
                        return true;
                    }
                    // The answer comes before what the table hears (a bot taking the seat).
                    Ok(s, name);
                    Stand(u);
                    return true;
                case "sit_table":
                    int seat = (int)d["seat"];
                    if (CanSit(s, name, u, t, seat))
                    {
                        s.Send(Reply(name, PlayerJson(SeatUser(u, t, seat), seat, u)));
                        SeatEvents(u, t, seat);
                    }
                    return true;
                case "quick_play":
                    QuickPlay(s, u);
                    return true;
                case "start_game":
                    string err = t == null || u.Seat < 0 ? "not_seated" : t.OwnerId != u.Id ? "not_owner" : t.InPlay || t.Starting ? "game_in_play" : t.SeatedCount < 2 ? "not_enough_players" : null;
                    if (err != null)
                    {
                        Fail(s, name, err);
                        return true;
                    }
                    Ok(s, name);
                    Countdown(t);
                    return true;
                case "go_last_seat":
                    if (t == null || u.Seat < 0)
                    {
                        Fail(s, name, "not_found");
                        return true;
                    }
                    Ok(s, name, TableJson(t, u));
                    return true;
                case "play":
                    Play(s, u, t, (string)d["cmd"]?["name"], d["cmd"]?["data"] as JsonObject ?? new JsonObject());
                    return true;
                case "go_double":
                    if (t == null || u.Seat < 0 || !t.InPlay)
                    {
                        Fail(s, name, "not_playing");
                        return true;
                    }
                    t.Double[u.Seat] = true;
                    Ok(s, name);
                    ToTable(t, u, "player_going_double", x => PlayerJson(t, u.Seat, x));
                    return true;
                case "get_table_game_state":
                    if (t == null)
                    {
                        Fail(s, name, "not_at_table");
                        return true;
                    }
                    JsonObject state = TableJson(t, u);
                    state["hand"] = u.Seat >= 0 && t.Hands[u.Seat] != null ? Cards(t.Hands[u.Seat]) : new JsonArray();
                    Ok(s, name, state);
                    return true;
                case "get_table_chat_msgs":
                    IEnumerable<JsonObject> chat = t == null ? new JsonObject[0] : Enumerable.Reverse(t.Chat);
                    Ok(s, name, new JsonArray(chat.Skip(20 * (int)d["page"]).Take(20).Select(m => m.DeepClone()).ToArray()));
                    return true;
                case "send_table_chat_msg":
                    string body = ((string)d["body"] ?? string.Empty).Trim();
                    err = t == null ? "not_at_table" : body.Length == 0 ? "empty_message" : u.Level < Settings.MinLevelForTableChat ? "insufficient_xp" : null;
                    if (err != null)
                    {
                        Fail(s, name, err);
                        return true;
                    }
                    Ok(s, name, TableSay(u, body));
                    return true;
                case "send_emoji":
                    if (t == null)
                    {
                        Fail(s, name, "not_at_table");
                        return true;
                    }
                    Ok(s, name);
                    SendEmoji(u, (int)d["type"]);
                    return true;
                case "get_table_invite_list":
                    Ok(s, name, Profiles(FriendsOf(u, d["installed_friends"] as JsonArray).Where(x => x.Online && (t == null || x.Table != t)), u));
                    return true;
                case "invite_table":
                    if (t == null)
                    {
                        Fail(s, name, "not_at_table");
                        return true;
                    }
                    IEnumerable<string> ids = d["user_ids"] is JsonArray a ? a.Select(n => n.ToString()) : new[] { (string)d["user_id"] };
                    foreach (User to in ids.Select(FindUser).Where(x => x != null && x != u))
                    {
                        InviteToTable(u, to);
                    }
                    Ok(s, name);
                    return true;
            }
            return false;
        }

        Room AutoRoom(User u)
        {
            return Rooms.Where(r => !r.IsVip && r.Members.Count < r.MaxUserCount && r.MinBet <= u.Coin).OrderByDescending(r => r.MinBet).FirstOrDefault()
                ?? Rooms.FirstOrDefault(r => !r.IsVip && r.Members.Count < r.MaxUserCount) ?? Rooms[0];
        }

        void JoinRoom(Session s, User u, Room room)
        {
            const string name = "join_room";
            if (room == null)
            {
                Fail(s, name, "room_not_found");
                return;
            }
            if (!room.Members.Contains(u) && room.Members.Count >= room.MaxUserCount)
            {
                Fail(s, name, "room_full");
                return;
            }
            if (!Afford(s, name, u, "coin", room.MinBet))
            {
                return;
            }
            EnterRoom(u, room);
            Ok(s, name, RoomJson(room, u));
        }

        void EnterRoom(User u, Room room)
        {
            if (u.Room != room)
            {
                u.Room?.Members.Remove(u);
                room.Members.Add(u);
                u.Room = room;
            }
        }

        void JoinTable(User u, Table t)
        {
            if (u.Table != null && u.Table != t)
            {
                LeaveTable(u);
            }
            EnterRoom(u, t.Room);
            u.Table = t;
            if (!t.Users.Contains(u))
            {
                t.Users.Add(u);
                ToTable(t, u, "user_joined_table", x => new JsonObject { ["user_info"] = ProfileJson(u, x) });
            }
        }

        public void LeaveTable(User u)
        {
            Table t = u.Table;
            if (t == null)
            {
                return;
            }
            if (u.Seat >= 0)
            {
                Stand(u);
            }
            t.Users.Remove(u);
            u.Table = null;
            ToTable(t, u, "user_left_table", x => new JsonObject { ["user_id"] = u.Id });
        }

        bool CanSit(Session s, string name, User u, Table t, int seat)
        {
            string err = t == null ? "table_not_found" : seat < 0 || seat > 3 ? "invalid_seat" : t.InPlay || t.Starting ? "game_in_play"
                : t.Seats[seat] != null ? "seat_taken" : u.Table == t && u.Seat >= 0 ? "already_seated" : t.IsVip && !u.IsVip ? "not_vip" : null;
            if (err != null)
            {
                Fail(s, name, err);
                return false;
            }
            return Afford(s, name, u, "coin", t.Bet);
        }

        Table SeatUser(User u, Table t, int seat)
        {
            JoinTable(u, t);
            t.Seats[seat] = u;
            t.Double[seat] = false;
            u.Seat = seat;
            return t;
        }

        /// <summary>
        /// Tells the table and the room that a player sat, names an owner if the table had none, and
        /// lets bots follow or the countdown begin.
        /// </summary>
        void SeatEvents(User u, Table t, int seat)
        {
            ToTable(t, u, "player_sit", x => PlayerJson(t, seat, x));
            ToRoom(t.Room, u, "room_player_sit_table", new JsonObject { ["player_data"] = PlayerJson(t, seat, null), ["room_id"] = t.Room.Id, ["table_id"] = t.Id });
            if (t.OwnerId == null && !u.IsBot)
            {
                t.OwnerId = u.Id;
                ToTable(t, null, "owner_changed", x => JsonValue.Create(u.Id));
            }
            SeatsChanged(t);
        }

        int BotTarget(Table t)
        {
            return Math.Min(4, t.Seats.Count(x => x != null && !x.IsBot) + Settings.TableBots);
        }

        void SeatsChanged(Table t)
        {
            if (t.InPlay || t.Starting || t.Status == "ended")
            {
                return;
            }
            if (t.SeatedCount == 4)
            {
                Countdown(t);
            }
            else if (t.HasHuman && t.SeatedCount < BotTarget(t))
            {
                int id = t.MoveId;
                After(Settings.BotDelayMs, () =>
                {
                    User bot = Users.Values.FirstOrDefault(x => x.IsBot && x.Table == null);
                    int free = Array.IndexOf(t.Seats, null);
                    if (t.MoveId == id && !t.InPlay && !t.Starting && t.HasHuman && t.SeatedCount < BotTarget(t) && bot != null && free >= 0)
                    {
                        if (bot.Coin < t.Bet)
                        {
                            bot.Coin += 10 * t.Bet;
                        }
                        if (t.IsVip)
                        {
                            bot.VipEndsAt = Now() + 365 * 86400;
                        }
                        SeatUser(bot, t, free);
                        SeatEvents(bot, t, free);
                    }
                });
            }
        }

        /// <summary>
        /// A player gets up. During a hand a bot takes over the seat and its tiles; a table left with
        /// no player sends its bots away.
        /// </summary>
        public void Stand(User u)
        {
            Table t = u.Table;
            int seat = u.Seat;
            JsonObject roomData = new JsonObject { ["player_data"] = PlayerJson(t, seat, null), ["room_id"] = t.Room.Id, ["table_id"] = t.Id };
            Dictionary<User, JsonNode> stand = t.Users.ToDictionary(x => x, x => (JsonNode)PlayerJson(t, seat, x));
            t.Seats[seat] = null;
            u.Seat = -1;
            ToTable(t, u, "player_stand", x => stand[x]);
            ToRoom(t.Room, u, "room_player_stand_table", roomData);
            if (t.OwnerId == u.Id)
            {
                t.OwnerId = t.Seats.FirstOrDefault(x => x != null && !x.IsBot)?.Id;
                ToTable(t, null, "owner_changed", x => JsonValue.Create(t.OwnerId ?? string.Empty));
            }
            if (t.InPlay && !u.IsBot)
            {
                User bot = Users.Values.FirstOrDefault(x => x.IsBot && x.Table == null);
                if (bot != null)
                {
                    SeatUser(bot, t, seat);
                    ToTable(t, bot, "player_sit", x => PlayerJson(t, seat, x));
                    if (t.Turn == seat)
                    {
                        ScheduleTurn(t);
                    }
                }
                else
                {
                    GameOver(t, -1, seat, t.LastTaken ?? t.Hands[seat][0], null, "throw_card", null);
                }
                return;
            }
            if (t.Starting && t.SeatedCount < 2)
            {
                t.Starting = false;
                t.MoveId++;
            }
            if (!t.HasHuman && !t.InPlay)
            {
                foreach (User bot in t.Seats.Where(x => x != null).ToList())
                {
                    LeaveTable(bot);
                }
            }
            else
            {
                SeatsChanged(t);
            }
        }

        void QuickPlay(Session s, User u)
        {
            const string name = "quick_play";
            Table t = u.Table;
            if (t == null || u.Seat < 0)
            {
                t = Rooms.Where(r => !r.IsVip || u.IsVip).SelectMany(r => r.Tables)
                    .Where(x => !x.InPlay && !x.Starting && x.Status != "ended" && x.SeatedCount < 4 && x.Bet <= u.Coin)
                    .OrderByDescending(x => x.Bet * 10 <= u.Coin).ThenByDescending(x => x.Bet).ThenByDescending(x => x.SeatedCount).FirstOrDefault();
                if (t == null)
                {
                    int lowest = Rooms.SelectMany(r => r.Tables).Select(x => x.Bet).DefaultIfEmpty(0).Min();
                    if (u.Coin < lowest)
                    {
                        Afford(s, name, u, "coin", lowest);
                    }
                    else
                    {
                        Fail(s, name, "table_not_found");
                    }
                    return;
                }
                int seat = Array.IndexOf(t.Seats, null);
                SeatUser(u, t, seat);
                SeatEvents(u, t, seat);
            }
            Ok(s, name, TableJson(t, u));
        }

        /// <summary>
        /// A table invitation pushed to a player (also a test's arrange step); an inviter at no
        /// table is first seated at a free one.
        /// </summary>
        public void InviteToTable(User from, User to)
        {
            if (from.Table == null)
            {
                Table free = Rooms.Where(r => !r.IsVip).SelectMany(r => r.Tables).First(x => x.SeatedCount == 0 && x.Users.Count == 0);
                SeatUser(from, free, 0);
                SeatEvents(from, free, 0);
            }
            Push(to, "invite_table_received", new JsonObject { ["user_info"] = ProfileJson(from, to), ["bet"] = from.Table.Bet });
        }

        /// <summary>
        /// A table chat message from a player (or a bot), stored and sent to the others at the table.
        /// </summary>
        public JsonObject TableSay(User u, string body)
        {
            Table t = u.Table;
            JsonObject msg = ChatJson(NextMessageId(), u, t.Id.ToString(), "text", body, -1);
            t.Chat.Add(msg);
            ToTable(t, u, "received_table_msg", x => msg.DeepClone());
            User bot = t.Seats.FirstOrDefault(x => x != null && x.IsBot);
            if (!u.IsBot && bot != null)
            {
                After(Settings.BotDelayMs, () =>
                {
                    if (bot.Table == t)
                    {
                        TableSay(bot, BotLines[Rng.Next(BotLines.Length)]);
                    }
                });
            }
            return (JsonObject)msg.DeepClone();
        }

        public void SendEmoji(User u, int type)
        {
            Table t = u.Table;
            ToTable(t, null, "received_emoji", x => new JsonObject { ["sender"] = u.Id, ["emoji_type"] = type });
            User bot = t.Seats.FirstOrDefault(x => x != null && x.IsBot);
            if (!u.IsBot && bot != null)
            {
                After(Settings.BotDelayMs, () =>
                {
                    if (bot.Table == t)
                    {
                        SendEmoji(bot, type);
                    }
                });
            }
        }

        // ---- the hand ----

        static int NextSeat(Table t, int seat)
        {
            for (int i = 1; i <= 4; i++)
            {
                int n = (seat + i + 4) % 4;
                if (t.Seats[n] != null)
                {
                    return n;
                }
            }
            return -1;
        }

        static int PrevSeat(Table t, int seat)
        {
            for (int i = 1; i <= 4; i++)
            {
                int n = (seat - i + 8) % 4;
                if (t.Seats[n] != null)
                {
                    return n;
                }
            }
            return -1;
        }

        static Tile Okey(Table t)
        {
            return new Tile(t.Sign.Value.Type, t.Sign.Value.Value == 13 ? 1 : t.Sign.Value.Value + 1);
        }

        void Countdown(Table t)
        {
            t.Starting = true;
            int id = ++t.MoveId;
            ToTable(t, null, "start_count_down", x => JsonValue.Create(Settings.CountdownMs));
            After(Settings.CountdownMs, () =>
            {
                if (t.MoveId == id && t.Starting)
                {
                    Deal(t);
                }
            });
        }

        /// <summary>
        /// Shuffles the 106 tiles, turns up the indicator, deals 14 to each player and 15 to the one
        /// after the dealer, and takes the bets into the vault.
        /// </summary>
        void Deal(Table t)
        {
            t.Starting = false;
            if (t.SeatedCount < 2)
            {
                return;
            }
            List<Tile> tiles = new List<Tile> { new Tile(0, 0), new Tile(0, 0) };
            for (int type = 1; type <= 4; type++)
            {
                for (int v = 1; v <= 13; v++)
                {
                    tiles.Add(new Tile(type, v));
                    tiles.Add(new Tile(type, v));
                }
            }
            t.Deck = t.NextDeck ?? tiles.OrderBy(x => Rng.Next()).ToList();
            t.NextDeck = null;
            Tile sign = t.Deck.First(x => x.Type != 0);
            t.Deck.Remove(sign);
            t.Sign = sign;
            t.Dealer = NextSeat(t, t.Dealer < 0 ? Rng.Next(4) : t.Dealer);
            int starter = NextSeat(t, t.Dealer);
            int players = t.SeatedCount;
            t.Vault = 0;
            for (int i = 0; i < 4; i++)
            {
                t.Sides[i].Clear();
                t.Double[i] = false;
                t.BotTurns[i] = 0;
                t.Hands[i] = null;
                if (t.Seats[i] != null)
                {
                    t.Hands[i] = t.Deck.Take(i == starter ? 15 : 14).ToList();
                    t.Deck.RemoveRange(0, t.Hands[i].Count);
                    int bet = Math.Min(t.Bet, t.Seats[i].Coin);
                    t.Seats[i].Coin -= bet;
                    t.Vault += bet;
                }
            }
            t.PotType = players == 4 ? t.Room.PotLevel : 0;
            t.PotValue += t.Bet * players / 4;
            t.Room.JugValue += t.Bet * players / 10;
            CruiseValue += t.Bet * players / 20;
            t.Status = "inplay";
            t.Turn = starter;
            t.UpdatedAt = Now();
            // The client takes the starter's first tile for the one drawn (a timeout throws it).
            t.LastTaken = t.Hands[starter][0];
            t.TakenFromLeft = false;
            ToTable(t, null, "start_game", x => TableJson(t, x));
            ToRoom(t.Room, null, "room_table_game_started", TableJson(t, null));
            ScheduleTurn(t);
        }

        /// <summary>
        /// Arms the turn just begun: a bot draws and throws after its delay; a player's turn is
        /// played by the server when its time runs out.
        /// </summary>
        void ScheduleTurn(Table t)
        {
            int id = ++t.MoveId;
            int seat = t.Turn;
            if (t.Seats[seat].IsBot)
            {
                After(Settings.BotDelayMs, () =>
                {
                    if (t.MoveId != id)
                    {
                        return;
                    }
                    if (t.Hands[seat].Count < 15)
                    {
                        Draw(t, seat, false, null);
                    }
                    After(Settings.BotDelayMs, () =>
                    {
                        if (t.MoveId == id)
                        {
                            List<Tile> hand = t.Hands[seat];
                            Tile okey = Okey(t);
                            List<Tile> plain = hand.Where(x => x.Type != 0 && x != okey).ToList();
                            if (Settings.BotFinishTurns > 0 && ++t.BotTurns[seat] >= Settings.BotFinishTurns)
                            {
                                // It declares its hand finished: with an okey when it holds one, the rest in pairs.
                                Tile card = hand.Count > plain.Count ? hand.First(x => !plain.Contains(x)) : plain[Rng.Next(plain.Count)];
                                List<Tile> rest = new List<Tile>(hand);
                                rest.Remove(card);
                                GameOver(t, seat, seat, card, rest.OrderBy(x => x.Type).ThenBy(x => x.Value).Chunk(2).Select(g => g.ToList()).ToList(), "finish", null);
                                return;
                            }
                            Throw(t, seat, plain.Count > 0 ? plain[Rng.Next(plain.Count)] : hand[0], null);
                        }
                    });
                });
            }
            else
            {
                After(Settings.TurnTimeoutMs, () =>
                {
                    if (t.MoveId == id)
                    {
                        Timeout(t, seat);
                    }
                });
            }
        }

        JsonObject MoveJson(Table t, int seat, string type, Tile? card)
        {
            return new JsonObject
            {
                ["seat"] = seat, ["type"] = type, ["card"] = card?.Json(), ["deck_card_count"] = t.Deck.Count, ["deck"] = DeckJson(t)
            };
        }

        JsonObject TurnJson(Table t, int seat, Tile card)
        {
            return new JsonObject
            {
                ["seat"] = seat, ["turn"] = t.Turn, ["type"] = "throw_card", ["card"] = card.Json(), ["deck_card_count"] = t.Deck.Count,
                ["updated_at"] = t.UpdatedAt, ["deck"] = DeckJson(t)
            };
        }

        void Draw(Table t, int seat, bool fromLeft, Session s)
        {
            Tile tile;
            if (fromLeft)
            {
                List<Tile> side = t.Sides[PrevSeat(t, seat)];
                tile = side[side.Count - 1];
                side.RemoveAt(side.Count - 1);
            }
            else
            {
                tile = t.Deck[0];
                t.Deck.RemoveAt(0);
            }
            t.Hands[seat].Add(tile);
            t.LastTaken = tile;
            t.TakenFromLeft = fromLeft;
            User drawer = t.Seats[seat];
            string type = fromLeft ? "get_card_left" : "get_card_deck";
            s?.Send(Reply("play", MoveJson(t, seat, type, tile), null, "next_move"));
            ToTable(t, drawer, "next_move", x => MoveJson(t, seat, type, fromLeft ? tile : null));
        }

        void Throw(Table t, int seat, Tile tile, Session s)
        {
            t.Hands[seat].Remove(tile);
            t.Sides[seat].Add(tile);
            t.Turn = NextSeat(t, seat);
            t.UpdatedAt = Now();
            t.LastTaken = null;
            s?.Send(Reply("play", TurnJson(t, seat, tile), null, "next_turn"));
            ToTable(t, t.Seats[seat], "next_turn", x => TurnJson(t, seat, tile));
            EndOrNext(t, seat, tile);
        }

        void EndOrNext(Table t, int seat, Tile tile)
        {
            if (t.Deck.Count == 0)
            {
                GameOver(t, -1, seat, tile, null, "throw_card", null);
            }
            else
            {
                ScheduleTurn(t);
            }
        }

        /// <summary>
        /// A player's time ran out: the server draws for them if they had not drawn, throws the tile
        /// last taken, and tells them with timeout_turn.
        /// </summary>
        void Timeout(Table t, int seat)
        {
            List<Tile> hand = t.Hands[seat];
            User u = t.Seats[seat];
            Tile thrown;
            if (hand.Count < 15)
            {
                thrown = t.Deck[0];
                t.Deck.RemoveAt(0);
                hand.Add(thrown);
                ToTable(t, u, "next_move", x => MoveJson(t, seat, "get_card_deck", null));
            }
            else
            {
                thrown = t.LastTaken ?? hand[Rng.Next(hand.Count)];
            }
            hand.Remove(thrown);
            t.Sides[seat].Add(thrown);
            t.Turn = NextSeat(t, seat);
            t.UpdatedAt = Now();
            t.LastTaken = null;
            Push(u, "timeout_turn", TurnJson(t, seat, thrown));
            ToTable(t, u, "next_turn", x => TurnJson(t, seat, thrown));
            EndOrNext(t, seat, thrown);
        }

        void Play(Session s, User u, Table t, string sub, JsonObject d)
        {
            int seat = u.Seat;
            string err = t == null || seat < 0 || !t.InPlay ? "not_playing" : t.Turn != seat ? "not_your_turn" : null;
            List<Tile> hand = err == null ? t.Hands[seat] : null;
            Tile card = d["card"] != null ? Tile.From(d["card"]) : default;
            if (err == null)
            {
                switch (sub)
                {
                    case "get_card_deck":
                    case "get_card_left":
                        bool left = sub == "get_card_left";
                        err = hand.Count != 14 ? "already_drawn" : left && t.Sides[PrevSeat(t, seat)].Count == 0 ? "empty_side" : !left && t.Deck.Count == 0 ? "empty_deck" : null;
                        if (err == null)
                        {
                            Draw(t, seat, left, s);
                        }
                        break;
                    case "throw_card":
                        err = hand.Count != 15 ? "draw_first" : !hand.Contains(card) ? "card_not_found" : t.TakenFromLeft && t.LastTaken == card ? "cannot_throw" : null;
                        if (err == null)
                        {
                            Throw(t, seat, card, s);
                        }
                        break;
                    case "finish":
                        List<List<Tile>> groups = (d["paired_hand"] as JsonArray ?? new JsonArray()).Select(g => ((JsonArray)g).Select(Tile.From).ToList()).ToList();
                        err = hand.Count != 15 || !ValidFinish(t, hand, card, groups) ? "cannot_finish" : null;
                        if (err == null)
                        {
                            GameOver(t, seat, seat, card, groups, "finish", s);
                        }
                        break;
                    default:
                        err = "unknown_move";
                        break;
                }
            }
            if (err != null)
            {
                Fail(s, "play", err);
            }
        }

        /// <summary>
        /// The rule the cannot_finish message names: the thrown tile and the groups are exactly the
        /// hand, and every group is a run of one colour, a set of one value in different colours, or
        /// (all of them) pairs. The okey is wild and the false joker stands for the okey.
        /// </summary>
        static bool ValidFinish(Table t, List<Tile> hand, Tile card, List<List<Tile>> groups)
        {
            List<Tile> rest = new List<Tile>(hand);
            foreach (Tile x in groups.SelectMany(g => g).Append(card))
            {
                if (!rest.Remove(x))
                {
                    return false;
                }
            }
            if (rest.Count != 0 || groups.Count == 0)
            {
                return false;
            }
            Tile okey = Okey(t);
            List<List<Tile?>> resolved = groups.Select(g => g.Select(x => x == okey ? (Tile?)null : x.Type == 0 ? okey : x).ToList()).ToList();
            if (resolved.All(g => g.Count == 2))
            {
                return resolved.All(g => g[0] == null || g[1] == null || g[0] == g[1]);
            }
            return resolved.All(g => g.Count >= 3 && (IsSet(g) || IsRun(g) || IsRun(Enumerable.Reverse(g).ToList())));
        }

        static bool IsSet(List<Tile?> g)
        {
            List<Tile> known = g.Where(x => x.HasValue).Select(x => x.Value).ToList();
            return g.Count <= 4 && known.Select(x => x.Value).Distinct().Count() <= 1 && known.Select(x => x.Type).Distinct().Count() == known.Count;
        }

        static bool IsRun(List<Tile?> g)
        {
            int first = g.FindIndex(x => x.HasValue);
            if (first < 0)
            {
                return true;
            }
            int start = g[first].Value.Value - first;
            for (int i = 0; i < g.Count; i++)
            {
                int want = start + i;
                if (want < 1 || want > 14 || (want == 14 && i != g.Count - 1))
                {
                    return false;
                }
                if (g[i].HasValue && (g[i].Value.Type != g[first].Value.Type || g[i].Value.Value != (want == 14 ? 1 : want)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ends the hand: result is the winner's seat, or -1 when the tiles ran out (bets go back).
        /// The winner takes the vault, the pot when finishing with the okey at a table of four, and
        /// the room's jug for a finish in pairs.
        /// </summary>
        void GameOver(Table t, int result, int seat, Tile card, List<List<Tile>> groups, string type, Session s)
        {
            t.Status = "ended";
            t.Starting = false;
            t.MoveId++;
            User winner = result >= 0 ? t.Seats[result] : null;
            bool pairs = groups != null && groups.All(g => g.Count == 2);
            bool potTaken = false;
            int potValue = t.PotValue;
            foreach (User p in t.Seats.Where(x => x != null))
            {
                p.DbGames++;
                if (winner == null)
                {
                    p.Coin += t.Bet;
                    p.Xp += EndXp;
                }
                else if (p != winner)
                {
                    p.TotalLost++;
                    p.Xp += EndXp;
                }
            }
            if (winner != null)
            {
                winner.Coin += t.Vault;
                winner.TotalWon++;
                winner.Xp += WinXp;
                if (pairs || t.Double[result])
                {
                    winner.DoubleWon++;
                }
                if (t.PotType > 0 && (card == Okey(t) || card.Type == 0))
                {
                    potTaken = true;
                    AddItem(winner, 4 + t.PotType, 1);
                    winner.PotCount++;
                    t.LastPotBreaker = winner;
                    t.LastPotType = t.PotType;
                    t.LastPotValue = potValue;
                    t.PotValue = t.Bet;
                    CruisePotCount++;
                }
            }
            // The client plays the cruise break when cruse_value is above zero: it is the value this finish broke.
            long cruise = potTaken && CruisePotCount >= Settings.CruiseEvery ? CruiseValue : 0;
            JsonArray paired = groups == null ? null : new JsonArray(groups.Select(g => (JsonNode)Cards(g)).ToArray());
            Func<User, JsonNode> data = x => new JsonObject
            {
                ["seat"] = seat, ["player"] = PlayerJson(t, result >= 0 ? result : seat, x), ["turn"] = t.Turn, ["result"] = result,
                ["vault"] = t.Vault, ["pot"] = PotJson(t.PotType, potValue, potTaken ? winner : null), ["type"] = type, ["pot_taken"] = potTaken,
                ["card"] = card.Json(), ["status"] = "ended", ["cruse_value"] = cruise, ["deck"] = DeckJson(t), ["paired_hand"] = paired?.DeepClone()
            };
            User finisher = s?.User;
            if (s != null)
            {
                s.Send(Reply("play", data(finisher), null, "game_over"));
            }
            ToTable(t, finisher, "game_over", data);
            ToRoom(t.Room, null, "room_table_game_ended", TableJson(t, null));
            if (winner != null && pairs)
            {
                BreakJug(t.Room, winner, card);
            }
            if (cruise > 0)
            {
                BreakCruise(winner);
            }
            int id = t.MoveId;
            After(Settings.ResetDelayMs, () =>
            {
                if (t.MoveId == id)
                {
                    ResetTable(t);
                }
            });
        }

        /// <summary>
        /// After a hand: the table waits for the next one; players gone or short of the bet get up.
        /// </summary>
        void ResetTable(Table t)
        {
            t.Status = "not_started";
            t.Sign = null;
            t.Deck.Clear();
            t.Turn = -1;
            t.Vault = 0;
            t.UpdatedAt = 0;
            for (int i = 0; i < 4; i++)
            {
                t.Hands[i] = null;
                t.Sides[i].Clear();
                t.Double[i] = false;
            }
            foreach (User p in t.Seats.Where(x => x != null && !x.IsBot).ToList())
            {
                if (p.Session == null)
                {
                    LeaveTable(p);
                }
                else if (p.Coin < t.Bet)
                {
                    Push(p, "kicked_from_table", null);
                    Stand(p);
                }
            }
            if (!t.HasHuman)
            {
                foreach (User bot in t.Seats.Where(x => x != null).ToList())
                {
                    LeaveTable(bot);
                }
            }
            ToTable(t, null, "reset_table", x => TableJson(t, x));
            SeatsChanged(t);
        }
    }
}
