/*
 * Holds setting key names; AppointmentsLastUpdatedFromServerKey has the same text as
 * MessageContants' field of that name.
 */
namespace ValviRel.Mobile.Constants
{
    public static class SettingConstants
    {



        public static readonly string LastNotificationIdKey = "LastNotificationIdKey";

        public static readonly string LoginFeedbackLastCompletedKey = "LoginFeedbackLastCompletedKey";


        public static readonly string AppointmentsLastUpdatedFromServerKey = "AppointmentsLastUpdatedFromServerKey";



    }
}
