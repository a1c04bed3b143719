/*
 * Filter the registry returns for behavior type EmailResponseFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class EmailResponseFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
