/*
 * Common base for XML responses under root ResultSet: a response header plus an optional pin-in
 * buffer window that every derived response inherits.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class BaseResponseSet
{
    public ResponseHeader ResponseHeader { get; set; }

    public PinInBufferWindow PinInBufferWindow { get; set; }
}
