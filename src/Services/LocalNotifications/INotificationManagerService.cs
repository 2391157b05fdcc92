/*
 * Platform notification manager: send now or at an optional time, a received event, cancel one by
 * id or all, and the current permission status.
 */
using System;

namespace ValviRel.Mobile.Services.LocalNotifications
{
    public interface INotificationManagerService
    {
        event EventHandler NotificationReceived;
        void SendNotification(string title, string message, DateTime? notifyTime = null);
        void ReceiveNotification(string title, string message);
        void CancelAllNotifictions();
        void CancelNotification(int id);
        public PermissionStatus CurrentPermissionStatus { get; }
    }
}
