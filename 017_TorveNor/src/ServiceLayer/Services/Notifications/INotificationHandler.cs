using System;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// Notification handlers determine the process for delivering a notification.
    /// </summary>
    public interface INotificationHandler : IComparable
    {
        /// <summary>
        /// Called when the Notification engine want to deliver.
        /// </summary>
        /// <param name="message">The message.</param>
        void DoNotification(NotificationMessage message);

        /// <summary>
        /// Used for ordering notification handlers (ex. send notification before email)
        /// </summary>
        int DeliveryOrder { get; }
    }
}
