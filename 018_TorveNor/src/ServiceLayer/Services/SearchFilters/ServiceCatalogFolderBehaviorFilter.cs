/*
 * Filter the registry returns for behavior type ServiceCatalogFolderBehavior.
 */
using TorveNor.ServiceLayer.Services.ServiceCatalog;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ServiceCatalogFolderBehaviorFilter : IEntitySearchFilter
    {
    }
}
