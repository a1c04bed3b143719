/*
 * Entity that gives a short name, a description, and its actions for a user context and the
 * requested client kinds.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer {
    public interface IPlatformEntity {

        string GetEntityShortName();

        string GetEntityDescription();

		BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types);
    }
}
