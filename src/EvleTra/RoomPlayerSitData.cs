/*
 * Carries the player who sat down plus the room and table ids, read from one JSON object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class RoomPlayerSitData
    {
        public RoomPlayerSitData(JToken roomSitData)
        {
            JObject obj = roomSitData.Value<JObject>();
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
