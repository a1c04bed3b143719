/*
 * Rule behavior for the hidden rules that rule chain decision steps create. It locks down editor
 * options and forces a fixed rule type and output visibility on assignment. It also extends the
 * rule's inputs with the data the owning step has available in its flow, found by parsing the
 * "flowId.stepId.rule" id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.RuleChaining
{
    public class RuleChainRule : DefaultRuleBehavior
    {
        public override string Name
        {
            get { return "Rule Chain Rule"; }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// These flags all return a constant false.
        /// </summary>
        public override bool ShowOrder { get { return false; } }
        public override bool ShowEnabledCapabilities { get { return false; } }
        public override bool AllowUserToEditRuleInputData { get { return false; } }
        public override bool CanChangeBehavior { get { return false; } }
        public override bool CanChangeRuleType { get { return false; } }

        public override void OnBehaviorAssigned(Rule rule)
        {
            // Sets the rule type and output visibility first, then hands over to the base
            // behavior.
            rule.RuleType = RuleType.MultipleDataRuleValueOutput;
            rule.OutputVisibility = RuleOutputVisibility.TrueOnly;
            base.OnBehaviorAssigned(rule);
        }

        public override ValidationIssue[] RunRuleValidation(Rule rule)
        {
            return base.RunRuleValidation(rule);
        }

        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            // The base inputs come first and always win: a flow value with the same name is never
            // added.
            DataDescription[] defaultInputDescriptions = base.ProcessInputDeclaration(r, inputData);
            List<DataDescription> dataDescriptions = new List<DataDescription>();

            // An id without a dot returns only the base inputs.
            if(r.Id?.Contains(".") == true) //just in case it gets called when things are not set up yet
            {
                // For "f1.s2.rule", flowId is "f1" and stepId is "s2".
                string[] flowAndStep = r.Id.Split('.'); //rule id would be flowId.stepId.rule
                string flowId = flowAndStep[0];
                string stepId = flowAndStep[1];

                FlowStep[] steps = null;
                DataDescription[] flowDataDescriptions = FlowEditService.GetDataDescriptionForFlowAndStep(flowId, stepId, out steps);

                for(int i = 0; i < flowDataDescriptions.Length; i++)
                {
                    DataDescription flowData = flowDataDescriptions[i];

                    // Skips names that are already among the base inputs or were added earlier.
                    // For base [A] and flow [A, B, B], the result is [A, B].
                    if(defaultInputDescriptions.FirstOrDefault(dd => flowData.Name == dd.Name) == null && dataDescriptions.FirstOrDefault(dd => dd.Name == flowData.Name) == null)
                    {
                        //we don't want to be able to overwrite default values or flow inputs
                        dataDescriptions.Add(flowData);
                    }
                }
            }

            return defaultInputDescriptions.Concat(dataDescriptions).ToArray();
        }
    }
}
