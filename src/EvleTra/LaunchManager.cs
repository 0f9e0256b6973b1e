/*
 * Runs start-up, login routing and resume for the app. WakeUp wakes the other managers and
 * subscribes start-up notifications. A reachable network triggers a port request whose reply sets
 * the server fields read by GetHTTPURL and GetWSURL, then wakes the shop and asks for config, or
 * else shows a maintenance alert that quits. A loaded asset bundle starts the version check and
 * then login or the register scene, and the profile that arrives after login picks the first scene
 * and drops the start-up subscriptions. Going to background disconnects the socket, and coming
 * back either reconnects with fresh server fields or restarts from the launch scene.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UTNotifications;

namespace EvleTra
{
    public class LaunchManager : Singleton<LaunchManager>{
        /// <summary>
        /// TotalUserCount and ShowCount are only written from a port reply; until one arrives they
        /// keep 0 and false.
        /// </summary>
        public int TotalUserCount = 0;
        public bool ShowCount = false;
        /// <summary>
        /// Host and Port are empty, and SSLEnabled true, from the start of each port request until
        /// its reply; while empty, the URL getters use their built-in host and port. Port holds the
        /// reply's number as text.
        /// </summary>
        public string Port = string.Empty;
        public string Host = string.Empty;
        public bool SSLEnabled = true;
        /// <summary>
        /// Set by a pause that disconnects the socket; this class never sets it back to false, so
        /// every later plain resume takes the background path.
        /// </summary>
        public bool DidEnterBackground = false;
        /// <summary>
        /// Set once the asset bundle has loaded; a resume without it restarts from the launch
        /// scene, however short the time away.
        /// </summary>
        public bool isBundleLoaded = false;
        /// <summary>
        /// When true, the next resume clears it and does nothing else.
        /// </summary>
        public bool isRefreshingAccessToken = false;
        /// <summary>
        /// Filled by HandleClickedNotification and used once by ProfileChanged to send the player
        /// to the main scene.
        /// </summary>
        Dictionary<string,string> clickedNotificationData;
        /// <summary>
        /// Holds a remote notification's data only while HandleRemoteNotification routes it.
        /// </summary>
        Dictionary<string, string> remoteNotificationData;

        /// <summary>
        /// Time of the last pause that disconnected; a resume measures the time away from it
        /// against 120 seconds.
        /// </summary>
        DateTime lastLogOutTime;

        private LaunchManager(){
        }
        /// <summary>
        /// Start-up subscriptions are made before ReachabilityManager wakes, so this class is
        /// already listening when that manager runs. vSyncCount is set to 0 because Unity ignores
        /// targetFrameRate while vSync is on; the game then aims for 30 frames a second.
        /// </summary>
        public void WakeUp()
        {
            Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackDesignEvent("Funnel:FirstSession:Begin");
            Assets.Scripts.BaseObjects.Singleton<SettingsManager>.Instance.WakeUp();
            AudioManager.Instance.WakeUp();
            Assets.Scripts.BaseObjects.Singleton<RegisterLoginManager>.Instance.WakeUp();
            Assets.Scripts.BaseObjects.Singleton<HintsManager>.Instance.WakeUp();
            SubscribeToNotificationsForStarting();
            Assets.Scripts.BaseObjects.Singleton<ReachabilityManager>.Instance.WakeUp();
            Assets.Scripts.BaseObjects.Singleton<InfoMessageManager>.Instance.WakeUp();
            Assets.Scripts.BaseObjects.Singleton<CruseJugManager>.Instance.WakeUp();
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
        }

        /// <summary>
        /// ProfileChanged drops ReachabilityChanged, ProfileChanged and AssetBundleLoaded after
        /// login; a restart from the launch scene calls this again to take them back, and LoggedOut
        /// takes back ProfileChanged alone.
        /// </summary>
        void SubscribeToNotificationsForStarting(){
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ReachibilityChanged, ReachabilityChanged);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.LoggedOut, LoggedOut);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ConfigError, ConfigError);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.AssetBundleLoaded, AssetBundleLoaded);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.AssetBundleLoadError, AssetBundleLoadError);
        }

        /// <summary>
        /// Unity calls this with true on going to background and false on return. A Facebook pause
        /// keeps the socket open, and the return that ends it only clears the flag.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
			if (isPaused)
			{
                if(Singleton<WSAPI>.Instance.IsFacebookPause){return;}
				Singleton<WSAPI>.Instance.DisconnectFromSocket();
                lastLogOutTime = System.DateTime.Now;
                DidEnterBackground = true;
			}
			else
			{
                if (Singleton<WSAPI>.Instance.IsFacebookPause) {
                    Singleton<WSAPI>.Instance.IsFacebookPause = false;
                    return;
                }
                if(isRefreshingAccessToken){
                    isRefreshingAccessToken = false;
                    return;
                }
                if(DidEnterBackground){
                    if (isBundleLoaded){
                        // Time away decides the path: away 121 seconds, over 120, restarts from
                        // the launch scene; away 90 seconds reconnects, but only when reachable
                        // and registered, and otherwise does nothing.
                        if ((System.DateTime.Now - lastLogOutTime).TotalSeconds > 120)
                        {
                            // Restart: the launch scene, the start-up subscriptions again, then
                            // the current reachability is posted so ReachabilityChanged requests
                            // the port as on first start.
                            Singleton<SceneManager>.Instance.GotoLaunchScene();
                            SubscribeToNotificationsForStarting();
                            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ReachibilityChanged, Singleton<ReachabilityManager>.Instance.IsReachable);
                        }
                        else if (Singleton<ReachabilityManager>.Instance.IsReachable && Singleton<UserManager>.Instance.IsRegistered())
                        {
                            string userId = null;
                            if (Singleton<UserManager>.Instance.Credentials != null)
                            {
                                userId = Singleton<UserManager>.Instance.Credentials.UserId;
                            }
                            // Resets the server fields so the URL getters use the defaults until
                            // the new port reply arrives. A failed request runs this resume again,
                            // since ReachabilityChanged, which PortReceivedError posts to, is no
                            // longer subscribed after login.
                            SSLEnabled = true;
                            Host = string.Empty;
                            Port = string.Empty;
                            // Unlike PortReceived, a good reply here only stores the server fields
                            // and reconnects the socket; the shop and config are not fetched
                            // again.
                            Singleton<HTTPAPI>.Instance.GetPort(userId, data =>
                            {
                                bool isMaintenance = data.Value<bool>("maintenance");
                                if (isMaintenance)
                                {
                                    Singleton<SceneManager>.Instance.GotoLaunchScene();
                                    // Shown once the launch scene is in; this scene's window goes with it.
                                    UnityThreadHelper.Dispatcher.Dispatch(ShowMaintenanceAlert);
                                }
                                else
                                {
                                    SSLEnabled = data.Value<bool>("ssl_enabled");
                                    Host = data.Value<string>("host");
                                    // The port arrives as a number and is kept as text, so a reply
                                    // of 8443 gives "8443".
                                    Port = data.Value<int>("port") + string.Empty;
                                    TotalUserCount = data.Value<int>("total_user_count");
                                    ShowCount = data.Value<bool>("show_count");
                                    Singleton<WSAPI>.Instance.ConnectToSocket();
                                }
                            }, error => OnApplicationPause(false));
                        }
                    }else{
                        // With the bundle not loaded, any resume after backgrounding restarts from
                        // the launch scene, as a long absence does.
                        Singleton<SceneManager>.Instance.GotoLaunchScene();
                        SubscribeToNotificationsForStarting();
                        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ReachibilityChanged, Singleton<ReachabilityManager>.Instance.IsReachable);
                    }
                }
			}
        }

        /// <summary>
        /// Builds the HTTP base address from scheme, host, port and a trailing slash. The scheme
        /// gets an "s" when SSLEnabled is true, and an empty Host or Port takes the built-in
        /// default, so right after a reset the address uses https with the default host and port.
        /// </summary>
        public string GetHTTPURL()
        {
            string _host = string.Empty;
            if (Host == string.Empty)
            {
                _host = "game-api.example";
            }
            else
            {
                _host = Host;
            }
			string _port = Port == string.Empty ? "9999" : Port;
            string ssl = SSLEnabled ? "s" : string.Empty;
            return "http" + ssl + "://" + _host + ":" + _port + "/";
        }

        /// <summary>
        /// Same rules as GetHTTPURL, but with the ws or wss scheme and the endpoint path in place
        /// of the trailing slash.
        /// </summary>
        public string GetWSURL()
        {
			string _host;
			if (Host == string.Empty)
			{
				_host = "game-api.example";
			}
			else
			{
				_host = Host;
			}
			string _port = Port == string.Empty ? "9999" : Port;
            string ssl = SSLEnabled ? "s" : string.Empty;
			return "ws" + ssl + "://" + _host + ":" + _port + "/endpoint";
        }

        /// <summary>
        /// ProfileChanged unsubscribes itself after login, so this restores it and the next login's
        /// profile routes the scene again.
        /// </summary>
        void LoggedOut(Notification obj)
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
        }

        /// <summary>
        /// Runs on the first profile after login while subscribed, and wakes DailyBonusManager and
        /// PushNotificationManager each time. The start-up subscriptions are dropped through the
        /// dispatcher, so later profile or reachability changes no longer route scenes or request
        /// the port.
        /// </summary>
        public void ProfileChanged(Notification not)
        {
			Singleton<DailyBonusManager>.Instance.WakeUp();
			Singleton<PushNotificationManager>.Instance.WakeUp();

			UnityThreadHelper.Dispatcher.Dispatch(() =>
			{
				unSubscribe(OKConstants.NotificationType.ReachibilityChanged);
				unSubscribe(OKConstants.NotificationType.ProfileChanged);
				unSubscribe(OKConstants.NotificationType.AssetBundleLoaded);
			});

			Profile profile = (Profile)not.Data;
            // Scene choice in order: a saved last seat asks the server to rejoin it; else a
            // clicked notification goes to the main scene; else a player coming from GameScene
            // goes to the rooms scene and anyone else to the main scene, with the logged-in funnel
            // event.
            if(profile.LastSeat != null){
                // The rejoin answer comes back as a notification: a table opens the game scene
                // with it, and an error falls back to the main scene.
                subscribeToNotificationWithSelector(OKConstants.NotificationType.GoLastSeat, GoLastSeatReceived);
                subscribeToNotificationWithSelector(OKConstants.NotificationType.GoLastSeatError, GoLastSeatErrorReceived);
                Singleton<WSAPI>.Instance.GoLastSeat();   
            }
            else if(clickedNotificationData != null)
            {
                Debug.Log("NOTIFICATION EXISTS!");
                // Used once: the player goes on to the main scene, and later logins route as usual.
                clickedNotificationData = null;
                Singleton<SceneManager>.Instance.GotoMainScene();
            }
            else
            {
                if (Singleton<SceneManager>.Instance.currentScene == "GameScene")
                {
                    Singleton<SceneManager>.Instance.GotoRoomsScene();
                }
                else
                {
                    Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackDesignEvent("Funnel:FirstSession:LoggedIn");
                    Singleton<SceneManager>.Instance.GotoMainScene();
                }
            }
        }

        private void GoLastSeatErrorReceived(Notification obj)
        {
            Singleton<SceneManager>.Instance.GotoMainScene();
        }

        private void GoLastSeatReceived(Notification not)
        {
            Table table = (Table)not.Data;

            // Same hand-off as an accepted invite: the table is stored as the game scene's
            // parameter before that scene is requested.
            Singleton<SceneManager>.Instance.SetParam(typeof(GameSceneController), "table", table);
            Singleton<SceneManager>.Instance.GotoGameScene();
        }

        public void ReachabilityChanged(Notification notification)
        {
            // Data is the bool posted with the notification; the posts in this class take it from
            // ReachabilityManager.IsReachable. When unreachable nothing is requested, and the next
            // true notification starts over.
            bool isReachable = (bool)notification.Data;
            if (isReachable)
            {
                string userId = null;
                if(Singleton<UserManager>.Instance.Credentials != null){
                    userId = Singleton<UserManager>.Instance.Credentials.UserId;
                }
                // Reset so the URL getters fall back to defaults until PortReceived fills these;
                // the user id stays null before credentials exist.
                SSLEnabled = true;
                Host = string.Empty;
                Port = string.Empty;
                Singleton<HTTPAPI>.Instance.GetPort(userId, PortReceived, PortReceivedError);         
            }
        }

        /// <summary>
        /// On maintenance the alert's only button quits the app and no field is set. Otherwise the
        /// server fields are stored, then ShopManager wakes and config is requested; a ConfigError
        /// or AssetBundleLoadError notification repeats the config request.
        /// </summary>
        void PortReceived(JObject data)
        {
			bool isMaintenance = data.Value<bool>("maintenance");
			if (isMaintenance)
			{
				ShowMaintenanceAlert();
			}
			else
			{
				SSLEnabled = data.Value<bool>("ssl_enabled");
                Host = data.Value<string>("host");
                Port = data.Value<int>("port") + string.Empty;
                TotalUserCount = data.Value<int>("total_user_count");
                ShowCount = data.Value<bool>("show_count");
                Singleton<ShopManager>.Instance.WakeUp();
                Singleton<ConfigManager>.Instance.GetConfig();
			}
        }

        void PortReceivedError(string error)
        {
            // Posting the current reachability runs ReachabilityChanged again while it is
            // subscribed, so a failed port request retries at once when reachable and stops when
            // not.
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ReachibilityChanged, Singleton<ReachabilityManager>.Instance.IsReachable);
        }

        void ConfigError(Notification notification)
        {
            Singleton<ConfigManager>.Instance.GetConfig();
        }

        void AssetBundleLoadError(Notification notification)
        {
            Singleton<ConfigManager>.Instance.GetConfig();
        }

        public void ShowMaintenanceAlert()
        {
            AlertWindow.Instance().ShowCustomAlertWithOneButton("BAKIM UYARISI", "Size daha iyi bir hizmet verebilmek için, sunucularımızda kısa süreli bir bakım yapılacaktır. En kısa sürede tekrar bekleriz.", "KAPAT", MaintenanceQuit);
        }

        private void MaintenanceQuit()
        {
            // Application.Quit ends the player on device builds and has no effect in the editor.
            Application.Quit();

        }

        /// <summary>
        /// Same reachable-only port request as ReachabilityChanged, but it reads
        /// ReachabilityManager's current value instead of a notification.
        /// </summary>
        void CheckMaintenance(){
            if (Singleton<ReachabilityManager>.Instance.IsReachable)
            {
                string userId = null;
                if (Singleton<UserManager>.Instance.Credentials != null)
                {
                    userId = Singleton<UserManager>.Instance.Credentials.UserId;
                }
                SSLEnabled = true;
                Host = string.Empty;
                Port = string.Empty;
                Singleton<HTTPAPI>.Instance.GetPort(userId, PortReceived, PortReceivedError);         
            }
        }

        private void AssetBundleLoaded(Notification n)
        {
            // Set before login starts, so from now on a short resume reconnects instead of
            // restarting.
            isBundleLoaded = true;
            BeginLoginProcess();
        }

        void BeginLoginProcess(){
            // Any platform other than Android or iOS, such as the editor, sends an empty platform
            // name along with the app version.
            string platform = string.Empty;

            if (Application.platform == RuntimePlatform.Android)
            {
                platform = "android";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                platform = "ios";
            }
            Singleton<HTTPAPI>.Instance.CheckActiveVersion(platform, Application.version, data =>
            {
                // "ok" logs in a registered user or opens the register scene; "update" posts
                // UpdateRequired with the reply's url; any other status does nothing further.
                string status = data.Value<string>("status");
                if(status == "ok"){
                    if (Singleton<RegisterLoginManager>.Instance.IsRegistered)
                    {
                        Singleton<RegisterLoginManager>.Instance.StartLoginProcess();
                    }
                    else
                    {
                        Singleton<SceneManager>.Instance.GotoRegisterScene();
                    }
                }else if(status == "update"){
                    string url = data.Value<string>("url");
                    Singleton<NotificationCenter>.Instance.PostNotification(null, OKConstants.NotificationType.UpdateRequired, url);
                }
            }, (string str) =>
            {
                // A failed check is sent again, as the port and config errors are.
                BeginLoginProcess();
            });
        }

        public void HandleClickedNotification(ReceivedNotification notification)
        {
			Debug.Log("HandleClickedNotification");
			Debug.Log("Title : " + notification.title);
			Debug.Log("Text : " + notification.text);
			Debug.Log("Id : " + notification.id);
			Debug.Log("UserData : " + notification.userData);
			foreach (var kvp in notification.userData)
			{
				Debug.Log("UserData - " + (string.Format("Key = {0}, Value = {1}", kvp.Key, kvp.Value)));
			}
			Debug.Log("notificationProfile : " + notification.notificationProfile);
			Debug.Log("badgeNumber : " + notification.badgeNumber);
            // A new dictionary copies the pairs, so the stored data does not share the
            // notification's dictionary. ProfileChanged only acts on it when the profile has no
            // last seat.
            clickedNotificationData = new Dictionary<string, string>(notification.userData);
        }

        public void HandleRemoteNotification(ReceivedNotification notification)
        {
			Debug.Log("HandleRemoteNotification");
            Debug.Log("Title : " + notification.title);
			Debug.Log("Text : " + notification.text);
			Debug.Log("Id : " + notification.id);
			Debug.Log("UserData : " + notification.userData);
			foreach (var kvp in notification.userData)
			{
				Debug.Log("UserData - " + (string.Format("Key = {0}, Value = {1}", kvp.Key, kvp.Value)));
			}
			Debug.Log("notificationProfile : " + notification.notificationProfile);
			Debug.Log("badgeNumber : " + notification.badgeNumber);
            
            // No routing happens while a game is shown; the notification is only logged.
            if(Singleton<SceneManager>.Instance.currentScene == "GameScene"){return;}

            remoteNotificationData = new Dictionary<string, string>(notification.userData);
            if (remoteNotificationData.ContainsKey("type"))
            {
                // Routes by the type value: leaderboard, profile, shop and friends each post their
                // display notification, profile with user_id or null when absent; room, game, any
                // other type and a missing type do nothing.
                switch (remoteNotificationData["type"])
                {
                    case "leaderboard":
                        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.DisplayLeaderboard);
                        break;
                    case "profile":
                        string _user_id = null;
                        if (remoteNotificationData.ContainsKey("user_id"))
                        {
                            _user_id = remoteNotificationData["user_id"];
                        }
                        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.DisplayProfile, _user_id);
                        break;
                    case "shop":
                        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.DisplayShop);
                        break;
                    case "friends":
                        Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.DisplayFriends);
                        break;
                    case "room":
                        break;
                    case "game":
                        break;
                }
            }

            remoteNotificationData = null;
        }
            
    }
}
