using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A gift sent by Sender to the player with id ToId.
    /// </summary>
    public class ReceivedGiftData
    {
        public ReceivedGiftData(JToken data)
        {
            Sender = new Profile(data.Value<JToken>("user_info"));
            ToId = data.Value<string>("to_id");
            Item = new Item(data.Value<JToken>("item"));
        }

        public Profile Sender { get; set; }
        public string ToId { get; set; }
        public Item Item { get; set; }
    }
}
