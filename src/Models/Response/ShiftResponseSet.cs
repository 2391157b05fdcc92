/*
 * Shift list response whose shifts are nested in a ShiftResult element.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class ShiftResponseSet : BaseResponseSet
{
    public Result ShiftResult { get; set; }

    public class Result
    {
        public Common.Shift[] Shifts { get; set; }
    }
}
