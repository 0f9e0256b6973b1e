using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A coin, gem or pot product of a shop section. LocalizedPrize and LocalizedTitle are filled
    /// later from the store's own product data.
    /// </summary>
    public class Product
    {
        public Product(JToken data, OKConstants.SectionType sectionType)
        {
            Id = data.Value<string>("id");
            Title = data.Value<string>("title");
            Currency = SharedTransformers.TransformCurrency(data.Value<string>("cost_type"));
            Cost = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("cost"));
            Amount = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("amount"));
            // Only pot products name the pot item they sell.
            ItemId = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("item_id"));
            SectionType = sectionType;
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public OKConstants.Currency Currency { get; set; }
        public int Cost { get; set; }
        public int Amount { get; set; }
        public int ItemId { get; set; }
        public OKConstants.SectionType SectionType { get; set; }
        public string LocalizedPrize { get; set; }
        public string LocalizedTitle { get; set; }
    }
}
