// Stand-in for MPAndroidChart (not on this machine): only the members this app calls; it keeps what it is given.
using Color = Android.Graphics.Color;

namespace MikePhil.Charting.Data;

public class Entry(float x, float y)
{
    public float X { get; } = x;
    public float Y { get; } = y;

    public float GetY() => Y;
}

public class BarEntry(float x, float y) : Entry(x, y)
{
}

public class BarDataSet(IList<BarEntry> values, string label)
{
    public IList<BarEntry> Values { get; } = values;
    public string Label { get; } = label;
    public Color Color { get; set; }
}

public class BarData
{
    public List<BarDataSet> DataSets { get; } = new();
    public float BarWidth { get; set; }
    public bool DrawValues { get; private set; } = true;

    public void AddDataSet(BarDataSet set) => DataSets.Add(set);

    public void SetDrawValues(bool enabled) => DrawValues = enabled;
}
