/*
 * Android Google API client: connect, check the connection state and get a typed client.
 */
using Android.Gms.Common.Apis;

namespace ValviRel.Mobile.Services.GoogleServices;

public interface IGoogleApiClientService
{
    bool IsConnected { get; }
    bool IsConnecting { get; }

    void Connect();
    T GetClient<T>() where T : class;
}
