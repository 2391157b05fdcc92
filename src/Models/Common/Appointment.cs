/*
 * Combines a shift or a holiday with the site it belongs to into one item for display and
 * serialisation. StartTime, EndTime and UniqueId use the shift when both are set and fall back to
 * the holiday. JSON stores only Holiday, Shift and Site, and every other property is computed from
 * them on read. The site-based properties tolerate a null Site.
 */
using ValviRel.Mobile.Extensions;
using System;
using Newtonsoft.Json;

namespace ValviRel.Mobile.Models.Common
{
    public class Appointment
    {
        public Holiday Holiday { get; set; }
        public Shift Shift { get; set; }
        [JsonIgnore] public string ShiftHours => Shift.GetShiftTimes(includeDay: true);
        [JsonIgnore] public bool ShowShiftHours => !string.IsNullOrWhiteSpace(ShiftHours);
        [JsonIgnore] public string SiteName => Site?.SiteName;
        [JsonIgnore] public string AddressLine1 => Site?.AddressLine1;
        [JsonIgnore] public string AddressLine2 => Site?.AddressLine2;
        [JsonIgnore] public string PostCode => Site?.PostCode;
        [JsonIgnore] public string Duration => Shift.GetDuration();

        public SiteInfo Site { get; set; }

        /// <summary>
        /// Empty or whitespace-only numbers count as absent, so ControlRoomNumber returns an empty
        /// string rather than a bare "Control Centre - " prefix.
        /// </summary>
        [JsonIgnore] public bool ShowControlRoomNumber => !string.IsNullOrWhiteSpace(Site?.ControlRoomNumber);
        
        [JsonIgnore] public string ControlRoomNumber
        {
            get
            {
                if (!ShowControlRoomNumber)
                {
                    return "";
                }

                return "Control Centre - " + Site?.ControlRoomNumber;
            }
        }

        public Appointment() { }

        public Appointment(Holiday holiday, Shift shift, SiteInfo site)
        {
            Holiday = holiday;
            Shift = shift;
            Site = site;
        }

        [JsonIgnore] public bool IsHoliday => Holiday != null;
        [JsonIgnore] public bool IsShift => Shift != null;

        [JsonIgnore]
        public DateTimeOffset StartTime
        {
            get
            {
                if (Shift != null)
                {
                    return Shift.StartTime;
                }

                if (Holiday != null)
                {
                    return Holiday.StartTime;
                }

                // MinValue marks an appointment that has neither a shift nor a holiday.
                return DateTimeOffset.MinValue;
            }
        }

        [JsonIgnore]
        public DateTimeOffset EndTime
        {
            get
            {
                if (Shift != null)
                {
                    return Shift.EndTime;
                }

                if (Holiday != null)
                {
                    return Holiday.EndTime;
                }

                return DateTimeOffset.MinValue;
            }
        }

        [JsonIgnore]
        public string UniqueId
        {
            get
            {
                if (IsShift)
                {
                    return Shift.UniqueId;
                }

                if (IsHoliday)
                {
                    // Holiday ids use the default string form of the two DateTimeOffset values, so
                    // their text depends on the current culture's formatting.
                    return $"Holiday_{Holiday.StartTime}_{Holiday.EndTime}";
                }

                return null;

            }
        }
    }
}
