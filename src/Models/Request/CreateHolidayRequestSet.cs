/*
 * Defines the XML body for a holiday request under root RequestSet. The nested HolidayRequest
 * holds the start and end both as DateTimeOffset values and as the ISO 8601 helper type, plus an
 * optional site code.
 */
using ValviRel.Mobile.Helpers;
using System;
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Request;

[XmlRoot(ElementName = "RequestSet")]
public class CreateHolidayRequestSet
{
    public Request HolidayRequest { get; set; }

    public class Request
    {
        public Iso8601SerializableDateTimeOffset IsoStartTime { get; set; }

        public DateTimeOffset StartTime { get; set; }

        public Iso8601SerializableDateTimeOffset IsoEndTime { get; set; }

        public DateTimeOffset EndTime { get; set; }

        public long? SiteCode { get; set; }
    }
}
