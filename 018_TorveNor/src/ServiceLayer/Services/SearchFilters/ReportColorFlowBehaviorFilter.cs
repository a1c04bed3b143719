/*
 * Filter the registry returns for behavior type ReportColorFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ReportColorFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
