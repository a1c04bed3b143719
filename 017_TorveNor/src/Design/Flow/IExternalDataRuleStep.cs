using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleExternalData;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A rule step that evaluates against external data.
    /// </summary>
    public interface IExternalDataRuleStep : IRuleStep, IDataConsumer
    {
        /// <summary>
        /// Evaluates the step against the external data.
        /// </summary>
        ExternalDataRuleDataSet Evaluate(ExternalDataRuleDataSet externalData, RuleStepExecutionData executionData, RuleStepEvaluateSettings evaluateSettings);

        /// <summary>
        /// The priority in which the step is executed.
        /// </summary>
        int ExecutionPriority { get; }
    }
}
