/*
 * Base classes for background jobs, one kind working on an InstanceData record and the other on a
 * ServerInstance. Both keep the user context given at construction. If that context was null, they
 * read the current one from UserContextHolder on first use and keep it. Subclasses override Run;
 * the base Run does nothing, so a subclass can call it first. The server-instance base also has
 * helpers to tell folder views to reload and to wait while an instance is starting.
 */
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public abstract class AbstractInstanceDataJob : IThreadJob
    {
        protected static Log log = new Log("Instance Data Job");

        private string id;
        protected InstanceData instanceData;
        private AbstractUserContext usercontext;

        public string Id
        {
            get
            {
                return id;
            }
            private set
            {
                id = value;
            }
        }

        public AbstractUserContext UserContext
        {
            get { return usercontext ?? (usercontext = UserContextHolder.GetCurrent()); }
        }

        public AbstractInstanceDataJob(InstanceData instanceData, AbstractUserContext userContext)
        {
            // Each job gets a fresh GUID as its Id, so two jobs for the same instance data have
            // different Ids.
            this.Id = Guid.NewGuid().ToString();
            this.instanceData = instanceData;
            this.usercontext = userContext;
        }

        public virtual void Run()
        {
        }
    }

    public abstract class AbstractServerInstanceJob : IThreadJob
    {
        protected static Log log = new Log("Server Instance Job");

        private string id;
        protected readonly ServerInstance serverInstance;

        private AbstractUserContext usercontext;

        public string Id
        {
            // The Id is the server instance's id, so every job for the same server instance
            // reports the same Id.
            get => serverInstance.ServerInstanceId;
        }

        public AbstractUserContext UserContext
        {
            get { return usercontext ?? (usercontext = UserContextHolder.GetCurrent()); }
        }

        public AbstractServerInstanceJob(ServerInstance serverInstance, AbstractUserContext userContext)
        {
            this.serverInstance = serverInstance;
            this.usercontext = userContext;
        }

        public virtual void Run()
        {
        }

        /// <summary>
        /// Tells open views of the instance folder to reload.
        /// </summary>
        protected static void RefreshFolder(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            // An instance with a null or empty HostInstanceId sends no event.
            string folderId = serverInstance.HostInstanceId;
            if (!string.IsNullOrEmpty(folderId))
            {
                ClientEvents.ClientEventsService.SendEvent(folderId, new Folder.FolderChangedMessage(folderId));
            }
        }

        protected void WaitForStatusChanged()
        {
            var status = ServerInstanceService.Instance.GetServerInstanceStatus(UserContext, serverInstance.ServerInstanceId);
            // Blocks the calling thread and polls once a second, logging each reading, for as long
            // as the status is Starting. If the first reading is any other status, the method
            // returns at once.
            while (status == InstanceStatus.Starting)
            {
                System.Threading.Thread.Sleep(1000);
                status = ServerInstanceService.Instance.GetServerInstanceStatus(UserContext, serverInstance.ServerInstanceId);
                log.Debug("Instance {0} status: {1}", serverInstance.Instance.EntityName, status);
            }
        }
    }
}
