using TorveNor;
using TorveNor.ServiceLayer;
using System;
using System.ComponentModel.Design;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// Serialized in camelCase, with type names written for object items so that concrete rule
    /// input types survive a round trip through JSON.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public interface IFormRuleInfo
    {
        /// <summary>
        /// The identifier of the flow/rule to run.
        /// </summary>
        String RuleId { get; set; }

        /// <summary>
        /// The identifiers of the triggers that cause this rule execution.
        /// </summary>
        String[] Triggers { get; set; }

        /// <summary>
        /// The inputs that the rule needs.
        /// </summary>
        RuleInputInfo[] Inputs { get; set; }

        /// <summary>
        /// Identifier of this rule entry, kept apart from RuleId, which names the flow or rule to
        /// run.
        /// </summary>
        string Id { get; set; }
    }
}
