// Stand-in for Google Play services (not on this machine): only the members this app calls.
using Android.Content;
using Android.OS;

namespace Android.Gms.Common.Apis;

public class Api
{
}

public class GoogleApiClient
{
    readonly IConnectionCallbacks _callbacks;

    GoogleApiClient(IConnectionCallbacks callbacks) => _callbacks = callbacks;

    public bool IsConnected { get; private set; }
    public bool IsConnecting => false;

    /// <summary>
    /// Connects at once, calling OnConnected synchronously with a null hint; Play services connects
    /// asynchronously and can fail.
    /// </summary>
    public void Connect()
    {
        IsConnected = true;
        _callbacks?.OnConnected(null);
    }

    public interface IConnectionCallbacks
    {
        void OnConnected(Bundle connectionHint);
        void OnConnectionSuspended(int cause);
    }

    public interface IOnConnectionFailedListener
    {
        void OnConnectionFailed(ConnectionResult result);
    }

    public class Builder
    {
        readonly IConnectionCallbacks _callbacks;

        public Builder(Context context, IConnectionCallbacks callbacks, IOnConnectionFailedListener failed) => _callbacks = callbacks;

        public Builder AddApi(Api api) => this;

        public GoogleApiClient Build() => new(_callbacks);
    }
}
