/*
 * An immutable named time window that stores its start and end exactly as passed, without checking
 * that the start comes before the end.
 */
using System;

namespace ValviRel.Controls
{
    public class SummaryChartRange
    {
        public string Name { get; private set; }
        public DateTimeOffset StartTime { get; private set; }
        public DateTimeOffset EndTime { get; private set; }

        public SummaryChartRange(string name, DateTimeOffset startTime, DateTimeOffset endTime)
        {
            Name = name;
            StartTime = startTime;
            EndTime = endTime;
        }
    }
}
