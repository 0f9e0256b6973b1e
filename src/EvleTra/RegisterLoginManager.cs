using System;
using System.Globalization;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace EvleTra
{
    /// <summary>
    /// Registers the player (guest or Facebook) and logs in with the stored credentials. Every
    /// SocketConnected, including WSAPI's own reconnects, sends the login again. Guest credentials
    /// are the device id and the server's token; Facebook credentials are the Facebook id and
    /// access token.
    /// </summary>
    public class RegisterLoginManager : Singleton<RegisterLoginManager>
    {
        private bool loggedIn = false;

        private string transformFbId;
        private string transformToken;
        private string transformProfile;
        private Action<string, string> transformUserExists;
        private Action transformEnded;

        private RegisterLoginManager()
        {
        }

        /// <summary>
        /// True only after a login reply while the socket is still open.
        /// </summary>
        public bool isLoggedIn
        {
            get { return loggedIn && Singleton<WSAPI>.Instance.IsConnected; }
        }

        public bool IsRegistered
        {
            get { return Singleton<UserManager>.Instance.IsRegistered(); }
        }

        /// <summary>
        /// Loads the stored credentials through UserManager, which wakes the profile model.
        /// </summary>
        public void WakeUp()
        {
            Singleton<UserManager>.Instance.WakeUp();
            subscribeToNotificationWithSelector(OKConstants.NotificationType.SocketConnected, SocketConnected);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.SocketDisconnected, LoggedOut);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.LoggedOut, LoggedOut);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.LoggedIn, LoggedIn);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.LoginError, LoginError);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.LoginBanned, LoginBanned);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.GuestCanTransformOk, GuestCanTransformOk);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.GuestCanTransformError, GuestCanTransformError);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.GuestTransformFbOk, GuestTransformFbOk);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.GuestTransformFbError, GuestTransformFbError);
        }

        /// <summary>
        /// Opens the socket; the login itself is sent from SocketConnected. An open socket posts
        /// SocketConnected again, so the new credentials are sent at once.
        /// </summary>
        public void StartLoginProcess()
        {
            Singleton<WSAPI>.Instance.ConnectToSocket();
        }

        private void SocketConnected(Notification notification)
        {
            loggedIn = false;
            if (IsRegistered)
            {
                Singleton<WSAPI>.Instance.Login(Singleton<UserManager>.Instance.Credentials);
            }
        }

        private void LoggedIn(Notification notification)
        {
            LoginInfo info = (LoginInfo)notification.Data;
            loggedIn = true;
            Credentials credentials = Singleton<UserManager>.Instance.Credentials;
            if (credentials != null && credentials.UserId != info.Id)
            {
                credentials.UserId = info.Id;
                Singleton<UserManager>.Instance.Credentials = credentials;
            }
        }

        private void LoggedOut(Notification notification)
        {
            loggedIn = false;
        }

        /// <summary>
        /// The server knows no account for the stored credentials: they are dropped and the
        /// player registers again.
        /// </summary>
        private void LoginError(Notification notification)
        {
            loggedIn = false;
            Singleton<UserManager>.Instance.Credentials = null;
            Singleton<SceneManager>.Instance.GotoRegisterScene();
        }

        private void LoginBanned(Notification notification)
        {
            loggedIn = false;
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ShowBannedAlert, notification.Data);
        }

        /// <summary>
        /// true when a guest account already exists for this device; its credentials are stored
        /// before the callback runs.
        /// </summary>
        public void CheckDevice(Action<bool> result)
        {
            string deviceId = SystemInfo.deviceUniqueIdentifier;
            Singleton<HTTPAPI>.Instance.CheckDevice(deviceId, data =>
            {
                StoreCredentials(OKConstants.LoginType.Guest, deviceId, data.Value<string>("token"), data.Value<string>("user_id"));
                result(true);
            }, error => result(false));
        }

        /// <summary>
        /// Asks the server for a token, then registers the nickname with it. false lets the player
        /// try another name.
        /// </summary>
        public void RegisterAsGuest(string userName, Action<bool> result)
        {
            string deviceId = SystemInfo.deviceUniqueIdentifier;
            Singleton<HTTPAPI>.Instance.PreGuestRegister(pre =>
            {
                string token = pre.Value<string>("token");
                Singleton<HTTPAPI>.Instance.GuestRegister(deviceId, userName, token, CultureInfo.CurrentCulture.Name, data =>
                {
                    StoreCredentials(OKConstants.LoginType.Guest, deviceId, token, data.Value<string>("user_id"));
                    result(true);
                }, error => result(false));
            }, error => result(false));
        }

        /// <summary>
        /// Facebook sign-in, then server registration with the access token and the /me profile.
        /// Facebook and server failures both go to error.
        /// </summary>
        public void RegisterAsFacebook(Action<bool> result, Action<string> error)
        {
            LoginFacebook((fbId, token, profile) =>
            {
                Singleton<HTTPAPI>.Instance.FacebookRegister(token, Platform(), profile, data =>
                {
                    StoreCredentials(OKConstants.LoginType.Facebook, fbId, token, data.Value<string>("user_id"));
                    result(true);
                }, error);
            }, error);
        }

        /// <summary>
        /// Facebook sign-in, then guest_can_transform and transform_guest_fb over the socket.
        /// Exactly one callback ends the flow: userAlreadyExists with that account's credentials
        /// when the Facebook account is taken ("user_exists"), with nulls on other refusals, or
        /// ended.
        /// </summary>
        public void CanGuestTransformToFacebook(Action<string, string> userAlreadyExists, Action ended)
        {
            transformUserExists = userAlreadyExists;
            transformEnded = ended;
            // The Facebook dialog may pause the app; IsFacebookPause keeps that pause from dropping
            // the socket the transform is sent on.
            if (!FB.IsLoggedIn)
            {
                Singleton<WSAPI>.Instance.IsFacebookPause = true;
            }
            LoginFacebook((fbId, token, profile) =>
            {
                transformFbId = fbId;
                transformToken = token;
                transformProfile = profile;
                Singleton<WSAPI>.Instance.GuestCanTransform(fbId);
            }, error => EndTransform());
        }

        private void GuestCanTransformOk(Notification notification)
        {
            if (transformFbId == null)
            {
                return;
            }
            Singleton<WSAPI>.Instance.TransformGuestFb(transformFbId, transformToken, transformProfile);
        }

        private void GuestCanTransformError(Notification notification)
        {
            if (transformFbId == null)
            {
                return;
            }
            Action<string, string> userExists = transformUserExists;
            bool exists = (string)notification.Data == "user_exists";
            string fbId = transformFbId;
            string token = transformToken;
            ClearTransform();
            userExists(exists ? fbId : null, exists ? token : null);
        }

        private void GuestTransformFbOk(Notification notification)
        {
            if (transformFbId == null)
            {
                return;
            }
            string userId = Singleton<UserManager>.Instance.Credentials != null ? Singleton<UserManager>.Instance.Credentials.UserId : null;
            StoreCredentials(OKConstants.LoginType.Facebook, transformFbId, transformToken, userId);
            EndTransform();
        }

        private void GuestTransformFbError(Notification notification)
        {
            if (transformFbId == null)
            {
                return;
            }
            EndTransform();
        }

        private void EndTransform()
        {
            Action ended = transformEnded;
            ClearTransform();
            ended();
        }

        private void ClearTransform()
        {
            transformFbId = null;
            transformToken = null;
            transformProfile = null;
            transformUserExists = null;
            transformEnded = null;
        }

        /// <summary>
        /// Hands over the Facebook id, access token and raw /me JSON.
        /// </summary>
        private void LoginFacebook(Action<string, string, string> success, Action<string> error)
        {
            Singleton<FacebookManager>.Instance.LoginFacebookAndGetProfile(me =>
            {
                string profile = ((IResult)me).RawResult;
                string fbId = JObject.Parse(profile).Value<string>("id");
                success(fbId, AccessToken.CurrentAccessToken.TokenString, profile);
            }, fail => error(fail.ToString()));
        }

        private void StoreCredentials(OKConstants.LoginType loginType, string credential1, string credential2, string userId)
        {
            Singleton<UserManager>.Instance.Credentials = new Credentials
            {
                LoginType = loginType,
                Credential1 = credential1,
                Credential2 = credential2,
                UserId = userId
            };
        }

        /// <summary>
        /// Empty on anything other than Android or iOS, like the version check.
        /// </summary>
        private static string Platform()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return "android";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "ios";
            }
            return string.Empty;
        }
    }
}
