/*
 * Carries a response's error flag, description and code. Success is simply the negation of Error
 * and is excluded from both XML and JSON, so it is never read from a payload.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResponseHeader")]
public class ResponseHeader
{
    public bool Error { get; set; }

    public string ErrorDescription { get; set; }

    public string ErrorCode { get; set; }

    [XmlIgnore]
    [JsonIgnore]
    public bool Success => !Error;
}
