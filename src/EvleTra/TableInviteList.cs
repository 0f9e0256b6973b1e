using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// Profiles the player can invite to the table, as a JSON array.
    /// </summary>
    public class TableInviteList
    {
        public TableInviteList(JToken data)
        {
            JArray profiles = data.Value<JArray>();
            Data = new Profile[profiles.Count];
            for (int i = 0; i < profiles.Count; i++)
            {
                Data[i] = new Profile(profiles[i]);
            }
        }

        public Profile[] Data { get; set; }
    }
}
