// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Locations;

public class LocationManager
{
    public const string GpsProvider = "gps";
    public const string NetworkProvider = "network";

    public bool IsProviderEnabled(string provider) => AndroidHost.LocationEnabled;
}
