/*
 * Inverts the starts-with step. It reuses that step's inputs, case setting and rule text, and
 * changes only the verb.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public class StringDoesNotStartsWithRuleStep : StringStartsWithRuleStep
    {
        public override bool Run(RuleStepExecutionData data)
        {
            // The base result is negated, so any outcome the helper treats as false, such as
            // missing input, passes here.
            return !base.Run(data);
        }

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Does Not Start With";
        }
    }
}
