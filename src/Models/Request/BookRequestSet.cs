/*
 * Defines the XML body for a clock action, serialised under the root element RequestSet with its
 * details nested in a ClockRequest element. The week-ending date and the three position values are
 * nullable, so they can be left unset when unknown. Evidence can be sent as one image URL, as an
 * array of URLs, or both.
 */
using ValviRel.Mobile.Models.Common;
using System;
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Request;

[XmlRoot(ElementName = "RequestSet")]
public class BookRequestSet
{
    public Request ClockRequest { get; set; }

    public class Request
    {
        public long SiteCode { get; set; }

        public DateTimeOffset? WeekEndingDate { get; set; }

        public long ShiftID { get; set; }

        /// <summary>
        /// Its values are defined by the common ClockType enum.
        /// </summary>
        public ClockType ClockType { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public double? PositionAccuracy { get; set; }

        public string BookOffShiftNote { get; set; }

        public long BookOffFeedbackScore { get; set; }

        public string BookOffFeedbackComment { get; set; }

        public bool InStore { get; set; }

        public string EvidenceImageURL { get; set; }

        public string[] ShiftEvidenceURLs { get; set; }
    }
}
