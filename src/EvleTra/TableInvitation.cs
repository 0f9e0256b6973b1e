using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// An invitation to another player's table. The sender's user_state gives the room and table
    /// to join.
    /// </summary>
    public class TableInvitation
    {
        public TableInvitation(JToken data)
        {
            Sender = new Profile(data.Value<JToken>("user_info"));
            Bet = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("bet"));
        }

        public Profile Sender { get; set; }
        public int Bet { get; set; }
    }
}
