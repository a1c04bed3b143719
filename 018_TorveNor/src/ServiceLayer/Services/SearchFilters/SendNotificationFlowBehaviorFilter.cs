/*
 * Filter the registry returns for behavior type SendNotificationFlowBehavior.
 */
using TorveNor.ServiceLayer.Services.Notifications;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class SendNotificationFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
