// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Util;

public class DisplayMetrics
{
    public float Density { get; set; } = 2;
}

public enum ComplexUnitType
{
    Px,
    Dip,
}

public static class TypedValue
{
    public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
        unit == ComplexUnitType.Px ? value : value * metrics.Density;
}
