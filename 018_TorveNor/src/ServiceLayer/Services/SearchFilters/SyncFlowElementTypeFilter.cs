/*
 * Entity search filter type implementing IEntitySearchFilter with no declared members.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class SyncFlowElementTypeFilter : IEntitySearchFilter
    {
    }
}
