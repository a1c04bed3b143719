/*
 * Filter the registry returns for behavior type ExportedReportFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ExportedReportFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
