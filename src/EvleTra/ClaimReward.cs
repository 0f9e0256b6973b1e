/*
 * Reads one reward entry: its currency from the "reward_type" text and its amount from "reward",
 * both through SharedTransformers.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A claimed coin or gem reward.
    /// </summary>
    public class ClaimReward
    {
        public ClaimReward(JToken data)
        {
            Currency = SharedTransformers.TransformCurrency(data.Value<string>("reward_type"));
            Reward = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("reward"));
        }

        public OKConstants.Currency Currency { get; set; }
        public int Reward { get; set; }
    }
}
