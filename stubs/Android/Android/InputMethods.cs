// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android.OS;

namespace Android.Views.InputMethods;

public enum HideSoftInputFlags
{
    None,
}

public class InputMethodManager
{
    public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
}
