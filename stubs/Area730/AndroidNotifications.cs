// Stand-in for the Area730 Android notifications plugin (Area730.Notifications): keeps scheduled notifications by id,
// cancels by id and clears them. Its Notification class is the SDK's; the game's global Notification interface is
// a different type that takes precedence in global-namespace files.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
    public class Notification
    {
        public int id { get; internal set; }
        public string title { get; internal set; }
        public string body { get; internal set; }
        public TimeSpan delay { get; internal set; }
    }

    public class NotificationBuilder
    {
        readonly Notification notification;

        public NotificationBuilder(int id, string title, string body)
        {
            notification = new Notification { id = id, title = title, body = body };
        }

        public NotificationBuilder setDefaults(int defaultFlags)
        {
            return this;
        }

        public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce)
        {
            return this;
        }

        public NotificationBuilder setAutoCancel(bool autoCancel)
        {
            return this;
        }

        public NotificationBuilder setDelay(TimeSpan delay)
        {
            notification.delay = delay;
            return this;
        }

        public NotificationBuilder setTicker(string ticker)
        {
            return this;
        }

        public NotificationBuilder setLargeIcon(string largeIcon)
        {
            return this;
        }

        public NotificationBuilder setSmallIcon(string smallIcon)
        {
            return this;
        }

        public Notification build()
        {
            return notification;
        }
    }

    public static class AndroidNotifications
    {
        public static readonly Dictionary<int, Notification> StandInScheduled = new Dictionary<int, Notification>();

        static AndroidNotifications()
        {
            StandIn.Resetting += () => StandInScheduled.Clear();
        }

        public static void scheduleNotification(Notification notification)
        {
            // Only records the notification in StandInScheduled, replacing any earlier one under
            // the same id. Unlike the plugin, which schedules a real Android notification after
            // the delay, nothing is posted to the device.
            StandInScheduled[notification.id] = notification;
        }

        public static void cancelNotification(int id)
        {
            StandInScheduled.Remove(id);
        }

        public static void clearAll()
        {
            StandInScheduled.Clear();
        }
    }
}
