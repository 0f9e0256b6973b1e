// Stand-in for the UTNotifications plug-in's manager: no push service is reached.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    /// <summary>
    /// The game registers its handlers here, then initialises. The device side of a push (one
    /// arriving, the player tapping it) is played by Receive and Click.
    /// </summary>
    public class Manager
    {
        private static readonly Manager instance = new Manager();
        private readonly string registrationId = Guid.NewGuid().ToString("N");
        private bool handlesReceived;

        public static Manager Instance
        {
            get { return instance; }
        }

        public event Action<IList<ReceivedNotification>> OnNotificationsReceived;

        public event Action<ReceivedNotification> OnNotificationClicked;

        /// <summary>
        /// (provider, registration id): "GCM" on Android, "APNS" elsewhere.
        /// </summary>
        public event Action<string, string> OnSendRegistrationId;

        public bool Initialized { get; private set; }

        /// <summary>
        /// Subscribe first: the registration id is sent inside this call.
        /// </summary>
        public bool Initialize(bool willHandleReceivedNotifications)
        {
            Initialized = true;
            handlesReceived = willHandleReceivedNotifications;
            OnSendRegistrationId?.Invoke(Application.platform == RuntimePlatform.Android ? "GCM" : "APNS", registrationId);
            return true;
        }

        public void Receive(ReceivedNotification notification)
        {
            if (Initialized && handlesReceived)
            {
                OnNotificationsReceived?.Invoke(new List<ReceivedNotification> { notification });
            }
        }

        public void Click(ReceivedNotification notification)
        {
            if (Initialized)
            {
                OnNotificationClicked?.Invoke(notification);
            }
        }
    }
}
