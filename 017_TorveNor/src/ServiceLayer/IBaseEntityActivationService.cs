/*
 * Returns the create actions available in a given folder for a user context.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
	public interface IBaseEntityActivationService
    {
		BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext);
    }
}
