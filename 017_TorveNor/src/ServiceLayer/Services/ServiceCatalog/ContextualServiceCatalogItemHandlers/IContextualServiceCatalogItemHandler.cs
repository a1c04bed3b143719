/*
 * Declares a writable contract that, for a user context and a folder entity, returns the array of
 * action types to offer for that entity.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog.ContextualServiceCatalogItemHandlers
{
    [Writable]
    public interface IContextualServiceCatalogItemHandler
    {
        BaseActionType[] GetServiceActions(AbstractUserContext userContext, AbstractFolderEntity targetEntity);
    }
}
