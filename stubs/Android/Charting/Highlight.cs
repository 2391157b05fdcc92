// Stand-in for MPAndroidChart (not on this machine): only the members this app calls; it keeps what it is given.
namespace MikePhil.Charting.Highlight;

public class Highlight(float x, float y, int dataSetIndex)
{
    public float X { get; } = x;
    public float Y { get; } = y;
    public int DataSetIndex { get; } = dataSetIndex;
}
