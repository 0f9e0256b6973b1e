/*
 * Parses the shop payload into shop sections, an extra block, VIP products, item sections grouped
 * by header, and an optional campaign. The sections, vip and items arrays and the extra object are
 * read without null checks, so the payload must contain all of them. Each list keeps the order of
 * its JSON array.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvleTra
{
    public class ShopData
    {
        public ShopData(JToken data)
        {
            JArray dataSections = data.Value<JArray>("sections");
            Sections = new List<ShopSection>();
            for (int i = 0; i < dataSections.Count; i++)
            {
                Sections.Add(new ShopSection(dataSections[i]));
            }

            // extra is mapped by Json.NET's default ToObject rules onto ShopExtra's members, not
            // by a hand-written constructor.
            Extra = data.Value<JObject>("extra").ToObject<ShopExtra>();

            JArray vipProducts = data.Value<JArray>("vip");
            VIPProducts = new List<VIPProduct>();
            for (int i = 0; i < vipProducts.Count; i++)
            {
                VIPProducts.Add(new VIPProduct(vipProducts[i]));
            }

            JArray itemProducts = data.Value<JArray>("items");
            ItemSections = new List<ItemSection>();
            for (int i = 0; i < itemProducts.Count; i++)
            {
                ItemSections.Add(new ItemSection(itemProducts[i]));
            }

            // Campaign is the only part read through the SharedTransformers helper.
            Campaign = SharedTransformers.TransformUndefinedToBaseModel<Campaign>(data.Value<JToken>("campaign"));
        }

        public List<ShopSection> Sections { get; set; }
        public List<VIPProduct> VIPProducts { get; set; }
        public List<ItemSection> ItemSections { get; set; }
        public ShopExtra Extra { get; set; }

        public Campaign Campaign { get; set; }

    }

    /// <summary>
    /// Groups item products under one header and takes the section's level limit from them.
    /// </summary>
    public class ItemSection
    {
        public ItemSection(JToken data)
        {
            Header = data.Value<string>("header");
            JArray dataProducts = data.Value<JArray>("products");
            Products = new List<ItemProduct>();
            // Kept outside the loop so that after it finishes it holds the last product parsed.
            ItemProduct itemProduct = null;
            for (int i = 0; i < dataProducts.Count; i++)
            {
                itemProduct = new ItemProduct(dataProducts[i]);
                Products.Add(itemProduct);
            }
            // LevelLimit comes from the last product only; with limits 5 then 10 it becomes 10,
            // and with no products it stays 0.
            if (itemProduct != null)
            {
                LevelLimit = itemProduct.LevelLimit;
            }
        }
        public List<ItemProduct> Products { get; set; }
        public string Header { get; set; }
        public int LevelLimit { get; set; }
    }
}
