/*
 * Filter the registry returns for behavior type FlowUnitTestRuleBehavior.
 */
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class FlowUnitTestRuleBehaviorFilter : IEntitySearchFilter
    {
    }
}
