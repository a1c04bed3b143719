/*
 * Filter the registry returns for behavior type ReportOutputFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ReportOutputFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
