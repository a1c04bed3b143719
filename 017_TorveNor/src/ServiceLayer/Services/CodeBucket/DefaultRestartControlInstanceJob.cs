/*
 * Runs a five-minute server restart countdown. Run queues a RestartInstanceJob four minutes ahead
 * under a new GUID id and sends an immediate "4 mins" notice to the UI notification queue. It then
 * queues three delegate jobs at one, two and three minutes that send "3 mins", "2 mins" and "1
 * min". Each offset plus its remaining-time text adds up to the four-minute restart point.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
    public class DefaultRestartControlInstanceJob : IThreadJob
    {
        private const string MESSAGE_SUBJECT = "Server Restart";
        /// <summary>
        /// {0} receives the remaining-time text, for example "3 mins".
        /// </summary>
        private const string MESSAGE_TEMPLATE = "Server is going to restart in {0}. Please save your work.";

        /// <summary>
        /// The identifier required by IThreadJob. Run does not read it.
        /// </summary>
        private string id;
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public void Run()
        {
            // Only the restart job gets an Id. The three countdown jobs are queued without one.
            ThreadJobService.AddToQueue( DateUtilities.Now().AddMinutes( 4 ), new RestartInstanceJob() { Id =Guid.NewGuid().ToString() } );
            ClientEventsService.SendEvent( Constants.UI_NOTIFICATION_QUEUE_NAME, new NotificationMessage( MESSAGE_SUBJECT, String.Format( MESSAGE_TEMPLATE, "4 mins" ) ) );
            // The first countdown job fires at now+1, three minutes before the restart at now+4,
            // which is why it says "3 mins".
            ThreadJobService.AddToQueue( DateUtilities.Now().AddMinutes( 1 ), new DefaultThreadJob( delegate
                {
                    ClientEventsService.SendEvent( Constants.UI_NOTIFICATION_QUEUE_NAME, new NotificationMessage( MESSAGE_SUBJECT, String.Format( MESSAGE_TEMPLATE, "3 mins" ) ) );
                } ) );
            ThreadJobService.AddToQueue( DateUtilities.Now().AddMinutes( 2 ), new DefaultThreadJob( delegate
            {
                ClientEventsService.SendEvent( Constants.UI_NOTIFICATION_QUEUE_NAME, new NotificationMessage( MESSAGE_SUBJECT, String.Format( MESSAGE_TEMPLATE, "2 mins" ) ) );
            } ) );
            ThreadJobService.AddToQueue( DateUtilities.Now().AddMinutes( 3 ), new DefaultThreadJob( delegate
            {
                ClientEventsService.SendEvent( Constants.UI_NOTIFICATION_QUEUE_NAME, new NotificationMessage( MESSAGE_SUBJECT, String.Format( MESSAGE_TEMPLATE, "1 min" ) ) );
            } ) );
        }
    }
}
