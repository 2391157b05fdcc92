// Stand-in for MPAndroidChart (not on this machine): only the members this app calls; it keeps what it is given.
using Android.Content;
using Android.Views;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;

namespace MikePhil.Charting.Charts;

public class BarChart(Context context) : ViewGroup(context)
{
    readonly YAxis _left = new(), _right = new();

    public bool DoubleTapToZoomEnabled { get; set; }
    public bool ScaleEnabled { get; private set; } = true;
    public bool PinchZoom { get; private set; }
    public bool DrawGridBackground { get; private set; } = true;
    public bool DrawMarkers { get; private set; }
    public XAxis XAxis { get; } = new();
    public Description Description { get; } = new();
    public MarkerView Marker { get; set; }
    public BarData Data { get; set; }
    public float VisibleXRangeMinimum { get; private set; }
    public float VisibleXRangeMaximum { get; private set; }
    public (float FromX, float GroupSpace, float BarSpace) Grouping { get; private set; }

    public YAxis GetAxis(YAxis.AxisDependency axis) => axis == YAxis.AxisDependency.Left ? _left : _right;

    public void SetScaleEnabled(bool enabled) => ScaleEnabled = enabled;

    public void SetPinchZoom(bool enabled) => PinchZoom = enabled;

    public void SetDrawGridBackground(bool enabled) => DrawGridBackground = enabled;

    public void SetDrawMarkers(bool enabled) => DrawMarkers = enabled;

    public void SetVisibleXRangeMinimum(float range) => VisibleXRangeMinimum = range;

    public void SetVisibleXRangeMaximum(float range) => VisibleXRangeMaximum = range;

    /// <summary>
    /// Only the arguments are kept; entries' X values are not moved as the library's grouping does.
    /// </summary>
    public void GroupBars(float fromX, float groupSpace, float barSpace) => Grouping = (fromX, groupSpace, barSpace);

    public void Clear() => Data = null;

    /// <summary>
    /// Unlike the library, nothing is recomputed or redrawn.
    /// </summary>
    public void NotifyDataSetChanged()
    {
    }

    public override string ToString() => Data == null ? "chart: no data" : "chart: " + string.Join("; ", Data.DataSets.Select(s =>
        s.Label + " " + string.Join(" ", s.Values.Select(e => $"{XAxis.ValueFormatter?.GetFormattedValue(e.X) ?? e.X.ToString()}={e.Y}"))));
}
