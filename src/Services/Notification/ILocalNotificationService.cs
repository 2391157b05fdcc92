/*
 * Local notifications built on the permission contract: fire now, schedule for a time, or cancel
 * by int and string id.
 */
using System;

namespace ValviRel.Mobile.Services.Notification;
public interface ILocalNotificationService : INotificationService
{
    void Fire(LocalNotificationBundle bundle);
    void Schedule(LocalNotificationBundle bundle, DateTimeOffset fireDate);
    void CancelScheduledNotification(int intId, string id);
}
