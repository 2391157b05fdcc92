/*
 * JSON.NET converter that writes a DateTimeOffset as a fixed-format string and reads one back with
 * a lenient parse.
 */
using Newtonsoft.Json;
using System;

namespace ValviRel.Mobile.Helpers;

public class Iso8601DateTimeOffsetConverter : JsonConverter
{
    /// <summary>
    /// Seven fractional-second digits followed by the offset as hours:minutes, so a value ends like
    /// ".1234567+01:00".
    /// </summary>
    private const string Iso8601Format = "yyyy-MM-ddTHH:mm:ss.fffffffzzz";

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var offset = (DateTimeOffset)value;
        writer.WriteValue(offset.ToString(Iso8601Format));
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // Any string DateTimeOffset.TryParse accepts is taken, not only the write format; a failed
        // parse throws JsonException.
        if (DateTimeOffset.TryParse(reader.Value.ToString(), out var result))
        {
            return result;
        }
        throw new JsonException("Invalid ISO 8601 date format.");
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(DateTimeOffset);
    }
}
