/*
 * Declares a writable handler contract for one ServiceCatalogItem: it returns separate action
 * arrays for using and for editing the item, and exposes a get-only Visible flag that callers
 * cannot set through this interface.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using AngleSharp.Dom;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers
{
    [Writable]
    public interface IServiceCatalogItemHandler
    {
        BaseActionType[] GetServiceActions(AbstractUserContext userContext, ServiceCatalogItem item);
        BaseActionType[] GetEditActions(AbstractUserContext userContext, ServiceCatalogItem item);

        bool Visible { get; }
    }
}
