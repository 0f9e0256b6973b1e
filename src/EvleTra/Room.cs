/*
 * Parses one lobby room: its id, title, VIP flag, bet limits, user counts, tables, and current and
 * last jug. Tables stays null when the room carries no table array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class Room
    {
        public Room(JToken roomDataToken)
        {
            JObject obj = roomDataToken.Value<JObject>();
            Id = obj.Value<int>("id");
            Title = obj.Value<string>("title");
            IsVip = obj.Value<bool>("is_vip");
            MinBet = obj.Value<int>("min_bet");
            MaxBet = obj.Value<int>("max_bet");
            MaxUserCount = obj.Value<int>("max_user_count");
            UserCount = obj.Value<int>("user_count");
            // Tables are optional; an absent array leaves Tables null rather than empty, unlike
            // the Deck handling elsewhere.
            JArray tables = obj.Value<JArray>("tables");
            if (tables != null)
            {
                Tables = new Table[tables.Count];
                for (int i = 0; i < tables.Count; i++)
                {
                    Tables[i] = new Table(tables[i]);
                }
            }

            // Both jug fields go through the same SharedTransformers helper, one reading jug and
            // the other last_jug.
            Jug = SharedTransformers.TransformUndefinedToBaseModel<Jug>(obj.Value<JToken>("jug"));
            LastJug = SharedTransformers.TransformUndefinedToBaseModel<Jug>(obj.Value<JToken>("last_jug"));
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsVip { get; set; }
        public int MinBet { get; set; }
        public int MaxBet { get; set; }
        public int MaxUserCount { get; set; }
        public int UserCount { get; set; }
        public Table[] Tables { get; set; }
        public Jug Jug { get; set; }
        public Jug LastJug { get; set; }
    }
}
