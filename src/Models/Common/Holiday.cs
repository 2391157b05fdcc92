/*
 * Models a holiday period with start and end times and a two-letter Status code. Only Status is
 * the stored value. HolidayStatus maps it to and from an enum, and JSON ignores that property (XML
 * ignores it too). StatusText and HolidayHours are derived for display. HolidayHours formats the
 * period in UK local time.
 */
using System;
using System.Xml.Serialization;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Resources;
using Newtonsoft.Json;

namespace ValviRel.Mobile.Models.Common
{
      public class Holiday
    {
        [JsonConverter(typeof(Iso8601DateTimeOffsetConverter))]
        public DateTimeOffset StartTime { get; set; }

        [JsonConverter(typeof(Iso8601DateTimeOffsetConverter))]
        public DateTimeOffset EndTime { get; set; }

        public string Status { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public HolidayStatus HolidayStatus
        {
            get
            {
                // Matching ignores case, so "ho" and "HO" both give AuthorisedOps. A null or
                // unlisted code gives Unknown.
                if (Status != null && StringComparer.OrdinalIgnoreCase.Equals(Status, "HO"))
                    return HolidayStatus.AuthorisedOps;

                if (Status != null && StringComparer.OrdinalIgnoreCase.Equals(Status, "HP"))
                    return HolidayStatus.ApprovedPayroll;

                if (Status != null && StringComparer.OrdinalIgnoreCase.Equals(Status, "HU"))
                    return HolidayStatus.Unapproved;

                if (Status != null && StringComparer.OrdinalIgnoreCase.Equals(Status, "HW"))
                    return HolidayStatus.Worked;

                return HolidayStatus.Unknown;
            }
            set
            {
                switch (value)
                {
                    case HolidayStatus.AuthorisedOps:
                        Status = "HO";
                        break;
                    case HolidayStatus.ApprovedPayroll:
                        Status = "HP";
                        break;
                    case HolidayStatus.Unapproved:
                        Status = "HU";
                        break;
                    case HolidayStatus.Worked:
                        Status = "HW";
                        break;
                    // Unknown and any unlisted value store an empty string, which the getter reads
                    // back as Unknown.
                    default:
                        Status = "";
                        break;
                }
            }
        }

        /// <summary>
        /// Every known status shows the same label; only Unknown shows an empty string.
        /// </summary>
        [JsonIgnore]
        public string StatusText =>
            HolidayStatus switch
            {
                HolidayStatus.AuthorisedOps => "Holiday",
                HolidayStatus.ApprovedPayroll => "Holiday",
                HolidayStatus.Unapproved => "Holiday",
                HolidayStatus.Worked => "Holiday",
                _ => ""
            };

        [JsonIgnore]
        public string HolidayHours
        {
            get
            {
                // Both ends are converted to UK time first, so the midnight and 24-hour checks use
                // UK wall-clock times whatever offsets were stored.
                var start = DateTimeHelpers.GetUKDateTime(StartTime);
                var end = DateTimeHelpers.GetUKDateTime(EndTime);

                // If the times are at midnight and the length is a multiple of 24 hours,
                // show All Day rather than the actual times
                if (Math.Abs(start.TimeOfDay.TotalHours) < .001)
                    if (Math.Abs((end - start).TotalHours % 24) < .001)
                        return CoreStringResources.HolidayOrAbsence_AllDay;

                // For example, 09:00 to 17:30 gives "09:00 - 17:30". A midnight start lasting 12
                // hours also ends up here and gives "00:00 - 12:00".
                return $"{start:HH:mm} - {end:HH:mm}";
            }
        }
    }
}
