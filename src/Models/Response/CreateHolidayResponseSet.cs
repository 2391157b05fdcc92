/*
 * Holiday creation response that returns holidays as a bare array directly on the set.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class CreateHolidayResponseSet : BaseResponseSet
{
    public Common.Holiday[] HolidayResult { get; set; }
}
