/*
 * JSON.NET converter that reads date values into Iso8601SerializableDateTimeOffset and writes that
 * type back out as a DateTimeOffset. Writing relies on the type's explicit conversion to
 * DateTimeOffset.
 */
using Newtonsoft.Json;
using System;

namespace ValviRel.Mobile.Helpers;

public class Iso8601Converter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var offset = (Iso8601SerializableDateTimeOffset)value;

        writer.WriteValue((DateTimeOffset)offset);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // The reader may already hold a parsed DateTimeOffset, depending on its date-parse
        // settings, or a raw string. Both are wrapped here.
        var value = reader.Value;

        if (value == null)
        {
            return null;
        }

        if (value is DateTimeOffset)
        {
            return new Iso8601SerializableDateTimeOffset((DateTimeOffset)value);
        }

        if (value is Iso8601SerializableDateTimeOffset)
        {
            return value;
        }

        if (value is string)
        {
            var stringValue = value as string;

            if (DateTimeOffset.TryParse(stringValue, out DateTimeOffset result))
            {
                return new Iso8601SerializableDateTimeOffset(result);
            }

            // An unparseable string throws. Any other non-null token type falls through to the
            // null return below.
            throw new Exception($"Failed to parse '{stringValue}' to a DateTimeOffset");
        }

        return null;
    }

    public override bool CanRead
    {
        get { return true; }
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(DateTimeOffset);
    }
}
