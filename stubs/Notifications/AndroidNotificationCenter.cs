// Stands in for the mobile notifications package: scheduled notifications are recorded and printed, not shown.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public class AndroidNotification
    {
        public string Title;
        public string Text;
        public DateTime FireTime;

        public AndroidNotification(string title, string text, DateTime fireTime)
        {
            Title = title;
            Text = text;
            FireTime = fireTime;
        }
    }

    public static class AndroidNotificationCenter
    {
        public static readonly List<AndroidNotification> Scheduled = new List<AndroidNotification>();

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            Scheduled.Add(notification);
            Console.WriteLine("notification scheduled for {0:yyyy-MM-dd HH:mm} on {1}: {2}", notification.FireTime, channelId, notification.Title);
            // The id returned is the number of notifications recorded so far, whereas the package
            // returns the id it assigned to the notification.
            return Scheduled.Count;
        }

        public static void CancelAllScheduledNotifications()
        {
            Scheduled.Clear();
        }
    }
}
