/*
 * Models one day of a summary chart as a group of two bars, scheduled hours then worked hours,
 * placed at X equal to the whole number of days between that date and today, with a pay-day flag
 * that turns on highlighting.
 */
using System;
using System.Collections.Generic;
using ValviRel.Mobile.Resources;

namespace ValviRel.Controls
{
    public class SummaryBarChartGroupDataItem : BarChart.IGroupedBarChartItem
    {
        public SummaryBarChartGroupDataItem(DateTime date, double scheduled, double worked, bool isPayDay)
        {
            Date = date;
            ScheduledHours = scheduled;
            WorkedHours = worked;
            // Both sides are midnight local dates, so a date three days ahead gives 3 and
            // yesterday gives -1; rounding keeps X a whole number.
            _x = Math.Round((Date.Date - DateTime.Today).TotalDays, 0, MidpointRounding.AwayFromZero);

            // This order fixes the dataset indices: scheduled is dataset 0 and worked is dataset
            // 1, matching DataSetColours[0] and [1].
            _items = new BarChart.BarChartItem[]
            {
                    new BarChart.BarChartItem(_x, ScheduledHours, CoreStringResources.Summary_Legend_Scheduled),
                    new BarChart.BarChartItem(_x, WorkedHours, CoreStringResources.Summary_Legend_Worked),
            };

            Highlight = isPayDay;
        }

        public DateTime Date { get; private set; }
        public double ScheduledHours { get; private set; }
        public double WorkedHours { get; private set; }

        private BarChart.IBarChartItem[] _items;
        public IEnumerable<BarChart.IBarChartItem> Items => _items;
        /// <summary>
        /// The format string begins with a space, so the result carries a leading space, for
        /// example " 5 Mar".
        /// </summary>
        public string Label => Date.Date.ToString(" d MMM");

        private double _x;
        public double X
        {
            get => _x;
            set
            {
                _x = value;
                // The constructor assigns _x directly before _items exists, and this check keeps
                // the setter usable even when no bars are present.
                if (_items != null)
                {
                    foreach (var item in _items)
                    {
                        // Keeps every bar at the group's X, because the renderer positions bars by
                        // their own X values.
                        item.X = value;
                    }
                }
            }
        }
        public bool Highlight { get; }
        public string HighlightText => CoreStringResources.SummaryTab_PayDate_LimitLine;
    }
}
