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
        private static Manager instance;
        private readonly string registrationId = Guid.NewGuid().ToString("N");
        private bool handlesReceived;
        private GameObject world;

        /// <summary>
        /// Kept by a hidden object, as the plug-in's state lives with the app: a fresh world
        /// (after Engine.Reset) gets a fresh manager with no handlers.
        /// </summary>
        public static Manager Instance
        {
            get
            {
                if (instance == null || instance.world == null)
                {
                    instance = new Manager { world = new GameObject("[UTNotifications]") };
                    UnityEngine.Object.DontDestroyOnLoad(instance.world);
                }
                return instance;
            }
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
