// Stand-in for the "Simple Android Notifications" Unity asset (local notifications on Android):
// nothing is shown; each scheduled notification is recorded in NotificationManager.Scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Message,
    }

    /// <summary>
    /// A notification that was scheduled.
    /// </summary>
    public class ScheduledNotification
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public Color SmallIconColor;
        public NotificationIcon SmallIcon;
    }

    public static class NotificationManager
    {
        /// <summary>
        /// Every notification scheduled so far, oldest first.
        /// </summary>
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        private static int _LastId;

        /// <summary>
        /// Schedules a notification with the app's icon after the delay; returns its id.
        /// </summary>
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            var notification = new ScheduledNotification
            {
                Id = ++_LastId,
                Delay = delay,
                Title = title,
                Message = message,
                SmallIconColor = smallIconColor,
                SmallIcon = smallIcon,
            };
            Scheduled.Add(notification);
            return notification.Id;
        }
    }
}
