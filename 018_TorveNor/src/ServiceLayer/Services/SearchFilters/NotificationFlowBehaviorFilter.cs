/*
 * Filter the registry returns for behavior type NotificationFlowBehavior.
 */
using TorveNor.ServiceLayer.Services.Notifications;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class NotificationFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
