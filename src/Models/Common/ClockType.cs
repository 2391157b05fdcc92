/*
 * Booking event kinds, serialised to XML as "0" to "2". EndShiftBehaviour sends BookOff.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Common;

public enum ClockType
{
    [XmlEnum("0")] BookOn,
    [XmlEnum("1")] BookOff,
    [XmlEnum("2")] CheckCall,
}
