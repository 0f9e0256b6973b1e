using UnityEngine;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    /// <summary>
    /// Watches the device's network state. WakeUp posts ReachibilityChanged with the current state,
    /// which starts the server lookup, and every later change is posted again.
    /// </summary>
    public class ReachabilityManager : Singleton<ReachabilityManager>
    {
        private bool isAwake = false;
        private bool lastReachable;

        private ReachabilityManager()
        {
        }

        public bool IsReachable
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        public void WakeUp()
        {
            isAwake = true;
            lastReachable = IsReachable;
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ReachibilityChanged, lastReachable);
        }

        void Update()
        {
            if (!isAwake || IsReachable == lastReachable)
            {
                return;
            }
            lastReachable = IsReachable;
            Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.ReachibilityChanged, lastReachable);
        }
    }
}
