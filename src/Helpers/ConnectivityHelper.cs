/*
 * Reports whether the device currently has internet access by reading MAUI's
 * Connectivity.NetworkAccess. The static constructor subscribes to connectivity-change events the
 * first time the class is used.
 */
using Microsoft.Maui.Networking;

namespace ValviRel.Mobile.Helpers
{
    public class ConnectivityHelper
    {
        static ConnectivityHelper()
        {
            Connectivity.ConnectivityChanged += Current_ConnectivityChanged;
        }

        private static void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
        }

        public static bool IsConnected()
        {
            // Only full Internet access counts; ConstrainedInternet, Local and None all return
            // false.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }

            return false;
        }
    }
}
