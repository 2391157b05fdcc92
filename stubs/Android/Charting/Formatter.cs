// Stand-in for MPAndroidChart (not on this machine): only the members this app calls; it keeps what it is given.
using MikePhil.Charting.Components;

namespace MikePhil.Charting.Formatter;

public abstract class ValueFormatter
{
    public virtual string GetFormattedValue(float value) => value.ToString();
}

public interface IAxisValueFormatter
{
    string GetFormattedValue(float value, AxisBase axis);
}
