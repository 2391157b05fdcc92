/*
 * Models one rostered shift as exchanged with the server and derives display state from it. The
 * two-letter Status code is the stored value. ShiftStatus maps that code to and from an enum, and
 * IsStarted, IsCompleted, IsNotStarted and IsMissed build on ShiftStatus. StatusText,
 * IndicatorColour and FrameColour turn this state into a label and colours. The colours are looked
 * up by key in the application's resource dictionary, so they need a running Application. UniqueId
 * gives a key for the shift and uses ShiftId when it is present.
 */
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Resources;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Common
{
    [XmlType("Shift")]
    public class Shift
    {
        public Iso8601SerializableDateTimeOffset StartTime { get; set; }
        public Iso8601SerializableDateTimeOffset EndTime { get; set; }
        public Iso8601SerializableDateTimeOffset WeekEndingDate { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// Scheduled shifts whose end has passed show the Missed label. Statuses without a label,
        /// including Unknown, give an empty string.
        /// </summary>
        [JsonIgnore]
        public string StatusText
            => ShiftStatus switch
            {
                ShiftStatus.Unknown => string.Empty,
                ShiftStatus.Standdown => string.Empty,
                ShiftStatus.Suspended => string.Empty,
                ShiftStatus.Scheduled => IsMissed ? CoreStringResources.Shift_Status_Missed : CoreStringResources.Shift_Status_Scheduled,
                ShiftStatus.WorkedNotReconciled => CoreStringResources.Shift_Status_Worked,
                ShiftStatus.WorkedReconciled => CoreStringResources.Shift_Status_WorkedReconciled,
                ShiftStatus.WorkedLate => CoreStringResources.Shift_Status_WorkedLate,
                ShiftStatus.InProgress => CoreStringResources.Shift_Status_InProgress,
                ShiftStatus.NotAvailable => string.Empty,
                ShiftStatus.Available => string.Empty,
                ShiftStatus.Banned => string.Empty,
                _ => string.Empty
            };

        /// <summary>
        /// Both start at 0 rather than null, so they stay 0 unless a caller or deserialiser assigns
        /// another value, including null.
        /// </summary>
        public long? PinInBefore { get; set; } = 0;
        public long? PinInAfter { get; set; } = 0;

        public long? ScheduledHours { get; set; }
        public long? ReconciledHours { get; set; }
        public string Role { get; set; }
        public string Manager { get; set; }
        public DateTime? ReconciledBookedOnTime { get; set; }
        public DateTime? ReconciledBookedOffTime { get; set; }
        public double? PayRate { get; set; }
        public long SiteCode { get; set; }
        public string WBSNumber { get; set; }
        public string ShiftNote { get; set; }
        public string FeedbackComment { get; set; }
        public int FeedbackScore { get; set; }
        public double? GPSLatitudeOn { get; set; }
        public double? GPSLongitudeOn { get; set; }
        public double? PositionAccuracyOn { get; set; }
        public string BookOnImage { get; set; }
        public bool InstoreBookOn { get; set; }
        public double? GPSLatitudeOff { get; set; }
        public double? GPSLongitudeOff { get; set; }
        public double? PositionAccuracyOff { get; set; }
        public string BookOffImage { get; set; }
        public bool InstoreBookOff { get; set; }
        public long? ShiftId { get; set; }
        public string[] ShiftEvidenceURLs { get; set; }
        public bool BookOffRequired { get; set; }
        public bool IsSecurityUser { get; set; }

        /// <summary>
        /// A shift is missed once the current UTC time reaches EndTime while it is neither in
        /// progress nor completed. For example, a Scheduled or Unknown shift whose end has passed
        /// counts as missed. The result depends on the clock, so it can change without any property
        /// being set.
        /// </summary>
        public bool IsMissed => !IsStarted && !IsCompleted && DateTimeOffset.UtcNow >= EndTime;

        /// <summary>
        /// Completed covers all three worked codes: WU, WR and WL.
        /// </summary>
        public bool IsCompleted => ShiftStatus == ShiftStatus.WorkedNotReconciled || ShiftStatus == ShiftStatus.WorkedReconciled || ShiftStatus == ShiftStatus.WorkedLate;

        /// <summary>
        /// Only IP counts as started, so a started shift is never also completed. This makes the
        /// IsStarted &amp;&amp; !IsCompleted tests below equal to IsStarted.
        /// </summary>
        public bool IsStarted => ShiftStatus == ShiftStatus.InProgress;

        /// <summary>
        /// True only for SH, not for Unknown or any other code.
        /// </summary>
        public bool IsNotStarted => ShiftStatus == ShiftStatus.Scheduled;

        [JsonIgnore]
        public Brush IndicatorColour
        {
            // The rules are checked in order: in progress, missed, completed, then the scheduled
            // colour as fallback. Because missed excludes started and completed shifts, each shift
            // meets at most one earlier rule. For example, an ended SD shift gets the missed
            // colour, and one still running gets the scheduled colour.
            get
            {
                if (IsStarted && !IsCompleted)
                {
                    // Requires all four colour keys to exist in Application.Current.Resources as
                    // Color entries.
                    return new SolidColorBrush((Color)Application.Current.Resources["InProgressShiftColour"]);
                }

                if (IsMissed)
                {
                    return new SolidColorBrush((Color)Application.Current.Resources["MissedShiftColour"]);
                }

                if (IsCompleted)
                {
                    return new SolidColorBrush((Color)Application.Current.Resources["CompletedShiftColour"]);
                }

                return new SolidColorBrush((Color)Application.Current.Resources["ScheduledShiftColour"]);
            }
        }

        [JsonIgnore]
        public Color FrameColour
        {
            // Uses the same order and keys as IndicatorColour but returns the Color itself rather
            // than a new brush.
            get
            {
                if (IsStarted && !IsCompleted)
                {
                    return (Color)Application.Current.Resources["InProgressShiftColour"];
                }

                if (IsMissed)
                {
                    return (Color)Application.Current.Resources["MissedShiftColour"];
                }

                if (IsCompleted)
                {
                    return (Color)Application.Current.Resources["CompletedShiftColour"];
                }

                return (Color)Application.Current.Resources["ScheduledShiftColour"];
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public ShiftStatus ShiftStatus
        {
            // Matching ignores case, so "wl" gives WorkedLate. A null or unlisted code gives
            // Unknown.
            get
            {
                if (Status != null)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "AV"))
                        return ShiftStatus.Available;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "BA"))
                        return ShiftStatus.Banned;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "IP"))
                        return ShiftStatus.InProgress;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "LE"))
                        return ShiftStatus.Leaver;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "NV"))
                        return ShiftStatus.NotAvailable;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "SD"))
                        return ShiftStatus.Standdown;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "SH"))
                        return ShiftStatus.Scheduled;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "SU"))
                        return ShiftStatus.Suspended;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "WL"))
                        return ShiftStatus.WorkedLate;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "WR"))
                        return ShiftStatus.WorkedReconciled;

                    if (StringComparer.OrdinalIgnoreCase.Equals(Status, "WU"))
                        return ShiftStatus.WorkedNotReconciled;
                }

                return ShiftStatus.Unknown;
            }
            set
            {
                // Each code here is the one the getter reads back, so a set followed by a get
                // returns the same enum value. Unknown and unlisted values store an empty string,
                // which reads back as Unknown.
                switch (value)
                {
                    case ShiftStatus.Available:
                        Status = "AV";
                        break;
                    case ShiftStatus.Banned:
                        Status = "BA";
                        break;
                    case ShiftStatus.InProgress:
                        Status = "IP";
                        break;
                    case ShiftStatus.Leaver:
                        Status = "LE";
                        break;
                    case ShiftStatus.NotAvailable:
                        Status = "NV";
                        break;
                    case ShiftStatus.Standdown:
                        Status = "SD";
                        break;
                    case ShiftStatus.Scheduled:
                        Status = "SH";
                        break;
                    case ShiftStatus.Suspended:
                        Status = "SU";
                        break;
                    case ShiftStatus.WorkedLate:
                        Status = "WL";
                        break;
                    case ShiftStatus.WorkedReconciled:
                        Status = "WR";
                        break;
                    case ShiftStatus.WorkedNotReconciled:
                        Status = "WU";
                        break;
                    default:
                        Status = "";
                        break;
                }
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public string UniqueId
        {
            get
            {
                // With a ShiftId, the key combines id, site and week-ending date. Without one it
                // uses site, start and end, so two shifts at one site with identical times share a
                // key.
                if (ShiftId != null)
                {
                    return $"Shift_Id_{ShiftId}_{SiteCode}_{WeekEndingDate.ToString()}";
                }

                return $"Shift_{SiteCode}_{StartTime}_{EndTime}";
            }
        }
    }
}
