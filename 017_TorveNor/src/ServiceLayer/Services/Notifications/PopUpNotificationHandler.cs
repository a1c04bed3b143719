using System;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// Delivers a notification as a pop-up in the portal of one account, through the account's UI
    /// notification queue. Handlers for the same account are equal.
    /// </summary>
    public class PopUpNotificationHandler : INotificationHandler
    {
        public string AccountId { get; set; }

        /// <summary>
        /// Pop-ups go out first.
        /// </summary>
        public int DeliveryOrder
        {
            get { return 0; }
        }

        /// <summary>
        /// A handler without an account sends nothing.
        /// </summary>
        public void DoNotification(NotificationMessage message)
        {
            if (string.IsNullOrEmpty(AccountId))
                return;
            ClientEventsService.SendEvent(AccountId, Constants.UI_NOTIFICATION_QUEUE_NAME, message);
        }

        public int CompareTo(object obj)
        {
            INotificationHandler other = obj as INotificationHandler;
            if (other == null)
                throw new ArgumentException("object is not an INotificationHandler");
            int result = DeliveryOrder.CompareTo(other.DeliveryOrder);
            return result != 0 ? result : string.CompareOrdinal(ToString(), other.ToString());
        }

        public override bool Equals(object obj)
        {
            PopUpNotificationHandler other = obj as PopUpNotificationHandler;
            return other != null && string.Equals(AccountId, other.AccountId);
        }

        public override int GetHashCode()
        {
            return (AccountId ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return "PopUp: " + AccountId;
        }
    }
}
