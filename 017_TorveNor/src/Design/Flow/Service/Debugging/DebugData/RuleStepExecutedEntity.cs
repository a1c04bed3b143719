namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Design.Flow.Service.Debugging.Events;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Debug data entity describing rule step execution (at completion)
    /// </summary>
    public class RuleStepExecutedEntity : AbstractRuleStepDebugDataEntity
    {

        /// <summary>
        /// Build a step execution entity
        /// </summary>
        /// <param name="name">rule step name</param>
        /// <param name="start">when the step execution began</param>
        /// <param name="parent">parent entity: all rule step execution entities show under the debug entity for the rule being executed</param>
        /// <param name="result">this step's execution result</param>
        public RuleStepExecutedEntity(string name, DateTime start, RuleDebugData parent, string stepId, string stepName, RuleExecutionResult result, RuleStepEvaluation evaluation) : base(name, start, parent, stepId)
        {
            // The displayed Name is replaced with the step name, so the name passed to the base
            // serves only as a placeholder until this point.
            this.Name = this.StepName = stepName;
            this.StepName = stepName;
            this.Result = result;
            this.Evaluation = evaluation;
        }

        /// <summary>
        /// this step's execution result
        /// </summary>
        public RuleExecutionResult Result { get; private set; }

        /// <summary>
        /// Rule step name
        /// </summary>
        public string StepName { get; private set; }

        /// <summary>
        /// Row evaluation information
        /// </summary>
        public RuleStepEvaluation Evaluation { get; private set; }

        public override string GetEntityShortName()
        { return "Rule Step Executed"; }

        public override string GetEntityDescription()
        { return ""; }

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // No extra actions; a null from the base becomes an empty array rather than being
            // passed on.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetEntityActions(userContext, types) ?? new BaseActionType[0]);

            return actions.ToArray();
        }

    }
}
