// Stand-in for the Notifications.Wpf package (toast notifications), which no registry serves here.
// It writes one line per notification to standard output, so a run shows what the screen would.
using System;

namespace Notifications.Wpf
{
    public enum NotificationType
    {
        Information,
        Success,
        Warning,
        Error
    }

    public class NotificationContent
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationType Type { get; set; }
    }

    public class NotificationManager
    {
        public void Show(object content, string areaName = "", TimeSpan? expirationTime = null, Action onClick = null, Action onClose = null)
        {
            NotificationContent notification = content as NotificationContent;
            if (notification != null)
            {
                Console.WriteLine("[" + notification.Type + "] " + notification.Title + ": " + notification.Message);
            }
        }
    }
}
