namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Design.Flow.Service.Debugging.Events;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Debug data entity describing rule execution completion
    /// </summary>
    public class RuleExecutionCompletedEntity : AbstractRuleDebugDataEntity
    {
        /// <summary>
        /// Build an instance of the execution completed debug data entity
        /// </summary>
        /// <param name="name">rule name (for debug indexing)</param>
        /// <param name="start">when the rule execution began</param>
        /// <param name="parent">parent entity: all rule step execution entities show under the debug entity for the rule being executed</param>
        /// <param name="result">overall rule execution result</param>
        public RuleExecutionCompletedEntity(string name, DateTime start, RuleDebugData parent, string lastRuleStepId, RuleExecutionResult result, string outputValueInfo) : base(name, start, parent)
        {
            // The last step ID records where execution stopped, so the debugger can point at that
            // step when the result is incomplete or a breakpoint.
            this.Result = result;
            this.LastRuleStepId = lastRuleStepId;
            this.OutputValueInfo = outputValueInfo;
        }

        /// <summary>
        /// Rule execution result (complete/incomplete/breakpoint)
        /// </summary>
        public RuleExecutionResult Result { get; private set; }

        public string LastRuleStepId { get; private set; }

        /// <summary>
        /// Free-form text describing the rule's output; it is stored exactly as passed in.
        /// </summary>
        public string OutputValueInfo { get; private set; }

        public override string GetEntityShortName()
        { return "Rule Completed"; }

        public override string GetEntityDescription()
        { return ""; }

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Inherits the base actions only; a null base result becomes an empty array.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetEntityActions(userContext, types) ?? new BaseActionType[0]);

            return actions.ToArray();
        }

    }
}
