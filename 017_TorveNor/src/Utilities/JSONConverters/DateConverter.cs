using System;
using System.Globalization;
using Newtonsoft.Json;

namespace TorveNor.Utilities.JSONConverters
{
    /// <summary>
    /// Read-only converter for dates sent by clients: ISO strings, the "/Date(ms)/" form of the
    /// older service clients (with an optional "+hhmm" offset that is ignored, as the milliseconds
    /// are UTC), and plain milliseconds since the Unix epoch. An empty string is no date.
    /// Writing is left to the serializer's own date format.
    /// </summary>
    public class DateConverter : JsonConverter
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Date:
                    return reader.Value is DateTimeOffset offset ? offset.UtcDateTime : (DateTime)reader.Value;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return Epoch.AddMilliseconds(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.String:
                    string dateText = ((string)reader.Value).Trim();
                    if (dateText.Length == 0)
                        return objectType == typeof(DateTime?) ? null : (object)DateTime.MinValue;
                    if (dateText.StartsWith("/Date(") && dateText.EndsWith(")/"))
                    {
                        // "/Date(1000+0100)/" and "/Date(-1000)/": the number ends where the offset starts.
                        string number = dateText.Substring(6, dateText.Length - 8);
                        int offsetAt = number.IndexOfAny(new[] { '+', '-' }, 1);
                        if (offsetAt > 0)
                            number = number.Substring(0, offsetAt);
                        return Epoch.AddMilliseconds(long.Parse(number, CultureInfo.InvariantCulture));
                    }
                    return DateTime.Parse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case JsonToken.Null:
                    return objectType == typeof(DateTime?) ? null : (object)DateTime.MinValue;
                default:
                    throw new JsonSerializationException($"Unexpected token when reading a date: {reader.TokenType}");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanWrite is false, so the serializer writes dates itself.
            throw new InvalidOperationException("Use default serialization.");
        }
    }
}
