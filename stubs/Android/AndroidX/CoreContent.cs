// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content;

public class ContextCompat
{
    public static Permission CheckSelfPermission(Context context, string permission) =>
        AndroidHost.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
}
