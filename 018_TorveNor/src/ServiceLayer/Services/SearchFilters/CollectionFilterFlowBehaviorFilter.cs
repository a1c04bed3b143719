/*
 * Filter the registry returns for behavior type CollectionFilterFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class CollectionFilterFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
