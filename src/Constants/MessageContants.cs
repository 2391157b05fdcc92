/*
 * Holds string keys used to pass or store values by name. Every field except
 * AppointmentsLastUpdatedFromServerKey is static but not readonly, so reassigning one at run time
 * changes that key for every caller.
 */
namespace ValviRel.Mobile.Constants
{
    public class MessageContants
    {
        public MessageContants() { }

        public static string UserEmail = "UserEmail";
        public static string IsOfflineModeAvailable = "IsOfflineModeAvailable";

        public static string LoggedIn = "LoggedIn";

        public static readonly string AppointmentsLastUpdatedFromServerKey = "AppointmentsLastUpdatedFromServerKey";

        public static string Key = "Key";
        public static string AccessToken = "AccessToken";
        public static string BusinessStreamCode = "BusinessStreamCode";

        public static string Appointments = "Appointments";
        public static string ShiftAppointments = "ShiftAppointments";

        public static string SOS = "SOS";
        public static string Note = "Note";

    }
}
