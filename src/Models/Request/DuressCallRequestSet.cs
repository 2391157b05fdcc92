/*
 * Defines the XML body for a duress call under root RequestSet. Every field of the nested
 * DuressRequest is nullable, so any of them may be omitted.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Request;
#nullable disable

[XmlRoot(ElementName = "RequestSet")]
public class DuressCallRequestSet
{
    public Request DuressRequest { get; set; }

    public class Request
    {
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public long? DuressID { get; set; }

        public long? SiteCode { get; set; }
    }
}
