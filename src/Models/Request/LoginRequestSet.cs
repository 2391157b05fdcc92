/*
 * Defines the XML login body under root RequestSet, with the user code, password and description
 * nested in a LoginRequest element.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Request;

[XmlRoot(ElementName = "RequestSet")]
public class LoginRequestSet
{
    public Request LoginRequest { get; set; }

    public class Request
    {
        public string UserCode { get; set; }

        public string Password { get; set; }

        public string Description { get; set; }
    }
}
