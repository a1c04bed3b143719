/*
 * Filter the registry returns for behavior type MessageQueueFlowBehavior.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class MessageQueueFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
