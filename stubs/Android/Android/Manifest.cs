// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android;

public static class Manifest
{
    public static class Permission
    {
        public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
        public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string Camera = "android.permission.CAMERA";
        public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
    }
}
