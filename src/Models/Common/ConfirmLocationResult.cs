/*
 * Holds the outcome of confirming a location, either a GPS position or an image. Also defines two
 * small payloads: PinInBufferWindow, an XML root with two optional numbers, and CheckCallLog,
 * which has a status string.
 */
using System;
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Common
{
    public class ConfirmLocationResult
    {
        public GeoPosition Location { get; set; }
        public byte[] Image { get; set; }
        public bool Success => Location != null ||  Image != null;

        public ConfirmLocationResult() { }

        public ConfirmLocationResult(GeoPosition location)
        {
            Location = location ?? throw new ArgumentNullException(nameof(location));
        }

        public ConfirmLocationResult(byte[] image)
        {
            image = image ?? throw new ArgumentNullException(nameof(image));

            // An empty array leaves Image null, so Success stays false for it.
            if (image.Length != 0)
            {
                Image = image;
            }
        }
    }

    [XmlRoot("PinInBufferWindow")]
    public class PinInBufferWindow
    {
        public long? PinInBefore { get; set; }
        public long? PinInAfter { get; set; }
    }

    public class CheckCallLog
    {
        public string Status { get; set; }
    }
}
