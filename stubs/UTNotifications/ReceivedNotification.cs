// Stand-in for the UTNotifications plug-in's received notification.
using System.Collections.Generic;

namespace UTNotifications
{
    /// <summary>
    /// One notification as the device delivered it.
    /// </summary>
    public class ReceivedNotification
    {
        public readonly string title;
        public readonly string text;
        public readonly int id;
        public readonly IDictionary<string, string> userData;
        public readonly string notificationProfile;
        public readonly int badgeNumber;

        public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            this.title = title;
            this.text = text;
            this.id = id;
            this.userData = userData ?? new Dictionary<string, string>();
            this.notificationProfile = notificationProfile;
            this.badgeNumber = badgeNumber;
        }
    }
}
