/*
 * Handler contracts for assignments. IAssignmentHandler supplies an assignment's actions and its
 * entity's short name, and IAssignmentHandlerAdministrationActions extends it with a separate
 * administration action list.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
	[Writable]
	public interface IAssignmentHandler
	{
		BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment);
		string GetEntityShortName(Assignment assignment);
	}

	public interface IAssignmentHandlerAdministrationActions : IAssignmentHandler
	{
		BaseActionType[] GetAdministrationActions(AbstractUserContext userContext, Assignment assignment);
	}
}
