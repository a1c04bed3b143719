using System;
using System.Globalization;
using System.Xml;
using Newtonsoft.Json;

namespace TorveNor.Utilities.JSONConverters
{
    /// <summary>
    /// Read-only converter for time spans sent by clients either as "d.hh:mm:ss" or in the ISO 8601
    /// duration form ("PT1H30M") of the older service clients. An empty string is no time span.
    /// Writing is left to the serializer.
    /// </summary>
    public class TimespanConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string text = reader.TokenType == JsonToken.Null ? null : Convert.ToString(reader.Value, CultureInfo.InvariantCulture).Trim();
            if (string.IsNullOrEmpty(text))
                return objectType == typeof(TimeSpan?) ? null : (object)TimeSpan.Zero;
            if (text.StartsWith("P") || text.StartsWith("-P"))
                return XmlConvert.ToTimeSpan(text);
            return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanWrite is false, so the serializer writes time spans itself.
            throw new InvalidOperationException("Use default serialization.");
        }
    }
}
