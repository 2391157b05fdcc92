/*
 * Optional before and after buffer values for pinning in. Both are nullable, so either may be
 * absent from a response.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "PinInBufferWindow")]
public class PinInBufferWindow
{
    public long? PinInBefore { get; set; }

    public long? PinInAfter { get; set; }
}
