/*
 * Filter the registry returns for behavior type ReportFieldActionFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ReportFieldActionFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
