/*
 * Adapts a chart axis label formatter so that each axis value is turned into text by the function
 * passed to the constructor.
 */
using System;
using MikePhil.Charting.Formatter;

namespace ValviRel.Platforms.Android.CustomRenderers
{
    class ValviRelAxisFormatter : ValueFormatter
    {
        Func<double, string> _formattedValueFunc { get; set; }

        public ValviRelAxisFormatter(Func<double, string> formattedValueFunc)
        {
            _formattedValueFunc = formattedValueFunc;
        }
        public override string GetFormattedValue(float value)
        {
            return _formattedValueFunc.Invoke(value);
        }
    }
}
