using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// One bonus given with a VIP membership: its reward type and amount.
    /// </summary>
    public class VIPBonus
    {
        public VIPBonus(JToken data)
        {
            BonusRewardType = SharedTransformers.TransformPotRewardType(data.Value<string>("type"));
            Amount = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("amount"));
        }

        public OKConstants.PotRewardType BonusRewardType { get; set; }
        public int Amount { get; set; }
    }
}
