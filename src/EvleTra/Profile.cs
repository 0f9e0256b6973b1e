/*
 * Profile maps one player's JSON object: identity, currencies, XP and level, win and loss counts,
 * social flags, equipped items, game state, league reward and inventory. Map serves both the
 * JToken constructor and SetData, so a profile can be refilled from a newer message. Nested
 * objects are built through SharedTransformers.TransformUndefinedToBaseModel. Table, ProfileList
 * and Pot build Profiles from their own arrays and keys. Equality is by Id alone.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvleTra
{
    public class Profile : BaseModel, IEquatable<Profile>
    {
        public Profile()
        {
        }

        public Profile(JToken profileJToken)
        {
            Map(profileJToken);
        }

        /// <summary>
        /// Map does not set CanRender, so it keeps whatever the caller assigns.
        /// </summary>
        public bool CanRender
        {
            get; set;
        }

        public string Id
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string FBId
        {
            get; set;
        }

        public string AvatarURL
        {
            get; set;
        }

        public string Country
        {
            get; set;
        }

        public int Coin
        {
            get; set;
        }

        public int Gem
        {
            get; set;
        }

        /// <summary>
        /// PotItems is read from "pot_item_count" and is separate from PotCount below.
        /// </summary>
        public int PotItems
        {
            get; set;
        }

        public int XP
        {
            get; set;
        }

        public int Level
        {
            get; set;
        }

        public int LevelCompXP
        {
            get; set;
        }

        public int LevelTargetXP
        {
            get; set;
        }

        public int TotalWon
        {
            get; set;
        }

        public int PotCount
        {
            get; set;
        }

        public int TotalLost
        {
            get; set;
        }

        public int DoubleWonCount
        {
            get; set;
        }

        public int LikeCount
        {
            get; set;
        }

        public int FriendCount
        {
            get; set;
        }

        public long LastSeenAt
        {
            get; set;
        }

        public bool IsFriend
        {
            get; set;
        }

        public bool IsLiked
        {
            get; set;
        }

        public LastSeat LastSeat
        {
            get; set;
        }

        public Item Cue
        {
            get; set;
        }

        public Item Card
        {
            get; set;
        }

        public Item SelectedItem
        {
            get; set;
        }

        /// <summary>
        /// Map never sets IsBot or IsFacebookFriend either.
        /// </summary>
        public bool IsBot
        {
            get; set;
        }

        public int League
        {
            get; set;
        }

        public bool isOnline
        {
            get; set;
        }

        public GameState GameState
        {
            get; set;
        }

        public List<Item> Inventory
        {
            get; set;
        }

        public LeaderboardReward LeaderboardReward
        {
            get; set;
        }

        public long LastBannerSeenAt
        {
            get; set;
        }

        public int Db_Claimed_at
        {
            get; set;
        }

        public SevenDayData SevenDayData
        {
            get; set;
        }

        public bool IsFriendRequest
        {
            get; set;
        }

        public bool IsFacebookFriend
        {
            get; set;
        }

        public bool HasFriendRequestSent
        {
            get; set;
        }

        public bool isVip
        {
            get; set;
        }

        public override void SetData(JToken profileJToken)
        {
            Map(profileJToken);
        }

        private void Map(JToken profileData)
        {

            // The token is cast to JObject once, and every key below is read from that object.
            JObject profileObject = profileData.Value<JObject>();
            // Id is a string here, and both Equals and Table.RemoveUser match profiles on it.
            Id = profileObject.Value<string>("id");
            Name = profileObject.Value<string>("username");
            FBId = profileObject.Value<string>("fb_id");
            AvatarURL = profileObject.Value<string>("avatar_url");
            Country = profileObject.Value<string>("country");
            // A direct Value<int> read gives 0 for a missing key, so a SetData call with a partial
            // payload sets these counters to zero instead of keeping the old values.
            Coin = profileObject.Value<int>("coin");
            Gem = profileObject.Value<int>("gem");
            PotItems = profileObject.Value<int>("pot_item_count");
            XP = profileObject.Value<int>("xp");
            Level = profileObject.Value<int>("level");
            LevelCompXP = profileObject.Value<int>("level_completed_xp");
            LevelTargetXP = profileObject.Value<int>("level_target_xp");
            TotalWon = profileObject.Value<int>("total_won");
            TotalLost = profileObject.Value<int>("total_lost");
            PotCount = profileObject.Value<int>("pot_count");
            // The value is read as int and widened into the long property, so it must fit in an
            // int.
            LastBannerSeenAt = profileObject.Value<int>("last_banner_video_seen_at");
            isOnline = profileObject.Value<bool>("online");
            DoubleWonCount = profileObject.Value<int>("double_finish_count");
            LikeCount = profileObject.Value<int>("profile_like_count");
            FriendCount = profileObject.Value<int>("friend_count");
            IsFriend = profileObject.Value<bool>("is_friend");
            IsLiked = profileObject.Value<bool>("is_liked");
            // This is read as int, while ProfileExtra reads the same key as a long through
            // TransformLong.
            Db_Claimed_at = profileObject.Value<int>("daily_login_bonus_claimed_at");
            isVip = profileObject.Value<bool>("is_vip");
            // This is reset on every Map, so refilling through SetData clears a locally set flag;
            // IsFriendRequest is reset the same way at the end.
            HasFriendRequestSent = false;

            // LastSeenAt goes through TransformUndefined as long, while LastBannerSeenAt is a
            // direct int read.
            LastSeenAt = SharedTransformers.TransformUndefined<long>(profileObject.Value<JToken>("last_seen_at"));
            LastSeat = SharedTransformers.TransformUndefinedToBaseModel<LastSeat>(profileData.Value<JToken>("last_seat"));
            // Cue, Card and SelectedItem are all Items read from separate keys; Card here is an
            // Item, not the Card tile model.
            Cue = SharedTransformers.TransformUndefinedToBaseModel<Item>(profileObject.Value<JToken>("cue"));
            Card = SharedTransformers.TransformUndefinedToBaseModel<Item>(profileObject.Value<JToken>("card"));
            SelectedItem = SharedTransformers.TransformUndefinedToBaseModel<Item>(profileObject.Value<JToken>("selected_item"));
            // GameState comes from the "user_state" key.
            GameState = SharedTransformers.TransformUndefinedToBaseModel<GameState>(profileObject.Value<JToken>("user_state"));
            League = SharedTransformers.TransformUndefined<int>(profileObject.Value<JToken>("league"));
            LeaderboardReward = SharedTransformers.TransformUndefinedToBaseModel<LeaderboardReward>(profileObject.Value<JToken>("leaderboard_reward"));
            // Inventory is replaced only when "inventory" is an array; otherwise a new Profile
            // keeps null and a refilled one keeps its old list.
            JArray jArray = profileObject.Value<JArray>("inventory");
            if (jArray != null)
            {
                // Each entry becomes a new Item, in array order.
                Inventory = new List<Item>(jArray.Count);
                for (int i = 0; i < jArray.Count; i++)
                {
                    Inventory.Add(new Item(jArray[i]));
                }
            }
            IsFriendRequest = false;
        }

        public bool Equals(Profile other)
        {
            // A null profile is never equal. Only Id is compared, and GetHashCode is not overridden
            // here.
            return other != null && other.Id == Id;
        }
    }
}
