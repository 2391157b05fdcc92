/*
 * Calendar filter choices, each serialised to XML as its number, "0" to "3".
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Common;

public enum CalendarFilterBy
{
    [XmlEnum("0")] All,
    [XmlEnum("1")] Shifts,
    [XmlEnum("2")] Holidays,
    [XmlEnum("3")] InProgressShifts,
}
