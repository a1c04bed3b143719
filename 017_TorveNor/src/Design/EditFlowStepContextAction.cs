/*
 * Declares a serializable "Edit Flow Step" action with refresh scope None, whose work is handed to
 * an MVC action handler looked up by its name.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design
{
	[DataContract]
	public sealed  class EditFlowStepContextAction : BaseActionType
	{
		public EditFlowStepContextAction() : base("Edit Flow Step", "Edits the flow step", "", ActionRefreshScope.None)
		{
			MvcActionHandler = new MvcActionHandler("EditFlowStepContextActionHandler", false);
		}
	}
}
