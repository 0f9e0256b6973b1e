using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// Result of claiming the video banner reward: the new coin and gem totals (0 when unchanged)
    /// and the reward, which is null when the server sends none.
    /// </summary>
    public class BannerClaimData
    {
        public BannerClaimData(JToken data)
        {
            Coin = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("coin"));
            Gem = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("gem"));
            JToken reward = data.Value<JToken>("reward");
            if (reward is JObject)
            {
                Reward = new ClaimReward(reward);
            }
        }

        public int Coin { get; set; }
        public int Gem { get; set; }
        public ClaimReward Reward { get; set; }
    }
}
