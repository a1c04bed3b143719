/*
 * Search filter the registry returns for the "Cell" sub-element type key.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class CellSubElementTypeFilter : IEntitySearchFilter
    {
    }
}
