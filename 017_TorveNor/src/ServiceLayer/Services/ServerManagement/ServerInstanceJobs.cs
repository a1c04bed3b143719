/*
 * Jobs for server instances, run from the thread job queue. One waits for an instance's status to
 * change; the others back up or clone an instance's database in the background. The backup and
 * clone jobs send a start notification, do the work, then send a success notification. If the work
 * throws, they log the exception, add a comment to the instance data and send an error
 * notification instead of rethrowing. The status job queues itself again every five seconds until
 * the status differs or the time limit passes.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class ServerInstanceStatusChangedJob : AbstractServerInstanceJob
    {
        InstanceStatus pendingStatus;
        private Action onStatusChanged,
            onTimeOut;
        private TimeSpan timeOut = TimeSpan.FromMinutes(5);
        private TimeSpan runningPeriod;

        public ServerInstanceStatusChangedJob(ServerInstance serverInstance, Action onStatusChanged, Action onTimeOut)
            : base(serverInstance, UserContextHolder.GetCurrent())
        {
            // The status at construction is the baseline; any other status that is read later
            // counts as a change.
            pendingStatus = serverInstance.Status;
            this.onStatusChanged = onStatusChanged;
            this.onTimeOut = onTimeOut;
        }

        public override void Run()
        {
            base.Run();
            // runningPeriod starts at zero and grows by 5 s each time the job is queued again. It
            // first exceeds the 5-minute limit at 305 s, so the 62nd run fires onTimeOut after 61
            // status checks.
            if (runningPeriod > this.timeOut)
            {
                onTimeOut();
                return;
            }

            var status = ServerInstanceService.Instance.GetServerInstanceStatus(UserContext, serverInstance.ServerInstanceId);
            // onStatusChanged runs once, and the job is not queued again.
            if (status != pendingStatus)
                this.onStatusChanged();
            else
            {
                this.runningPeriod = this.runningPeriod.Add(TimeSpan.FromSeconds(5));
                // The same job object is queued again under the wait handler name, so it keeps its
                // runningPeriod between runs.
                ThreadJobService.AddToQueue(DateUtilities.Now() + TimeSpan.FromSeconds(5), this, "InstanceStatusWaitHandler");
            }
        }
    }

    public class BackupInstanceDatabaseJob : AbstractInstanceDataJob
    {
        public BackupInstanceDatabaseJob(InstanceData instanceData, AbstractUserContext userContext)
            : base(instanceData, userContext) { }

        public override void Run()
        {
            Backup(this.UserContext, instanceData);
        }

        /// <summary>
        /// Can also be called without the queue, in which case it runs on the caller's thread.
        /// </summary>
        internal static void Backup(AbstractUserContext userContext, InstanceData instanceData)
        {
            try
            {
                ServerInstanceActionsHelper.SendNotification(userContext, "Processing database backup", 
                    $"Processing backup database operation for instance '{instanceData.InstanceName}'...", NotificationMessageType.Information, null);

                // The helper returns the path of the written backup file, which is used in the
                // message and in the report action.
                var destinationFile = TorveNor.ServiceLayer.Services.ServerManagement.Instances.InstanceDatabaseHelper.BackupDatabaseToFile(instanceData, true, true);
                ServerInstanceActionsHelper.SendNotification(userContext, "Database Backup Complete", 
                    $"Database backup created successfully at: '{destinationFile}'", NotificationMessageType.Information, 
                    new EntityReportAction[] { 
                        new EntityReportAction(typeof(InstanceDatabaseBackupNotification), destinationFile)
                    });
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Instance database backup operation failed");

                // The full exception text goes into the instance comment, while the notification
                // carries only the exception message.
                instanceData.AddComment("Backup Database Failed",
                    "Backup database operation failed due to an error: " + ex);

                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Database Backup Failed",
                    $"Database Backup operation failed for instance '{instanceData.InstanceName}' due to an error: {ex.Message}", NotificationMessageType.Error);
            }
        }
    }

    public class CloneInstanceJob : AbstractInstanceDataJob
    {
        string newInstanceName;
        string newDatabaseName;
        string instanceBaseUrl;

        public CloneInstanceJob(InstanceData instanceData, string newInstanceName, string newDatabaseName, string instanceBaseUrl, AbstractUserContext userContext)
            : base(instanceData, userContext) 
        {
            this.newInstanceName = newInstanceName;
            this.newDatabaseName = newDatabaseName;
            this.instanceBaseUrl = instanceBaseUrl;
        }

        public override void Run()
        {
            Clone(this.UserContext, instanceData, newInstanceName, newDatabaseName, instanceBaseUrl);
        }

        internal static void Clone(AbstractUserContext userContext, InstanceData instanceData, string newInstanceName, string newDatabaseName, string instanceBaseUrl)
        {
            try
            {
                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Cloning",
                    $"Cloning the instance '{instanceData.InstanceName}'...", NotificationMessageType.Information, null);

                ServerManagement.Instances.Clone.InstanceCloneHelper.Clone(instanceData, newInstanceName, newDatabaseName, instanceBaseUrl);

                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Cloning Complete",
                    $"The instance '{instanceData.InstanceName}' has been cloned successfully to the new one with name: '{newInstanceName}'", 
                        NotificationMessageType.Information, null);
            }
            catch (Exception ex)
            {
                // Clone failures are logged as errors, while backup failures are logged only as
                // warnings.
                log.Error(ex, "Instance cloning operation failed: " + instanceData.InstanceName);

                instanceData.AddComment("Clone Failed",
                    "Clone operation failed due to an error: " + ex);

                ServerInstanceActionsHelper.SendNotification(userContext, "Instance cloning operation failed",
                    $"Cloning the instance '{instanceData.InstanceName}' failed due to an error: {ex.Message}", NotificationMessageType.Error);
            }
        }
    }
}
