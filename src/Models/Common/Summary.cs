/*
 * One date's figures: optional whole-number hours for scheduled, worked, absence and holiday, a
 * pay day flag and an optional pay estimate.
 */
using ValviRel.Mobile.Helpers;

namespace ValviRel.Mobile.Models.Common
{
    public class Summary
    {
        public Iso8601SerializableDateTimeOffset Date { get; set; }

        public long? ScheduledHours { get; set; }

        public long? HoursWorked { get; set; }

        public long? Absence { get; set; }

        public long? Holiday { get; set; }

        public bool PayDay { get; set; }

        public double? EstimatedGrossPay { get; set; }
    }
}
