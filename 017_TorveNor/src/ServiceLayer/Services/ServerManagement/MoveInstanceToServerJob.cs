/*
 * Moves an instance to another server as a background job. Move stops each started server instance
 * of it, assigns it to the target server and starts the server instance found there. Notifications
 * and before and after move hooks wrap these steps. Run then sends a folder-changed event keyed by
 * the instance id. Move has no try/catch, so any failure goes to the caller and skips the
 * remaining steps.
 */
using System;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class MoveInstanceToServerJob : IThreadJob
    {
        private string id;
		private string instanceId;
        private string serverId;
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

        public AbstractUserContext UserContext
        {
            get
            {
                if (this.usercontext == null)
                    this.usercontext = UserContextHolder.GetCurrent();

                return this.usercontext;
            }
        }

        public MoveInstanceToServerJob(string instanceId, string serverId, AbstractUserContext userContext)
        {
            this.Id = Guid.NewGuid().ToString();
            this.instanceId = instanceId;
            this.serverId = serverId;
            this.usercontext = userContext;            
        }

        public void Run() 
        {
            // This passes the field, not the UserContext property, so a null constructor context
            // reaches Move as null.
            Move(this.instanceId, this.serverId, this.usercontext);
            RefreshFolder();
        }

        protected void RefreshFolder()
        {
            // The instance id is used both as the event id and as the folder id in the message.
            if (!string.IsNullOrEmpty(this.instanceId))
                ClientEventsService.SendEvent(this.instanceId, new FolderChangedMessage() { FolderId = this.instanceId });
        }

        internal static void Move(string instanceId, string serverId, AbstractUserContext userContext)
        {
            InstanceData instanceData = InstanceData.GetByFolderID(instanceId);
            Server serverData = ServersService.Instance.GetByID(userContext, serverId);

            // The server object is put into the text through its own string form.
            ServerInstanceActionsHelper.SendNotification(userContext, "Move Instance To Server", $"Moving instance '{instanceData.InstanceName}' to server '{serverData}'", NotificationMessageType.Information);

            instanceData.BeforeMoved();

            // Stop instance if it is running
            ServerInstance[] instances = ServerInstanceService.Instance.GetStartedServerInstances(userContext, instanceId);
            // A null lookup result is treated as no started instances.
            foreach (var instance in instances ?? new ServerInstance[0])
            {
				StopServerInstanceJob.Stop(userContext, instance, true, false);
            }

            // These two calls take the current holder context, not the userContext argument.
            ServerInstanceService.Instance.SetInstanceToServer(UserContextHolder.GetCurrent(), instanceId, serverId);
            ServerInstance destinationServerInstance = ServerInstanceService.Instance.GetServerInstance(UserContextHolder.GetCurrent(), serverId, instanceId);
			// Starts the server instance now paired with the target server; if this throws,
			// AfterMoved and the success notice are skipped.
			StartServerInstanceJob.Start(userContext, destinationServerInstance, false);

            ServerInstanceActionsHelper.SendNotification(userContext, "Instance Moved", $"Instance '{instanceData.InstanceName}' moved successfully", NotificationMessageType.Information);

            instanceData.AfterMoved();        
        }

		private static Log log = new Log(typeof(MoveInstanceToServerJob));
    }
}
