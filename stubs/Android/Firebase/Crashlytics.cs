// Stand-in for Firebase (not on this machine): only the members this app calls; it keeps what is logged.
using Android;
using Java.Lang;

namespace Firebase.Crashlytics;

public class FirebaseCrashlytics
{
    public static FirebaseCrashlytics Instance
    {
        get
        {
            FirebaseApp.Check();
            return new FirebaseCrashlytics();
        }
    }

    public void RecordException(Throwable throwable)
    {
        AndroidHost.CrashlyticsExceptions.Add(throwable);
        AndroidHost.Print("crashlytics: " + throwable.Message);
    }

    public void Log(string message)
    {
        AndroidHost.CrashlyticsLog.Add(message);
        AndroidHost.Print("crashlytics log: " + message);
    }
}
