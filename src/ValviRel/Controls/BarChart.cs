/*
 * Defines a MAUI view that carries everything a platform renderer needs to draw grouped bars: a
 * bindable ItemsSource of IGroupedBarChartItem groups, optional axis granularities, formatting
 * delegates for axis labels and markers, and one colour per dataset. Each group sits at one X and
 * holds several bars, and a bar's position within its group decides which dataset it joins. The
 * Android renderer reads the delegates and granularities only when it creates its native chart,
 * but it re-reads ItemsSource whenever that property changes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using ValviRel.Extensions;
using ValviRel.Mobile.Resources;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;

namespace ValviRel.Controls
{
    public class BarChart : Microsoft.Maui.Controls.View
    {
        public static readonly Microsoft.Maui.Controls.BindableProperty ItemsSourceProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
                propertyName: nameof(ItemsSource),
                returnType: typeof(IEnumerable),
                declaringType: typeof(BarChart),
                defaultValue: default(IEnumerable),
                defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay,
                validateValue: default(Microsoft.Maui.Controls.BindableProperty.ValidateValueDelegate),
                propertyChanged: OnItemsSourceChanged);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public double GetMinX()
        {
            // Cast throws on the first element that is not an IGroupedBarChartItem, so every item
            // in the source must implement it.
            if (ItemsSource == null)
                return 0;

            // Min on an empty sequence of doubles throws, so an empty source returns 0 here
            // instead; the source is enumerated twice.
            if (!ItemsSource.Cast<IGroupedBarChartItem>().Any())
                return 0;

            return ItemsSource.Cast<IGroupedBarChartItem>().Min(i => i.X);
        }

        private static void OnItemsSourceChanged(Microsoft.Maui.Controls.BindableObject bindable, object oldValue, object newValue)
        {
            // Only a source that is itself an Element gets this chart as its parent; plain
            // collections are left as they are.
            if (newValue is Microsoft.Maui.Controls.Element e)
                e.Parent = (Microsoft.Maui.Controls.Element)bindable;
        }

        /// <summary>
        /// A null value leaves granularity disabled on that axis in the renderer, which passes 0
        /// with GranularityEnabled false.
        /// </summary>
        public float? XGranularity { get; set; }
        public float? YGranularity { get; set; }

        private static string GetDefaultMarkerText(double val)
        {
            return val.ToString();
        }

        private static string GetDefaultAxisLabel(double val)
        {
            return val.ToString();
        }

        /// <summary>
        /// The defaults format with double.ToString under the current culture.
        /// </summary>
        public Func<double, string> GetXAxisLabelFunc { get; set; } = GetDefaultAxisLabel;
        public Func<double, string> GetYAxisLabelFunc { get; set; } = GetDefaultAxisLabel;
        public Func<double, string> GetMarkerTextFunc { get; set; } = GetDefaultMarkerText;

        /// <summary>
        /// The renderer indexes this by dataset position, so it must hold at least one colour per
        /// bar in a group before data is drawn.
        /// </summary>
        public Color[] DataSetColours { get; set; } = new Color[0];

        public class BarChartItem : IBarChartItem
        {
            public BarChartItem(double x, double y, string label)
            {
                X = x;
                Y = y;
                Label = label;
            }

            /// <summary>
            /// X is settable so that an owning group can move its bars together; Y and Label are
            /// fixed once constructed.
            /// </summary>
            public double X { get; set; }
            public double Y { get; private set; }
            public string Label { get; private set; }
        }

        public interface IBarChartItem
        {
            double X { get; set; }
            double Y { get; }
            string Label { get; }
        }

        /// <summary>
        /// Highlight asks the renderer to draw a vertical limit line at the group, captioned with
        /// HighlightText.
        /// </summary>
        public interface IGroupedBarChartItem
        {
            double X { get; }
            IEnumerable<IBarChartItem> Items { get; }
            bool Highlight { get; }
            string HighlightText { get; }
        }
    }
}
