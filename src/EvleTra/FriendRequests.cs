using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// Profiles that sent the player a friend request, as a JSON array. Each is marked as a
    /// request, which Profile's own mapping always clears.
    /// </summary>
    public class FriendRequests
    {
        public FriendRequests(JToken data)
        {
            JArray requests = data.Value<JArray>();
            Data = new Profile[requests.Count];
            for (int i = 0; i < requests.Count; i++)
            {
                Data[i] = new Profile(requests[i]);
                Data[i].IsFriendRequest = true;
            }
        }

        public Profile[] Data { get; set; }
    }
}
