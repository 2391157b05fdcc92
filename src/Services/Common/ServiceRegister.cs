/*
 * Registers the app's services with MAUI's dependency container as an extension on MauiAppBuilder,
 * and returns the builder for chaining. All but two are singletons, so each is shared for the
 * app's lifetime. NotificationManagerService's alarm receiver resolves ILocalNotificationBehaviour
 * from this same container later. Alongside sits a string value-changed message type for the
 * toolkit messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using ValviRel.Behaviours.CalendarBehaviour;
using ValviRel.Mobile.Behaviours.EndShift;
using ValviRel.Mobile.Behaviours.LocalNotificationBehaviour;
using ValviRel.Mobile.Interfaces;
using ValviRel.Mobile.Platforms.Android.DependencyService;
using ValviRel.Mobile.Platforms.Android.SecureStorage;
using ValviRel.Mobile.Services;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.AzureService;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.BioAuth;
using ValviRel.Mobile.Services.Firebase;
using ValviRel.Mobile.Services.Hashing;
using ValviRel.Mobile.Services.LocalNotifications;
using ValviRel.Mobile.Services.LocationService;
using ValviRel.Mobile.Services.MediaService;
using ValviRel.Mobile.Services.Notification;
using ValviRel.Mobile.Services.SecureStorageService;
using ValviRel.Mobile.Services.Settings;
using ValviRel.Mobile.ViewModels;
using ValviRel.Mobile.Views.LogTime;
using ValviRel.Services.AppState;

namespace ValviRel.Services.Common
{
    public static class ServiceRegister
    {
        public static MauiAppBuilder RegisterServices(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<IAPIService, APIService>();
            // AppStateService is registered once as itself, and both interfaces below resolve
            // through it. IAppStateService and ISharedAppState therefore share one instance and
            // its state. Mapping each interface straight to the class would give two separate
            // instances.
            builder.Services.AddSingleton<AppStateService>();
            builder.Services.AddSingleton<IAppStateService>(s => s.GetRequiredService<AppStateService>());
            builder.Services.AddSingleton<ISharedAppState>(s => s.GetRequiredService<AppStateService>());
            builder.Services.AddSingleton<ICalendarBehaviour, CalendarBehaviour>();
            builder.Services.AddSingleton<IAlertService, AlertService>();
            builder.Services.AddSingleton<IPopupService, PopupService>();
            builder.Services.AddSingleton<ISecureStorageService, SecureStorageService>();
            builder.Services.AddSingleton<ISettingsService, SettingsService>();
            builder.Services.AddSingleton<IHashingService, HashingService>();
            builder.Services.AddSingleton<IBioAuthService, BioAuthService>();
            // These Android implementations are constructed by the container, which supplies their
            // constructor arguments, such as IAlertService for GeoLocatorService.
            builder.Services.AddSingleton<IDeviceIdentifierService, DeviceIdentifierService>();
            builder.Services.AddSingleton<INotificationService, LocalNotificationService>();
            builder.Services.AddSingleton<INotificationManagerService, NotificationManagerService>();
            builder.Services.AddSingleton<ILocalNotificationBehaviour, LocalNotificationBehaviour>();
            builder.Services.AddSingleton<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
            builder.Services.AddSingleton<IFirebaseCrashlyticsService, FirebaseCrashlyticsService>();
            builder.Services.AddSingleton<IGeoLocatorService, GeoLocatorService>();
            builder.Services.AddSingleton<IAzureStorageService, AzureStorageService>();
            builder.Services.AddSingleton<IPhotoUploadService, PhotoUploadService>();
            builder.Services.AddSingleton<IEndShiftBehaviour, EndShiftBehaviour>();
            // Transient, so each resolution gets a new, uncompleted TaskCompletionSource and one
            // feedback result cannot carry over to the next.
            builder.Services.AddTransient<TaskCompletionSource<FeedbackModalViewModel.FeedbackResult>>();
            // Transient, so each resolution builds a new ShiftOnSite.
            builder.Services.AddTransient<ShiftOnSite>();
            return builder;
        }
    }

    /// <summary>
    /// Carries a single string through CommunityToolkit's messenger as a ValueChangedMessage.
    /// </summary>
    public class MessageService(string value) : ValueChangedMessage<string>(value);
}
