/*
 * Response to a clock action, adding a ClockResult that holds the resulting shift on top of the
 * inherited header fields.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class BookResponseSet : BaseResponseSet
{
    public Result ClockResult { get; set; }

    public class Result
    {
        public Common.Shift Shift { get; set; }
    }
}
