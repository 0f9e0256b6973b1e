using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// Result of a daily bonus claim: the new coin and gem totals (0 when unchanged) and each
    /// reward given. Without rewards the list is empty.
    /// </summary>
    public class ClaimData
    {
        public ClaimData(JToken data)
        {
            Coin = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("coin"));
            Gem = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("gem"));
            Rewards = new List<ClaimReward>();
            JArray rewards = data.Value<JArray>("rewards");
            if (rewards != null)
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    Rewards.Add(new ClaimReward(rewards[i]));
                }
            }
        }

        public int Coin { get; set; }
        public int Gem { get; set; }
        public List<ClaimReward> Rewards { get; set; }
    }
}
