namespace EvleTra
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    ///     The friend request.
    /// </summary>
    public class FriendRequest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="FriendRequest" /> class.
        /// </summary>
        /// <param name="data">
        ///     The data.
        /// </param>
        public FriendRequest(JToken data)
        {
            // The friend profile is built even when "friend" is missing, so Profile receives a
            // null token in that case.
            this.Friend = new Profile(data.Value<JToken>("friend"));
            this.Status = data.Value<string>("status");
        }

        /// <summary>
        ///     Gets or sets the profile.
        /// </summary>
        public Profile Friend { get; set; }

        /// <summary>
        ///     Gets or sets the status.
        /// </summary>
        public string Status { get; set; }
    }
}
