/*
 * Switches the server into and out of maintenance mode, for administrators only.
 * EnterMaintenanceMode warns the all-users group, saves the MaintenanceMode flag in Settings and
 * stops the message queues. It then schedules a job five minutes later, which checks the running
 * flows and tells administrators whether non-admin flows are still executing. ExitMaintenanceMode
 * clears the flag, restarts the queues in the same way and notifies administrators at once. Both
 * methods find queues the same way: each entity in the message-queues folder is fetched again
 * through DynamicORM by its type name and id, and is acted on only if it implements
 * IProcessingQueue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using System.Runtime.CompilerServices;
using TorveNor.Data.Messaging;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.MaintenanceMode
{
    [AutoRegisterService("MaintenanceModeService", typeof(IMaintenanceModeService))]
    [RegisterUser]
    public class MaintenanceModeService : AuthenticatedService, IMaintenanceModeService
    {
        private readonly Log log = new Log(typeof (MaintenanceModeService));
        /// <summary>
        /// Folder that the administrator notifications point to, and whose change event the
        /// scheduled job raises.
        /// </summary>
        private const String MAINTENANCE_MODE_FOLDER_ID = "58655795-765f-11e9-b6c1-9cb6d0b949fe";

        /// <summary>
        /// Resolved through ServicesHolder, which receives a factory that creates a new service.
        /// </summary>
        public static IMaintenanceModeService Instance =>
            TorveNor.Utilities.ServicesHolder.GetService<IMaintenanceModeService>(() => new MaintenanceModeService());

        public void EnterMaintenanceMode(AbstractUserContext userContext)
        {
            // Only administrator accounts may switch modes, and a context with no account is
            // rejected the same way. The check comes before any notification, setting change or
            // queue action.
            if (userContext.GetAccount() == null || !userContext.GetAccount().IsAdministrator())
            {
                throw new BusinessRuleException("Permission denied");
            }

            //Step 1: Notify the "ALL USERS" group that the system is going into Maintenance mode in 5 minutes.
            NotificationService.Instance.SendPopupNotificationToGroup(userContext, "ALL USERS GROUP", GroupIdentifierType.GroupID, new NotificationMessage
            {
                Subject = "WARNING",
                Text = "This server is being placed in Maintenance Mode, which will begin in 5 minutes."
            });

            // The flag is saved before any queue is stopped, so it is already stored even if a
            // queue fetch or StopQueue throws later on.
            Settings settings = Settings.GetSettings();
            settings.MaintenanceMode = true;
            Settings.SaveSettings();
            
            // stop all queues
            DynamicORM orm = new DynamicORM();
            // The folder listing uses the caller's context. Each listed entity is fetched by its
            // full type name and id, and entities that are not IProcessingQueue are left alone.
            foreach (var dataSource in FolderService.Instance.GetAllEntities(userContext, "MESSAGE_QUEUES_FOLDER_ID"))
            {
                var orma = orm.Fetch(TypeUtilities.FindTypeByFullName(dataSource.TypeName), dataSource.Id);
                if (orma is IProcessingQueue)
                {
                    ((orma as IProcessingQueue)).StopQueue();
                }
            }
            
            // The job runs five minutes from now, matching the warning sent above. The method
            // returns as soon as the job is queued. The job captures userContext for its account
            // lookups and notifications. A fresh Guid string is passed with each job, so repeated
            // calls do not share a value.
            ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(5), new DefaultThreadJob(delegate ()
            {
                // Set once any running flow turns out to have been started by a non-administrator
                // account. It decides which of the two administrator messages is sent.
                bool concurrentRunningFlowsUsingThisInstance = false;
                // Holds the ids of accounts already confirmed as administrators, so each starter
                // account is looked up at most once.
                List<string> runningFlows = new List<string>();
                RunningFlowsDataSource dataSource = new RunningFlowsDataSource();
                object[] data = dataSource.GetObjectsForReport();

                foreach (object record in data)
                {
                    if(record is RunningFlows)
                    {
                        RunningFlows flow = record as RunningFlows;
                        if (runningFlows.Contains(flow.StartedByAccountId))
                        {
                            continue;
                        }
                        else
                        {
                            // The first non-admin starter ends the scan. For example, flows
                            // started by admin A, admin A and then user B cause two lookups (A,
                            // then B) and select the "still executing" message.
                            bool isAdmin = Accounts.AccountService.Instance
                                .GetByID(userContext, flow.StartedByAccountId).IsAdministrator();
                            if (isAdmin)
                            {
                                runningFlows.Add(flow.StartedByAccountId);
                            }
                            else
                            {
                                concurrentRunningFlowsUsingThisInstance = true;
                                break;
                            }
                        }
                    }
                }

                //Step 2: Notify the "ADMINISTRATORS" group that we are in Maintenance mode.
                if (concurrentRunningFlowsUsingThisInstance)
                {
                    // Both messages carry the maintenance folder's id, path and URL. These are
                    // read with a new SystemUserContext rather than the captured caller context.
                    NotificationService.Instance.SendPopupNotificationToGroup(
                        userContext,
                        "ADMINISTRATORS GROUP",
                        GroupIdentifierType.GroupID,
                        new NotificationMessage
                        {
                            Subject = "Administrators",
                            Text =
                                "Zenith instance has been placed in Maintenance Mode, but there are some non-admin flows still being executed.  See the Maintenance Mode page under System Tools for details.",
                            FolderId = MAINTENANCE_MODE_FOLDER_ID,
                            FolderPath = FolderService.Instance.GetByID(new SystemUserContext(), MAINTENANCE_MODE_FOLDER_ID).FullPath,
                            ResponseUrl = FolderService.Instance.GetFolderUrl(new SystemUserContext(), MAINTENANCE_MODE_FOLDER_ID)
                        });
                }
                else
                {
                    NotificationService.Instance.SendPopupNotificationToGroup(
                        userContext,
                        "ADMINISTRATORS GROUP",
                        GroupIdentifierType.GroupID,
                        new NotificationMessage
                        {
                            Subject = "Administrators",
                            Text =
                                "Zenith instance has been placed in Maintenance Mode.",
                            FolderId = MAINTENANCE_MODE_FOLDER_ID,
                            FolderPath = FolderService.Instance.GetByID(new SystemUserContext(), MAINTENANCE_MODE_FOLDER_ID).FullPath,
                            ResponseUrl = FolderService.Instance.GetFolderUrl(new SystemUserContext(), MAINTENANCE_MODE_FOLDER_ID)
                        });
                }

                //Step 3: Don't need to pause all running flows.  That is up to the admin to do, acknowledging the risk of leaving workflows and servers in a weird state.

                // refresh the folder
                ClientEventsService.SendEvent(FolderMessage.FolderChangeEventId, new FolderChangedMessage()
                {
                    FolderId = MAINTENANCE_MODE_FOLDER_ID
                });
            }), Guid.NewGuid().ToString());

        }

        /// <summary>
        /// Undoes EnterMaintenanceMode with no delay: the flag is cleared and saved, the queues
        /// restart, and administrators are told right away.
        /// </summary>
        public void ExitMaintenanceMode(AbstractUserContext userContext)
        {
            if (userContext.GetAccount() == null || !userContext.GetAccount().IsAdministrator())
            {
                throw new BusinessRuleException("Permission denied");
            }

            Settings settings = Settings.GetSettings();
            settings.MaintenanceMode = false;
            Settings.SaveSettings();

            // restart all queues
            DynamicORM orm = new DynamicORM();
            // Unlike entry, the queue folder here is listed with a new SystemUserContext rather
            // than the caller's context.
            foreach (var dataSource in FolderService.Instance.GetAllEntities(new SystemUserContext(), "MESSAGE_QUEUES_FOLDER_ID"))
            {
                var orma = orm.Fetch(TypeUtilities.FindTypeByFullName(dataSource.TypeName), dataSource.Id);
                if (orma is IProcessingQueue)
                {
                    ((orma as IProcessingQueue)).StartQueue();
                }
            }

            //Step 2: Notify the "ADMINISTRATORS" group that we are no longer in Maintenance mode.
            NotificationService.Instance.SendPopupNotificationToGroup(userContext, "ADMINISTRATORS GROUP", GroupIdentifierType.GroupID, new NotificationMessage
            {
                Subject = "Administrators",
                Text = "Zenith instance has exited Maintenance Mode."
            });
            
        }
    }
}
