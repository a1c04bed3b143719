using System;
using System.Globalization;
using Newtonsoft.Json;

namespace TorveNor.Utilities.JSONConverters
{
    /// <summary>
    /// Read-only converter for numbers that clients send as text ("1.5", "NaN", "") as well as
    /// JSON numbers. Text is read with the invariant culture; an empty string is no value.
    /// Writing is left to the serializer.
    /// </summary>
    public class DoubleConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(double) || objectType == typeof(double?);
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string text = reader.TokenType == JsonToken.Null ? null : Convert.ToString(reader.Value, CultureInfo.InvariantCulture).Trim();
            if (string.IsNullOrEmpty(text))
                return objectType == typeof(double?) ? null : (object)0d;
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanWrite is false, so the serializer writes numbers itself.
            throw new InvalidOperationException("Use default serialization.");
        }
    }
}
