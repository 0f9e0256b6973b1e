using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A player at the table changed the item they show.
    /// </summary>
    public class ItemChangedData
    {
        public ItemChangedData(JToken data)
        {
            UserId = data.Value<string>("user_id");
            Item = new Item(data.Value<JToken>("item"));
        }

        public string UserId { get; set; }
        public Item Item { get; set; }
    }
}
