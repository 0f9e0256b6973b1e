/*
 * ProfileList turns a JSON array into a Profile array of the same length and order, with one new
 * Profile per element.
 */
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class ProfileList
    {
        public ProfileList(JToken profileList)
        {
            JArray data = profileList.Value<JArray>();
            Data = new Profile[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                Data[i] = new Profile(data[i]);
            }
        }

        public Profile[] Data
        {
            get; set;
        }
    }
}
