/*
 * Turns one campaign JSON object into this model, either in the constructor or later through
 * SetData. Both paths run Map, so a reused instance has each mapped field overwritten. Map leaves
 * LocalizedPrize and LocalizedTitle untouched, so values filled in from the store survive a later
 * SetData.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A time-limited offer bought through the store under ProductId. EndsAt is in Unix seconds;
    /// LocalizedPrize and LocalizedTitle are filled later from the store's own product data.
    /// </summary>
    public class Campaign : BaseModel
    {
        /// <summary>
        /// Leaves every property at its default, with Contents null, until SetData is called.
        /// </summary>
        public Campaign()
        {
        }

        public Campaign(JToken data)
        {
            Map(data);
        }

        public string ProductId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int Discount { get; set; }
        public string ImageURL { get; set; }
        public long EndsAt { get; set; }
        public List<CampaignProduct> Contents { get; set; }
        public string LocalizedPrize { get; set; }
        public string LocalizedTitle { get; set; }

        public override void SetData(JToken data)
        {
            Map(data);
        }

        private void Map(JToken data)
        {
            ProductId = SharedTransformers.TransformString(data.Value<string>("product_id"));
            Title = data.Value<string>("title");
            Description = data.Value<string>("description");
            Discount = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("discount"));
            ImageURL = data.Value<string>("img_url");
            EndsAt = SharedTransformers.TransformLong(data.Value<JValue>("ends_at"));
            // A fresh list on every Map drops the rewards of an earlier call instead of appending
            // to them. Without a "contents" array it stays empty, never null.
            Contents = new List<CampaignProduct>();
            JArray contents = data.Value<JArray>("contents");
            if (contents != null)
            {
                for (int i = 0; i < contents.Count; i++)
                {
                    Contents.Add(new CampaignProduct(contents[i]));
                }
            }
        }
    }
}
