/*
 * Builds the room list from a token that is itself a JSON array of rooms.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class Lobby
    {
        public Lobby(JToken lobbyData)
        {
            JArray rooms = lobbyData.Value<JArray>();
            Rooms = new Room[rooms.Count];
            for (int i = 0; i < rooms.Count; i++)
            {
                Rooms[i] = new Room(rooms[i]);
            }
        }

        /// <summary>
        /// This attribute only matters for Json.NET serialization and has no effect on the
        /// constructor.
        /// </summary>
        [JsonProperty("data")]
        public Room[] Rooms { get; set; }
    }
}
