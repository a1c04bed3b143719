/*
 * Like NotificationCommunicationType but adds Flow; members number zero through three.
 */
namespace TorveNor.ServiceLayer.Services.Notifications
{
    public enum NotificationMode
    {
        Email,
        PopUp,
        Sms,
        Flow
    }
}
