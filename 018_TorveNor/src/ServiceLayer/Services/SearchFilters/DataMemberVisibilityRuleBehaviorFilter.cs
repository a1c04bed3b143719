/*
 * Filter the registry returns for behavior type DataStructure.DataMemberVisibilityRule.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class DataMemberVisibilityRuleBehaviorFilter : IEntitySearchFilter
    {
    }
}
