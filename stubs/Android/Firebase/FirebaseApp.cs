// Stand-in for Firebase (not on this machine): only the members this app calls; it keeps what is logged.
using Android;
using Android.Content;

namespace Firebase;

public class FirebaseApp
{
    public static FirebaseApp Instance { get; internal set; }

    public static FirebaseApp InitializeApp(Context context) => Instance ??= new FirebaseApp();

    internal static void Check()
    {
        if (Instance == null)
            throw new InvalidOperationException("Default FirebaseApp is not initialized in this process.");
    }
}
