/*
 * Queues a notification about an assignment when run as an ITransactionCompleteAction. Message,
 * Assignment and NotificationTypeID must all be set before Run is called.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public class SendNotificationTrasactionCompleteAction : ITransactionCompleteAction
    {
        public NotificationMessage Message { get; set; }
        public Assignment Assignment { get; set; }
        public String NotificationTypeID { get; set; }
        public void Run()
        {
            INotificationService notificationService = NotificationService.Instance;

            AbstractUserContext sysUserContext = UserContextHolder.GetCurrent();

            // A start date already in the past is replaced by null, so only a future start date
            // reaches QueueNotification.
            DateTime? startDate = Assignment.StartDate < DateUtilities.Now() ? null : Assignment.StartDate;
            notificationService.QueueNotification(sysUserContext, NotificationTypeID, Assignment.AssignmentId, Assignment.EntityFolderID, Message, startDate
                                                              );
        }
    }
}
