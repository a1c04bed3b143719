/*
 * Filter the registry returns for behavior type ReportGroupActionFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ReportGroupActionFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
