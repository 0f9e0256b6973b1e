// The game server stand-in: its settings, read from the command line and the environment at the
// start and changeable in-process (tests set them directly).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace GameServer
{
    /// <summary>
    /// Everything the stand-in lets a run choose. On the command line each property is
    /// "--Name value" (or "--Name=value", case-insensitive); in the environment GAMESERVER_NAME.
    /// A list takes comma-separated values. Values are read live, so a change takes effect at once.
    /// </summary>
    public class ServerSettings
    {
        /// <summary>Address every endpoint is bound to: loopback only.</summary>
        public string Address { get; set; } = "127.0.0.1";
        /// <summary>Port of https://game-api.example:9999/ (HTTP API and the WebSocket /endpoint).</summary>
        public int ApiPort { get; set; } = 9999;
        /// <summary>Port of https://cdn.example/ (asset bundle and images).</summary>
        public int CdnPort { get; set; } = 443;
        /// <summary>Certificate and key written by setup-hosts.sh.</summary>
        public string CertFile { get; set; } = "/etc/gameserver-standin/cert.pem";
        public string KeyFile { get; set; } = "/etc/gameserver-standin/key.pem";

        /// <summary>Discovery answers maintenance and every WebSocket command gets the "maintenance" error.</summary>
        public bool Maintenance { get; set; }
        /// <summary>Lowest client version let in; an older one is told to update.</summary>
        public string RequiredVersion { get; set; } = "0";
        public string StoreUrl { get; set; } = "https://store.example/okey";
        /// <summary>Banned accounts, by user id or username.</summary>
        public List<string> Banned { get; set; } = new List<string>();
        public int BanDays { get; set; } = 7;
        /// <summary>HTTP paths (e.g. /version) that answer 503, as a server failing them would.</summary>
        public List<string> Unavailable { get; set; } = new List<string>();
        /// <summary>get_leaderboard answers an error while the league is being rebuilt.</summary>
        public bool LeagueRebuilding { get; set; }
        /// <summary>When the league ends (e.g. 2026-12-14T09:30:00Z): the top three of each league get their reward, and the next league ends a week later. Default: the end of the coming Monday (UTC).</summary>
        public DateTime LeagueEndsAt { get; set; } = DateTime.UtcNow.Date.AddDays(((int)DayOfWeek.Monday - (int)DateTime.UtcNow.Date.DayOfWeek + 7) % 7 + 1);

        /// <summary>Pause before each move of a stand-in opponent.</summary>
        public int BotDelayMs { get; set; } = 1000;
        /// <summary>Time a player has for a turn before the server plays it (config play_time).</summary>
        public int TurnTimeoutMs { get; set; } = 30000;
        /// <summary>Countdown between the start and the deal.</summary>
        public int CountdownMs { get; set; } = 3000;
        /// <summary>Pause between game_over and reset_table.</summary>
        public int ResetDelayMs { get; set; } = 5000;
        /// <summary>How long a seat is kept for a player whose connection dropped.</summary>
        public int SeatHoldMs { get; set; } = 120000;
        /// <summary>Stand-in opponents that sit beside a seated player (1 to 3; 3 fills the table and starts by itself).</summary>
        public int TableBots { get; set; } = 2;
        /// <summary>A stand-in opponent finishes its hand at this many of its turns (0: never).</summary>
        public int BotFinishTurns { get; set; }
        /// <summary>Pots broken between two cruise breaks: the pot that reaches it breaks the cruise.</summary>
        public int CruiseEvery { get; set; } = 10;

        public int StartCoins { get; set; } = 10000;
        public int StartGems { get; set; } = 20;
        public int StartLevel { get; set; } = 1;
        public int CoinsPerGem { get; set; } = 100;
        public int MinLevelForTableChat { get; set; } = 1;
        public int MinLevelForPrivateChat { get; set; } = 1;
        public int DailyActiveSessionLimit { get; set; } = 3;
        public int ReportLimit { get; set; } = 3;
        /// <summary>Seconds between two nickname changes (config nickname_update_period).</summary>
        public int NicknamePeriod { get; set; } = 86400;
        /// <summary>Seconds between two rewarded videos (config banner_video_timeout).</summary>
        public int BannerTimeout { get; set; } = 1800;
        public int BannerReward { get; set; } = 500;
        public int InviteReward { get; set; } = 1000;

        public static ServerSettings FromArgs(string[] args)
        {
            ServerSettings s = new ServerSettings();
            foreach (PropertyInfo p in typeof(ServerSettings).GetProperties())
            {
                string env = Environment.GetEnvironmentVariable("GAMESERVER_" + p.Name.ToUpperInvariant());
                if (env != null)
                {
                    s.Set(p, env);
                }
            }
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--"))
                {
                    continue;
                }
                string name = args[i].Substring(2);
                string value = null;
                int eq = name.IndexOf('=');
                if (eq >= 0)
                {
                    value = name.Substring(eq + 1);
                    name = name.Substring(0, eq);
                }
                PropertyInfo p = typeof(ServerSettings).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p == null)
                {
                    throw new ArgumentException("unknown setting --" + name);
                }
                if (value == null)
                {
                    bool flag = p.PropertyType == typeof(bool) && (i + 1 >= args.Length || args[i + 1].StartsWith("--"));
                    value = flag ? "true" : args[++i];
                }
                s.Set(p, value);
            }
            return s;
        }

        void Set(PropertyInfo p, string value)
        {
            if (p.PropertyType == typeof(List<string>))
            {
                p.SetValue(this, new List<string>(value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)));
            }
            else
            {
                p.SetValue(this, Convert.ChangeType(value, p.PropertyType, CultureInfo.InvariantCulture));
            }
        }
    }
}
