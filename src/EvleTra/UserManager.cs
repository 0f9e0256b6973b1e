/*
 * Keeps the player's login credentials in Unity PlayerPrefs as indented JSON under one key. WakeUp
 * loads them, wakes ProfileViewModel and subscribes SetLoginInfo to the LoggedIn notification.
 * Assigning Credentials writes the new value to storage at once, and IsRegistered reports whether
 * both credential strings are present.
 */
using Newtonsoft.Json;
using UnityEngine;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    public class UserManager : Singleton<UserManager>
    {

        private const string CredentialKey = "Credentials";
        private Credentials credentials;

        private UserManager()
        {
      
        }

        public Credentials Credentials
        {
            get { return credentials; }
            // Every assignment saves immediately; null is written as the JSON text null, which
            // loads back as null.
            set
            {
                credentials = value;
                SaveUserData();
            }
        }

        /// <summary>
        /// Until this runs, the credentials field is null unless the property was assigned first.
        /// </summary>
        public void WakeUp()
        {
            credentials = LoadUserData();
            Singleton<ProfileViewModel>.Instance.WakeUp();
            subscribeToNotificationWithSelector(OKConstants.NotificationType.LoggedIn, SetLoginInfo);
        }

        private void SetLoginInfo(Notification notification)
        {
         
        }
       
        private void SaveUserData()
        {
            string json = JsonConvert.SerializeObject(credentials, Newtonsoft.Json.Formatting.Indented);
            PlayerPrefs.SetString(CredentialKey, json);
            PlayerPrefs.Save();
        }


        private static Credentials LoadUserData()
        {
            string dataAsJson =  PlayerPrefs.GetString(CredentialKey);
            return dataAsJson != null ? JsonConvert.DeserializeObject<Credentials>(dataAsJson) : null;
        }


        public bool IsRegistered()
        {
            // LoginType and UserId are not checked; only the two credential strings must be
            // non-null.
            return credentials != null && (credentials.Credential1 != null && credentials.Credential2 != null) ;
        }


    }

    public class Credentials
    {

        public Credentials()
        {
        }

        public OKConstants.LoginType LoginType { get; set; }
        public string Credential1 { get; set; }
        public string Credential2 { get; set; }

        public string UserId { get; set; }


        /// <summary>
        /// Maps LoginType to its string form: Facebook gives fb, Guest gives guest, and NotLoggedIn
        /// or any other value gives undefined.
        /// </summary>
        public string LoginTypeStr
        {
            get
            {
                switch (LoginType)
                {
                    case OKConstants.LoginType.NotLoggedIn:
                        return "undefined";
                    case OKConstants.LoginType.Facebook:
                        return "fb";
                    case OKConstants.LoginType.Guest:
                        return "guest";
                    default:
                        return "undefined";
                }
            }
        }

    }
}
