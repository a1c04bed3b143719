/*
 * Presents a pending server restart as a platform entity, offering five rescheduling choices. Each
 * confirm action's handler passes a minute count to RestartServer: 0, 10, 30, 60, or -1 for a
 * manual restart. RestartServer first removes the queued job whose id equals the entity id. For
 * any value other than -1, it notifies users and queues a new RestartInstanceJob. The entity id is
 * therefore the id of the restart job it controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.Folder;

using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Formatting = Newtonsoft.Json.Formatting;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
    [DataContract]
    public class RestartControlInstanceEntity : IPlatformEntity
    {
        /// <summary>
        /// Handlers receive this value as entityid, and RestartServer uses it as the queued job id
        /// to remove.
        /// </summary>
        [DataMember]
        public string EntityID { get; set; }


        public string GetEntityShortName()
        {
            return "Server Restart";
        }

        public string GetEntityDescription()
        {
            // This is fixed text. It is not computed from any queued job.
            return "Server is going to restart in 5 mins. If you want to restart at different point of time, click here";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Each choice needs confirmation before its handler runs. Manual restart is listed
            // last.
            return new List<BaseActionType>()
            {
                new ConfirmAction( "Restart in 30 sec", "Restart in 30 s", new InvokeServiceMethod(RestartNow), "Restart in 30 s", "Services will be restarted in 30 seconds."  ),
                new ConfirmAction( "Restart in 10 mins", "Restart in 10 mins", new InvokeServiceMethod(Restart10Mins), "Restart in 10 mins", "Services will be restarted in 10 mins."),
                new ConfirmAction( "Restart in 30 mins", "Restart in 30 mins", new InvokeServiceMethod(Restart30Mins), "Restart in 30 mins", "Services will be restarted in 30 mins."  ),
                new ConfirmAction( "Restart in 1 hour", "Restart in 1 hour", new InvokeServiceMethod(Restart1Hour), "Restart in 1 hour", "Services will be restarted in 1 hour."  ),
                new ConfirmAction( "Will Restart Manually", "Will Restart Manually", new InvokeServiceMethod(RestartManually), "Restart Manually", "You will have to restart the services manually."  ),
            }.ToArray();
        }

        /// <summary>
        /// The value -1 is the manual sentinel: the pending restart job is removed and no new one
        /// is queued.
        /// </summary>
        private void RestartManually(AbstractUserContext usercontext, string entityid)
        {
            RestartServer(entityid, -1);
        }

        private void Restart1Hour(AbstractUserContext usercontext, string entityid)
        {
            RestartServer(entityid, 60);
        }

        private void Restart30Mins(AbstractUserContext usercontext, string entityid)
        {
            RestartServer( entityid, 30 );
        }

        private void Restart10Mins(AbstractUserContext usercontext, string entityid)
        {
            RestartServer( entityid, 10 );
        }

        private void RestartNow(AbstractUserContext usercontext, string entityid)
        {
            RestartServer( entityid, 0 );
        }
        /// <summary>
        /// The minute count can be 0, 10, 30, 60 or -1, as passed by the handlers above.
        /// </summary>
        private void RestartServer(string jobId,double timeInMins)
        {
            // Removal happens before any new scheduling, so only the newly chosen restart stays
            // queued. For -1 it is the only effect.
            ThreadJobService.RemoveFromQueue( jobId );
            // The value -1 fails this test and exits after the removal. Every other value passed
            // by the handlers reschedules.
            if( timeInMins > -1 )
            {
                // Zero means a 30-second delay, not an immediate restart. Its notice and queue
                // time both use 30 seconds.
                if( timeInMins == 0 )
                {
                    ClientEventsService.SendEvent( Constants.UI_NOTIFICATION_QUEUE_NAME, new NotificationMessage( "Service Restart", "Services will be restarted in 30 seconds. Please save your work." ) );
                    ThreadJobService.AddToQueue( DateUtilities.Now().AddSeconds( 30 ), new RestartInstanceJob() { Id = Guid.NewGuid().ToString() } );
                }
                else
                {
                    // For 10 this sends "Services will be restarted in 10 mins. Please save your
                    // work." and queues the restart at now plus 10 minutes.
                    ClientEventsService.SendEvent( Constants.UI_NOTIFICATION_QUEUE_NAME, new NotificationMessage( "Service Restart", "Services will be restarted in " + timeInMins.ToString() + " mins. Please save your work." ) );
                    ThreadJobService.AddToQueue( DateUtilities.Now().AddMinutes( timeInMins ), new RestartInstanceJob() { Id = Guid.NewGuid().ToString() } );
                }
               
            }
        }
    }
}
