using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A mask, skin or set in the item shop. The id's last character tells which ("0" mask, "1"
    /// skin, "2" set); Contents holds the item ids it grants. IsOwned is updated locally after a
    /// purchase.
    /// </summary>
    public class ItemProduct
    {
        public ItemProduct(JToken data)
        {
            Id = data.Value<string>("id");
            Title = data.Value<string>("title");
            Currency = SharedTransformers.TransformCurrency(data.Value<string>("cost_type"));
            Cost = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("cost"));
            LevelLimit = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("level_limit"));
            IsVip = SharedTransformers.TransformUndefined<bool>(data.Value<JToken>("is_vip"));
            IsOwned = SharedTransformers.TransformUndefined<bool>(data.Value<JToken>("is_owned"));
            Contents = new List<int>();
            JArray contents = data.Value<JArray>("contents");
            if (contents != null)
            {
                for (int i = 0; i < contents.Count; i++)
                {
                    Contents.Add(contents[i].Value<int>());
                }
            }
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public OKConstants.Currency Currency { get; set; }
        public int Cost { get; set; }
        public int LevelLimit { get; set; }
        public bool IsVip { get; set; }
        public bool IsOwned { get; set; }
        public List<int> Contents { get; set; }
    }
}
