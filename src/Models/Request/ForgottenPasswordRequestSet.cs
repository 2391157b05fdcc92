/*
 * Defines the XML body for a forgotten-password request, carrying only an email in a nested
 * PasswordRequest element.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Request;

[XmlRoot(ElementName = "RequestSet")]
public class ForgottenPasswordRequestSet
{
    public Request PasswordRequest { get; set; }

    public class Request
    {
        public string EmailID { get; set; }
    }
}
