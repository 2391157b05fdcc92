// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android.Content.Res;
using Android.OS;

namespace Android.Content;

public class Context
{
    public const string AlarmService = "alarm";
    public const string InputMethodService = "input_method";
    public const string LocationService = "location";
    public const string NotificationService = "notification";

    public ContentResolver ContentResolver { get; } = new();
    public Resources Resources { get; } = new();

    /// <summary>
    /// Each call builds a new manager, where Android returns the app's shared service instance.
    /// </summary>
    public virtual object GetSystemService(string name) => name switch
    {
        AlarmService => new App.AlarmManager(),
        InputMethodService => new Views.InputMethods.InputMethodManager(),
        LocationService => new Locations.LocationManager(),
        NotificationService => new App.NotificationManager(),
        _ => null,
    };
}

public class Intent
{
    public Intent()
    {
    }

    public Intent(string action) => Action = action;

    public Intent(Context context, Type type) => Component = type;

    public string Action { get; set; }
    public Type Component { get; }
    public Bundle Extras { get; private set; }

    public Intent PutExtra(string name, string value)
    {
        (Extras ??= new Bundle()).PutString(name, value);
        return this;
    }

    public string GetStringExtra(string name) => Extras?.GetString(name);

    public override string ToString() => $"{Component?.Name ?? Action} {Extras}";
}

public abstract class BroadcastReceiver : Java.Lang.Object
{
    public abstract void OnReceive(Context context, Intent intent);
}

public sealed class ContentValues
{
    internal readonly Dictionary<string, object> Values = new();

    public void Put(string key, object value) => Values[key] = value;
}

public sealed class ContentResolver
{
    public Net.Uri Insert(Net.Uri url, ContentValues values)
    {
        var folder = Path.Combine(AndroidHost.AppDataDirectory, "media", values.Values.GetValueOrDefault("relative_path") as string ?? "");
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, (string)values.Values["_display_name"]);
        AndroidHost.SavedPictures.Add(path);
        AndroidHost.Print("saved picture: " + path);
        return Net.Uri.Parse(new System.Uri(path).AbsoluteUri);
    }

    public Stream OpenOutputStream(Net.Uri uri) => File.Create(new System.Uri(uri.ToString()).LocalPath);
}
