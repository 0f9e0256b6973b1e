/*
 * Provides one remote-notification handler component, made on a new GameObject at the first read
 * of sharedInstance and cached for every later read; it persists across scene loads through the
 * base class.
 */
using UnityEngine;
using UTNotifications;

namespace EvleTra
{
    public class TELSAREXRemoteNotificationHandler : TELSAREXBaseManager
    {
        private TELSAREXRemoteNotificationHandler()
        {
            
        }
        private static TELSAREXRemoteNotificationHandler _sharedInstance;

        public static TELSAREXRemoteNotificationHandler sharedInstance
        {
            get
            {
                return _sharedInstance ?? (_sharedInstance = new GameObject("TELSAREXRemoteNotificationHandler").AddComponent<TELSAREXRemoteNotificationHandler>());
            }
        }
        public void Destroy()
        {
        }

        public void WakeUp()
        {
        }
    }
}
