// The game server stand-in: its in-memory state (accounts, rooms and tables, chat, catalogue) and
// the JSON shapes the client's models parse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// One tile: type 0 is the false joker (value 0), types 1 to 4 are the colours, values 1 to 13.
    /// </summary>
    public record struct Tile(int Type, int Value)
    {
        public JsonObject Json()
        {
            return new JsonObject { ["type"] = Type, ["value"] = Value };
        }

        public static Tile From(JsonNode n)
        {
            return new Tile((int)n["type"], (int)n["value"]);
        }
    }

    /// <summary>
    /// An account and its profile: players and the stand-in opponents (bots) alike.
    /// </summary>
    public class User
    {
        public string Id;
        public string Name;
        public bool IsBot;
        public string DeviceId;
        public string GuestToken;
        public string FbId;
        public string FbToken;
        public string Gender = "male";
        public string AvatarUrl;
        public int Coin;
        public int Gem;
        public int Xp;
        public int TotalWon;
        public int TotalLost;
        public int PotCount;
        public int DoubleWon;
        public int League = 1;
        public long VipEndsAt;
        public long LastSeenAt;
        public long LastBannerAt;
        public long NicknameUpdatedAt;
        public bool IsPrivate;
        public int CueId = 1;
        public int CardId = 4;
        public int SelectedItemId;
        public Dictionary<int, int> Inventory = new Dictionary<int, int> { [1] = 1, [4] = 1 };
        public HashSet<string> Friends = new HashSet<string>();
        public HashSet<string> RequestsIn = new HashSet<string>();
        public HashSet<string> LikedBy = new HashSet<string>();
        public HashSet<string> Blocked = new HashSet<string>();
        public HashSet<string> Reported = new HashSet<string>();
        public List<long> ReportTimes = new List<long>();
        public List<long> ChatStarts = new List<long>();
        public List<string> InvitedFriends = new List<string>();
        public JsonObject LeaderboardReward;
        public bool CampaignBought;
        public int DbClaimed;
        public int DbCompletedCount;
        public int DbGames;
        public long DbDay;
        public long DbStateStart;
        public int DlbState;
        public long DlbClaimedAt;
        public Session Session;
        public Room Room;
        public Table Table;
        public int Seat = -1;

        public bool Online { get { return IsBot || Session != null; } }
        public bool IsVip { get { return VipEndsAt > ServerState.Now(); } }
        public int PotItems { get { return Inventory.Where(kv => kv.Key >= 5 && kv.Key <= 7).Sum(kv => kv.Value); } }
        public int Level { get { return LevelOf(Xp); } }

        public static int LevelStart(int level)
        {
            return 50 * level * (level - 1);
        }

        public static int LevelOf(int xp)
        {
            int level = 1;
            while (LevelStart(level + 1) <= xp)
            {
                level++;
            }
            return level;
        }
    }

    /// <summary>
    /// A room of the lobby with its tables and its jug (the room jackpot).
    /// </summary>
    public class Room
    {
        public int Id;
        public string Title;
        public bool IsVip;
        public int MinBet;
        public int MaxBet;
        public int MaxUserCount = 200;
        public int PotLevel;
        public int JugValue;
        public User JugBreaker;
        public int JugLastValue;
        public Tile? JugCard;
        public List<Table> Tables = new List<Table>();
        public HashSet<User> Members = new HashSet<User>();
    }

    /// <summary>
    /// A table: four seats, the players present, and the hand being played.
    /// </summary>
    public class Table
    {
        public int Id;
        public Room Room;
        public int Bet;
        public bool IsVip;
        public User[] Seats = new User[4];
        public bool[] Double = new bool[4];
        public int[] BotTurns = new int[4];
        public List<Tile>[] Hands = new List<Tile>[4];
        public List<Tile>[] Sides = { new List<Tile>(), new List<Tile>(), new List<Tile>(), new List<Tile>() };
        public List<Tile> Deck = new List<Tile>();
        /// <summary>The next deal's tiles in order, the indicator first (a test's arrange step); null shuffles.</summary>
        public List<Tile> NextDeck;
        public Tile? Sign;
        public string Status = "not_started";
        public bool Starting;
        public string OwnerId;
        public int Dealer = -1;
        public int Turn = -1;
        public long UpdatedAt;
        public int Vault;
        public int PotType;
        public int PotValue;
        public User LastPotBreaker;
        public int LastPotType;
        public int LastPotValue;
        public Tile? LastTaken;
        public bool TakenFromLeft;
        public int MoveId;
        public List<User> Users = new List<User>();
        public List<JsonObject> Chat = new List<JsonObject>();

        public bool InPlay { get { return Status == "inplay"; } }
        public int SeatedCount { get { return Seats.Count(s => s != null); } }
        public bool HasHuman { get { return Seats.Any(s => s != null && !s.IsBot); } }
    }

    /// <summary>
    /// A private chat between two players; the one who wrote first waits until the other accepts.
    /// </summary>
    public class ChatSession
    {
        public string Starter;
        public string Other;
        public bool Accepted;
        public List<JsonObject> Messages = new List<JsonObject>();
        public Dictionary<string, string> LastRead = new Dictionary<string, string>();
        public HashSet<string> DeletedBy = new HashSet<string>();
    }

    /// <summary>
    /// One entry of the item catalogue (cues, tile sets, pots, gifts).
    /// </summary>
    public class ItemDef
    {
        public int Id;
        public string Title;
        public string Category;
        public string CostType;
        public int Cost;
        public int Level = 1;
        public int RequiredCount = -1;
        public int UpgradeTo;
        public string UpgradeCostType = "coin";
        public int UpgradeCost;
        public bool Vip;

        public bool Wearable { get { return Category != "pot" && Category != "cue" && Category != "card"; } }

        public JsonObject Json(int count)
        {
            return new JsonObject
            {
                ["id"] = Id, ["title"] = Title, ["cost_type"] = CostType, ["cost"] = Cost, ["category_type"] = Category,
                ["expirable"] = false, ["upgradeable"] = UpgradeTo != 0, ["wearable"] = Wearable, ["expire_count"] = 0,
                ["remaining_count"] = 0, ["required_count"] = RequiredCount, ["item_count"] = count, ["item_level"] = Level,
                ["img_url"] = "https://cdn.example/ok/items/item_" + Id + ".png", ["upgrade_cost_type"] = UpgradeCostType,
                ["upgrade_cost"] = UpgradeCost, ["is_presentable"] = Wearable, ["is_new"] = false, ["is_vip"] = Vip
            };
        }
    }

    /// <summary>
    /// The whole state of the stand-in. Every change happens under a lock on this object: the
    /// WebSocket handler, the HTTP handlers and the timers all take it.
    /// </summary>
    public partial class ServerState
    {
        public ServerSettings Settings;
        public Dictionary<string, User> Users = new Dictionary<string, User>();
        public List<Room> Rooms = new List<Room>();
        public HashSet<Session> Sessions = new HashSet<Session>();
        public Dictionary<string, ChatSession> Chats = new Dictionary<string, ChatSession>();
        public Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>();
        public HashSet<string> GuestTokens = new HashSet<string>();
        public HashSet<string> Purchases = new HashSet<string>();
        public int CruiseValue = 250000;
        public int CruisePotCount;
        public int CruiseLastPotCount;
        public int CruiseLastValue;
        public User CruiseBreaker;
        public Random Rng = new Random();
        public bool Stopped;
        int nextId = 1000;
        int nextMsg = 1;

        /// <summary>Writes Turkish letters as they are rather than as escapes.</summary>
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static readonly string[] BotNames =
        {
            "Ayşe", "Mehmet", "Zeynep", "Mustafa", "Elif", "Ahmet", "Fatma", "Emre", "Selin", "Burak",
            "Derya", "Kemal", "Hande", "Onur", "Gül", "Serkan", "Ebru", "Tolga", "Merve", "Cem"
        };

        public static readonly ItemDef[] Catalog =
        {
            new ItemDef { Id = 1, Title = "Klasik Istaka", Category = "cue", CostType = "coin", Cost = 0, RequiredCount = 2, UpgradeTo = 2, UpgradeCost = 2000 },
            new ItemDef { Id = 2, Title = "Gümüş Istaka", Category = "cue", CostType = "coin", Cost = 5000, Level = 2, RequiredCount = 2, UpgradeTo = 3, UpgradeCostType = "gem", UpgradeCost = 20 },
            new ItemDef { Id = 3, Title = "Altın Istaka", Category = "cue", CostType = "gem", Cost = 100, Level = 3 },
            new ItemDef { Id = 4, Title = "Klasik Taş", Category = "card", CostType = "coin", Cost = 0, RequiredCount = 2, UpgradeTo = 18, UpgradeCost = 2000 },
            new ItemDef { Id = 18, Title = "Mermer Taş", Category = "card", CostType = "coin", Cost = 5000, Level = 2 },
            new ItemDef { Id = 17, Title = "Gece Taşı", Category = "card", CostType = "gem", Cost = 50, Vip = true },
            new ItemDef { Id = 5, Title = "Küçük Çanak", Category = "pot", CostType = "gem", Cost = 10 },
            new ItemDef { Id = 6, Title = "Orta Çanak", Category = "pot", CostType = "gem", Cost = 25 },
            new ItemDef { Id = 7, Title = "Büyük Çanak", Category = "pot", CostType = "gem", Cost = 50 },
            new ItemDef { Id = 8, Title = "Çay", Category = "drink", CostType = "coin", Cost = 100 },
            new ItemDef { Id = 9, Title = "Türk Kahvesi", Category = "drink", CostType = "coin", Cost = 200 },
            new ItemDef { Id = 10, Title = "Simit", Category = "food", CostType = "coin", Cost = 150 },
            new ItemDef { Id = 16, Title = "Baklava", Category = "food", CostType = "coin", Cost = 300 },
            new ItemDef { Id = 11, Title = "Kırmızı Gül", Category = "flirt", CostType = "gem", Cost = 5 },
            new ItemDef { Id = 12, Title = "Nargile", Category = "tobacco", CostType = "coin", Cost = 500 },
            new ItemDef { Id = 13, Title = "Pırlanta Yüzük", Category = "luxury", CostType = "gem", Cost = 50, Vip = true },
            new ItemDef { Id = 14, Title = "Dört Yapraklı Yonca", Category = "luck", CostType = "gem", Cost = 10 },
            new ItemDef { Id = 15, Title = "Maç Bileti", Category = "entertainment", CostType = "coin", Cost = 1000 }
        };

        public ServerState(ServerSettings settings)
        {
            Settings = settings;
            string[] titles = { "Acemi Salonu", "Amatör Salonu", "Usta Salonu", "VIP Salon" };
            int[] bets = { 100, 1000, 10000, 1000 };
            for (int r = 0; r < 4; r++)
            {
                Room room = new Room { Id = r + 1, Title = titles[r], IsVip = r == 3, MinBet = bets[r], MaxBet = bets[r] * 5, PotLevel = r == 3 ? 3 : r + 1, JugValue = 5000 * (r + 1) };
                for (int t = 0; t < 6; t++)
                {
                    room.Tables.Add(new Table { Id = room.Id * 100 + t + 1, Room = room, Bet = t < 3 ? room.MinBet : room.MaxBet, IsVip = room.IsVip, PotValue = bets[r] });
                }
                Rooms.Add(room);
            }
            for (int i = 0; i < BotNames.Length; i++)
            {
                User bot = NewUser(BotNames[i]);
                bot.IsBot = true;
                bot.Gender = i % 2 == 0 ? "female" : "male";
                bot.Coin = 5000 + Rng.Next(200) * 1000;
                bot.Xp = User.LevelStart(1 + Rng.Next(20)) + Rng.Next(50);
                bot.TotalWon = Rng.Next(400);
                bot.TotalLost = Rng.Next(400);
                bot.VipEndsAt = i % 5 == 0 ? Now() + 365 * 86400 : 0;
                bot.CueId = 1 + i % 3;
                bot.CardId = i % 4 == 0 ? 18 : 4;
                bot.Inventory[bot.CueId] = 1;
                bot.Inventory[bot.CardId] = 1;
            }
            WatchLeague();
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static ItemDef Item(int id)
        {
            return Catalog.FirstOrDefault(i => i.Id == id);
        }

        public User NewUser(string name)
        {
            User u = new User
            {
                Id = (nextId++).ToString(), Name = name, Coin = Settings.StartCoins, Gem = Settings.StartGems,
                Xp = User.LevelStart(Math.Max(1, Settings.StartLevel)), LastSeenAt = Now(),
                AvatarUrl = "https://cdn.example/ok/avatars/avatar_" + (1 + nextId % 8) + ".png"
            };
            Users[u.Id] = u;
            return u;
        }

        public string NextMessageId()
        {
            return (nextMsg++).ToString("D8");
        }

        /// <summary>
        /// A user by id or by name (case-insensitive), or null.
        /// </summary>
        public User FindUser(string idOrName)
        {
            if (idOrName == null)
            {
                return null;
            }
            User u;
            if (Users.TryGetValue(idOrName, out u))
            {
                return u;
            }
            return Users.Values.FirstOrDefault(x => string.Equals(x.Name, idOrName, StringComparison.OrdinalIgnoreCase));
        }

        public Table FindTable(int id)
        {
            return Rooms.SelectMany(r => r.Tables).FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// Runs the action under the state lock after the given time, unless the server stopped.
        /// </summary>
        public void After(int ms, Action action)
        {
            Task.Delay(Math.Max(0, ms)).ContinueWith(_ =>
            {
                lock (this)
                {
                    if (!Stopped)
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine("gameserver: " + e);
                        }
                    }
                }
            });
        }

        // ---- JSON shapes the client parses ----

        public JsonObject ProfileJson(User u, User viewer)
        {
            int level = u.Level;
            JsonArray inv = new JsonArray();
            foreach (KeyValuePair<int, int> kv in u.Inventory.Where(kv => kv.Value > 0))
            {
                inv.Add(Item(kv.Key).Json(kv.Value));
            }
            JsonObject o = new JsonObject
            {
                ["id"] = u.Id, ["username"] = u.Name, ["fb_id"] = u.FbId ?? "undefined", ["avatar_url"] = u.AvatarUrl, ["country"] = "TR",
                ["coin"] = u.Coin, ["gem"] = u.Gem, ["pot_item_count"] = u.PotItems, ["xp"] = u.Xp, ["level"] = level,
                ["level_completed_xp"] = u.Xp - User.LevelStart(level), ["level_target_xp"] = User.LevelStart(level + 1) - User.LevelStart(level),
                ["total_won"] = u.TotalWon, ["total_lost"] = u.TotalLost, ["pot_count"] = u.PotCount,
                ["last_banner_video_seen_at"] = (int)u.LastBannerAt, ["online"] = u.Online, ["double_finish_count"] = u.DoubleWon,
                ["profile_like_count"] = u.LikedBy.Count, ["friend_count"] = u.Friends.Count,
                ["is_friend"] = viewer != null && viewer.Friends.Contains(u.Id), ["is_liked"] = viewer != null && u.LikedBy.Contains(viewer.Id),
                ["daily_login_bonus_claimed_at"] = (int)u.DlbClaimedAt, ["is_vip"] = u.IsVip, ["last_seen_at"] = u.Online ? Now() : u.LastSeenAt,
                ["last_seat"] = u.Table != null && u.Seat >= 0 ? new JsonObject { ["room_id"] = u.Table.Room.Id, ["table_id"] = u.Table.Id, ["seat"] = u.Seat } : null,
                ["cue"] = Item(u.CueId).Json(1), ["card"] = Item(u.CardId).Json(1),
                ["selected_item"] = u.SelectedItemId != 0 ? Item(u.SelectedItemId).Json(1) : null,
                ["user_state"] = new JsonObject
                {
                    ["room_id"] = u.Table != null ? u.Table.Room.Id : (u.Room != null ? u.Room.Id : 0),
                    ["table_id"] = u.Table != null ? u.Table.Id : 0, ["is_playing"] = u.Table != null && u.Seat >= 0 && u.Table.InPlay
                },
                ["league"] = u.League, ["leaderboard_reward"] = u.LeaderboardReward?.DeepClone(), ["inventory"] = inv
            };
            return o;
        }

        public JsonObject PlayerJson(Table t, int seat, User viewer)
        {
            User u = t.Seats[seat];
            JsonObject o = new JsonObject
            {
                ["id"] = u.Id, ["coin"] = u.Coin, ["seat"] = seat, ["profile_info"] = ProfileJson(u, viewer),
                ["is_bot"] = u.IsBot, ["going_double"] = t.Double[seat]
            };
            if (viewer == u && t.Hands[seat] != null && t.InPlay)
            {
                o["hand"] = Cards(t.Hands[seat]);
            }
            return o;
        }

        public static JsonArray Cards(IEnumerable<Tile> tiles)
        {
            JsonArray a = new JsonArray();
            foreach (Tile c in tiles)
            {
                a.Add(c.Json());
            }
            return a;
        }

        public JsonArray DeckJson(Table t)
        {
            return Cards(t.Deck.Take(1));
        }

        public JsonObject PotJson(int type, int value, User breaker)
        {
            JsonObject o = new JsonObject { ["type"] = type, ["value"] = value };
            if (breaker != null)
            {
                o["profile"] = ProfileJson(breaker, null);
            }
            return o;
        }

        public JsonObject TableJson(Table t, User viewer)
        {
            JsonObject seats = new JsonObject();
            JsonObject sides = new JsonObject();
            for (int i = 0; i < 4; i++)
            {
                seats[i.ToString()] = t.Seats[i] != null ? PlayerJson(t, i, viewer) : null;
                sides[i.ToString()] = Cards(Enumerable.Reverse(t.Sides[i]));
            }
            JsonArray users = new JsonArray();
            foreach (User u in t.Users)
            {
                users.Add(ProfileJson(u, viewer));
            }
            return new JsonObject
            {
                ["id"] = t.Id, ["xp_factor"] = 1, ["room_id"] = t.Room.Id, ["bet"] = t.Bet,
                ["pot"] = PotJson(t.PotType, t.PotValue, null),
                ["last_pot"] = t.LastPotBreaker != null ? PotJson(t.LastPotType, t.LastPotValue, t.LastPotBreaker) : null,
                ["status"] = t.Status, ["owner"] = t.OwnerId ?? "undefined", ["dealer"] = t.Dealer,
                ["sign"] = t.Sign.HasValue ? t.Sign.Value.Json() : null, ["turn"] = t.Turn, ["vault"] = t.Vault,
                ["deck_card_count"] = t.Deck.Count, ["updated_at"] = t.UpdatedAt, ["is_vip"] = t.IsVip,
                ["seats"] = seats, ["sides"] = sides, ["deck"] = DeckJson(t), ["users"] = users
            };
        }

        public JsonObject JugJson(Room r, bool last)
        {
            if (last)
            {
                return new JsonObject
                {
                    ["profile"] = r.JugBreaker != null ? ProfileJson(r.JugBreaker, null) : null, ["value"] = r.JugLastValue,
                    ["card"] = r.JugCard.HasValue ? r.JugCard.Value.Json() : null, ["room_name"] = r.Title
                };
            }
            return new JsonObject { ["profile"] = null, ["value"] = r.JugValue, ["card"] = null, ["room_name"] = r.Title };
        }

        public JsonObject RoomJson(Room r, User viewer)
        {
            JsonArray tables = new JsonArray();
            foreach (Table t in r.Tables)
            {
                tables.Add(TableJson(t, viewer));
            }
            return new JsonObject
            {
                ["id"] = r.Id, ["title"] = r.Title, ["is_vip"] = r.IsVip, ["min_bet"] = r.MinBet, ["max_bet"] = r.MaxBet,
                ["max_user_count"] = r.MaxUserCount, ["user_count"] = r.Members.Count, ["tables"] = tables,
                ["jug"] = JugJson(r, false), ["last_jug"] = JugJson(r, true)
            };
        }

        public JsonObject CruiseJson()
        {
            return new JsonObject
            {
                ["broken_pot_count"] = CruisePotCount, ["last_pot_count"] = CruiseLastPotCount, ["last_pot_value"] = CruiseLastValue,
                ["profile"] = CruiseBreaker != null ? ProfileJson(CruiseBreaker, null) : null, ["value"] = CruiseValue
            };
        }

        public JsonObject ChatJson(string id, User from, string toId, string type, string body, int emoji)
        {
            return new JsonObject
            {
                ["id"] = id, ["from_id"] = from.Id, ["to_id"] = toId, ["created_at"] = Now(), ["body"] = body,
                ["emoji_type"] = emoji, ["type"] = type, ["user_info"] = ProfileJson(from, null)
            };
        }

        // ---- sending ----

        public static string Event(string name, JsonNode data)
        {
            JsonObject o = new JsonObject { ["name"] = name };
            if (data != null)
            {
                o["data"] = data;
            }
            return o.ToJsonString(JsonOptions);
        }

        public void Push(User u, string name, JsonNode data)
        {
            u?.Session?.Send(Event(name, data));
        }

        /// <summary>
        /// Sends an event to everyone present at the table except one, each with the data made for them.
        /// </summary>
        public void ToTable(Table t, User except, string name, Func<User, JsonNode> data)
        {
            foreach (User u in t.Users.ToList())
            {
                if (u != except && u.Session != null)
                {
                    u.Session.Send(Event(name, data(u)));
                }
            }
        }

        public void ToRoom(Room r, User except, string name, JsonNode data)
        {
            string text = Event(name, data);
            foreach (User u in r.Members.ToList())
            {
                if (u != except && u.Session != null && u.Table == null)
                {
                    u.Session.Send(text);
                }
            }
        }
    }
}
