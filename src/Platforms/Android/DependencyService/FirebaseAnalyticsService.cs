/*
 * Logs Firebase Analytics events on Android. The single-value overload wraps its value in a
 * one-entry dictionary, by default a screen_name on a screen_view event. Every parameter is put
 * into a Bundle as a string before logging.
 */
using Android.OS;
using Firebase.Analytics;
using ValviRel.Mobile.Services.Firebase;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

public class FirebaseAnalyticsService : IFirebaseAnalyticsService
{
    public void Log(string value, string eventName = "screen_view", string paramName = "screen_name")
        => Log(eventName, new Dictionary<string, string> { [paramName] = value });

    public void Log(string eventName, IDictionary<string, string> parameters)
    {
        var bundle = new Bundle();
        foreach (var parameter in parameters)
            bundle.PutString(parameter.Key, parameter.Value);
        FirebaseAnalytics.GetInstance(global::Android.App.Application.Context).LogEvent(eventName, bundle);
    }
}
