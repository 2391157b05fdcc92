/*
 * Adapts a .NET delegate to the charting library's IAxisValueFormatter, so that axis values are
 * labelled with text supplied by the caller; the constructor rejects a null delegate.
 */
using System;
using Java.Lang;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;

namespace ValviRel.Platforms.Android.Controls
{
    [Obsolete]
    public class AxisFormatter : Java.Lang.Object, IAxisValueFormatter
    {
        private readonly Func<double, string> _getLabelFunc;

        public AxisFormatter(Func<double, string> getLabelFunc)
        {
            _getLabelFunc = getLabelFunc ?? throw new ArgumentNullException(nameof(getLabelFunc));
        }

        public string GetFormattedValue(float value, AxisBase axis)
        {
            // The float axis value is widened to double before it reaches the delegate.
            return _getLabelFunc(value);
        }
    }
}
