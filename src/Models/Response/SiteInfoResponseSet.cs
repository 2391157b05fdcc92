/*
 * Site information response carrying a single site info object directly as SiteResult.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class SiteInfoResponseSet : BaseResponseSet
{
    public Common.SiteInfo SiteResult { get; set; }
}
