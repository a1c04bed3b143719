using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// This step will run a matrix rule. Users may select a matrix rule to be run when this step is used.
    /// This step is expected to be used by the favorites of the rule category.
    /// </summary>
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Run Matrix Rule", "Designer Entities", "Rules")]
    public sealed class RunMatrixRuleStepForRuleCategory : RunMatrixRuleStep
    {
        public RunMatrixRuleStepForRuleCategory()
            : base()
        {
        }
    }
}
