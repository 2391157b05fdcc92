/*
 * Local notifications tied to appointments: fire a bundle only if it still applies, refresh them
 * all, and fire or cancel an appointment's end-shift notice.
 */
using System.Threading.Tasks;
using ValviRel.Mobile.Services.Notification;
using ValviRel.Mobile.Models.Common;

namespace ValviRel.Mobile.Behaviours.LocalNotificationBehaviour;

public interface ILocalNotificationBehaviour
{
    Task FireIfStillRelevantAsync(LocalNotificationBundle notification);
    void UpdateLocalNotifications();
    void CancelEndShiftNotification(Appointment appointment);
    void FireEndShiftNotification(Appointment appointment);
}
