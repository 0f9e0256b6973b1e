using Newtonsoft.Json;

namespace EvleTra
{
    /// <summary>
    /// Shop settings bound by Json.NET: the image URL prefixes and the ids of the promoted
    /// products.
    /// </summary>
    public class ShopExtra
    {
        public ShopExtra()
        {
        }

        [JsonProperty("img_base_url")]
        public string ImgBaseURL { get; set; }

        [JsonProperty("icon_base_url")]
        public string IconBaseURL { get; set; }

        [JsonProperty("best_value")]
        public string BestValue { get; set; }

        [JsonProperty("most_popular")]
        public string MostPopular { get; set; }
    }
}
