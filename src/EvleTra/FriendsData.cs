using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// The player's friends, read from "friends"; a missing list gives no friends.
    /// </summary>
    public class FriendsData
    {
        public FriendsData(JToken data)
        {
            JArray friends = data.Value<JArray>("friends");
            if (friends == null)
            {
                Friends = new Profile[0];
                return;
            }
            Friends = new Profile[friends.Count];
            for (int i = 0; i < friends.Count; i++)
            {
                Friends[i] = new Profile(friends[i]);
            }
        }

        public Profile[] Friends { get; set; }
    }
}
