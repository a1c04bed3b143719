/*
 * Locked-down rule behavior for the hidden rules behind simple rule steps. Users cannot pick it,
 * change it, change the rule type, allow actions or edit input data. Assigning it forces a logical
 * rule with actions disabled.
 */
using TorveNor.Design.Flow.Mapping;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow
{
    public class SimpleRuleBehavior : DefaultRuleBehavior
    {
        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool CanChangeBehavior
        {
            get { return false; }
        }

        public override bool CanChangeRuleType
        {
            get { return false; }
        }

        public override bool CanAllowActions
        {
            get { return false; }
        }

        public override void OnBehaviorAssigned(Rule r)
        {
            r.AllowActions = false;
            r.RuleType = RuleType.LogicalRule;
            base.OnBehaviorAssigned(r);
        }

        public override DataDescription[] ProcessInputDeclaration(Rule rule, DataDescription[] inputData)
        {
            DataDescription[] linkedStepData = null;
            FlowStep[] dontCare = null;
            // Rule ids take the form flowId.stepId.simplerule. The first two dot-separated parts
            // are passed as flow and step ids to look up extra data descriptions.
            if (rule.Id != null)
            {
                string[] split = rule.Id.Split('.');

                if (split != null && split.Length > 1)
                {
                    linkedStepData = FlowEditService.GetDataDescriptionForFlowAndStep(split[0], split[1], out dontCare);
                }
            }

            // Declared inputs come first, and a linked-step description is appended only when no
            // declared input has the same name, so the declared one wins a name clash.
            List<DataDescription> ret = new List<DataDescription>(inputData);
            if (linkedStepData != null)
            {
                string[] allNames = ret.Select(i => i.Name).ToArray();
                ret.AddRange(linkedStepData.Where(dd => !allNames.Contains(dd.Name)));
            }

            return ret.ToArray();
        }
        public override bool AllowUserToEditRuleInputData
        {
            get
            {
                return false;
            }
        }
    }
}
