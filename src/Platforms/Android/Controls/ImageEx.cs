/*
 * Static helpers that tint an Android ImageView with a MAUI colour, or remove that tint.
 */
using Android.Graphics;
using Android.Widget;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;

namespace ValviRel.Mobile.Platforms.Android.Controls;

static class ImageEx
{
    public static void ApplyColor(ImageView imageView, Microsoft.Maui.Graphics.Color color)
    {
        // SrcIn keeps the image's alpha shape and replaces its colours with the given one, so a
        // tinted icon becomes a solid silhouette.
        imageView.SetColorFilter(new PorterDuffColorFilter(color.ToPlatform(), PorterDuff.Mode.SrcIn ?? throw new System.NullReferenceException()));   
    }

    public static void ClearColor(ImageView imageView)
    {
        imageView.ClearColorFilter();
    }
}
