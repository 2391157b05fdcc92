/*
 * Implements ILocalNotificationBehaviour with every member throwing NotImplementedException, so a
 * caller that gets this implementation receives an exception instead of a notification being
 * scheduled, sent or cancelled.
 */
namespace ValviRel.Mobile.Behaviours.LocalNotificationBehaviour
{
    public class InStoreLocalNotificationBehaviour : ILocalNotificationBehaviour
    {
        public void CancelEndShiftNotification(Models.Common.Appointment appointment)
        {
            throw new NotImplementedException();
        }

        public void FireEndShiftNotification(Models.Common.Appointment appointment)
        {
            throw new NotImplementedException();
        }

        public Task FireIfStillRelevantAsync(Services.Notification.LocalNotificationBundle notification)
        {
            throw new NotImplementedException();
        }

        public void UpdateLocalNotifications()
        {
            throw new NotImplementedException();
        }
    }
}
