// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Provider;

public static class MediaStore
{
    public static class IMediaColumns
    {
        public const string DisplayName = "_display_name";
        public const string IsPending = "is_pending";
        public const string MimeType = "mime_type";
        public const string RelativePath = "relative_path";
    }

    public static class Images
    {
        public static class Media
        {
            public static Net.Uri ExternalContentUri { get; } = Net.Uri.Parse("content://media/external/images/media");
        }
    }
}

public static class Settings
{
    public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

    public static class Secure
    {
        public const string AndroidId = "android_id";

        /// <summary>
        /// Unlike Android, this gives one fixed id and null for every other setting.
        /// </summary>
        public static string GetString(Content.ContentResolver resolver, string name) => name == AndroidId ? "5f3a9c2e7b1d4086" : null;
    }
}
