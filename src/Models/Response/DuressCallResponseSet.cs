/*
 * Duress call response that echoes back a duress ID and site code, both non-nullable here although
 * the request allows nulls.
 */
using System.Xml.Serialization;
namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class DuressCallResponseSet : BaseResponseSet
{
    public Result DuressResult { get; set; }

    public class Result
    {
        public long DuressID { get; set; }
        public long SiteCode { get; set; }
    }
}
