// Stand-in for Plugin.LocalNotification's NotificationRequest, written from the app's callers.
using System;

namespace Plugin.LocalNotification
{
    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int BadgeNumber { get; set; }

        /// <summary>Shown without sound or vibration.</summary>
        public bool Silent { get; set; }

        public NotificationRequestSchedule Schedule { get; set; } = new NotificationRequestSchedule();
    }

    public class NotificationRequestSchedule
    {
        /// <summary>When to show the notification; null or a past time shows it at once.</summary>
        public DateTime? NotifyTime { get; set; }
    }
}
