/*
 * Logout response whose nested result is empty, so only the inherited header carries information.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class LogoutResponseSet : BaseResponseSet
{
    public Result LogoutResult { get; set; }

    public class Result
    {
    }
}
