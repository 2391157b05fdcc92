// Stand-in for MPAndroidChart (not on this machine): only the members this app calls; it keeps what it is given.
using Android.Content;
using Android.Views;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Util;
using Color = Android.Graphics.Color;
using Entry = MikePhil.Charting.Data.Entry;

namespace MikePhil.Charting.Components;

public class AxisBase
{
    public bool Enabled { get; set; } = true;
    public bool DrawLabels { get; private set; } = true;
    public bool CenterAxisLabels { get; private set; }
    public ValueFormatter ValueFormatter { get; set; }
    public float AxisMinimum { get; set; }
    public float Granularity { get; set; }
    public bool GranularityEnabled { get; set; }
    public int LabelCount { get; set; }
    public List<LimitLine> LimitLines { get; } = new();

    public void SetDrawLabels(bool enabled) => DrawLabels = enabled;

    public void SetCenterAxisLabels(bool enabled) => CenterAxisLabels = enabled;

    public void AddLimitLine(LimitLine line) => LimitLines.Add(line);

    public void RemoveAllLimitLines() => LimitLines.Clear();
}

public class XAxis : AxisBase
{
    public XAxisPosition Position { get; set; }

    public enum XAxisPosition
    {
        Top,
        Bottom,
    }
}

public class YAxis : AxisBase
{
    public enum AxisDependency
    {
        Left,
        Right,
    }
}

public class LimitLine(float limit, string label)
{
    public float Limit { get; } = limit;
    public string Label { get; } = label;
    public Color LineColor { get; set; }
    public float LineWidth { get; set; }
    public Color TextColor { get; set; }
}

public class Description
{
    public string Text { get; set; }
}

public class MarkerView : ViewGroup
{
    public MarkerView(Context context, int layoutResource) : base(context) => LayoutInflater.From(context).Inflate(layoutResource, this);

    /// <summary>
    /// This base does no measuring or layout of the marker, as the library's does.
    /// </summary>
    public virtual void RefreshContent(Entry e, Highlight.Highlight highlight)
    {
    }

    /// <summary>
    /// Always zero, where the library starts from the marker's offset and shifts it to keep the
    /// marker inside the chart.
    /// </summary>
    public virtual MPPointF GetOffsetForDrawingAtPoint(float posX, float posY) => new(0, 0);
}
