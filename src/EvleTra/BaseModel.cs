/*
 * Defines JSON-backed models read from Newtonsoft JTokens. Config copies server settings by key
 * and builds its pot reward list, where each PotRewardContent holds an id and
 * PotRewardContentDetail entries parsed from a nested data array. BaseModel gives subclasses an
 * overridable SetData hook, and LoginInfo and LoginBanInfo map login and ban responses through
 * JsonProperty names.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;


namespace EvleTra
{
    public class BaseModel
    {
        public BaseModel()
        {
            
        }
        /// <summary>
        /// Empty here, so calling it on a model that doesn't override it leaves the object
        /// unchanged.
        /// </summary>
        public virtual void SetData(JToken data)
        {
            
        }
    }
    public class Config
    {
        /// <summary>
        /// Each setting comes from a fixed key of the config object, and the keys differ from the
        /// property names: play_time fills turnTimeInSec and privacy_url fills PolicyURL.
        /// </summary>
        public Config(JToken config)
        {
            turnTimeInSec                   = config.Value<int>("play_time");
            EndXP                           = config.Value<int>("end_xp");
            PotXP                           = config.Value<int>("pot_xp");
            WinXP                           = config.Value<int>("win_xp");
            FBInviteReward                  = config.Value<int>("fb_invite_reward");
            AssetBundleVersion              = config.Value<int>("asset_bundle_version");
            PolicyURL                       = config.Value<string>("privacy_url");
            TermsURL                        = config.Value<string>("terms_url");
            ContactMail                     = config.Value<string>("contact_mail");
            GroupGifts                      = config.Value<bool>("group_gifts");
            BannerTimeout                   = config.Value<int>("banner_video_timeout");
            NickNameUpdatePeriod            = config.Value<int>("nickname_update_period");
            AvatarUploadPeriod              = config.Value<int>("avatar_upload_period");
            MinBet                          = config.Value<int>("min_bet");
            DailyActiveSessionLimit         = config.Value<int>("daily_active_session_limit");
            MinLevelForPrivateChat          = config.Value<int>("min_level_for_private_chat");
            MinLevelForTableChat            = config.Value<int>("min_level_for_table_chat");
           

            // When pot_reward_data is absent, PotRewards stays null rather than empty, so readers
            // must check for null; an array of n entries gives n PotRewardContent objects in the
            // same order.
            JArray potRewardsJsonArray      = config.Value<JArray>("pot_reward_data");
            if (potRewardsJsonArray != null)
            {
                PotRewards = new List<PotRewardContent>(potRewardsJsonArray.Count);
                for (int i = 0; i < potRewardsJsonArray.Count; i++)
                {
                    PotRewards.Add(new PotRewardContent(potRewardsJsonArray[i]));
                }
            }
        }

        public int turnTimeInSec { get; set; }
        public int EndXP { get; set; }
        public int PotXP { get; set; }
        public int WinXP { get; set; }
        public int AssetBundleVersion { get; set; }
        public string PolicyURL { get; set; }
        public string TermsURL { get; set; }
        public string ContactMail { get; set; }
        public int FBInviteReward { get; set; }
        public List<PotRewardContent> PotRewards { get; set; }
        public bool GroupGifts { get; set; }
        public int BannerTimeout { get; set; }
        public int NickNameUpdatePeriod { get; set; }
        public int AvatarUploadPeriod { get; set; }
        public int MinBet { get; set; }
        public int DailyActiveSessionLimit { get; set; }
        public int MinLevelForPrivateChat { get; set; }
        public int MinLevelForTableChat { get; set; }
    }


    public class PotRewardContent
    {
        public PotRewardContent(JToken data)
        {
            // The token itself is read as a JSON object, and id and the nested data array come
            // from it.
            JObject jsonData    = data.Value<JObject>();
            Id                  = jsonData.Value<int>("id");
            JArray dataArray    = jsonData.Value<JArray>("data");
            // Like PotRewards, the details list stays null when data is missing.
            if(dataArray != null)
            {
                PotRewardContentDetails = new List<PotRewardContentDetail>(dataArray.Count);
                for (int i = 0; i < dataArray.Count; i++)
                {
                    PotRewardContentDetails.Add(new PotRewardContentDetail(dataArray[i]));
                }
            }
        }
        public int Id { get; set; }
        public List<PotRewardContentDetail> PotRewardContentDetails { get; set; }
    }

    public class PotRewardContentDetail
    {
        /// <summary>
        /// Set from the type string; any value other than coin, cue_card or gift leaves the enum at
        /// its default, since the switch below has no default case.
        /// </summary>
        public OKConstants.PotRewardContentType     RewardType;
        public int                                  MaxCount;
        public int                                  MinCount;

        public PotRewardContentDetail(JToken data)
        {
                       
            // Counts come from a nested object, e.g. {type: coin, data: {min_count: 5, max_count:
            // 20}} gives MinCount 5 and MaxCount 20.
            this.MaxCount   = data.Value<JObject>("data").Value<int>("max_count");
            this.MinCount   = data.Value<JObject>("data").Value<int>("min_count");

            string rewardType = data.Value<string>("type");
            switch (rewardType)
            {
                case "coin":
                    this.RewardType = OKConstants.PotRewardContentType.Coin;
                    break;
                case "cue_card":
                    this.RewardType = OKConstants.PotRewardContentType.CueCard;
                    break;
                case "gift":
                    this.RewardType = OKConstants.PotRewardContentType.Gift;
                    break;

            }
        }

    }

    public class LoginInfo
    {

        public LoginInfo()
        {

        }

        /// <summary>
        /// Same JSON names as the LoginInfo in Assets.Scripts.Model, but here timestamp is read as
        /// a long.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("user_id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("sk")]
        public string SessionKey { get; set; }

        [Newtonsoft.Json.JsonProperty("timestamp")]
        public long ServerTimestamp { get; set; }


    }

    /// <summary>
    /// Ban response where ends_at and timestamp are both read as longs, so the two can be compared
    /// as numbers.
    /// </summary>
    public class LoginBanInfo
    {
        public LoginBanInfo()
        {

        }

        [Newtonsoft.Json.JsonProperty("ends_at")]
        public long EndsAt { get; set; }

        [Newtonsoft.Json.JsonProperty("timestamp")]
        public long ServerTimestamp { get; set; }
    }
}
