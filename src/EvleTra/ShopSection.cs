using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A group of currency or pot products under one header. The section's "type" is handed to
    /// each of its products as their SectionType.
    /// </summary>
    public class ShopSection
    {
        public ShopSection(JToken data)
        {
            Header = data.Value<string>("header");
            OKConstants.SectionType sectionType = SharedTransformers.TransformSectionType(data.Value<string>("type"));
            JArray dataProducts = data.Value<JArray>("products");
            Products = new List<Product>();
            if (dataProducts != null)
            {
                for (int i = 0; i < dataProducts.Count; i++)
                {
                    Products.Add(new Product(dataProducts[i], sectionType));
                }
            }
        }

        public string Header { get; set; }
        public List<Product> Products { get; set; }
    }
}
