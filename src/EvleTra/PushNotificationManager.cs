using System.Collections.Generic;
using Assets.Scripts.BaseObjects;
using UTNotifications;

namespace EvleTra
{
    /// <summary>
    /// Connects the push plug-in to the game: clicked and received notifications go to
    /// LaunchManager, and the device's push token is sent to the server (GCM on Android, APNS
    /// otherwise). WakeUp runs after each login; the plug-in is started, which asks the player for
    /// permission, only once.
    /// </summary>
    public class PushNotificationManager : Singleton<PushNotificationManager>
    {
        private bool isAwake = false;

        private PushNotificationManager()
        {
        }

        public void WakeUp()
        {
            if (isAwake)
            {
                return;
            }
            isAwake = true;
            Manager.Instance.OnNotificationClicked += Singleton<LaunchManager>.Instance.HandleClickedNotification;
            Manager.Instance.OnNotificationsReceived += NotificationsReceived;
            Manager.Instance.OnSendRegistrationId += SendRegistrationId;
        }

        public void PromtForNotificationIfRequired()
        {
            if (!Manager.Instance.Initialized)
            {
                Manager.Instance.Initialize(true);
            }
        }

        private void NotificationsReceived(IList<ReceivedNotification> notifications)
        {
            foreach (ReceivedNotification notification in notifications)
            {
                Singleton<LaunchManager>.Instance.HandleRemoteNotification(notification);
            }
        }

        private void SendRegistrationId(string providerName, string registrationId)
        {
            if (providerName == "APNS")
            {
                Singleton<WSAPI>.Instance.RegisterAPNS(registrationId);
            }
            else
            {
                Singleton<WSAPI>.Instance.RegisterGCM(registrationId);
            }
        }
    }
}
