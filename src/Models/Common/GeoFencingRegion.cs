namespace ValviRel.Mobile.Models.Common;

/// <summary>
/// A region watched by geofencing. Geofencing is switched off (CoreSettingConstants.AllowGeoFencing).
/// </summary>
public class GeoFencingRegion
{
}
