// Sign-in stand-in for the Facebook SDK's access token.
namespace Facebook.Unity
{
    /// <summary>
    /// The session's token; null while nobody is logged in.
    /// </summary>
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>
        /// Starts with the user id and a colon, so a server stand-in can tell whose it is.
        /// </summary>
        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }
}
