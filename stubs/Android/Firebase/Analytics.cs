// Stand-in for Firebase (not on this machine): only the members this app calls; it keeps what is logged.
using Android;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics;

public class FirebaseAnalytics
{
    public static FirebaseAnalytics GetInstance(Context context)
    {
        FirebaseApp.Check();
        return new FirebaseAnalytics();
    }

    public void LogEvent(string name, Bundle parameters)
    {
        AndroidHost.AnalyticsEvents.Add((name, parameters));
        AndroidHost.Print($"analytics: {name} {parameters}");
    }
}
