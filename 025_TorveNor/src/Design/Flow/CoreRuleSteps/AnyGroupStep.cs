/*
 * The group step's Run ignores the execution data and always returns true.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public sealed class AnyGroupStep : AbstractRuleStep
    {
        public override bool Run(RuleStepExecutionData data)
        {
            return true;
        }
    }
}
