/*
 * Filter the registry returns for behavior type ReplaceStringFlowBehavior.
 */
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ReplaceStringFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
