/*
 * Members take default values zero through four, so Error is zero.
 */
namespace TorveNor.ServiceLayer.Services.Notifications
{
    public enum NotificationMessageType
    {
        Error,
        Warning,
        Information,
        ActionRequested,
        ActionRequestedTimeBound
    }
}
