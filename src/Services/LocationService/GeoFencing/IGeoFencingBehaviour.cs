/*
 * Handles geofence region entry and exit with the user's position, adds regions and cleans up
 * monitored ones.
 */
using ValviRel.Mobile.Models.Common;
using System.Threading.Tasks;

namespace ValviRel.Mobile.Services.LocationService.GeoFencing;
public interface IGeoFencingBehaviour
{
    Task HandleRegionExitAsync(string regionId, GeoPosition userLocation);
    Task HandleRegionEnterAsync(string regionId, GeoPosition userLocation);
    void CleanupRegions();
    Task AddRegionAsync(GeoFencingRegion region);
}
