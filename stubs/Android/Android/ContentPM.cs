// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Content.PM;

public enum LaunchMode
{
    Standard,
    SingleTop,
}

public enum Permission
{
    Denied = -1,
    Granted = 0,
}
