/*
 * GameState holds a player's room id, table id and playing flag, read from a JSON object; the
 * JToken constructor and SetData both go through Map.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class GameState : BaseModel
    {
        public GameState()
        {
        }

        public GameState(JToken data)
        {
            Map(data);
        }

        public int RoomId
        {
            get; set;
        }

        public int TableId
        {
            get; set;
        }

        public bool IsPlaying
        {
            get; set;
        }

        public override void SetData(JToken data)
        {
            Map(data);
        }

        private void Map(JToken data)
        {
            // All three keys go through SharedTransformers.TransformUndefined instead of a direct
            // typed Value read.
            RoomId = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("room_id"));
            TableId = SharedTransformers.TransformUndefined<int>(data.Value<JToken>("table_id"));
            IsPlaying = SharedTransformers.TransformUndefined<bool>(data.Value<JToken>("is_playing"));
        }
    }
}
