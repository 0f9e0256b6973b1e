// The game server stand-in: the WebSocket commands outside the table (login, profile, friends,
// likes and reports, private chat, bonuses, items, gifts, leaderboards, jackpots).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Answers each command the client's WSAPI sends, from the request and the state.
    /// </summary>
    public partial class ServerState
    {
        static readonly string[] BotLines = { "Merhaba!", "Kolay gelsin.", "İyi oyunlar!", "Hadi bakalım.", "Şansın bol olsun." };

        public static string Reply(string reply, JsonNode data, string error = null, string sub = null)
        {
            JsonObject o = new JsonObject { ["reply"] = reply };
            if (sub != null)
            {
                o["name"] = sub;
            }
            if (error != null)
            {
                o["error"] = error;
            }
            if (data != null)
            {
                o["data"] = data;
            }
            return o.ToJsonString(JsonOptions);
        }

        static void Ok(Session s, string name, JsonNode data = null)
        {
            s.Send(Reply(name, data));
        }

        static void Fail(Session s, string name, string error, JsonNode data = null)
        {
            s.Send(Reply(name, data, error));
        }

        /// <summary>
        /// True when the user can pay; else answers insufficient_gem, or insufficient_coin carrying
        /// the gems that would cover the shortfall when the user has them.
        /// </summary>
        bool Afford(Session s, string name, User u, string costType, int cost)
        {
            if (costType == "gem")
            {
                if (u.Gem >= cost)
                {
                    return true;
                }
                Fail(s, name, "insufficient_gem");
                return false;
            }
            if (costType != "coin" || u.Coin >= cost)
            {
                return true;
            }
            int gems = (cost - u.Coin + Settings.CoinsPerGem - 1) / Settings.CoinsPerGem;
            Fail(s, name, "insufficient_coin", u.Gem >= gems ? JsonValue.Create(gems) : null);
            return false;
        }

        static void Pay(User u, string costType, int cost)
        {
            if (costType == "gem")
            {
                u.Gem -= cost;
            }
            else if (costType == "coin")
            {
                u.Coin -= cost;
            }
        }

        public void Handle(Session s, string name, JsonObject d)
        {
            try
            {
                if (Settings.Maintenance)
                {
                    Fail(s, name, "maintenance");
                    return;
                }
                if (name == "login")
                {
                    Login(s, d);
                    return;
                }
                User u = s.User;
                if (u == null)
                {
                    Fail(s, name, "not_logged_in");
                    return;
                }
                if (HandleTable(s, u, name, d) || HandleSocial(s, u, name, d) || HandleBonus(s, u, name, d) || HandleShop(s, u, name, d))
                {
                    return;
                }
                Fail(s, name, "unknown_command");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("gameserver: " + name + ": " + e.Message);
                Fail(s, name, "bad_request");
            }
        }

        void Login(Session s, JsonObject d)
        {
            string method = (string)d["method"];
            string c1 = (string)d["credential1"];
            string c2 = (string)d["credential2"];
            User u = null;
            if (method == "guest")
            {
                u = Users.Values.FirstOrDefault(x => !x.IsBot && x.DeviceId == c1 && x.GuestToken == c2 && x.FbId == null);
            }
            else if (method == "fb")
            {
                u = Users.Values.FirstOrDefault(x => !x.IsBot && x.FbId != null && x.FbId == c1);
                if (u != null)
                {
                    u.FbToken = c2;
                }
            }
            if (u == null)
            {
                Fail(s, "login", "not_found");
                return;
            }
            if (Settings.Banned.Contains(u.Id) || Settings.Banned.Any(b => string.Equals(b, u.Name, StringComparison.OrdinalIgnoreCase)))
            {
                Fail(s, "login", "banned", new JsonObject { ["ends_at"] = Now() + Settings.BanDays * 86400L, ["timestamp"] = Now() });
                return;
            }
            if (s.User != null && s.User != u)
            {
                Disconnected(s);
            }
            if (u.Session != null && u.Session != s)
            {
                Session old = u.Session;
                old.User = null;
                old.Send(Event("disconnect", null));
                // Closed a moment later: a client socket drops a message that comes with the close.
                After(1000, old.Close);
            }
            s.User = u;
            u.Session = s;
            Ok(s, "login", new JsonObject { ["user_id"] = u.Id, ["sk"] = Guid.NewGuid().ToString("N"), ["timestamp"] = Now() });
            foreach (string f in u.Friends)
            {
                Push(Users[f], "friend_logged_in", ProfileJson(u, Users[f]));
            }
        }

        /// <summary>
        /// A connection ended: the user goes offline; a seat is kept for a while, then given up.
        /// </summary>
        public void Disconnected(Session s)
        {
            User u = s.User;
            s.User = null;
            if (u == null || u.Session != s)
            {
                return;
            }
            u.Session = null;
            u.LastSeenAt = Now();
            if (u.Table == null)
            {
                u.Room?.Members.Remove(u);
                u.Room = null;
                return;
            }
            After(Settings.SeatHoldMs, () =>
            {
                if (u.Session == null && u.Table != null && !u.Table.InPlay)
                {
                    LeaveTable(u);
                    u.Room?.Members.Remove(u);
                    u.Room = null;
                }
            });
        }

        // ---- profile, friends, likes, reports, private chat ----

        bool HandleSocial(Session s, User u, string name, JsonObject d)
        {
            User other;
            switch (name)
            {
                case "my_profile":
                    JsonObject reward = u.LeaderboardReward;
                    if (reward != null)
                    {
                        u.Coin += (string)reward["reward_type"] == "coin" ? (int)reward["reward"] : 0;
                        u.Gem += (string)reward["reward_type"] == "gem" ? (int)reward["reward"] : 0;
                    }
                    Ok(s, name, new JsonObject
                    {
                        ["profile"] = ProfileJson(u, u),
                        ["settings"] = new JsonObject
                        {
                            ["test_group"] = "a", ["chat_config"] = "on", ["is_private"] = u.IsPrivate,
                            ["nickname_updated_at"] = (int)u.NicknameUpdatedAt, ["avatar_uploaded_at"] = 0
                        },
                        ["extra"] = new JsonObject { ["daily_login_bonus_claimed_at"] = u.DlbClaimedAt, ["vip_ends_at"] = u.VipEndsAt },
                        ["blocked"] = new JsonArray(u.Blocked.Select(b => (JsonNode)b).ToArray())
                    });
                    u.LeaderboardReward = null;
                    return true;
                case "get_friends_data":
                    Ok(s, name, new JsonObject { ["friends"] = Profiles(FriendsOf(u, d["installed_friends"] as JsonArray), u) });
                    return true;
                case "get_friend_requests":
                    Ok(s, name, Profiles(u.RequestsIn.Select(id => Users[id]), u));
                    return true;
                case "accept_friend_request":
                case "reject_friend_request":
                    other = FindUser((string)d["friend_id"]);
                    if (other == null || !u.RequestsIn.Remove(other.Id))
                    {
                        Fail(s, name, "not_found");
                        return true;
                    }
                    if (name == "accept_friend_request")
                    {
                        MakeFriends(u, other);
                    }
                    Ok(s, name, new JsonObject { ["friend"] = ProfileJson(other, u) });
                    return true;
                case "add_friend":
                    AddFriend(s, u, FindUser((string)d["friend_id"]));
                    return true;
                case "remove_friend":
                    other = FindUser((string)d["friend_id"]);
                    if (other == null)
                    {
                        Fail(s, name, "not_found");
                        return true;
                    }
                    u.Friends.Remove(other.Id);
                    other.Friends.Remove(u.Id);
                    Ok(s, name);
                    return true;
                case "like_profile":
                case "unlike_profile":
                    other = FindUser((string)d["user_id"]);
                    if (other == null || other == u)
                    {
                        Fail(s, name, "not_found");
                        return true;
                    }
                    if (name == "like_profile")
                    {
                        other.LikedBy.Add(u.Id);
                    }
                    else
                    {
                        other.LikedBy.Remove(u.Id);
                    }
                    Ok(s, name);
                    return true;
                case "get_like_list":
                    Ok(s, name, Profiles(u.LikedBy.Select(id => Users[id]).Skip(50 * (int)d["page"]).Take(50), u));
                    return true;
                case "report":
                    Report(s, u, FindUser((string)d["reported_id"]));
                    return true;
                case "block":
                case "unblock":
                    string id = (string)d["user_id"];
                    if (name == "block")
                    {
                        u.Blocked.Add(id);
                    }
                    else
                    {
                        u.Blocked.Remove(id);
                    }
                    Ok(s, name, new JsonObject { ["user_id"] = id });
                    return true;
                case "set_avatar":
                    string avatar = (string)d["name"];
                    if (!Avatars.Contains(avatar))
                    {
                        Fail(s, name, "not_found");
                        return true;
                    }
                    u.AvatarUrl = AvatarUrl(avatar);
                    Ok(s, name, new JsonObject { ["name"] = avatar, ["url"] = u.AvatarUrl });
                    return true;
                case "set_nickname":
                    SetNickname(s, u, ((string)d["nickname"] ?? string.Empty).Trim());
                    return true;
                case "set_private_status":
                    u.IsPrivate = (bool)d["status"];
                    Ok(s, name, JsonValue.Create(u.IsPrivate));
                    return true;
                case "register_gcm":
                case "register_apns":
                    Ok(s, name);
                    return true;
                case "guest_can_transform":
                    if (Users.Values.Any(x => x.FbId != null && x.FbId == (string)d["credential"]))
                    {
                        Fail(s, name, "user_exists");
                    }
                    else
                    {
                        Ok(s, name);
                    }
                    return true;
                case "transform_guest_fb":
                    string fbId = (string)d["fb_id"];
                    if (u.FbId != null || Users.Values.Any(x => x.FbId == fbId))
                    {
                        Fail(s, name, "user_exists");
                        return true;
                    }
                    u.FbId = fbId;
                    u.FbToken = (string)d["access_token"];
                    u.Gender = (string)d["profile"]?["gender"] ?? u.Gender;
                    Ok(s, name);
                    return true;
                case "get_invited_friends":
                    Ok(s, name, new JsonObject { ["invited_friends"] = new JsonArray(u.InvitedFriends.Select(f => (JsonNode)f).ToArray()) });
                    return true;
                case "invite_friends":
                    int added = 0;
                    foreach (JsonNode f in d["friends"] as JsonArray ?? new JsonArray())
                    {
                        string token = (string)f["token"] ?? (string)f["id"];
                        if (token != null && !u.InvitedFriends.Contains(token))
                        {
                            u.InvitedFriends.Add(token);
                            added++;
                        }
                    }
                    u.Coin += added * Settings.InviteReward;
                    Ok(s, name, new JsonObject { ["coin"] = u.Coin, ["invite_reward"] = added * Settings.InviteReward });
                    return true;
                case "get_chat_sessions":
                    JsonArray list = new JsonArray();
                    foreach (ChatSession c in Chats.Values.Where(c => (c.Starter == u.Id || c.Other == u.Id) && !c.DeletedBy.Contains(u.Id) && c.Messages.Count > 0))
                    {
                        string last;
                        list.Add(new JsonObject
                        {
                            ["participant_info"] = ProfileJson(Users[c.Starter == u.Id ? c.Other : c.Starter], u),
                            ["last_msg"] = c.Messages[c.Messages.Count - 1].DeepClone(), ["first_msg_id"] = (string)c.Messages[0]["id"],
                            ["last_read_msg_id"] = c.LastRead.TryGetValue(u.Id, out last) ? last : "undefined"
                        });
                    }
                    Ok(s, name, list);
                    return true;
                case "get_chat_session_info":
                    string reason;
                    string can = ChatCheck(u, FindUser((string)d["participant_id"]), out reason);
                    Ok(s, name, new JsonObject { ["can_chat"] = can, ["reason"] = reason });
                    return true;
                case "get_chat_session_msgs":
                    ChatSession cs = Chat(u.Id, (string)d["participant_id"], false);
                    IEnumerable<JsonObject> msgs = cs == null ? new JsonObject[0] : Enumerable.Reverse(cs.Messages);
                    string before = (string)d["before_msg_id"];
                    if (before != null)
                    {
                        msgs = msgs.SkipWhile(m => string.CompareOrdinal((string)m["id"], before) >= 0);
                    }
                    Ok(s, name, new JsonArray(msgs.Take(25).Select(m => m.DeepClone()).ToArray()));
                    return true;
                case "delete_chat_session":
                    Chat(u.Id, (string)d["participant_id"], false)?.DeletedBy.Add(u.Id);
                    Ok(s, name);
                    return true;
                case "set_last_read_msg_id":
                    ChatSession read = Chat(u.Id, (string)d["participant_id"], false);
                    if (read != null)
                    {
                        read.LastRead[u.Id] = (string)d["msg_id"];
                    }
                    Ok(s, name);
                    return true;
                case "accept_chat_session":
                    ChatSession acc = Chat(u.Id, (string)d["participant_id"], false);
                    if (acc != null && acc.Other == u.Id)
                    {
                        acc.Accepted = true;
                    }
                    Ok(s, name);
                    return true;
                case "send_chat_msg":
                    SendChat(s, u, FindUser((string)d["participant_id"]), (string)d["type"], (string)d["body"] ?? string.Empty, (int?)d["emoji_type"] ?? -1, (string)d["corr_id"]);
                    return true;
            }
            return false;
        }

        JsonArray Profiles(IEnumerable<User> users, User viewer)
        {
            return new JsonArray(users.Select(x => (JsonNode)ProfileJson(x, viewer)).ToArray());
        }

        IEnumerable<User> FriendsOf(User u, JsonArray installed)
        {
            HashSet<string> fb = new HashSet<string>((installed ?? new JsonArray()).Select(n => n.ToString()));
            return Users.Values.Where(x => u.Friends.Contains(x.Id) || (x.FbId != null && fb.Contains(x.FbId) && x != u));
        }

        void MakeFriends(User a, User b)
        {
            a.Friends.Add(b.Id);
            b.Friends.Add(a.Id);
            a.RequestsIn.Remove(b.Id);
            b.RequestsIn.Remove(a.Id);
        }

        void AddFriend(Session s, User u, User other)
        {
            string status;
            if (other == null || other == u)
            {
                Fail(s, "add_friend", "not_found");
                return;
            }
            if (u.Friends.Contains(other.Id))
            {
                status = "already_friend";
            }
            else if (u.RequestsIn.Contains(other.Id))
            {
                MakeFriends(u, other);
                status = "added_friend";
            }
            else
            {
                other.RequestsIn.Add(u.Id);
                Push(other, "friend_request_received", ProfileJson(u, other));
                status = "request_sent";
                if (other.IsBot)
                {
                    After(Settings.BotDelayMs, () => MakeFriends(u, other));
                }
            }
            Ok(s, "add_friend", new JsonObject { ["friend"] = ProfileJson(other, u), ["status"] = status });
        }

        /// <summary>
        /// A friend request from one user to another, as a test's arrange step or a bot would send it.
        /// </summary>
        public void SendFriendRequest(User from, User to)
        {
            to.RequestsIn.Add(from.Id);
            Push(to, "friend_request_received", ProfileJson(from, to));
        }

        void Report(Session s, User u, User other)
        {
            long now = Now();
            u.ReportTimes.RemoveAll(t => now - t > 86400);
            if (other == null)
            {
                Fail(s, "report", "not_found");
            }
            else if (u.Reported.Contains(other.Id))
            {
                Fail(s, "report", "already_reported");
            }
            else if (u.ReportTimes.Count >= Settings.ReportLimit)
            {
                Fail(s, "report", "report_limit_exceeded");
            }
            else
            {
                u.Reported.Add(other.Id);
                u.ReportTimes.Add(now);
                Ok(s, "report");
            }
        }

        void SetNickname(Session s, User u, string nick)
        {
            JsonObject current = new JsonObject { ["nick_updated_at"] = (int)u.NicknameUpdatedAt, ["nickname"] = u.Name };
            if (nick.Length == 0)
            {
                Fail(s, "set_nickname", "invalid_nickname", current);
            }
            else if (Now() - u.NicknameUpdatedAt < Settings.NicknamePeriod)
            {
                Fail(s, "set_nickname", "nickname_period", current);
            }
            else if (Users.Values.Any(x => x != u && string.Equals(x.Name, nick, StringComparison.OrdinalIgnoreCase)))
            {
                Fail(s, "set_nickname", "nickname_taken", current);
            }
            else
            {
                u.Name = nick;
                u.NicknameUpdatedAt = Now();
                Ok(s, "set_nickname", new JsonObject { ["nick_updated_at"] = (int)u.NicknameUpdatedAt, ["nickname"] = u.Name });
            }
        }

        public static readonly string[] Avatars = { "avatar_1", "avatar_2", "avatar_3", "avatar_4", "avatar_5", "avatar_6", "avatar_7", "avatar_8" };

        public static string AvatarUrl(string name)
        {
            return "https://cdn.example/ok/avatars/" + name + ".png";
        }

        ChatSession Chat(string a, string b, bool create)
        {
            string key = string.CompareOrdinal(a, b) < 0 ? a + "|" + b : b + "|" + a;
            ChatSession c;
            if (!Chats.TryGetValue(key, out c) && create)
            {
                c = new ChatSession { Starter = a, Other = b };
                Chats[key] = c;
            }
            return c;
        }

        /// <summary>
        /// Whether u may write to other: "ok" with the session's state, or "error" with the cause.
        /// </summary>
        string ChatCheck(User u, User other, out string reason)
        {
            ChatSession c = other == null ? null : Chat(u.Id, other.Id, false);
            if (other == null)
            {
                reason = "participant_not_found";
            }
            else if (other.Blocked.Contains(u.Id))
            {
                reason = "blocked";
            }
            else if (u.Table != null && u.Table == other.Table)
            {
                reason = "same_table";
            }
            else if (u.Level < Settings.MinLevelForPrivateChat && !u.IsVip)
            {
                reason = "insufficient_xp";
            }
            else if (c != null && c.Messages.Count > 0 && !c.Accepted && c.Starter == u.Id)
            {
                reason = "waiting_opponent_response";
            }
            else if (c != null && c.Messages.Count > 0)
            {
                reason = c.Accepted ? "existing_session" : "reply_to_continue";
                return "ok";
            }
            else if (!u.IsVip && u.ChatStarts.Count(t => Now() - t < 86400) >= Settings.DailyActiveSessionLimit)
            {
                reason = "daily_active_session_limit_reached";
            }
            else
            {
                reason = "new_session";
                return "ok";
            }
            return "error";
        }

        void SendChat(Session s, User u, User other, string type, string body, int emoji, string corrId)
        {
            string reason;
            string can = ChatCheck(u, other, out reason);
            if (can == "error")
            {
                Fail(s, "send_chat_msg", reason);
                return;
            }
            if (type == "emoji" && !u.IsVip)
            {
                Fail(s, "send_chat_msg", "not_vip");
                return;
            }
            if (type != "emoji" && body.Trim().Length == 0)
            {
                Fail(s, "send_chat_msg", "empty_message");
                return;
            }
            JsonObject msg = AddChatMessage(u, other, type, body, emoji);
            JsonObject reply = (JsonObject)msg.DeepClone();
            reply["corr_id"] = corrId;
            Ok(s, "send_chat_msg", reply);
        }

        /// <summary>
        /// Stores a private message and pushes it to the receiver; a bot receiver accepts and answers.
        /// </summary>
        public JsonObject AddChatMessage(User from, User to, string type, string body, int emoji)
        {
            ChatSession c = Chat(from.Id, to.Id, false);
            if (c == null || c.Messages.Count == 0)
            {
                c = Chat(from.Id, to.Id, true);
                c.Starter = from.Id;
                c.Other = to.Id;
                c.Accepted = false;
                from.ChatStarts.Add(Now());
            }
            else if (c.Other == from.Id)
            {
                c.Accepted = true;
            }
            c.DeletedBy.Clear();
            JsonObject msg = ChatJson(NextMessageId(), from, to.Id, type == "emoji" ? "emoji" : "text", body, emoji);
            c.Messages.Add(msg);
            Push(to, "chat_msg_received", msg.DeepClone());
            if (to.IsBot && !from.IsBot)
            {
                After(Settings.BotDelayMs, () => AddChatMessage(to, from, "text", BotLines[Rng.Next(BotLines.Length)], -1));
            }
            return msg;
        }

        // ---- daily bonus, 7-day bonus, banner reward, leaderboards, jackpots ----

        static readonly (string Type, int Limit, string Reward, int Amount)[] DbStates =
        {
            ("bonus", 0, "coin", 100), ("time", 300, "coin", 200), ("match_count", 1, "coin", 300), ("time", 900, "gem", 1),
            ("match_count", 3, "coin", 500), ("time", 1800, "coin", 1000), ("match_count", 5, "gem", 3)
        };

        /// <summary>
        /// Completes the day's bonus states whose time or game count has been reached; a new day starts over.
        /// </summary>
        int DbAdvance(User u)
        {
            long now = Now();
            if (u.DbDay != now / 86400)
            {
                u.DbDay = now / 86400;
                u.DbClaimed = 0;
                u.DbGames = 0;
                u.DbStateStart = now;
                u.DbCompletedCount = 0;
            }
            while (u.DbCompletedCount < DbStates.Length)
            {
                var st = DbStates[u.DbCompletedCount];
                bool done = st.Type == "bonus" || (st.Type == "time" && now - u.DbStateStart >= st.Limit) || (st.Type == "match_count" && u.DbGames >= st.Limit);
                if (!done)
                {
                    break;
                }
                u.DbStateStart = st.Type == "time" ? u.DbStateStart + st.Limit : now;
                u.DbGames = 0;
                u.DbCompletedCount++;
            }
            return u.DbCompletedCount;
        }

        static readonly (string Type, int Amount, int ItemId, int Count)[] DlbRewards =
        {
            ("coin", 500, 0, 0), ("coin", 1000, 0, 0), ("gem", 5, 0, 0), ("coin", 2000, 0, 0), ("item", 0, 8, 3), ("gem", 10, 0, 0), ("item", 0, 5, 1)
        };

        /// <summary>What the last day's slot can give; the claim picks one.</summary>
        static readonly (string Type, int Amount, int ItemId, int Count)[] DlbMystic =
        {
            ("item", 0, 5, 1), ("item", 0, 6, 1), ("item", 0, 7, 1)
        };

        JsonObject DlbJson((string Type, int Amount, int ItemId, int Count) r)
        {
            return new JsonObject
            {
                ["amount"] = r.Amount, ["count"] = r.Count, ["mystic_index"] = -1, ["item"] = r.ItemId != 0 ? Item(r.ItemId).Json(r.Count) : "undefined",
                ["item_possibilities"] = new JsonArray(), ["type"] = r.Type, ["possibility"] = 100 / DlbMystic.Length
            };
        }

        JsonObject DlbStatesJson()
        {
            JsonArray rewards = new JsonArray();
            foreach (var r in DlbRewards)
            {
                rewards.Add(DlbJson(r));
            }
            rewards[rewards.Count - 1]["item_possibilities"] = new JsonArray(DlbMystic.Select(m => (JsonNode)DlbJson(m)).ToArray());
            return new JsonObject { ["max_day"] = DlbRewards.Length, ["state_rewards"] = rewards };
        }

        bool DlbCanClaim(User u)
        {
            long today = Now() / 86400;
            if (u.DlbClaimedAt != 0 && today - u.DlbClaimedAt / 86400 > 1)
            {
                u.DlbState = 0;
            }
            return u.DlbClaimedAt == 0 || u.DlbClaimedAt / 86400 < today;
        }

        bool HandleBonus(Session s, User u, string name, JsonObject d)
        {
            switch (name)
            {
                case "get_db_states":
                    int completed = DbAdvance(u);
                    JsonArray states = new JsonArray();
                    for (int i = 0; i < DbStates.Length; i++)
                    {
                        states.Add(new JsonObject { ["type"] = DbStates[i].Type, ["limit"] = DbStates[i].Limit, ["state"] = i + 1 });
                    }
                    int progress = completed >= DbStates.Length ? 0 : DbStates[completed].Type == "time" ? (int)(Now() - u.DbStateStart) : u.DbGames;
                    Ok(s, name, new JsonObject
                    {
                        ["claimed_until"] = u.DbClaimed + 1, ["current_state"] = completed, ["next_state_completed"] = progress, ["states"] = states
                    });
                    return true;
                case "claim":
                case "claim_next":
                    int done = DbAdvance(u);
                    JsonArray rewards = new JsonArray();
                    bool coin = false, gem = false;
                    for (; u.DbClaimed < done; u.DbClaimed++)
                    {
                        var st = DbStates[u.DbClaimed];
                        if (st.Reward == "gem")
                        {
                            u.Gem += st.Amount;
                            gem = true;
                        }
                        else
                        {
                            u.Coin += st.Amount;
                            coin = true;
                        }
                        rewards.Add(new JsonObject { ["reward_type"] = st.Reward, ["reward"] = st.Amount });
                    }
                    Ok(s, name, new JsonObject { ["coin"] = coin ? u.Coin : 0, ["gem"] = gem ? u.Gem : 0, ["rewards"] = rewards });
                    return true;
                case "claim_banner_reward":
                    if (Now() - u.LastBannerAt < Settings.BannerTimeout)
                    {
                        Fail(s, name, "too_early");
                        return true;
                    }
                    u.LastBannerAt = Now();
                    u.Coin += Settings.BannerReward;
                    Ok(s, name, new JsonObject
                    {
                        ["coin"] = u.Coin, ["gem"] = 0, ["reward"] = new JsonObject { ["reward_type"] = "coin", ["reward"] = Settings.BannerReward }
                    });
                    return true;
                case "get_dlb_state":
                    Ok(s, name, new JsonObject
                    {
                        ["can_claim"] = DlbCanClaim(u), ["claimed_at"] = (int)u.DlbClaimedAt, ["dlb_state"] = u.DlbState, ["states_data"] = DlbStatesJson()
                    });
                    return true;
                case "claim_dlb":
                    if (!DlbCanClaim(u))
                    {
                        Fail(s, name, "already_claimed");
                        return true;
                    }
                    var r = DlbRewards[u.DlbState];
                    int mystic = u.DlbState == DlbRewards.Length - 1 ? Rng.Next(DlbMystic.Length) : -1;
                    if (mystic >= 0)
                    {
                        r = DlbMystic[mystic];
                    }
                    if (r.Type == "coin")
                    {
                        u.Coin += r.Amount;
                    }
                    else if (r.Type == "gem")
                    {
                        u.Gem += r.Amount;
                    }
                    else
                    {
                        AddItem(u, r.ItemId, r.Count);
                    }
                    JsonObject claimed = DlbJson(r);
                    claimed["mystic_index"] = mystic;
                    u.DlbState = (u.DlbState + 1) % DlbRewards.Length;
                    u.DlbClaimedAt = Now();
                    Ok(s, name, new JsonObject { ["dlb_state"] = u.DlbState, ["reward"] = claimed, ["states_data"] = DlbStatesJson() });
                    return true;
                case "get_leaderboard":
                    if (Settings.LeagueRebuilding)
                    {
                        Fail(s, name, "league_rebuilding");
                        return true;
                    }
                    JsonObject league = Ranking(Users.Values.Where(x => x.League == u.League), u);
                    league["league"] = u.League;
                    league["ends_at"] = new DateTimeOffset(Settings.LeagueEndsAt.ToUniversalTime()).ToUnixTimeSeconds();
                    Ok(s, name, league);
                    return true;
                case "get_top_100":
                    Ok(s, name, Ranking(Users.Values.OrderByDescending(x => x.Coin).Take(100), u));
                    return true;
                case "get_friends_leaderboard":
                    Ok(s, name, Ranking(FriendsOf(u, d["installed_friends"] as JsonArray).Append(u), u));
                    return true;
                case "get_cruse_jug_data":
                    Room room = u.Table?.Room ?? u.Room ?? Rooms[0];
                    Ok(s, name, new JsonObject { ["cruse"] = CruiseJson(), ["jug"] = JugJson(room, false), ["last_jug"] = JugJson(room, true) });
                    return true;
            }
            return false;
        }

        JsonObject Ranking(IEnumerable<User> users, User viewer)
        {
            JsonArray rows = new JsonArray();
            int rank = 0;
            foreach (User x in users.Distinct().OrderByDescending(x => x.Xp))
            {
                rank++;
                rows.Add(new JsonObject { ["rank"] = rank, ["profile"] = ProfileJson(x, viewer), ["is_top3"] = rank <= 3 });
            }
            return new JsonObject { ["league_data"] = rows };
        }

        /// <summary>
        /// Breaks a room's jug for a player: the jug's value goes to them and everyone in the room hears of it.
        /// </summary>
        public void BreakJug(Room room, User winner, Tile? card)
        {
            room.JugBreaker = winner;
            room.JugLastValue = room.JugValue;
            room.JugCard = card;
            winner.Coin += room.JugValue;
            room.JugValue = 5000 * room.Id;
            JsonObject jug = JugJson(room, true);
            foreach (User x in Users.Values.Where(x => x.Session != null && (x.Room == room || x.Table?.Room == room)))
            {
                Push(x, "jug_broken", jug.DeepClone());
            }
        }

        /// <summary>
        /// Breaks the cruise (the jackpot of all rooms) for a player, told to everyone online.
        /// </summary>
        public void BreakCruise(User winner)
        {
            CruiseBreaker = winner;
            CruiseLastValue = CruiseValue;
            CruiseLastPotCount = CruisePotCount;
            winner.Coin += CruiseValue;
            CruiseValue = 250000;
            CruisePotCount = 0;
            JsonObject cruise = CruiseJson();
            foreach (User x in Users.Values.Where(x => x.Session != null))
            {
                Push(x, "cruse_broken", cruise.DeepClone());
            }
        }

        /// <summary>
        /// Looks once a second whether the league has ended: then the three players with the most XP
        /// in each league get their reward on the profile (my_profile pays it), ranked as
        /// get_leaderboard ranks them, and the next league ends a week later.
        /// </summary>
        void WatchLeague()
        {
            if (DateTime.UtcNow >= Settings.LeagueEndsAt.ToUniversalTime())
            {
                foreach (IGrouping<int, User> league in Users.Values.GroupBy(x => x.League))
                {
                    int rank = 0;
                    foreach (User x in league.OrderByDescending(x => x.Xp).Take(3))
                    {
                        rank++;
                        x.LeaderboardReward = new JsonObject { ["league"] = league.Key, ["rank"] = rank, ["reward"] = (4 - rank) * 10, ["reward_type"] = "gem" };
                    }
                }
                while (DateTime.UtcNow >= Settings.LeagueEndsAt.ToUniversalTime())
                {
                    Settings.LeagueEndsAt = Settings.LeagueEndsAt.AddDays(7);
                }
            }
            After(1000, WatchLeague);
        }
    }
}
