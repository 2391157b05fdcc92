/*
 * Response carrying an SasToken string on top of the base fields. Unlike its siblings, it has no
 * XmlRoot attribute.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;
#nullable disable

public class SASResponse:BaseResponseSet
{
    public string SasToken { get; set; }
}
