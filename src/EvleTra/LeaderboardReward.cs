/*
 * LeaderboardReward reads a league, rank, reward amount and reward type from JSON. The three
 * numbers go through TransformUndefined and the type goes through TransformPotRewardType.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// Profile.Map fills this from its "leaderboard_reward" key through
    /// TransformUndefinedToBaseModel.
    /// </summary>
    public class LeaderboardReward : BaseModel
    {
        public LeaderboardReward()
        {
        }

        public LeaderboardReward(JToken data)
        {
            Map(data);
        }

        public int League
        {
            get; set;
        }

        public int Rank
        {
            get; set;
        }

        public OKConstants.PotRewardType RewardType
        {
            get; set;
        }

        public int Reward
        {
            get; set;
        }

        public override void SetData(JToken data)
        {
            Map(data);
        }

        private void Map(JToken data)
        {
            League = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("league"));
            Rank = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("rank"));
            Reward = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("reward"));
            RewardType = SharedTransformers.TransformPotRewardType(data.Value<string>("reward_type"));
        }
    }
}
