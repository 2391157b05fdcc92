/*
 * Outcomes that geofencing operations report, from success to permission, connection or capacity
 * failures.
 */
namespace ValviRel.Mobile.Enums;

public enum GeoFenceStatus
{
    Unknown,
    Success,
    NotAvailable,
    TooManyGeoFences,
    TooManyPendingIntents,
    InvalidPermissions,
    GoogleApiClientNotConnected,
    NetworkUnavailable
}
