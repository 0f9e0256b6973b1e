using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// One reward from a pot: coin or gem Amount, or Count of an Item.
    /// </summary>
    public class PotRewardData
    {
        public PotRewardData(JToken data)
        {
            Type = SharedTransformers.TransformPotRewardType(data.Value<string>("type"));
            Amount = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("amount"));
            Count = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("count"));
            Item = SharedTransformers.TransformUndefinedToBaseModel<Item>(data.Value<JToken>("item"));
        }

        public OKConstants.PotRewardType Type { get; set; }
        public int Amount { get; set; }
        public int Count { get; set; }
        public Item Item { get; set; }
    }
}
