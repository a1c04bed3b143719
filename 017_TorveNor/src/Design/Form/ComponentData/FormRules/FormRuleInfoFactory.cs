/*
 * Serializes a collection of form rule infos to JSON through Newtonsoft, writing a $type property
 * on every object and shaping members with the shared FormSessionInfoContractResolver.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorveNor.Design.Form.ComponentData.FormRules
{
    public static class FormRuleInfoFactory
    {
        public static string GetRulesInfoJson(IEnumerable<NorbeTix.UI.Forms.IBaseRuleInfo> rules)
        {
            return JsonConvert.SerializeObject(rules,
                new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    ContractResolver = FormSessionInfoContractResolver.GetInstance(false),
                });

        }
    }
}
