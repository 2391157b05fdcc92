// Stand-in for the Android host (not on this machine): only the members this app calls.
using Android.Util;

namespace Android.Content.Res;

public class Resources
{
    public DisplayMetrics DisplayMetrics { get; } = new();
}

public class ColorStateList
{
    public Graphics.Color DefaultColor { get; private init; }

    public static ColorStateList ValueOf(Graphics.Color color) => new() { DefaultColor = color };
}
