using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Debug data for Assignments.
    /// </summary>
    public class AssignmentDebugData : AbstractDebugData
	{
		/// <summary>
		/// Gets the tracking id for the top-most flow where this assignment originated.
		/// </summary>
		public string TopFlowTrackingId { get; private set; }
        /// <summary>
        /// Gets the tracking id for the flow where this assignment was created.
        /// </summary>
		public string FlowTrackingId { get; private set; }
        /// <summary>
        /// Gets the id for the step that created this assignment.
        /// </summary>
		public string StepTrackingId { get; private set; }
        /// <summary>
        /// Gets the id for this assignment.
        /// </summary>
		public string AssignmentId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssignmentDebugData"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="topFlowTrackingId">The top level flow tracking id.</param>
        /// <param name="flowTrackingId">The flow tracking id.</param>
        /// <param name="stepTrackingId">The step id.</param>
        /// <param name="assignmentId">The assignment id.</param>
		public AssignmentDebugData(string name, string entityId, AbstractDebugData parent, string topFlowTrackingId, string flowTrackingId, string stepTrackingId, string assignmentId)
			: base(name, entityId, parent, null, null)
		{
			// The ids link this record back to its flow chain; the base constructor gets null for
			// the last two arguments, so only these properties carry that context.
			this.TopFlowTrackingId = topFlowTrackingId;
			this.FlowTrackingId = flowTrackingId;
			this.StepTrackingId = stepTrackingId;
			this.AssignmentId = assignmentId;
		}

        /// <summary>
        /// Gets the entity short name.
        /// </summary>
        /// <returns></returns>
        public override string GetEntityShortName()
        {
            return "Assignment";
        }

		/// <summary>
        /// Gets the entity description.
		/// </summary>
		/// <returns></returns>
		public override string GetEntityDescription()
		{
			// The description string is returned as written and can differ from the short name;
			// callers that show both may show two different texts.
			return "Assignemnt";
		}

		/// <summary>
		/// Gets the type of the node
		/// </summary>
		public override DebugTreeNodeType NodeType
		{
			get { return DebugTreeNodeType.Assignment; }
		}

		/// <summary>
		/// Returns the same fixed text for every assignment, so the info line never carries ids or
		/// the name.
		/// </summary>
		public override string GetInfo()
		{
			return "Assignment";
		}

        /// <summary>
        /// Gets the entity actions.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="types">The action types</param>
        /// <returns></returns>
        public override BaseActionType[] GetEntityActions(ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionType[] types)
        {
            // Start from the base actions, treating a null result as empty, so the folder actions
            // below are added to them rather than replacing them.
            var actions = new List<BaseActionType>(base.GetEntityActions(userContext, types) ?? new BaseActionType[0]);

            // Folder actions are keyed by the service-layer Assignment type name and AssignmentId,
            // not by this debug object, so actions act on the real assignment. A null result adds
            // nothing.
            actions.AddRange(FolderService.Instance.GetActionsForAnyEntity(userContext, types, typeof(ServiceLayer.Services.Assignments.Assignment).FullName, AssignmentId) ?? new BaseActionType[0]);
            return actions.ToArray();
        }
    }
}
