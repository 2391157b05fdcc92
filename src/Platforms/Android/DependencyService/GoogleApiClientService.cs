/*
 * Builds a Google Play services API client from the supplied APIs in its constructor and starts
 * connecting immediately, with itself registered as both the connection and failure callback.
 * IsConnected and IsConnecting read the client's state directly, and Connect asks it to connect
 * again. Each callback completes the pending task completion source, with true on connection and
 * false on failure or suspension. The null-conditional calls make the callbacks do nothing when no
 * source is pending.
 */
using Android.Gms.Common;
using Android.OS;
using ValviRel.Mobile.Services.GoogleServices;
using Java.Lang;
using System.Threading.Tasks;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

public class GoogleApiClientService : Java.Lang.Object, IGoogleApiClientService, global::Android.Gms.Common.Apis.GoogleApiClient.IConnectionCallbacks, global::Android.Gms.Common.Apis.GoogleApiClient.IOnConnectionFailedListener, global::Android.Gms.Common.Api.Internal.IConnectionCallbacks, global::Android.Gms.Common.Api.Internal.IOnConnectionFailedListener
{
    private string TAG => GetType().Name;

    /// <summary>
    /// One client is built per service instance and kept for its lifetime.
    /// </summary>
    private readonly global::Android.Gms.Common.Apis.GoogleApiClient _apiClient;

    private TaskCompletionSource<bool> _clientConnectedOrFailedTcs;

    public GoogleApiClientService(params global::Android.Gms.Common.Apis.Api[] apis)
    {
        global::Android.Gms.Common.Apis.GoogleApiClient.Builder builder = new global::Android.Gms.Common.Apis.GoogleApiClient.Builder(global::Android.App.Application.Context, this, this);
        foreach (global::Android.Gms.Common.Apis.Api api in apis)
        {
            builder.AddApi(api);
        }
        _apiClient = builder.Build();
        _apiClient.Connect();
    }

    /// <summary>
    /// Returns the underlying client cast to T, or null when the client is not a T.
    /// </summary>
    public T GetClient<T>() where T : class
    {
        return _apiClient as T;
    }

    public bool IsConnected => _apiClient.IsConnected;

    public bool IsConnecting => _apiClient.IsConnecting;

    public void Connect()
    {
        _apiClient.Connect();
    }

    public void OnConnected(Bundle connectionHint)
    {
        // SetResult throws if the source has already completed, so a second callback against the
        // same source would throw.
        _clientConnectedOrFailedTcs?.SetResult(true);
    }

    public void OnConnectionFailed(ConnectionResult result)
    {
        _clientConnectedOrFailedTcs?.SetResult(false);
    }

    public void OnConnectionSuspended(int cause)
    {
        _clientConnectedOrFailedTcs?.SetResult(false);
    }
}
