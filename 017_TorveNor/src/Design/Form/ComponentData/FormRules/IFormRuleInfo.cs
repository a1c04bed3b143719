using Newtonsoft.Json;

namespace TorveNor.Design.Form.ComponentData.FormRules
{
	/// <summary>
	/// This is a Version interface for Formrule. It's required for deserialization and serialization of Formrules
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
	public interface IFormRuleInfo
	{
		/// <summary>
		/// Serialized in camelCase, with type names written for object items so derived rule inputs
		/// round-trip.
		/// </summary>
		string RuleId { get; set; }
		string[] Triggers { get; set; }
		string Id { get; set; }
		RuleInputInfo[] RuleInputs { get; set; }
	}
}
