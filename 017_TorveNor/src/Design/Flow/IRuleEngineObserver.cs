/*
 * Declares the callbacks a rule observer receives: rule start, rule end with result, value and
 * elapsed time, step start, step end with a boolean result, and rule exceptions.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public interface IRuleEngineObserver
    {
        void RuleStartedExecution(Rule r, FlowStateData inputData);

        void RuleEndedExecution(Rule r, FlowStateData inputData, bool ruleResult, object ruleResultValue, System.TimeSpan executionTime);

        void RuleStepStarted(Rule r, FlowStateData inputData, RuleStep step);

        void RuleStepEnded(Rule r, FlowStateData inputData, RuleStep step, bool result);

        void RuleException(Rule r, System.Exception ex);
    }
}
