/*
 * Holds game settings from the server and starts out from the defaults in the field initializers.
 * GetConfig asks HTTPAPI for the config and passes a success and an error callback. On success
 * each field is overwritten from the response: turn time is converted from milliseconds, and
 * missing URLs and mail get fallbacks. The asset bundle download then starts, since it reads
 * AssetBundleVersion for its URL and cache version. On failure a ConfigError notification is
 * posted and no field changes.
 */
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using System.Collections.Generic;
using UnityEngine;

namespace EvleTra
{
    public class ConfigManager : Singleton<ConfigManager>
    {
        public int EndXP;
        public int WinXP;
        public int PotXP;
        public string PolicyURL;
        public string TermsURL;
        public string ContactMail;
        /// <summary>
        /// 30 until a config arrives, then the server value divided by 1000.
        /// </summary>
        public float turnTimeInSec = 30;
        public int FBInviteReward;
        public int NickNameUpdatePeriod;
        public int AvatarUploadPeriod;
        /// <summary>
        /// Null until the first successful config, and GetDataForPotId needs it set.
        /// </summary>
        public List<PotRewardContent> PotRewards { get; set; }
        public int MinBet;
        public int DailyActiveSessionLimit;
        /// <summary>
        /// Read by AssetBundleManager for the bundle URL and cache version, so it must be set
        /// before that download starts.
        /// </summary>
        public int AssetBundleVersion = 1;
        public bool GroupGifts = true;
        public int MinLevelForPrivateChat;
        /// <summary>
        /// 30 * 60 = 1800 until the server value replaces it.
        /// </summary>
        public int BannerTimeout = 30 * 60;
        public int MinLevelForTableChat = 3;

        private ConfigManager()
        {
        }

        public void WakeUp()
        {
        }

        public void GetConfig()
        {
            Assets.Scripts.BaseObjects.Singleton<HTTPAPI>.Instance.GetConfig(ConfigSuccess, ConfigError);
        }

        void ConfigSuccess(Config config)
        {
            // The server value is in milliseconds; dividing by 1000f keeps fractions, so 30000
            // gives 30 and 15500 gives 15.5.
            Singleton<ConfigManager>.Instance.turnTimeInSec = config.turnTimeInSec / 1000f;
            Singleton<ConfigManager>.Instance.EndXP = config.EndXP;
            Singleton<ConfigManager>.Instance.WinXP = config.WinXP;
            Singleton<ConfigManager>.Instance.PotXP = config.PotXP;
            Singleton<ConfigManager>.Instance.AssetBundleVersion = config.AssetBundleVersion;
            Singleton<ConfigManager>.Instance.PotRewards = config.PotRewards;
            Singleton<ConfigManager>.Instance.GroupGifts = config.GroupGifts;
            this.BannerTimeout = config.BannerTimeout;
            Singleton<ConfigManager>.Instance.NickNameUpdatePeriod = config.NickNameUpdatePeriod;
            Singleton<ConfigManager>.Instance.AvatarUploadPeriod = config.AvatarUploadPeriod;
            Singleton<ConfigManager>.Instance.FBInviteReward = config.FBInviteReward;
            Singleton<ConfigManager>.Instance.MinBet = config.MinBet;
            this.DailyActiveSessionLimit = config.DailyActiveSessionLimit;
            this.MinLevelForPrivateChat = config.MinLevelForPrivateChat;
            this.MinLevelForTableChat = config.MinLevelForTableChat;
            // Only null falls back to the default; an empty string from the server is kept as is.
            Singleton<ConfigManager>.Instance.PolicyURL = config.PolicyURL == null ? "https://www.google.com" : config.PolicyURL;
            Singleton<ConfigManager>.Instance.TermsURL = config.TermsURL == null ? "https://www.google.com" : config.TermsURL;
            Singleton<ConfigManager>.Instance.ContactMail = config.ContactMail == null ? "contact@mail.example" : config.ContactMail;
            // Runs last, after AssetBundleVersion is updated, so the download uses the server
            // version.
            Singleton<AssetBundleManager>.Instance.WakeUp();
        }

        void ConfigError(string error)
        {
            // Posts the error only; there is no retry, and the settings keep their defaults or
            // earlier values.
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ConfigError);
        }


        public PotRewardContent GetDataForPotId(int potId)
        {
            // Linear search that returns the first reward whose Id matches, or null if none does;
            // looping over a still-null PotRewards throws.
            foreach(var item in this.PotRewards)
            {
                if(item.Id == potId)
                {
                    return item;
                }

            }
            return null;
        }
    }
}
