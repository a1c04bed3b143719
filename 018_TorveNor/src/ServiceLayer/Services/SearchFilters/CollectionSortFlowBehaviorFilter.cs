/*
 * Filter the registry returns for behavior type CollectionSortFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class CollectionSortFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
