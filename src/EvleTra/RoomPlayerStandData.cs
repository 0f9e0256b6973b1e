/*
 * Carries the player who stood up plus the room and table ids; it has the same shape as the sit
 * event.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class RoomPlayerStandData
    {
        public RoomPlayerStandData(JToken roomStandData)
        {
            JObject obj = roomStandData.Value<JObject>();
            // player_data is always passed to the Player constructor, so the event must include
            // it.
            Player = new Player(obj.Value<JObject>("player_data"));
            RoomId = obj.Value<int>("room_id");
            TableId = obj.Value<int>("table_id");
        }

        public Player Player { get; set; }
        public int RoomId { get; set; }
        public int TableId { get; set; }
    }
}
