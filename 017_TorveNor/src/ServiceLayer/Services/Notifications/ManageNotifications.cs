using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// The default notifications a user chooses to get; the ones left out put the user on their
    /// do-not-notify lists. Starts with the notifications the current user gets now.
    /// </summary>
    public class ManageNotifications
    {
        public ManageNotifications()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string emailAddress = userContext == null || userContext.GetAccount() == null ? null : userContext.GetAccount().EmailAddress;
            CurrentNotifications = GetDefaultNotifications()
                .Where(n => n.DoNotNotify == null || !n.DoNotNotify.Contains(emailAddress))
                .Select(n => n.EntityName)
                .ToArray();
        }

        private static Notification[] GetDefaultNotifications()
        {
            return NotificationService.Instance.GetDefaultNotification(new SystemUserContext()) ?? new Notification[0];
        }

        [PropertyHidden]
        public string[] AllNotifications
        {
            get { return GetDefaultNotifications().Select(n => n.EntityName).OrderBy(n => n).ToArray(); }
        }

        [PropertyClassification(new string[] { "Notifications" }, "My Notifications", 0)]
        [StringList("AllNotifications")]
        public string[] CurrentNotifications { get; set; }
    }
}
