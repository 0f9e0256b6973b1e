using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// One leaderboard row: the player's profile and rank. IsTop3 is false unless the server sets
    /// is_top3.
    /// </summary>
    public class LeaderboardItem
    {
        public LeaderboardItem(JToken data)
        {
            Profile = new Profile(data.Value<JToken>("profile"));
            Rank = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("rank"));
            IsTop3 = SharedTransformers.TransformUndefined<bool>(data.Value<JToken>("is_top3"));
        }

        public Profile Profile { get; set; }
        public int Rank { get; set; }
        public bool IsTop3 { get; set; }

        /// <summary>
        /// Reads the rows under "league_data"; a missing list gives no rows.
        /// </summary>
        internal static LeaderboardItem[] ReadList(JToken data)
        {
            JArray list = data.Value<JArray>("league_data");
            if (list == null)
            {
                return new LeaderboardItem[0];
            }
            LeaderboardItem[] items = new LeaderboardItem[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                items[i] = new LeaderboardItem(list[i]);
            }
            return items;
        }
    }
}
