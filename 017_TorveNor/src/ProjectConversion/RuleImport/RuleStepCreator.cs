using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ProjectConversion.RuleImport
{
    /// <summary>
    /// Makes the rule step that an imported statement names by its verb ("Equals", "Contains" ...):
    /// the step whose toolbox label is the verb, among the steps the rule import factory offers for
    /// the anchor data.
    /// </summary>
    public static class RuleStepCreator
    {
        static readonly Log Log = new Log(typeof(RuleStepCreator));

        /// <summary>
        /// Null when no step has the verb as label, unless throwIfNotFound.
        /// </summary>
        public static IRuleStep Create(string ruleId, DataDescription anchorData, string folderId, string verb, bool throwIfNotFound)
        {
            RuleImportStepFactory factory = new RuleImportStepFactory();
            FlowStepToolboxInformation info = (factory.SearchStepsInformation(ruleId, anchorData, folderId, verb) ?? new FlowStepToolboxInformation[0])
                .FirstOrDefault(i => string.Equals(i.Label?.Trim(), verb?.Trim(), StringComparison.OrdinalIgnoreCase));

            IRuleStep step = info == null ? null : factory.CreateStep(info.StepNode, anchorData, info.StepId);
            if (step == null)
            {
                Log.Warn("No rule step found for verb '{0}'", verb);
                if (throwIfNotFound)
                    throw new BusinessRuleException("No rule step found for verb '" + verb + "'");
            }
            return step;
        }
    }
}
