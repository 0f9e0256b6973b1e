using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    /// <summary>
    /// The hub behind every notification. Observers register one action per type and are called
    /// in the order they registered. A post made on the main thread is delivered at once, or, when a
    /// handler makes it, right after the delivery under way ends; a post from another thread, such
    /// as the socket's, is handed to the main thread through UnityThreadHelper.Dispatcher, because
    /// handlers work on Unity objects.
    /// </summary>
    public class NotificationCenter : Singleton<NotificationCenter>
    {
        /// <summary>
        /// One registration. Removed is set when it is taken out, so a delivery already under way
        /// skips it.
        /// </summary>
        private class Observer
        {
            public UnityEngine.Object Target;
            public Action<Notification> Action;
            public bool Removed;
        }

        private readonly Dictionary<OKConstants.NotificationType, List<Observer>> observers = new Dictionary<OKConstants.NotificationType, List<Observer>>();

        /// <summary>
        /// The thread that created the hub, which is the main thread.
        /// </summary>
        private readonly int mainThreadId = Thread.CurrentThread.ManagedThreadId;

        private readonly Queue<Notification> pending = new Queue<Notification>();

        private bool delivering;

        private NotificationCenter()
        {
        }

        public void AddObserver(UnityEngine.Object observer, OKConstants.NotificationType type, Action<Notification> action)
        {
            List<Observer> list;
            if (!observers.TryGetValue(type, out list))
            {
                list = new List<Observer>();
                observers.Add(type, list);
            }

            list.Add(new Observer { Target = observer, Action = action });
        }

        /// <summary>
        /// Removes every action the observer registered for the type.
        /// </summary>
        public void RemoveObserver(UnityEngine.Object observer, OKConstants.NotificationType type)
        {
            List<Observer> list;
            if (!observers.TryGetValue(type, out list))
            {
                return;
            }

            list.RemoveAll(entry =>
            {
                if (!ReferenceEquals(entry.Target, observer))
                {
                    return false;
                }

                entry.Removed = true;
                return true;
            });
        }

        public void PostNotification(UnityEngine.Object sender, OKConstants.NotificationType type)
        {
            Post(new Notification(sender, type));
        }

        public void PostNotification(UnityEngine.Object sender, OKConstants.NotificationType type, object data)
        {
            Post(new Notification(sender, type, data));
        }

        private void Post(Notification notification)
        {
            if (Thread.CurrentThread.ManagedThreadId != mainThreadId)
            {
                UnityThreadHelper.Dispatcher.Dispatch(() => Post(notification));
                return;
            }

            pending.Enqueue(notification);
            if (delivering)
            {
                return;
            }

            delivering = true;
            try
            {
                while (pending.Count > 0)
                {
                    Deliver(pending.Dequeue());
                }
            }
            finally
            {
                delivering = false;
            }
        }

        /// <summary>
        /// Walks a copy of the list, so handlers may subscribe, unsubscribe and post while it runs.
        /// Observers added during the walk get the next post; observers removed during it get
        /// nothing more.
        /// </summary>
        private void Deliver(Notification notification)
        {
            List<Observer> list;
            if (!observers.TryGetValue(notification.Type, out list))
            {
                return;
            }

            foreach (Observer entry in list.ToArray())
            {
                if (!entry.Removed)
                {
                    entry.Action(notification);
                }
            }
        }
    }
}
