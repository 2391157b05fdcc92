/*
 * Builds storage paths under the app data directory each time a property is read. CacheDir and
 * AppStateCacheDir give the same folder, and ShiftPhotoCachePath is a subfolder of it.
 */
namespace ValviRel.Mobile.Constants
{
    public static class FileConstants
    {

        public static string CacheDir => Path.Combine(FileSystem.AppDataDirectory, "Cache4/");

        public static string ShiftPhotoCachePath => Path.Combine(FileSystem.AppDataDirectory, "Cache4/ShiftPhotos/");


        public static string AppStateCacheDir => Path.Combine(FileSystem.AppDataDirectory, "Cache4/");

        public static string NotificationIdStore => Path.Combine(FileSystem.AppDataDirectory, "NotificationIdStore4");

        public static string GeoFenceRegionIdStore => Path.Combine(FileSystem.AppDataDirectory, "GeoFenceRegionIdStore4");



    }
}
