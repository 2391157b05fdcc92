// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.App;

public class NotificationManagerCompat
{
    readonly NotificationManager _manager = new();

    public static NotificationManagerCompat From(Context context) => new();

    public bool AreNotificationsEnabled() => _manager.AreNotificationsEnabled();

    public void Notify(int id, Notification notification) => _manager.Notify(id, notification);

    public void Cancel(int id) => _manager.Cancel(id);

    public void CancelAll() => _manager.CancelAll();
}

public class NotificationCompat
{
    public class Builder
    {
        readonly string _channelId;
        string _title, _text;
        PendingIntent _intent;
        bool _autoCancel;

        public Builder(Context context, string channelId) => _channelId = channelId;

        public Builder SetContentTitle(string title) => Set(() => _title = title);

        public Builder SetContentText(string text) => Set(() => _text = text);

        public Builder SetContentIntent(PendingIntent intent) => Set(() => _intent = intent);

        public Builder SetAutoCancel(bool autoCancel) => Set(() => _autoCancel = autoCancel);

        /// <summary>
        /// The icon is dropped; Android refuses to show a notification without a small icon.
        /// </summary>
        public Builder SetSmallIcon(int icon) => this;

        public Notification Build() => new() { ChannelId = _channelId, Title = _title, Text = _text, ContentIntent = _intent, AutoCancel = _autoCancel };

        Builder Set(Action set)
        {
            set();
            return this;
        }
    }
}

public class ActivityCompat
{
    /// <summary>
    /// No prompt appears: each result comes from the host's granted list, and the callback is
    /// queued on the host dispatcher.
    /// </summary>
    public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
    {
        AndroidHost.Print("permissions asked: " + string.Join(", ", permissions));
        var results = permissions.Select(p => AndroidHost.GrantedPermissions.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
        AndroidHost.Dispatcher.Dispatch(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
    }
}
