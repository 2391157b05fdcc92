/*
 * Holds fixed feature switches, with geofencing off and biometric authentication on, plus string
 * keys for the cached email, the debug password and the biometric request flags.
 */
namespace ValviRel.Mobile.Constants
{
    public static class CoreSettingConstants
    {
        public static readonly bool AllowGeoFencing = false;


        public static readonly bool AllowBioAuth = true;

        public static readonly string CachedEmailKey = "CachedEmailKey";

        public static readonly string CachedDebugPasswordKey = "CachedDebugPasswordKey";


        public static readonly string BioAuthEnabledRequestedKey = "BioAuthEnabledRequestedKey";

        public static readonly string BioAuthRequestDeniedKey = "BioAuthRequestDeniedKey";

    }
}
