// Stand-in for Google Play services (not on this machine): only the members this app calls.
namespace Android.Gms.Common;

public class ConnectionResult
{
}
