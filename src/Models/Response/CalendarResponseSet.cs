/*
 * Calendar response whose nested CalendarResult carries separate arrays of shifts and holidays,
 * alongside the inherited header and buffer window.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class CalendarResponseSet : BaseResponseSet
{
    public Result CalendarResult { get; set; }

    public class Result
    {
        public Common.Shift[] Shifts { get; set; }

        public Common.Holiday[] Holidays { get; set; }
    }
}
