/*
 * Models a seated player: coins, seat, optional hand, profile and the going_double flag. The
 * constructor and SetData both go through Map. IsMe compares the player's id with the local user's
 * profile.
 */
using Newtonsoft.Json.Linq;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    public class Player : BaseModel
    {
        public Player()
        {
            // Empty constructor for model
        }
        public Player(JToken playerDataJT)
        {
            Map(playerDataJT);
        }

        public string Id { get; set; }
        public int Coin { get; set; }
        public int Seat { get; set; }
        public Card[] Hand { get; set; }
        public Profile Profile { get; set; }
        public bool GoingDouble { get; set; }

        public override void SetData(JToken playerDataJT)
        {
            Map(playerDataJT);
        }

        void Map(JToken playerDataJT)
        {
            JObject obj = playerDataJT.Value<JObject>();
            Id = obj.Value<string>("id");
            Coin = obj.Value<int>("coin");
            Seat = obj.Value<int>("seat");
            // When hand is absent, Hand is not touched: it stays null on a fresh object and keeps
            // its old cards when SetData re-maps.
            JArray hand = obj.Value<JArray>("hand");
            if (hand != null)
            {
                Hand = new Card[hand.Count];
                for (int i = 0; i < hand.Count; i++)
                {
                    Hand[i] = new Card(hand[i]);
                }
            }

            // A Profile is always built, even if profile_info is missing, and is_bot is then
            // written onto it.
            Profile = new Profile(obj.Value<JToken>("profile_info"));
            Profile.IsBot = obj.Value<bool>("is_bot");
            GoingDouble = obj.Value<bool>("going_double");
        }

        /// <summary>
        /// Compares by Id against the singleton's MyProfile, so that profile must already be
        /// loaded.
        /// </summary>
        public bool IsMe()
        {
            return Singleton<ProfileViewModel>.Instance.MyProfile.Id == Id;
        }
    }

}
