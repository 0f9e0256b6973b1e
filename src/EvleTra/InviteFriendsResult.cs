using Newtonsoft.Json;

namespace EvleTra
{
    /// <summary>
    /// Result of inviting Facebook friends, bound by Json.NET: the new coin total and the reward
    /// given for the invites.
    /// </summary>
    public class InviteFriendsResult
    {
        public InviteFriendsResult()
        {
        }

        [JsonProperty("coin")]
        public int Coin { get; set; }

        [JsonProperty("invite_reward")]
        public int InviteReward { get; set; }
    }
}
