/*
 * Base class for Unity behaviours that tracks which notification types it has subscribed to, so
 * that each one can be removed again when the object is destroyed. Subclasses override the
 * lifecycle hooks. An OnDestroy override has to call the base version, or the observers are not
 * removed and the hints are not cleaned.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    public class TELSAREXBaseMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Each type is held at most once, in subscription order; removeObservers walks this list.
        /// </summary>
        private List<OKConstants.NotificationType> notifications = new List<OKConstants.NotificationType>();

        public TELSAREXBaseMonoBehaviour()
        {
        }

        protected virtual void Start()
        {

        }

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {

        }

        protected virtual void OnDestroy()
        {
            // This should take care of all notifications we've observed
            removeObservers();

            // Clean the hintsmanager of all hints, not only this monobehaviour's!
            if (HintsManager.Instance != null)
            {
                HintsManager.Instance.Clean();
            }
        }

        protected void subscribeToNotificationWithSelector(OKConstants.NotificationType notificationType, System.Action<Notification> action)
        {
            // A repeat call for the same type is ignored, so only the first action given for a
            // type is registered.
            if (notifications.Contains(notificationType)) { return; }

            NotificationCenter.Instance.AddObserver(this, notificationType, action);
            notifications.Add(notificationType);
        }

        protected void unSubscribe(OKConstants.NotificationType notificationType)
        {
            // Types never subscribed here are skipped, so the center is only asked to remove
            // observers this instance added.
            if (notifications.Contains(notificationType))
            {
                NotificationCenter.Instance.RemoveObserver(this, notificationType);
                notifications.Remove(notificationType);
            }
        }

        protected void removeObservers()
        {
            foreach (OKConstants.NotificationType type in notifications)
            {
                // Checked on each pass because the center may already be gone during teardown.
                if (NotificationCenter.Instance != null)
                {
                    NotificationCenter.Instance.RemoveObserver(this, type);
                }
            }
        }
    }
}
