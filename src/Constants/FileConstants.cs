namespace ValviRel.Mobile.Constants
{
    public static class FileConstants
    {

        public static readonly string CacheDir = "Cache4/";

        public static readonly string ShiftPhotoCachePath = "Cache4/ShiftPhotos/";


        /// <summary>
        /// Same folder as CacheDir, and ShiftPhotoCachePath also sits inside it.
        /// </summary>
        public static readonly string AppStateCacheDir = "Cache4/";

        public static readonly string NotificationIdStore = "NotificationIdStore4";

        public static readonly string GeoFenceRegionIdStore = "GeoFenceRegionIdStore4";



    }
}
