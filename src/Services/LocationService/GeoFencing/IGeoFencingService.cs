/*
 * Platform geofencing: request location permission, check availability, and add, remove or list
 * monitored regions. Each operation comes in sync and async forms, for one region or for many. Add
 * and remove calls report their outcome as a GeoFenceStatus, such as TooManyGeoFences or
 * InvalidPermissions, and CanGetMonitoredRegions says whether listing is supported.
 */
using ValviRel.Mobile.Enums;
using ValviRel.Mobile.Models.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValviRel.Mobile.Services.LocationService.GeoFencing;

public interface IGeoFencingService
{
    void GetUserLocationPermission();
    bool IsAvailable();

    GeoFenceStatus AddRegion(GeoFencingRegion region);
    Task<GeoFenceStatus> AddRegionAsync(GeoFencingRegion region);
    GeoFenceStatus AddRegions(IEnumerable<GeoFencingRegion> regions);
    Task<GeoFenceStatus> AddRegionsAsync(IEnumerable<GeoFencingRegion> regions);

    GeoFenceStatus RemoveRegion(string identifier);
    Task<GeoFenceStatus> RemoveRegionAsync(string identifier);
    GeoFenceStatus RemoveRegions(IEnumerable<string> regionIds);
    Task<GeoFenceStatus> RemoveRegionsAsync(IEnumerable<string> regionIds);

    bool CanGetMonitoredRegions { get; }
    IEnumerable<GeoFencingRegion> GetMonitoredRegions();
    Task<IEnumerable<GeoFencingRegion>> GetMonitoredRegionsAsync();
}
