/*
 * Mirrors the MAUI BarChart onto a native Android bar chart. OnElementChanged builds the native
 * chart once, copying the element's formatters, granularities and marker function, and then loads
 * the data. After that, only ItemsSource changes reach the native side, through TrySetData.
 * TrySetData turns bar k of every group into dataset k, adds a limit line for each highlighted
 * group, then sizes and groups the bars and fixes the visible X range. Later changes to the
 * formatting delegates or granularities are not picked up.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Runtime;
using ValviRel.Controls;
using ValviRel.Extensions;
using ValviRel.Mobile.Resources;
using ValviRel.Platforms.Android.Controls;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Graphics;

namespace ValviRel.Platforms.Android.CustomRenderers
{
    [Obsolete]
    public class BarChartRenderer : Microsoft.Maui.Controls.Compatibility.Platform.Android.ViewRenderer<BarChart, MikePhil.Charting.Charts.BarChart>
    {
        public BarChartRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BarChart> e)
        {
            base.OnElementChanged(e);

            // The native chart is built only once; later element changes reuse the existing
            // control.
            if (Control == null)
            {
                var chart = new MikePhil.Charting.Charts.BarChart(Context)
                {
                    DoubleTapToZoomEnabled = false
                };

                // Scaling and pinch zoom are off so that the visible X range set in TrySetData
                // stays fixed.
                chart.SetScaleEnabled(false);
                chart.SetPinchZoom(false);

                var yAxis = chart.GetAxis(YAxis.AxisDependency.Left);
                yAxis.SetDrawLabels(true);
                yAxis.ValueFormatter = new ValviRelAxisFormatter(e.NewElement.GetYAxisLabelFunc);
                yAxis.AxisMinimum = 0;
                yAxis.Granularity = e.NewElement.YGranularity ?? 0;
                yAxis.GranularityEnabled = e.NewElement.YGranularity.HasValue;

                chart.XAxis.Position = XAxis.XAxisPosition.Bottom;
                chart.XAxis.ValueFormatter = new ValviRelAxisFormatter(e.NewElement.GetXAxisLabelFunc);
                chart.XAxis.Granularity = e.NewElement.XGranularity ?? 0;
                chart.XAxis.GranularityEnabled = e.NewElement.XGranularity.HasValue;
                chart.SetDrawGridBackground(false);

                chart.Description.Text = string.Empty;
                chart.SetDrawMarkers(true);
                chart.Marker = new BalloonMarker(Context) { GetMarkerTextFunc = e.NewElement.GetMarkerTextFunc };

                SetNativeControl(chart);

                // ItemsSource may already be bound before the native control exists, so data is
                // loaded right after creation; TrySetData returns early while Control is null.
                TrySetData();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(BarChart.ItemsSource))
            {
                TrySetData();
            }
        }

        private void TrySetData()
        {
            if (Control == null || Element.ItemsSource == null)
            {
                return;
            }

            var data = new BarData();
            List<BarEntry>[] dataSetLists = null;
            // Old limit lines are cleared so that highlights from earlier data do not pile up.
            Control.XAxis.RemoveAllLimitLines();
            var legend = new Dictionary<int, string>();

            // Convert
            foreach (var item in Element.ItemsSource.Cast<BarChart.IGroupedBarChartItem>())
            {
                // The dataset count comes from the first group's bar count, so later groups must
                // not have more bars than the first, or the index overflows the array.
                dataSetLists = dataSetLists ?? new List<BarEntry>[item.Items.Count()];

                int setIndex = 0;
                foreach (var bar in item.Items)
                {
                    dataSetLists[setIndex] = dataSetLists[setIndex] ?? new List<BarEntry>();
                    // Each index keeps the label of the last group seen, and that label becomes
                    // the dataset's legend text.
                    legend[setIndex] = bar.Label;

                    var barEntry = new BarEntry(
                        (float)bar.X,
                        (float)bar.Y);

                    dataSetLists[setIndex++].Add(barEntry);
                }

                // Highlight
                if (item.Highlight)
                {
                    // Requires an application resource with this key that is a Color; a missing
                    // key or a wrong type throws.
                    var color = ((Color)Microsoft.Maui.Controls.Application.Current.Resources["ZalvaraPurple"]).ToAndroid();
                    // The line is placed half a unit past the group's smallest bar X; a group at X
                    // = -2 gets its line at -1.5.
                    var limitLine = new LimitLine((float)item.Items.Min(i => i.X) + 0.5f, item.HighlightText);
                    limitLine.LineColor = color;
                    limitLine.LineWidth = 5;
                    limitLine.TextColor = color;
                    Control.XAxis.AddLimitLine(limitLine);
                }
            }

            // With no groups at all, the chart is emptied rather than given an empty BarData.
            if (dataSetLists == null)
            {
                Control.Clear();
                Control.NotifyDataSetChanged();
                return;
            }

            // Create dataset from our list of entries
            for (int i = 0; i < dataSetLists.Length; i++)
            {
                var dataSet = new BarDataSet(dataSetLists[i], legend[i]);
                // Needs DataSetColours to have at least as many entries as there are datasets.
                dataSet.Color = Element.DataSetColours[i].ToAndroid();
                data.AddDataSet(dataSet);
            }

            // Data must be assigned before GroupBars, which lays out the chart's current data.
            Control.Data = data;

            // Graph style
            var groupSpace = 0f;
            // The bar width is shared among the datasets; two datasets give 0.4 each.
            var barWidth = 0.8f / dataSetLists.Length;
            var barSpace = 0.2f;

            // When the longest dataset has exactly 7 entries, the bars are wider (0.45 each for
            // two datasets), the gaps smaller, and exactly 7.5 units are visible; otherwise the
            // visible range is 7 to 8 units.
            if (dataSetLists.Max(e => e.Count()) == 7)
            {
                barWidth = 0.9f / dataSetLists.Length;
                barSpace = 0.1f;
                Control.SetVisibleXRangeMinimum(7.5f);
                Control.SetVisibleXRangeMaximum(7.5f);
            }
            else
            {
                Control.SetVisibleXRangeMinimum(7f);
                Control.SetVisibleXRangeMaximum(8f);
            }

            data.BarWidth = barWidth;
            // Grouping starts at the smallest group X and uses the BarWidth set just above, so
            // that assignment has to come first.
            Control.GroupBars((float)Element.GetMinX(), barSpace, groupSpace);

            // Only the left axis shows values.
            Control.GetAxis(YAxis.AxisDependency.Right).Enabled = false;
            // Labels are centred under the grouped bars instead of at the group's start.
            Control.XAxis.SetCenterAxisLabels(true);

            data.SetDrawValues(false);
            // One label per entry in the first dataset.
            Control.XAxis.LabelCount = dataSetLists[0].Count;

            // Requests a redraw with the new data and layout.
            Invalidate();
        }
    }
}
