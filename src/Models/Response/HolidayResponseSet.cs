/*
 * Holiday list response whose holidays sit in a nested HolidayResult rather than directly on the
 * set.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class HolidayResponseSet : BaseResponseSet
{
    public Result HolidayResult { get; set; }

    public class Result
    {
        public Common.Holiday[] Holidays { get; set; }
    }
}
