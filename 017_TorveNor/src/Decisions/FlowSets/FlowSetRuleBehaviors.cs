/*
 * Defines two behaviors for rule-set control elements, going by their user messages. One marks a
 * flow whose returned data feeds the inputs of rules and flows in its folder and below. The other
 * marks a rule whose result decides whether the rules in its set run. Each overwrites the
 * element's name with its static NAME when assigned, and the rule behavior also forces the rule
 * type.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;
using System.Xml.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.CoreSteps;

namespace Decisions.FlowSets
{
    public class FlowSetDataExtensionBehavior : FlowSetFlowBehavior
    {
        public override void OnBehaviorAssigned(Flow f)
        {
            // The name is set before the base call, so the base method sees the fixed name and can
            // still change it.
            f.Name = NAME;
            base.OnBehaviorAssigned(f);
        }


        public static String NAME = "[Set Control] Data Extension Flow";

        public override bool ConstrainFlowOutputs
        {
            get
            {
                return false;
            }
        }

        public override String GetUserMessage(Flow f)
        {
            return "Data returned from this flow will be added to inputs for rules/flows in this folder and sub folders";
        }
    }

    public class FlowSetHierarchyRule : FlowSetRuleBehavior
    {
        public static String NAME = "[Set Control] Run Set Rule";

        protected override void EnsureFlowSetRuleSettings(Rule rule)
        {
            base.EnsureFlowSetRuleSettings(rule);
            // Decision-table rules keep their type, and any other rule type becomes LogicalRule.
            if (rule.RuleType != RuleType.DecisionTableRule)
            {
                rule.RuleType = RuleType.LogicalRule;
            }
        }

        public override void OnBehaviorAssigned(Rule r)
        {
            base.OnBehaviorAssigned(r);
            // The name is set after the base call, so this name replaces any name the base method
            // assigned.
            r.Name = NAME;
        }

        public override string GetUserMessage(Rule r)
        {
            return "This rule controls this rule set and all rule sets below.  Return 'true' to run rules in this set.";
        }
    }
}
