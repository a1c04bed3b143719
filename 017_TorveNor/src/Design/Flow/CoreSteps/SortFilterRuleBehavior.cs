using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Base of the behaviors of the hidden rules that a rule collection step (sort or filter) runs
    /// once per item or pair of items. The rule's id is the calling flow's id plus "." plus the
    /// calling step's id; its entity inputs take the item type set on that step.
    /// </summary>
    public abstract class SortFilterRuleBehavior : DefaultRuleBehavior
    {
        /// <summary>
        /// These rules are made by their collection step, never picked by a user.
        /// </summary>
        public override bool IsUserSettable
        {
            get { return false; }
        }

        /// <summary>
        /// Replaces the declared inputs of the given names with inputs of the calling step's item
        /// type. When the step exposes all flow data, the caller's data at the step is added too,
        /// except values named like an entity input, which the step leaves out when it runs the
        /// rule.
        /// </summary>
        protected static DataDescription[] GetRuleInputDeclaration(Rule rule, DataDescription[] inputData, string[] entityNames)
        {
            DataDescription[] declared = inputData ?? new DataDescription[0];
            entityNames = entityNames ?? new string[0];
            FlowStep flowStep = GetCallingStep(rule);
            BaseRuleCollectionSortFilterStep step = flowStep?.WrappedStep as BaseRuleCollectionSortFilterStep;
            if (step == null || step.Type == null)
            {
                return declared;
            }

            List<DataDescription> inputs = new List<DataDescription>(declared.Where(d => d != null && !entityNames.Contains(d.Name)));
            foreach (string entityName in entityNames)
            {
                inputs.Add(new DataDescription(step.Type, entityName));
            }

            if (step is IExposeAllFlowData exposing && exposing.ExposeAllFlowData)
            {
                HashSet<string> names = new HashSet<string>(inputs.Select(i => i.Name));
                foreach (DataDescription callerData in flowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true) ?? new DataDescription[0])
                {
                    if (callerData == null || entityNames.Contains(callerData.Name) || !names.Add(callerData.Name))
                        continue;
                    inputs.Add(callerData);
                }
            }
            return inputs.ToArray();
        }

        /// <summary>
        /// Splits the rule id at its last ".", so "F1.S7" gives flow "F1" and step "S7". An id
        /// without "." or an unknown flow gives null.
        /// </summary>
        private static FlowStep GetCallingStep(Rule rule)
        {
            string id = rule?.Id;
            if (string.IsNullOrEmpty(id) || !id.Contains("."))
            {
                return null;
            }
            int split = id.LastIndexOf('.');
            Flow callingFlow = FlowEngine.GetFlow(id.Substring(0, split));
            return callingFlow?.GetStepById(id.Substring(split + 1));
        }
    }
}
