/*
 * Extends DesignerInformation for flows: the element type is always Flow, the subtype is an empty
 * string, and it adds an agent-flow flag, a session id and a step id. CurrentFlowStepId is the
 * only settable value and starts empty. CloneData copies every value, current step included, into
 * a new instance, and the interface version returns that same typed copy.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Contexts
{
	public sealed class FlowDesignerInformation : DesignerInformation, ICloneableData
	{
		public bool IsAgentFlow { get; private set; }
		public string FlowSessionId { get; private set; }
		public string CurrentFlowStepId { get; set; }

		public FlowDesignerInformation( string name, string elementRegistrationId, string folderId, bool isAgentFlow, string flowSessionId )
			: base(name, elementRegistrationId, folderId, ElementType.Flow, string.Empty)
		{
			IsAgentFlow = isAgentFlow;
			FlowSessionId = flowSessionId;
			CurrentFlowStepId = string.Empty;
		}

		#region ICloneableData Members

		object ICloneableData.CloneData()
		{
			return this.CloneData();
		}
		public FlowDesignerInformation CloneData()
		{
			return new FlowDesignerInformation( this.Name, this.ElementRegistrationId, this.FolderId, this.IsAgentFlow, this.FlowSessionId ) {
				CurrentFlowStepId = this.CurrentFlowStepId,
			};
		}

		#endregion
	}
}
