using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// Result of a store or in-app purchase: the section bought from, the new coin and gem totals
    /// and what was spent, and per section the pot type, VIP end (Unix seconds), item ids granted
    /// or the campaign bought.
    /// </summary>
    public class PurchaseData
    {
        public PurchaseData(JToken data)
        {
            Type = SharedTransformers.TransformSectionType(data.Value<string>("type"));
            Coin = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("coin"));
            Gem = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("gem"));
            DeltaCoin = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("delta_coin"));
            DeltaGem = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("delta_gem"));
            PotType = (OKConstants.PotType)SharedTransformers.TransformUndefined<int>(data.Value<JToken>("pot_type"));
            VIPEndsAt = SharedTransformers.TransformLong(data.Value<JValue>("vip_ends_at"));
            Contents = new List<int>();
            JArray contents = data.Value<JArray>("contents");
            if (contents != null)
            {
                for (int i = 0; i < contents.Count; i++)
                {
                    Contents.Add(contents[i].Value<int>());
                }
            }
            Campaign = SharedTransformers.TransformUndefinedToBaseModel<Campaign>(data.Value<JToken>("campaign"));
        }

        public OKConstants.SectionType Type { get; set; }
        public int Coin { get; set; }
        public int Gem { get; set; }
        public int DeltaCoin { get; set; }
        public int DeltaGem { get; set; }
        public OKConstants.PotType PotType { get; set; }
        public long VIPEndsAt { get; set; }
        public List<int> Contents { get; set; }
        public Campaign Campaign { get; set; }
    }
}
