using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Newtonsoft.Json;
using ValviRel.Mobile.Behaviours.LocalNotificationBehaviour;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Services.LocalNotifications;
using ValviRel.Mobile.Services.Notification;
using ValviRel.Mobile.Services.Settings;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

/// <summary>
/// Shows a reminder now, or sets an alarm for its time; the alarm's broadcast (AlarmHandler) has the
/// reminder checked again before it is shown. A tapped reminder reopens MainActivity with its title
/// and message.
/// </summary>
public class NotificationManagerService : INotificationManagerService
{
    public const string TitleKey = "title";
    public const string MessageKey = "message";
    public const string IdKey = "id";
    public const string IntIdKey = "intId";

    // The channel LocalNotificationService creates.
    private static readonly string CHANNEL_ID = "ValviRel";

    private readonly ISettingsService _settingsService;
    private readonly List<PendingIntent> _alarms = new();
    private int _messageId;

    public event EventHandler NotificationReceived;

    public NotificationManagerService(ISettingsService settingsService)
    {
        _settingsService = settingsService;
    }

    private static Context AppContext => global::Android.App.Application.Context;

    private static AlarmManager Alarms => (AlarmManager)AppContext.GetSystemService(Context.AlarmService);

    public PermissionStatus CurrentPermissionStatus =>
        NotificationManagerCompat.From(AppContext).AreNotificationsEnabled() ? PermissionStatus.Granted : PermissionStatus.Disabled;

    public void SendNotification(string title, string message, DateTime? notifyTime = null)
    {
        if (notifyTime == null)
        {
            Show(title, message);
            return;
        }

        // A reminder is sent right after it was given the last notification id and put in the
        // lookup saved to the NotificationIdStore: the alarm carries both ids for its check.
        var intId = _settingsService.GetValueOrDefault(SettingConstants.LastNotificationIdKey, NotificationConstants.StartId);
        var lookup = File.Exists(FileConstants.NotificationIdStore)
            ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FileConstants.NotificationIdStore))
            : null;
        var intent = new Intent(AppContext, typeof(AlarmHandler)).PutExtra(TitleKey, title).PutExtra(MessageKey, message)
            .PutExtra(IntIdKey, intId.ToString()).PutExtra(IdKey, lookup?.FirstOrDefault(p => p.Value == intId).Key ?? string.Empty);
        var alarm = PendingIntent.GetBroadcast(AppContext, intId, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        _alarms.Add(alarm);
        Alarms.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, new DateTimeOffset(notifyTime.Value).ToUnixTimeMilliseconds(), alarm);
    }

    public void ReceiveNotification(string title, string message)
    {
        NotificationReceived?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Cancels the reminders still waiting for their time; those already shown stay.
    /// </summary>
    public void CancelAllNotifictions()
    {
        _alarms.ForEach(Alarms.Cancel);
        _alarms.Clear();
    }

    /// <summary>
    /// Cancels the waiting reminder that was given this notification id.
    /// </summary>
    public void CancelNotification(int id)
    {
        Alarms.Cancel(PendingIntent.GetBroadcast(AppContext, id, new Intent(AppContext, typeof(AlarmHandler)), PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable));
    }

    private void Show(string title, string message)
    {
        var intent = new Intent(AppContext, typeof(MainActivity)).PutExtra(TitleKey, title).PutExtra(MessageKey, message);
        var id = _messageId++;
        var notification = new NotificationCompat.Builder(AppContext, CHANNEL_ID)
            .SetContentIntent(PendingIntent.GetActivity(AppContext, id, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable))
            .SetContentTitle(title)
            .SetContentText(message)
            .SetAutoCancel(true)
            .SetSmallIcon(Resource.Mipmap.appicon)
            .Build();
        NotificationManagerCompat.From(AppContext).Notify(id, notification);
    }
}

/// <summary>
/// A reminder's alarm: the reminder is shown only if it is still relevant.
/// </summary>
[BroadcastReceiver(Enabled = true, Exported = false)]
public class AlarmHandler : BroadcastReceiver
{
    public override void OnReceive(Context context, Intent intent)
    {
        var bundle = new LocalNotificationBundle(intent.GetStringExtra(NotificationManagerService.TitleKey), intent.GetStringExtra(NotificationManagerService.MessageKey),
            int.Parse(intent.GetStringExtra(NotificationManagerService.IntIdKey)), intent.GetStringExtra(NotificationManagerService.IdKey));
        _ = IPlatformApplication.Current.Services.GetService<ILocalNotificationBehaviour>().FireIfStillRelevantAsync(bundle);
    }
}
