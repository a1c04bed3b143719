/*
 * Filter the registry returns for behavior type ReportSelectedRowFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ReportSelectedRowFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
