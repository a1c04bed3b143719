/*
 * Serializes byte arrays as JSON arrays of numbers instead of Json.NET's default base64 string,
 * and reads such arrays back into byte arrays.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using Newtonsoft.Json;

namespace TorveNor.ServiceLayer.Services.Image
{
	public class ByteArrayConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
				return;
			}

			byte[] bytes = (byte[]) value;
			writer.WriteStartArray();
			for (var i = 0; i < bytes.Length; i++)
			{
				writer.WriteValue(bytes[i]);
			}
			writer.WriteEndArray();
		}

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Any token other than an array start, such as a base64 string, falls through and
			// yields null rather than an error.
			if (reader.TokenType == JsonToken.StartArray)
			{
				var byteList = new List<byte>();
				while (reader.Read())
				{
					switch (reader.TokenType)
					{
						case JsonToken.Integer:
							// Convert.ToByte throws for values outside 0 to 255, so 256 in the
							// JSON fails the whole read.
							byteList.Add(System.Convert.ToByte(reader.Value));
							break;
						case JsonToken.EndArray:
							return byteList.ToArray();
						case JsonToken.Comment:
							// skip
							break;
						default:
							throw new LoggedException($"Unexpected token when reading bytes: {reader.TokenType}");
					}
				}
			}

			// Also reached when the reader runs out before the closing bracket, so a truncated
			// array gives null.
			return null;
		}

		public override bool CanConvert(System.Type objectType)
		{
			return objectType == typeof(byte[]);
		}
	}
}
