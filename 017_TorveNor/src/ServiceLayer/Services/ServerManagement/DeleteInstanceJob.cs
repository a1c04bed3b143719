/*
 * Deletes an instance as a background job. Run looks up the instance folder by id, stores its
 * parent folder, turns the folder into InstanceData and hands it to the static Delete, then tells
 * clients to refresh that parent folder. Delete runs the teardown in a fixed order: notify,
 * before-delete hook, stop started server instances, back up the database, remove the data and
 * then the entity, notify, after-delete hook.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class DeleteInstanceJob : IThreadJob
    {
        private string id;
        private string instanceId;
        /// <summary>
        /// Set by Run from the folder it looks up; RefreshFolder does nothing while this is null or
        /// empty.
        /// </summary>
        private string parentFolderId;
        private AbstractUserContext usercontext;

        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public DeleteInstanceJob(string instanceId, AbstractUserContext userContext)
        {
            this.Id = Guid.NewGuid().ToString();
            this.instanceId = instanceId;
            this.usercontext = userContext;
        }

        public AbstractUserContext UserContext
        {
            get
            {
                // A null context passed to the constructor is replaced by the current holder
                // context on first read and then kept.
                if (usercontext == null)
                    usercontext = UserContextHolder.GetCurrent();

                return usercontext;

            }
        }

		protected void RefreshFolder()
        {
            if(!string.IsNullOrEmpty(this.parentFolderId))
                TorveNor.ServiceLayer.Services.ClientEvents.ClientEventsService.SendEvent(TorveNor.Design.Report.RefreshReportMessage.ReportRefreshEventId, new TorveNor.Design.Report.RefreshReportByFolderMessage() { FolderId = parentFolderId });
        }

        public void Run()
        {
            var instanceFolder = TorveNor.ServiceLayer.Services.ServerManagement.InstanceService.Instance.GetByID(UserContext, this.instanceId);
            if (instanceFolder == null)
                throw new Exception("Instance folder is not found with Id: " + this.instanceId);

            // This must be stored before RefreshFolder runs, because the refresh event targets the
            // parent folder.
            this.parentFolderId = instanceFolder.EntityFolderID;
            InstanceData data = InstanceData.GetFromFolder(instanceFolder);
            Delete(data, this.UserContext);

            // Delete catches its own errors, so this refresh is sent even when deletion failed.
            this.RefreshFolder();

        }

        internal static void Delete(InstanceData instanceData, AbstractUserContext userContext)
        {
            try
            {
                ServerInstanceActionsHelper.SendNotification(userContext, "Deleting Instance", $"Deleting instance '{instanceData.InstanceName}'...", TorveNor.ServiceLayer.Services.Notifications.NotificationMessageType.Information);

                // Before Deleted
                instanceData.BeforeDeleted();

                // Stop instance if it is running
                ServerInstance[] instances = ServerInstanceService.Instance.GetByInstance(userContext, instanceData.EntityId);
                foreach (var instance in instances)
                {
                    // Only instances whose status is Started are stopped; instances in any other
                    // status are left alone.
                    if (instance.Status == InstanceStatus.Started)
						StopServerInstanceJob.Stop(userContext, instance, false, false);
                }

                // Backup database first if it exists
                if (instanceData.DatabaseExists())
                {
                    // A failed backup or rename is only logged, and deletion carries on without a
                    // backup.
                    try
                    {
                        BackupInstanceDatabaseJob.Backup(userContext, instanceData);
                        instanceData.RenameDatabaseAsDeleted();
                    }
                    catch (Exception ex)
                    {
                        log.LogError(typeof(DeleteInstanceJob), ex);
                    }
                }

                // The instance data is removed before the entity record is deleted.
                instanceData.Delete();

                // Deletes instance entity
                InstanceService.Instance.Delete(userContext, instanceData.EntityId);
                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Deleted", $"Instance '{instanceData.InstanceName}' deleted successfully", TorveNor.ServiceLayer.Services.Notifications.NotificationMessageType.Information);

                // After Deleted
                instanceData.AfterDeleted();
            }
            catch (Exception ex)
            {
                // The error is logged and reported to the user but not rethrown, so the caller
                // never sees the failure.
                log.LogError(typeof(DeleteInstanceJob), ex, "Error while deleting instance");
                ServerInstanceActionsHelper.SendNotification(userContext, "Deleting Instance Failed", $"Error while deleting instance: {ex.Message}", TorveNor.ServiceLayer.Services.Notifications.NotificationMessageType.Error);
            }
        }

        private static Log log = new Log(typeof(DeleteInstanceJob));
    }
}
