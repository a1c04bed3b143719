namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using System;

    /// <summary>
    /// Base class for rule step debug entities
    /// </summary>
    public abstract class AbstractRuleStepDebugDataEntity : AbstractRuleDebugDataEntity
    {

        /// <summary>
        /// Builds a step-level debug entity, keeping the step ID alongside the name, start time and
        /// parent that the rule-level base records.
        /// </summary>
        public AbstractRuleStepDebugDataEntity(string name, DateTime start, RuleDebugData parent, string stepId) : base(name, start, parent)
        {
            this.StepId = stepId;
        }

        /// <summary>
        /// Rule step ID
        /// </summary>
        public string StepId { get; private set; }

    }
}
