/*
 * Five members, named after the notification targets: entity, email, group, account, accounts.
 */
namespace TorveNor.ServiceLayer.Services.Notifications
{
    public enum NotificationJobType
    {
        Notify,
        NotifyToEmail,
        NotifyToGroup,
        NotifyToAccount,
        NotifyToAccounts
    }
}
