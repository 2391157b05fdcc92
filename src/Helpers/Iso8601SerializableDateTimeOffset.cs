/*
 * Wraps a DateTimeOffset so Newtonsoft.Json serializes it through Iso8601Converter. Implicit
 * conversions both ways let it stand wherever a DateTimeOffset is used.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace ValviRel.Mobile.Helpers;

[JsonConverter(typeof(Iso8601Converter))]
public class Iso8601SerializableDateTimeOffset
{
    public Iso8601SerializableDateTimeOffset(DateTimeOffset value)
    {
        Value = value;
    }

    public DateTimeOffset Value { get; }

    public DateTime Date => Value.Date;

    public DateTimeOffset AddSeconds(double seconds) => Value.AddSeconds(seconds);

    /// <summary>
    /// Converting a null wrapper throws, because Value is read from it.
    /// </summary>
    public static implicit operator DateTimeOffset(Iso8601SerializableDateTimeOffset offset) => offset.Value;

    public static implicit operator Iso8601SerializableDateTimeOffset(DateTimeOffset value) => new Iso8601SerializableDateTimeOffset(value);

    public string ToString(string format) => Value.ToString(format);

    /// <summary>
    /// The round-trip "o" format in invariant culture keeps the offset and fractional seconds
    /// whatever the device culture is.
    /// </summary>
    public override string ToString() => Value.ToString("o", CultureInfo.InvariantCulture);
}
