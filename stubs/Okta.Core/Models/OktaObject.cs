// Stand-in for Okta.Core (not served): the base of the API models; JSON members that a model does not
// name are kept and can be read and set by name (custom profile attributes).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Okta.Core.Models
{
	public abstract class OktaObject
	{
		[JsonExtensionData]
		private IDictionary<string, JToken> unmapped = new Dictionary<string, JToken>();

		public IEnumerable<string> GetUnmappedPropertyNames()
		{
			return unmapped.Keys.ToList();
		}

		public bool ContainsProperty(string name)
		{
			return unmapped.ContainsKey(name);
		}

		/// <summary>
		/// The member's value as text (JSON text for an object or array); null when it is absent.
		/// </summary>
		public string GetProperty(string name)
		{
			JToken value;
			if (!unmapped.TryGetValue(name, out value) || value == null || value.Type == JTokenType.Null)
			{
				return null;
			}
			return value.Type == JTokenType.Object || value.Type == JTokenType.Array ? value.ToString(Formatting.None) : value.ToString();
		}

		public void SetProperty(string name, string value)
		{
			unmapped[name] = value == null ? JValue.CreateNull() : new JValue(value);
		}
	}
}
