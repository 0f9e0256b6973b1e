using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// The leaderboard rows of the player's friends. Made empty, it has no rows.
    /// </summary>
    public class FriendsLeaderboard
    {
        public FriendsLeaderboard()
        {
            LeagueData = new LeaderboardItem[0];
        }

        public FriendsLeaderboard(JToken data)
        {
            LeagueData = LeaderboardItem.ReadList(data);
        }

        public LeaderboardItem[] LeagueData { get; set; }
    }
}
