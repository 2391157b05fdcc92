/*
 * Supplies device location on Android and confirms that the user is at a site. AquireLocationAsync
 * gets a fix through MAUI Geolocation and caches it in LastKnownPosition. ConfirmLocation reuses
 * that cache while it is fresh and checks the distance to the site. Otherwise it loops on an alert
 * offering a photo, another try or cancel. Permission is judged by fine location alone, and the
 * settings and permission prompts go through MainActivity.Instance.
 */
using Acr.UserDialogs;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using ValviRel.Mobile.Constants;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.LocationService;

namespace ValviRel.Mobile.Platforms.Android.DependencyService;

/// <summary>
/// The device's location through Android's location services. A position outside the site's radius
/// can be backed by a photo taken as evidence.
/// </summary>
public class GeoLocatorService : IGeoLocatorService
{
    private readonly IAlertService _alertService;

    public GeoLocatorService(IAlertService alertService)
    {
        _alertService = alertService;
    }

    private static Context Context => global::Android.App.Application.Context;

    public bool IsSupported => Context.GetSystemService(Context.LocationService) is LocationManager;

    /// <summary>
    /// Only the GPS provider counts, so a device with only network location reports false.
    /// </summary>
    public bool IsEnabled => (Context.GetSystemService(Context.LocationService) as LocationManager)?.IsProviderEnabled(LocationManager.GpsProvider) == true;

    public GeoPosition? LastKnownPosition { get; private set; }

    /// <summary>
    /// Only fine location is checked, and anything but granted maps to Denied.
    /// </summary>
    public Task<PermissionStatus> CurrentPermissionStatus()
        => Task.FromResult(ContextCompat.CheckSelfPermission(Context, global::Android.Manifest.Permission.AccessFineLocation) == Permission.Granted
            ? PermissionStatus.Granted
            : PermissionStatus.Denied);

    /// <summary>
    /// Asks for fine and coarse location together with request code 0. The returned value is the
    /// status read again right after the request is issued.
    /// </summary>
    public async Task<bool> RequestPermissionAsync()
    {
        if (await CurrentPermissionStatus() != PermissionStatus.Granted)
            ActivityCompat.RequestPermissions(MainActivity.Instance, new[] { global::Android.Manifest.Permission.AccessFineLocation, global::Android.Manifest.Permission.AccessCoarseLocation }, 0);
        return await CurrentPermissionStatus() == PermissionStatus.Granted;
    }

    public async Task<GeoPosition?> AquireLocationAsync(double accuracyInMeters, TimeSpan timeout)
    {
        try
        {
            // Asking for RequiredGPSAccuracy or tighter requests Best accuracy, and any looser
            // figure requests Medium. The meters value itself is not passed on.
            var accuracy = accuracyInMeters <= BehaviourConstants.RequiredGPSAccuracy ? GeolocationAccuracy.Best : GeolocationAccuracy.Medium;
            var location = await Geolocation.Default.GetLocationAsync(new GeolocationRequest(accuracy, timeout));
            // A null fix, or any exception below, yields null and leaves LastKnownPosition as it
            // was. A real fix replaces it.
            if (location == null)
                return null;
            return LastKnownPosition = new GeoPosition(location.Latitude, location.Longitude) { Accuracy = location.Accuracy, Time = location.Timestamp };
        }
        catch (Exception)
        {
            return null;
        }
    }

    public void GoToLocationSettings()
        => MainActivity.Instance.StartActivity(new Intent(global::Android.Provider.Settings.ActionLocationSourceSettings));

    /// <summary>
    /// The position when it is inside the site's radius; otherwise, at the user's choice, a photo
    /// taken as evidence, another try, or a failed result.
    /// </summary>
    public async Task<ConfirmLocationResult?> ConfirmLocation(GeoPosition siteLoc, double siteRadius, bool isEndShift, bool isSecurityUser)
    {
        while (true)
        {
            GeoPosition position = LastKnownPosition;
            // A cached position is reused only while it is younger than GPSPositionValidityPeriod.
            // Otherwise a new fix is taken under a loading dialog, with that same period as its
            // timeout.
            if (position == null || DateTimeOffset.Now - position.Time > BehaviourConstants.GPSPositionValidityPeriod)
            {
                using (UserDialogs.Instance.Loading(CoreStringResources.Loading_AquiringGPS))
                    position = await AquireLocationAsync(BehaviourConstants.RequiredGPSAccuracy, BehaviourConstants.GPSPositionValidityPeriod);
            }

            // With no site location, any fix is accepted. Otherwise the fix must lie within
            // siteRadius of the site. For example, a fix at distance 120 with siteRadius 100 fails
            // here and the user is prompted.
            if (position != null && (siteLoc == null || position.DistanceTo(siteLoc) <= siteRadius))
                return new ConfirmLocationResult(position);

            // The chosen button's text is returned, so the branches below compare it with the same
            // resource strings that labelled the buttons.
            var choice = await _alertService.ShowAlertAsync(CoreStringResources.Location_Take_Photo_AlertTitle, CoreStringResources.Location_Take_Photo_AlertMessage,
                CoreStringResources.Location_Take_Photo_Alert_TakePhotoButton, CoreStringResources.Location_Take_Photo_Alert_TryAgainButton, CoreStringResources.Alert_Button_Cancel);

            if (choice == CoreStringResources.Location_Take_Photo_Alert_TakePhotoButton)
            {
                FileResult photo;
                try
                {
                    photo = await MediaPicker.Default.CapturePhotoAsync();
                }
                catch (Exception ex)
                {
                    // A denied permission or a failed camera: tell the user rather than crash.
                    await _alertService.ShowAlertAsync("", ex.Message, CoreStringResources.Alert_Button_OK);
                    return new ConfirmLocationResult();
                }
                // Cancelling the camera gives a null photo, which ends with an empty result rather
                // than another pass.
                if (photo == null)
                    return new ConfirmLocationResult();
                return new ConfirmLocationResult(await File.ReadAllBytesAsync(photo.FullPath));
            }

            // Cancel, or any choice other than the two named buttons, ends with an empty result.
            if (choice != CoreStringResources.Location_Take_Photo_Alert_TryAgainButton)
                return new ConfirmLocationResult();

            // Clearing the cache forces a fresh fix on the next pass, even if the last one is
            // still within the validity period.
            LastKnownPosition = null;
        }
    }
}
