/*
 * Android notification service that creates its notification channel when constructed and derives
 * the permission status from whether notifications are enabled for the app. Permission requests
 * show no prompt here and report success. Cancelling a notification uses only its integer id.
 * NotifyTimeInMilliseconds converts a time to milliseconds since the Unix epoch.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using AndroidX.Core.App;
using ValviRel.Mobile.Services.Notification;
using Microsoft.Maui.ApplicationModel;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

public class LocalNotificationService : INotificationService
{
    private static readonly string CHANNEL_ID = "ValviRel";
    private static readonly string CHANNEL_DESCRIPTION = "ValviRel";

    public LocalNotificationService()
    {
        CreateNotificationChannel();
    }

    #region Properties

    /// <summary>
    /// Reports only Granted or Disabled, never Denied.
    /// </summary>
    public PermissionStatus CurrentPermissionStatus
    {
        get
        {
            return NotificationManagerCompat.From(global::Android.App.Application.Context).AreNotificationsEnabled()
                ? PermissionStatus.Granted
                : PermissionStatus.Disabled;
        }
    }

    #endregion Properties

    #region Private Methods

    private void CreateNotificationChannel()
    {
        // Only required on API 26+
        if ((int)Build.VERSION.SdkInt < 26)
        {
            return;
        }

        // Android accepts creating a channel whose ID already exists, updating its name and
        // description instead of adding a duplicate, so running this on every construction is
        // harmless.
        NotificationChannel notificationChannel = new NotificationChannel(CHANNEL_ID, CHANNEL_DESCRIPTION, NotificationImportance.Default)
        {
            Description = CHANNEL_DESCRIPTION
        };

        NotificationManager notificationManager = (NotificationManager)global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.NotificationService);
        notificationManager.CreateNotificationChannel(notificationChannel);
    }

    #endregion Private Methods

    #region INotificationService

    public void RequestPermission()
    {
    }

    public Task<bool> RequestPermissionAsync()
    {
        return Task.FromResult(true);
    }

    /// <summary>
    /// The DateTime taken from the offset has an unspecified kind, so ConvertTimeToUtc treats it as
    /// local time and the offset itself is ignored. Subtracting the epoch gap then dividing ticks
    /// gives milliseconds; for example, one second after the epoch in UTC gives 1000.
    /// </summary>
    private long NotifyTimeInMilliseconds(DateTimeOffset notifyTime)
    {
        DateTime utcNotifyTime = TimeZoneInfo.ConvertTimeToUtc(notifyTime.DateTime);
        double epochDifSecs = (new DateTime(1970, 1, 1) - DateTime.MinValue).TotalSeconds;
        return utcNotifyTime.AddSeconds(-epochDifSecs).Ticks / TimeSpan.TicksPerMillisecond;
    }

    /// <summary>
    /// Only intId identifies the notification to cancel.
    /// </summary>
    public void CancelNotificiation(int intId, string id)
    {
        NotificationManagerCompat.From(global::Android.App.Application.Context).Cancel(intId);
    }

    public void OpenSettings()
    {
    }

    #endregion INotificationService
}
