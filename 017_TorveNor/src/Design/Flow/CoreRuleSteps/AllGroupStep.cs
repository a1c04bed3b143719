/*
 * Rule step whose Run returns true for any execution data, so evaluating it never fails.
 */
namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public sealed class AllGroupStep : AbstractRuleStep
    {
        public AllGroupStep()
        {
            
        }
        public override bool Run(RuleStepExecutionData data)
        {
            return true;
        }
    }    
}
