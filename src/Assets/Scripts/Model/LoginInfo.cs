/*
 * Holds the login response (user id, session key and server timestamp as a string), mapped from
 * JSON by Newtonsoft attributes.
 */
using Newtonsoft.Json;

namespace Assets.Scripts.Model
{
    public class LoginInfo
    {

        public LoginInfo()
        {
            
        }

        [JsonProperty("user_id")]
        public string Id { get; set; }

        [JsonProperty("sk")]
        public string SessionKey { get; set; }

        [JsonProperty("timestamp")]
        public string ServerTimestamp { get; set; }


    }
}
