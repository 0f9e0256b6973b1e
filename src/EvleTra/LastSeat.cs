/*
 * Stores the table, room and seat a user last sat at. Both the JSON constructor and SetData run
 * the same Map.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class LastSeat : BaseModel
    {
        public LastSeat()
        {
            // Empty constructor for model
        }
        public LastSeat(JToken lastSeatToken)
        {
            Map(lastSeatToken);
        }
        public int TableId { get; set; }
        public int RoomId { get; set; }
        public int Seat { get; set; }

        public override void SetData(JToken lastSeatToken)
        {
            Map(lastSeatToken);
        }

        /// <summary>
        /// Missing keys map to 0, so a partial token overwrites earlier values with zeros.
        /// </summary>
        void Map(JToken lastSeatToken)
        {
            JObject obj = lastSeatToken.Value<JObject>();
            TableId = obj.Value<int>("table_id");
            RoomId = obj.Value<int>("room_id");
            Seat = obj.Value<int>("seat");
        }

    }
}
