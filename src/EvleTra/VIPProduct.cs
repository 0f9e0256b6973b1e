using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A VIP membership of Amount days, weeks or months (amount_type "d", "w" or "m"), with the
    /// bonuses that come with it.
    /// </summary>
    public class VIPProduct
    {
        public VIPProduct(JToken data)
        {
            Id = data.Value<string>("id");
            Title = data.Value<string>("title");
            Currency = SharedTransformers.TransformCurrency(data.Value<string>("cost_type"));
            Cost = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("cost"));
            Amount = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("amount"));
            VIPAmountType = SharedTransformers.TransformVIPAmountType(data.Value<string>("amount_type"));
            // Without bonuses the list is empty, not null.
            Bonuses = new List<VIPBonus>();
            JArray bonuses = data.Value<JArray>("bonuses");
            if (bonuses != null)
            {
                for (int i = 0; i < bonuses.Count; i++)
                {
                    Bonuses.Add(new VIPBonus(bonuses[i]));
                }
            }
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public OKConstants.Currency Currency { get; set; }
        public int Cost { get; set; }
        public int Amount { get; set; }
        public OKConstants.VIPAmountType VIPAmountType { get; set; }
        public List<VIPBonus> Bonuses { get; set; }
        public string LocalizedPrize { get; set; }
        public string LocalizedTitle { get; set; }
    }
}
