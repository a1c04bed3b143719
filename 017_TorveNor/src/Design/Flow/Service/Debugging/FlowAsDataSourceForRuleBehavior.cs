/*
 * Flow data source behavior for testing a rule. The part of the id before the first '.' is loaded
 * as a rule, and its flow inputs are returned with constants filtered out.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.Debugging
{
    public class FlowAsDataSourceForRuleBehavior : BaseFlowAsDataSourceForFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Flow As Data Source For Rule";
            }
        }
        internal override DataDescription[] GetInputs(string flowAsDataSourceId)
        {
            List<DataDescription> result = new List<DataDescription>();
            // A null id, or one with no '.', yields an empty array before the rule is loaded.
            if (flowAsDataSourceId == null || !flowAsDataSourceId.Contains("."))
            {
                return result.ToArray();
            }

            string[] ids = flowAsDataSourceId.Split('.');
            string ruleId = ids[0];
            Rule rule = RuleEngine.LoadRuleByID(ruleId, false, true, true);

            if (rule == null)
            {
                return result.ToArray();
            }
            // Names for which Flow.IsConstantName is true are dropped, so only non-constant inputs
            // are offered.
            DataDescription[] inputs = rule.GetFlowInputs();
            result.AddRange(inputs.Where(dd => !Flow.IsConstantName(dd.Name)));
            return result.ToArray();
        }
    }
}
