/*
 * Provides callbacks that observe rule runs: the start and end of a rule and of each step, plus
 * any exceptions.
 */
using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	public interface IRuleEngineObserver
	{
		void RuleStartedExecution( Rule r, FlowStateData inputData );
		/// <summary>
		/// Reports the boolean result, any result value, and how long the run took.
		/// </summary>
		void RuleEndedExecution( Rule r, FlowStateData inputData, bool ruleResult, object ruleResultValue, TimeSpan executionTime);

        void RuleStepStarted(Rule r, FlowStateData inputData, RuleStep step);
        void RuleStepEnded(Rule r, FlowStateData inputData, RuleStep step, bool result);

		void RuleException( Rule r, Exception ex );
	}
}
