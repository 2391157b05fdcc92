/*
 * Registration response that adds nothing to the inherited header and buffer window.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class RegisterResponseSet : BaseResponseSet
{
}
