using TorveNor.ServiceLayer.Services.ServiceCatalog;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Matching for entities that are <see cref="Folder"/>s with a <see cref="ServiceCatalogFolderBehavior"/>
    /// </summary>
    public class ServiceCatalogFolderBehaviorFilter : BaseFolderBehaviorFilter, IEntitySearchFilter
    {
        /// <summary>
        /// Creates the filter
        /// </summary>
        public ServiceCatalogFolderBehaviorFilter() : base(typeof(ServiceCatalogFolderBehavior).FullName)
        {
        }
    }
}
