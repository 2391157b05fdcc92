/*
 * Defines the XML logout body; its nested LogoutRequest element has no members.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Request;

[XmlRoot(ElementName = "RequestSet")]
public class LogoutRequestSet
{
    public Request LogoutRequest { get; set; }

    public class Request
    {
    }
}
