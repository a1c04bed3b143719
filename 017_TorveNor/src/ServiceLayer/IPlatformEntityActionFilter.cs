/*
 * Decides for each entity and action whether the action is shown.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer
{
	public interface IPlatformEntityActionFilter
	{
		bool ShowAction(IPlatformEntity entity, BaseActionType action);
	}
}
