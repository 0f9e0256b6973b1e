// The game server stand-in: the HTTP API the client's HTTPAPI calls and the CDN files (the
// placeholder asset bundle and blank images).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    /// <summary>
    /// Maps the HTTP endpoints. Success is the bare JSON body; failure a non-2xx status with
    /// {"error": code}.
    /// </summary>
    public static class Http
    {
        static readonly byte[] BlankPng = MakePng();

        public static void Map(WebApplication app, ServerState state)
        {
            app.Use(async (ctx, next) =>
            {
                bool unavailable;
                lock (state)
                {
                    unavailable = state.Settings.Unavailable.Contains(ctx.Request.Path.Value);
                }
                if (unavailable)
                {
                    await Write(ctx, Error(503, "unavailable"));
                    return;
                }
                await next();
            });
            Get(app, state, "/port", (q, u) => new JsonObject
            {
                ["maintenance"] = state.Settings.Maintenance, ["ssl_enabled"] = true, ["host"] = "game-api.example", ["port"] = state.Settings.ApiPort,
                ["total_user_count"] = state.Users.Count, ["show_count"] = true
            });
            Get(app, state, "/version", (q, u) => Older((string)q["version"], state.Settings.RequiredVersion)
                ? new JsonObject { ["status"] = "update", ["url"] = state.Settings.StoreUrl }
                : new JsonObject { ["status"] = "ok" });
            Get(app, state, "/parameters", (q, u) => Config(state));
            Post(app, state, "/check_device", (f, u) =>
            {
                User g = state.Users.Values.FirstOrDefault(x => !x.IsBot && x.FbId == null && x.DeviceId != null && x.DeviceId == f["device_id"]);
                return g == null ? Error(404, "not_found") : new JsonObject { ["user_id"] = g.Id, ["token"] = g.GuestToken };
            });
            Post(app, state, "/pre_guest_register", (f, u) =>
            {
                string token = Guid.NewGuid().ToString("N");
                state.GuestTokens.Add(token);
                return new JsonObject { ["token"] = token };
            });
            Post(app, state, "/guest_register", (f, u) =>
            {
                string name = ((string)f["name"] ?? string.Empty).Trim();
                if (!state.GuestTokens.Contains((string)f["token"] ?? string.Empty))
                {
                    return Error(400, "invalid_token");
                }
                if (name.Length == 0 || state.FindUser(name) != null)
                {
                    return Error(409, "name_taken");
                }
                state.GuestTokens.Remove(f["token"]);
                User g = state.NewUser(name);
                g.DeviceId = f["id"];
                g.GuestToken = f["token"];
                return new JsonObject { ["user_id"] = g.Id };
            });
            Post(app, state, "/fb_register", (f, u) =>
            {
                JsonNode profile;
                try
                {
                    profile = JsonNode.Parse((string)f["profile"] ?? string.Empty);
                }
                catch (Exception)
                {
                    profile = null;
                }
                string fbId = (string)profile?["id"];
                if (fbId == null)
                {
                    return Error(400, "invalid_profile");
                }
                User x = state.Users.Values.FirstOrDefault(y => y.FbId == fbId);
                if (x == null)
                {
                    string name = (string)profile["name"] ?? "Oyuncu";
                    x = state.NewUser(state.FindUser(name) == null ? name : name + " " + fbId.Substring(Math.Max(0, fbId.Length - 3)));
                    x.FbId = fbId;
                    x.Gender = (string)profile["gender"] ?? x.Gender;
                    x.AvatarUrl = "https://cdn.example/ok/fb/" + Uri.EscapeDataString(fbId) + ".png";
                }
                x.FbToken = f["access_token"];
                return new JsonObject { ["user_id"] = x.Id };
            });
            Get(app, state, "/my_profile", (q, u) => ProfileOf(state, q, u));
            Get(app, state, "/profile", (q, u) => ProfileOf(state, q, u));
            Get(app, state, "/community", (q, u) => Community(state, q, u));
            Get(app, state, "/search", (q, u) =>
            {
                string name = (string)q["name"] ?? string.Empty;
                return Page(state, state.Users.Values.Where(x => x.Name.Contains(name, StringComparison.OrdinalIgnoreCase)), q, u);
            });
            Get(app, state, "/items", (q, u) =>
            {
                JsonArray cats = new JsonArray();
                foreach (string cat in ServerState.Catalog.Where(i => i.Category != "pot").Select(i => i.Category).Distinct())
                {
                    cats.Add(new JsonObject
                    {
                        ["type"] = cat, ["items"] = new JsonArray(ServerState.Catalog.Where(i => i.Category == cat).Select(i => (JsonNode)i.Json(1)).ToArray())
                    });
                }
                return cats;
            });
            Get(app, state, "/iap_products", (q, u) => state.ShopJson(u));
            Get(app, state, "/avatars", (q, u) => new JsonObject
            {
                ["data"] = new JsonArray(ServerState.Avatars.Select(a => (JsonNode)new JsonObject { ["name"] = a, ["url"] = ServerState.AvatarUrl(a) }).ToArray())
            });
            Post(app, state, "/invitable_friends", (f, u) =>
            {
                string invited = f["invited"].ToString();
                string token = f["access_token"].ToString();
                JsonArray data = new JsonArray();
                for (int i = 0; i < 8; i++)
                {
                    string id = "inv" + Math.Abs(token.GetHashCode() % 1000) + "_" + i;
                    if (!invited.Contains("'" + id + "'") && (u == null || !u.InvitedFriends.Contains(id)))
                    {
                        data.Add(new JsonObject
                        {
                            ["id"] = id, ["name"] = ServerState.BotNames[(i * 7) % ServerState.BotNames.Length] + " Arkadaş",
                            ["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = "https://cdn.example/ok/fb/" + id + ".png" } }
                        });
                    }
                }
                return new JsonObject { ["data"] = data };
            });
            app.MapPost("/upload_image", async (HttpContext ctx) =>
            {
                IFormCollection form = await ctx.Request.ReadFormAsync();
                IFormFile file = form.Files["file"];
                string name = Path.GetFileNameWithoutExtension(form["name"].ToString());
                if (file == null || name.Length == 0)
                {
                    await Write(ctx, Error(400, "no_file"));
                    return;
                }
                MemoryStream bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                lock (state)
                {
                    state.Uploads[name] = bytes.ToArray();
                }
                await Write(ctx, new JsonObject { ["url"] = "https://cdn.example/ok/uploads/" + Uri.EscapeDataString(name) + ".jpg" });
            });
            app.MapGet("/ok/uploads/{name}.jpg", (string name) =>
            {
                byte[] bytes;
                lock (state)
                {
                    state.Uploads.TryGetValue(name, out bytes);
                }
                return bytes == null ? Results.NotFound() : Results.Bytes(bytes, "image/jpeg");
            });
            app.MapGet("/ok/{bundle}.bundle", (string bundle) => bundle.StartsWith("giftsassetbundle")
                ? Results.Text(BundleListing(), "application/octet-stream", Encoding.UTF8) : Results.NotFound());
            app.MapGet("/{**path}", (string path) => path.EndsWith(".png") || path.EndsWith(".jpg")
                ? Results.Bytes(BlankPng, "image/png") : Results.NotFound());
        }

        /// <summary>
        /// The placeholder asset bundle: the engine stand-in's format, one asset name a line, with
        /// every sprite name the game asks the bundle for.
        /// </summary>
        static string BundleListing()
        {
            List<string> names = new List<string>
            {
                "gameboard_gifticon", "viptable", "vipshop_girl", "shopgirl", "okey_girl", "leaderboard_girl", "friends_girl", "top10_girl", "girl_friends"
            };
            foreach (ItemDef i in ServerState.Catalog)
            {
                names.Add("item_" + i.Id);
                names.Add("item_table_" + i.Id);
                names.Add("item_large_" + i.Id);
                if (i.Category == "card")
                {
                    names.Add("table_bricks_" + i.Id);
                    names.Add("joker_" + i.Id);
                    names.Add("reverse_brick_" + i.Id);
                    for (int type = 1; type <= 4; type++)
                    {
                        for (int v = 1; v <= 13; v++)
                        {
                            names.Add("brick_" + type + "_" + v + "_" + i.Id);
                        }
                    }
                }
            }
            return string.Join("\n", names) + "\n";
        }

        static JsonObject Config(ServerState state)
        {
            ServerSettings s = state.Settings;
            return new JsonObject
            {
                ["play_time"] = s.TurnTimeoutMs, ["end_xp"] = 20, ["pot_xp"] = 50, ["win_xp"] = 100, ["fb_invite_reward"] = s.InviteReward,
                ["asset_bundle_version"] = 1, ["privacy_url"] = "https://okey.example/gizlilik", ["terms_url"] = "https://okey.example/kosullar",
                ["contact_mail"] = "destek@okey.example", ["group_gifts"] = true, ["banner_video_timeout"] = s.BannerTimeout,
                ["nickname_update_period"] = s.NicknamePeriod, ["avatar_upload_period"] = 86400,
                ["min_bet"] = state.Rooms.SelectMany(r => r.Tables).Select(t => t.Bet).DefaultIfEmpty(0).Min(), ["daily_active_session_limit"] = s.DailyActiveSessionLimit,
                ["min_level_for_private_chat"] = s.MinLevelForPrivateChat, ["min_level_for_table_chat"] = s.MinLevelForTableChat,
                ["pot_reward_data"] = ServerState.PotRewardData()
            };
        }

        static bool Older(string version, string required)
        {
            Version a, b;
            if (Version.TryParse(Pad(version), out a) && Version.TryParse(Pad(required), out b))
            {
                return a < b;
            }
            return string.CompareOrdinal(version ?? string.Empty, required ?? string.Empty) < 0;
        }

        static string Pad(string v)
        {
            return v != null && !v.Contains('.') ? v + ".0" : v;
        }

        static JsonNode ProfileOf(ServerState state, IQueryCollection q, User viewer)
        {
            User x = state.FindUser(q["id"]);
            return x == null ? Error(404, "not_found") : state.ProfileJson(x, viewer);
        }

        static JsonNode Community(ServerState state, IQueryCollection q, User viewer)
        {
            IEnumerable<User> users = state.Users.Values;
            if (q["online"] == "true")
            {
                users = users.Where(x => x.Online);
            }
            if (q["vip"] == "true")
            {
                users = users.Where(x => x.IsVip);
            }
            if (!string.IsNullOrEmpty(q["gender"]))
            {
                users = users.Where(x => x.Gender == q["gender"]);
            }
            switch ((string)q["sort"])
            {
                case "coin":
                    users = users.OrderByDescending(x => x.Coin);
                    break;
                case "xp":
                    users = users.OrderByDescending(x => x.Xp);
                    break;
                case "total_match":
                    users = users.OrderByDescending(x => x.TotalWon + x.TotalLost);
                    break;
                case "win":
                    users = users.OrderByDescending(x => x.TotalWon);
                    break;
                default:
                    users = users.OrderByDescending(x => x.Online).ThenByDescending(x => x.LastSeenAt);
                    break;
            }
            if (q["order"] == "asc")
            {
                users = users.Reverse();
            }
            return Page(state, users, q, viewer);
        }

        static JsonNode Page(ServerState state, IEnumerable<User> users, IQueryCollection q, User viewer)
        {
            int page;
            int.TryParse(q["page"], out page);
            return new JsonArray(users.Skip(48 * page).Take(48).Select(x => (JsonNode)state.ProfileJson(x, viewer)).ToArray());
        }

        /// <summary>
        /// An error answer: the status travels in a "status" key removed before writing.
        /// </summary>
        static JsonObject Error(int status, string code)
        {
            return new JsonObject { ["status"] = status, ["error"] = code };
        }

        static void Get(WebApplication app, ServerState state, string path, Func<IQueryCollection, User, JsonNode> handler)
        {
            app.MapGet(path, async (HttpContext ctx) =>
            {
                JsonNode body;
                lock (state)
                {
                    body = Answer(state, () => handler(ctx.Request.Query, state.FindUser(ctx.Request.Query["user_id"])));
                }
                await Write(ctx, body);
            });
        }

        static void Post(WebApplication app, ServerState state, string path, Func<IFormCollection, User, JsonNode> handler)
        {
            app.MapPost(path, async (HttpContext ctx) =>
            {
                IFormCollection form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : new FormCollection(null);
                JsonNode body;
                lock (state)
                {
                    body = Answer(state, () => handler(form, state.FindUser(form["user_id"])));
                }
                await Write(ctx, body);
            });
        }

        static JsonNode Answer(ServerState state, Func<JsonNode> handler)
        {
            try
            {
                return handler();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("gameserver: http: " + e.Message);
                return Error(400, "bad_request");
            }
        }

        static Task Write(HttpContext ctx, JsonNode body)
        {
            if (body is JsonObject o && o["status"] != null && o["error"] != null)
            {
                ctx.Response.StatusCode = (int)o["status"];
                o.Remove("status");
            }
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(body.ToJsonString(ServerState.JsonOptions));
        }

        /// <summary>
        /// A 1x1 white PNG, built here rather than shipped.
        /// </summary>
        static byte[] MakePng()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 2, 0, 0, 0 });
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                zs.Write(new byte[] { 0, 255, 255, 255 });
            }
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = Encoding.ASCII.GetBytes(type);
            byte[] len = BitConverter.GetBytes(data.Length);
            Array.Reverse(len);
            s.Write(len);
            s.Write(head);
            s.Write(data);
            uint crc = Crc(head.Concat(data));
            byte[] c = BitConverter.GetBytes(crc);
            Array.Reverse(c);
            s.Write(c);
        }

        static uint Crc(IEnumerable<byte> bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
