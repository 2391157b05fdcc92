/*
 * Checks notification and location permissions and, for any not granted, requests it or points to
 * the settings. The notification service injected at construction can be replaced by the one
 * passed to EnsurePermissionsAsync, and PermissionPage uses whichever was set last.
 * LocationOnboardingPage explains the need with an alert before requesting location access, while
 * PermissionPage only offers the system settings pages.
 */
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.LocationService;
using ValviRel.Mobile.Services.Notification;
using ValviRel.Mobile.ViewModels.Base;

namespace ValviRel.Mobile.ViewModels
{
    /// <summary>
    /// Asks for notification and location permission on the first launch, and on later launches
    /// offers the settings when either has been denied.
    /// </summary>
    public class OnboardingPermissionViewModel : BaseViewModel
    {
        readonly IGeoLocatorService _geoLocatorService;
        /// <summary>
        /// Not readonly because EnsurePermissionsAsync replaces it.
        /// </summary>
        INotificationService _notificationService;

        public OnboardingPermissionViewModel(IGeoLocatorService geoLocatorService, INotificationService notificationService)
        {
            _geoLocatorService = geoLocatorService;
            _notificationService = notificationService;
        }

        public async Task EnsurePermissionsAsync(INotificationService notificationService)
        {
            _notificationService = notificationService;
            if (notificationService.CurrentPermissionStatus != PermissionStatus.Granted)
                await notificationService.RequestPermissionAsync();
        }

        public async Task LocationOnboardingPage()
        {
            if (await _geoLocatorService.CurrentPermissionStatus() == PermissionStatus.Granted)
                return;

            await _alertService.ShowAlertAsync(CoreStringResources.Location_Permission_Denied_AlertTitle,
                CoreStringResources.Location_Permission_Denied_AlertMessage, CoreStringResources.Alert_Button_OK);
            // The alert is awaited first, so the system request appears only after it is
            // dismissed.
            await _geoLocatorService.RequestPermissionAsync();
        }

        public async Task PermissionPage()
        {
            // Each settings alert appears only when that permission is missing, and settings open
            // only when the user picks the settings button; location is checked before
            // notifications.
            if (await _geoLocatorService.CurrentPermissionStatus() != PermissionStatus.Granted
                && await _alertService.ShowAlertAsync(CoreStringResources.Location_Permission_Denied_AlertTitle, CoreStringResources.Location_Permission_Denied_AlertMessage,
                    CoreStringResources.Location_Permission_Denied_Alert_SettingsButton, CoreStringResources.Alert_Button_Cancel))
                _geoLocatorService.GoToLocationSettings();

            if (_notificationService.CurrentPermissionStatus != PermissionStatus.Granted
                && await _alertService.ShowAlertAsync(CoreStringResources.PushNotifications_Disabled_AlertTitle, CoreStringResources.PushNotifications_Disabled_AlertMessage,
                    CoreStringResources.PushNotifications_Disabled_Settings_Button, CoreStringResources.Alert_Button_Cancel))
                _notificationService.OpenSettings();
        }
    }
}
