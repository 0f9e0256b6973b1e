using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// One reward of a campaign. For a VIP reward, Amount is the number of seconds of membership.
    /// </summary>
    public class CampaignProduct
    {
        public CampaignProduct(JToken data)
        {
            CampaignRewardType = SharedTransformers.TransformPotRewardType(data.Value<string>("type"));
            Amount = SharedTransformers.TransformLong(data.Value<JValue>("amount"));
        }

        public OKConstants.PotRewardType CampaignRewardType { get; set; }
        public long Amount { get; set; }
    }
}
