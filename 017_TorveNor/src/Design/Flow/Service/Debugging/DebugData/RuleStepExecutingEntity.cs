namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Utilities;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Debug data describing rule step invocation
    /// </summary>
    public class RuleStepExecutingEntity : AbstractRuleStepDebugDataEntity
    {
        /// <summary>
        /// Build a step execution entity
        /// </summary>
        /// <param name="name">rule step name</param>
        /// <param name="start">when the step execution began</param>
        /// <param name="parent">parent entity: all rule step execution entities show under the debug entity for the rule being executed</param>
        public RuleStepExecutingEntity(string name, DateTime start, RuleDebugData parent, string stepId, string stepName, string inputData) : base(name, start, parent, stepId)
        {
            // define execution step name (step can have other names in the online designer, so the different attributes do have semantic relvance)
            this.StepName = stepName;
            // Input data arrives already rendered as a string, so the entity holds a snapshot
            // taken at invocation time.
            this.InputData = inputData;
        }

        /// <summary>
        /// Mapped input data
        /// </summary>
        public string InputData { get; private set;}

        /// <summary>
        /// Rule step name
        /// </summary>
        public string StepName { get; private set; }

        public override string GetEntityShortName()
        { return "Rule Step Executing"; }

        public override string GetEntityDescription()
        { return ""; }

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>(base.GetEntityActions(userContext, types) ?? new BaseActionType[0]);

            return actions.ToArray();
        }
    }

}
