/*
 * Filter the registry returns for behavior type CacheFetchFlowBehavior.
 */
using TorveNor.Data.Caching.Interface;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class CacheFetchFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
