/*
 * Passed as communicationType to the group and account send and queue operations.
 */
namespace TorveNor.ServiceLayer.Services.Notifications
{
    public enum NotificationCommunicationType
    {
        Email,
        PopUp,
        SMS
    }
}
