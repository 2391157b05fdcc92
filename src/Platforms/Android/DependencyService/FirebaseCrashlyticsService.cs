/*
 * Converts a .NET exception to a Java Throwable and records it with Crashlytics as a non-fatal
 * report.
 */
using Firebase.Crashlytics;
using ValviRel.Mobile.Services.Firebase;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

public class FirebaseCrashlyticsService : IFirebaseCrashlyticsService
{
    public void Log(Exception ex)
        => FirebaseCrashlytics.Instance.RecordException(Java.Lang.Throwable.FromException(ex));
}
