/*
 * Holds device settings and session data for the logged-in user. Vibration, sound and invite flags
 * are read from PlayerPrefs in Awake, with true as the default when a key is missing. They are
 * written back when the object is destroyed or the app pauses. WakeUp subscribes to login and
 * profile-settings notifications, which fill in the session key, the server clock offset and
 * profile fields.
 */
using UnityEngine;
using System;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    public class SettingsManager : Singleton<SettingsManager>
    {
        private SettingsManager()
        {

        }

        /// <summary>
        /// Local clock seconds minus server seconds, taken at login; for example local 5000 and
        /// server 4990 give 10.
        /// </summary>
        public long timestampDelta;
        public string sessionKey;
        private const string VibrationKey = "Vibration";
        private const string SoundKey = "Sound";
        private const string InviteKey = "Invite";

        public bool IsVibrateEnabled;
        public bool IsSoundEnabled;
        public bool IsInviteEnabled;

        private bool shouldUseCacheImage = false;

        /// <summary>
        /// The getter reports true only when a stored avatar upload time lies within an hour of
        /// now; the value given to the setter is not read by this getter.
        /// </summary>
        public bool ShouldUseCacheImage
        {
            get
            {
                if (!PlayerPrefs.HasKey("avatar_upload_time"))
                {
                    return false;
                }

                // Both values are seconds since the Unix epoch; nowTs uses the device's local
                // clock.
                int lastTs = PlayerPrefs.GetInt("avatar_upload_time");
                int nowTs = System.Convert.ToInt32((System.DateTime.Now - new System.DateTime(1970, 1, 1)).TotalSeconds);
                int diff = lastTs - nowTs;
                // The absolute difference accepts either order; for example last 1000 and now 4000
                // give diff -3000, and 3000 is at most 3600, so the result is true.
                return Math.Abs(diff) <= 3600;
            }
            set
            {
                shouldUseCacheImage = value;
            }
        }

        public string TestGroup;

        public string ChatConfig;

        public bool IsPrivate;

        public int NicknameUpdatedAt;

        public int AvatarUploadedAt;

        /// <summary>
        /// Until this runs, the login and profile handlers below receive nothing.
        /// </summary>
        public void WakeUp()
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.LoggedIn, LoggedInNotificationHandler);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileSettingsRecieved, ProfileSettingsRecieved);
        }

        private void ProfileSettingsRecieved(Notification notification)
        {
            ProfileSettings settings = (ProfileSettings)notification.Data;
            ChatConfig = settings.ChatConfig;
            IsPrivate = settings.IsPrivate;
            NicknameUpdatedAt = settings.NicknameUpdatedAt;
            AvatarUploadedAt = settings.AvatarUploadedAt;
        }

        void Awake()
        {
            base.Awake();
            // A missing key counts as enabled; a stored 1 means on and any other number means off.
            IsVibrateEnabled = PlayerPrefs.HasKey(VibrationKey) ? PlayerPrefs.GetInt(VibrationKey) == 1 : true;
            IsSoundEnabled = PlayerPrefs.HasKey(SoundKey) ? PlayerPrefs.GetInt(SoundKey) == 1 : true;
            IsInviteEnabled = PlayerPrefs.HasKey(InviteKey) ? PlayerPrefs.GetInt(InviteKey) == 1 : true;
        }

        /// <summary>
        /// Persisting here and on pause keeps flag changes made during the session.
        /// </summary>
        void OnDestroy()
        {
            base.OnDestroy();
            Save();
        }

        void OnApplicationPause()
        {
            Save();
        }

        void LoggedInNotificationHandler(Notification notification)
        {
            LoginInfo loginInfo = (LoginInfo)notification.Data;
            TimeSpan dif = (DateTime.Now - new DateTime(1970, 1, 1));
            // The cast to int applies to the local seconds before the server timestamp is
            // subtracted.
            timestampDelta = (int)dif.TotalSeconds - loginInfo.ServerTimestamp;
            sessionKey = loginInfo.SessionKey;
        }

        /// <summary>
        /// PlayerPrefs.Save flushes to disk at once rather than waiting for the normal write on
        /// quit.
        /// </summary>
        void Save()
        {
            PlayerPrefs.SetInt(SoundKey, IsSoundEnabled ? 1 : 0);
            PlayerPrefs.SetInt(VibrationKey, IsVibrateEnabled ? 1 : 0);
            PlayerPrefs.SetInt(InviteKey, IsInviteEnabled ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
