// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android.Content.Res;
using Android.Widget;

namespace AndroidX.Core.Widget;

public class ImageViewCompat
{
    public static void SetImageTintList(ImageView view, ColorStateList tint) => view.ImageTintList = tint;
}
