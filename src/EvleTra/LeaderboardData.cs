using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// The player's league: its number, its end in Unix seconds and its rows.
    /// </summary>
    public class LeaderboardData
    {
        public LeaderboardData(JToken data)
        {
            League = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("league"));
            EndsAt = SharedTransformers.TransformLong(data.Value<JValue>("ends_at"));
            LeagueData = LeaderboardItem.ReadList(data);
        }

        public int League { get; set; }
        public long EndsAt { get; set; }
        public LeaderboardItem[] LeagueData { get; set; }
    }
}
