using Newtonsoft.Json.Linq;

namespace EvleTra
{
    /// <summary>
    /// A Facebook friend who can be invited: id (the invite token), name and picture. isSelected
    /// is the list's own selection state.
    /// </summary>
    public class FacebookInvitableFriend
    {
        public FacebookInvitableFriend(JToken data)
        {
            FBId = data.Value<string>("id");
            Name = data.Value<string>("name");
            JObject picture = data.Value<JObject>("picture");
            if (picture != null && picture.Value<JObject>("data") != null)
            {
                AvatarURL = picture.Value<JObject>("data").Value<string>("url");
            }
        }

        public string FBId { get; set; }
        public string Name { get; set; }
        public string AvatarURL { get; set; }
        public bool isSelected { get; set; }
    }
}
