// Sign-in stand-in's own identity: the one Facebook user it signs in as (not part of the SDK).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    /// <summary>
    /// Who FB signs in as, and that user's friends. Set the fields before login (tests), or start
    /// the player with FB_USER_ID / FB_USER_NAME / FB_FRIEND_IDS in the environment.
    /// </summary>
    public static class LocalFacebookUser
    {
        public static string Id = Environment.GetEnvironmentVariable("FB_USER_ID") ?? "100000000000001";

        public static string Name = Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "Yerel Oyuncu";

        public static string Email = string.Empty;

        public static string Locale = "tr_TR";

        /// <summary>
        /// Friend id to name, answered by "me/friends" in this order; FB_FRIEND_IDS in the environment
        /// (comma-separated ids) gives friends known by their id alone.
        /// </summary>
        public static readonly List<KeyValuePair<string, string>> Friends = (Environment.GetEnvironmentVariable("FB_FRIEND_IDS") ?? string.Empty)
            .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new KeyValuePair<string, string>(id.Trim(), string.Empty)).ToList();
    }
}
