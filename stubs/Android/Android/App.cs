// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using View = Android.Views.View;

namespace Android.App;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string Theme { get; set; }
    public LaunchMode LaunchMode { get; set; }
    public bool MainLauncher { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class BroadcastReceiverAttribute : Attribute
{
    public bool Enabled { get; set; }
    public bool Exported { get; set; }
}

public class Application : Context
{
    public Application(IntPtr handle, JniHandleOwnership transfer)
    {
    }

    public static Context Context { get; internal set; }

    /// <summary>
    /// Context is set only when this base OnCreate runs, whereas Xamarin.Android gives
    /// Application.Context without that.
    /// </summary>
    public virtual void OnCreate() => Context = this;
}

public class Activity : Context
{
    public Intent Intent { get; set; }
    public View CurrentFocus { get; set; }

    protected virtual void OnCreate(Bundle savedInstanceState)
    {
    }

    protected virtual void OnNewIntent(Intent intent)
    {
    }

    public virtual bool DispatchTouchEvent(MotionEvent e) => true;

    /// <summary>
    /// No activity is launched; only the intent's Action is recorded, which is null for an intent
    /// built from a type.
    /// </summary>
    public void StartActivity(Intent intent)
    {
        AndroidHost.Opened.Add(intent.Action);
        AndroidHost.Print("activity started: " + intent.Action);
    }

    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
    {
    }

    internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);

    internal void NewIntent(Intent intent) => OnNewIntent(intent);
}

public enum NotificationImportance
{
    Default = 3,
    High = 4,
}

public class NotificationChannel(string id, string name, NotificationImportance importance)
{
    public string Id { get; } = id;
    public string Name { get; } = name;
    public NotificationImportance Importance { get; } = importance;
    public string Description { get; set; }
}

public sealed class Notification
{
    public int Id { get; internal set; }
    public string ChannelId { get; internal init; }
    public string Title { get; internal init; }
    public string Text { get; internal init; }
    public PendingIntent ContentIntent { get; internal init; }
    public bool AutoCancel { get; internal init; }

    public override string ToString() => $"notification {Id}: {Title}: {Text}";
}

public class NotificationManager
{
    public void CreateNotificationChannel(NotificationChannel channel)
    {
    }

    public void Notify(int id, Notification notification)
    {
        notification.Id = id;
        Cancel(id);
        AndroidHost.Notifications.Add(notification);
        AndroidHost.Print("shown " + notification);
    }

    public void Cancel(int id) => AndroidHost.Notifications.RemoveAll(n => n.Id == id);

    public void CancelAll() => AndroidHost.Notifications.Clear();

    /// <summary>
    /// Android reports whether the user blocked the app's notifications; this stub reads the
    /// granted POST_NOTIFICATIONS permission instead.
    /// </summary>
    public bool AreNotificationsEnabled() => AndroidHost.GrantedPermissions.Contains(Manifest.Permission.PostNotifications);
}

public enum AlarmType
{
    RtcWakeup,
    Rtc,
}

public class AlarmManager
{
    /// <summary>
    /// The alarm type is ignored, and an inexact Set is stored exactly like
    /// SetExactAndAllowWhileIdle.
    /// </summary>
    public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => AndroidHost.SetAlarm(triggerAtMillis, operation);

    public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => AndroidHost.SetAlarm(triggerAtMillis, operation);

    public void Cancel(PendingIntent operation) => AndroidHost.Alarms.RemoveAll(a => a.Operation.Matches(operation));
}

[Flags]
public enum PendingIntentFlags
{
    Immutable = 0x4000000,
    UpdateCurrent = 0x8000000,
}

public sealed class PendingIntent
{
    PendingIntent(Intent intent, int requestCode, bool broadcast)
    {
        Intent = intent;
        RequestCode = requestCode;
        IsBroadcast = broadcast;
    }

    public Intent Intent { get; }
    public int RequestCode { get; }
    public bool IsBroadcast { get; }

    public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(intent, requestCode, false);

    public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(intent, requestCode, true);

    public void Send() => AndroidHost.Deliver(this);

    internal bool Matches(PendingIntent other) =>
        other.IsBroadcast == IsBroadcast && other.RequestCode == RequestCode
        && other.Intent.Component == Intent.Component && other.Intent.Action == Intent.Action;
}
