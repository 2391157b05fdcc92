// Stand-in for the Android host (not on this machine): only the members this app calls.
// Essentials on net10.0 has an empty Platform class: its Android member is added here.
using Android.Content;

namespace Microsoft.Maui.ApplicationModel;

public static class AndroidPlatform
{
    extension(Platform)
    {
        public static void OnNewIntent(Intent intent)
        {
        }
    }
}
