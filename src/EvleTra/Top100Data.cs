/*
 * Holds leaderboard rows that LeaderboardItem.ReadList builds from the JSON token given to the
 * constructor.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// The overall top 100 rows.
    /// </summary>
    public class Top100Data
    {
        public Top100Data(JToken data)
        {
            LeagueData = LeaderboardItem.ReadList(data);
        }

        public LeaderboardItem[] LeagueData { get; set; }
    }
}
