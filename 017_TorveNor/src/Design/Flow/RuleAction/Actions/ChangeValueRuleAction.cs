/*
 * Rule action that replaces the picked data with the mapped value, relying entirely on the base
 * class's default ProcessValue and value description.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.RuleAction.Actions
{
    [Writable]
    public class ChangeValueRuleAction : BaseChangeMappingRuleAction
    {
        public ChangeValueRuleAction() { }

        public override string Title
        {
            get { return "Change Value"; }
        }

        /// <summary>
        /// Once a path is picked, the name reads like "order.Total Change To".
        /// </summary>
        public override string GetName(IRule rule)
        {
            if (AnchorData == null)
                return "[pick data]";

            return DataPath + " Change To";
        }
    }
}
