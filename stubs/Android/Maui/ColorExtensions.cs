// Stand-in for the Android host (not on this machine): only the members this app calls.
using Microsoft.Maui.Controls.Compatibility.Platform.Android;

namespace Microsoft.Maui.Platform;

public static class AndroidColorExtensions
{
    public static Android.Graphics.Color ToPlatform(this Color color) => color.ToAndroid();
}
