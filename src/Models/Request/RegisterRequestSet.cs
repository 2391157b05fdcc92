/*
 * Defines the XML registration body under root RequestSet. The nested RegisterRequest holds two
 * identifying numbers, a date of birth in the ISO 8601 helper type, a password and an email.
 */
using ValviRel.Mobile.Helpers;
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Request;

[XmlRoot(ElementName = "RequestSet")]
public class RegisterRequestSet
{
    public Request RegisterRequest { get; set; }

    public class Request
    {
        public long SAPNumber { get; set; }

        public Iso8601SerializableDateTimeOffset DateOfBirth { get; set; }

        public string NINumber { get; set; }

        public string Password { get; set; }

        public string EmailAddress { get; set; }
    }
}
