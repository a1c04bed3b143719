// Stand-in for System.Web.Extensions (.NET Framework only): JavaScriptSerializer reading JSON as the
// original does (an object becomes Dictionary<string, object>, an array object[], a number int, long,
// decimal or double, the first that holds it) and writing objects with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace System.Web.Script.Serialization
{
	public class JavaScriptSerializer
	{
		private static readonly JsonSerializerOptions OPTIONS = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

		public JavaScriptSerializer()
		{
			MaxJsonLength = 2097152;
		}

		/// <summary>
		/// The longest JSON text accepted, in characters.
		/// </summary>
		public int MaxJsonLength { get; set; }

		public object DeserializeObject(string input)
		{
			CheckLength(input);
			using (JsonDocument document = JsonDocument.Parse(input))
			{
				return ToObject(document.RootElement);
			}
		}

		public T Deserialize<T>(string input)
		{
			if (typeof(T) == typeof(object))
			{
				return (T)DeserializeObject(input);
			}
			CheckLength(input);
			return JsonSerializer.Deserialize<T>(input, OPTIONS);
		}

		public string Serialize(object obj)
		{
			// System.Text.Json writes only public properties and ISO 8601 dates, whereas
			// JavaScriptSerializer also writes public fields and writes dates as
			// "\/Date(milliseconds)\/"; a result longer than MaxJsonLength throws
			// ArgumentException here, where JavaScriptSerializer throws InvalidOperationException.
			string json = JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType());
			CheckLength(json);
			return json;
		}

		private void CheckLength(string json)
		{
			if (json == null)
			{
				throw new ArgumentNullException("input");
			}
			if (json.Length > MaxJsonLength)
			{
				throw new ArgumentException("The length of the JSON string exceeds the value set on MaxJsonLength.");
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> values = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						values[property.Name] = ToObject(property.Value);
					}
					return values;
				case JsonValueKind.Array:
					List<object> items = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						items.Add(ToObject(item));
					}
					return items.ToArray();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.Number:
					int intValue;
					long longValue;
					decimal decimalValue;
					if (element.TryGetInt32(out intValue))
					{
						return intValue;
					}
					if (element.TryGetInt64(out longValue))
					{
						return longValue;
					}
					if (element.TryGetDecimal(out decimalValue))
					{
						return decimalValue;
					}
					return element.GetDouble();
				default:
					return null;
			}
		}
	}
}
