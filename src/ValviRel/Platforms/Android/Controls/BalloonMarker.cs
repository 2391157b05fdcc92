/*
 * Provides a popup marker for the native chart that inflates the marker layout, shows the touched
 * entry's Y value through an optional formatter, and places itself centred above the touched
 * point. The renderer creates it and hands it the chart view's marker function.
 */
using System;
using Android.Content;
using Android.Widget;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Util;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace ValviRel.Platforms.Android.Controls
{
    public class BalloonMarker : MarkerView
    {
        private TextView _textView;

        public Func<double, string> GetMarkerTextFunc { get; set; }

        public BalloonMarker(Context context) : base(context, Resource.Layout.SummaryBarChartMarkerView)
        {
            _textView = (TextView)FindViewById(Resource.Id.MarkerTextView);
        }

        public override void RefreshContent(MikePhil.Charting.Data.Entry e, Highlight highlight)
        {
            var val = e.GetY();
            // Falls back to the raw float's ToString when no function is set or when the function
            // returns null.
            _textView.Text = GetMarkerTextFunc?.Invoke(val) ?? val.ToString();
            // The base call comes after the text is set, so the view is measured and laid out with
            // the new content.
            base.RefreshContent(e, highlight);
        }

        public override MPPointF GetOffsetForDrawingAtPoint(float posX, float posY)
        {
            // Shifting left by half the width and up by the full height puts the marker's bottom
            // centre on the point; a 100×40 view gets offset (-50, -40).
            return new MPPointF(-(Width / 2), -Height);
        }
    }
}
