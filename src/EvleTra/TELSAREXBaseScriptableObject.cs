/*
 * Gives scriptable objects the same notification tracking as the behaviour base class. Each
 * subscribed type is recorded once in a list for this instance, and OnDestroy walks that list to
 * remove this object as an observer of each type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    public class TELSAREXBaseScriptableObject : ScriptableObject
    {
        private List<OKConstants.NotificationType> notifications = new List<OKConstants.NotificationType>();

        public TELSAREXBaseScriptableObject()
        {
        }

        public virtual void OnDestroy()
        {
            // This should take care of all notifications we've observed
            removeObservers();
        }

        protected void subscribeToNotificationWithSelector(OKConstants.NotificationType notificationType, System.Action<Notification> action)
        {
            // A duplicate type returns early, so its new action is never registered and the
            // earlier one stays active.
            if (notifications.Contains(notificationType)) { return; }

            NotificationCenter.Instance.AddObserver(this, notificationType, action);
            notifications.Add(notificationType);
        }

        protected void removeObservers()
        {
            foreach (OKConstants.NotificationType type in notifications)
            {
                if (NotificationCenter.Instance != null)
                {
                    NotificationCenter.Instance.RemoveObserver(this, type);
                }
            }
        }
    }
}
