/*
 * Device location: support, enabled and permission checks, getting a position within an accuracy
 * and a timeout, the last known position, and a shortcut to the settings.
 */
using ValviRel.Mobile.Models.Common;

namespace ValviRel.Mobile.Services.LocationService;
public interface IGeoLocatorService
{
    bool IsSupported { get; }
    bool IsEnabled { get; }
    Task<PermissionStatus> CurrentPermissionStatus();
    Task<bool> RequestPermissionAsync();
    Task<GeoPosition?> AquireLocationAsync(double accuracyInMeters, TimeSpan timeout);
    GeoPosition? LastKnownPosition { get; }
    void GoToLocationSettings();

    /// <summary>
    /// The result can be null. EndShiftBehaviour reads its Location and Image, and either of them
    /// may be null.
    /// </summary>
    Task<ConfirmLocationResult?> ConfirmLocation(GeoPosition siteLoc, double siteRadius, bool isEndShift, bool isSecurityUser);
}
