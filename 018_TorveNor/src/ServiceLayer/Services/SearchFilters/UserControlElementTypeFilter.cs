/*
 * Search filter type the registry names for ElementType.UserControl entries.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class UserControlElementTypeFilter : IEntitySearchFilter
    {
    }
}
