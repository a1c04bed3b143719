/*
 * Filter the registry returns for behavior type EnabledRuleBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class EnabledRuleBehaviorFilter : IEntitySearchFilter
    {
    }
}
