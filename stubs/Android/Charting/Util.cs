// Stand-in for MPAndroidChart (not on this machine): only the members this app calls; it keeps what it is given.
namespace MikePhil.Charting.Util;

public class MPPointF(float x, float y)
{
    public float X { get; } = x;
    public float Y { get; } = y;
}
