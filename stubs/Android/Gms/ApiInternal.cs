// Stand-in for Google Play services (not on this machine): only the members this app calls.
using Android.OS;

namespace Android.Gms.Common.Api.Internal;

public interface IConnectionCallbacks
{
    void OnConnected(Bundle connectionHint);
    void OnConnectionSuspended(int cause);
}

public interface IOnConnectionFailedListener
{
    void OnConnectionFailed(ConnectionResult result);
}
