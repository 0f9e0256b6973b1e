using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// The invitable friends list of the Facebook invite screen.
    /// </summary>
    public class FacebookInvitableFriendsData
    {
        public FacebookInvitableFriendsData(JArray friends)
        {
            data = new FacebookInvitableFriend[friends.Count];
            for (int i = 0; i < friends.Count; i++)
            {
                data[i] = new FacebookInvitableFriend(friends[i]);
            }
        }

        public FacebookInvitableFriend[] data { get; set; }
    }
}
