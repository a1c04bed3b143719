/*
 * Persisted link between a server and an instance folder, stored through the ORM in the
 * server_instance_join table together with the reported run status. The Server and Instance
 * properties fetch their relationships the first time they are read, and most other members derive
 * names, URLs and instance data from those two links. BeforeSave requires both links and fills in
 * the folder id, name and description when they are empty, and AfterSave broadcasts a client
 * refresh event. SetStatus stores a new status, writes status comments and, on failure, attaches
 * the remote log file. WaitForStatus polls the service every ten seconds until a requested status
 * is reported or a timeout passes.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ServerManagement;
using System.Diagnostics;
using TorveNor.Design.Properties;
using System.Threading;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using System.Security.Principal;
using System.Security;
using Newtonsoft.Json;
using System.IO;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Helps to run instances installed on the other servers. Uses InterServerCommunicationProxy to retrieve information, stop, unassign instances and etc.
    /// </summary>
    [DataContract]
    [ORMEntity("server_instance_join")]
    public class ServerInstance : AbstractFolderEntity, IPlatformEntityActionFilter
    {
        /// <summary>
        /// Primary key. Exists and WaitForStatus look the entity up by this id.
        /// </summary>
        [ORMPrimaryKeyField]
        private string serverInstanceId;
        private Log log = new Log(typeof(ServerInstance));

        /// <summary>
        /// One ORM shared by all instances; it is used here only by Exists.
        /// </summary>
        private static ORM<ServerInstance> orm = new ORM<ServerInstance>();

        // Fields for parent/child navigation
        private readonly ORMRelationship<Server> server = new ORMRelationship<Server>("server_id", ORMRelationshipType.KeyContained, false);
        /// <summary>
        /// Both links are stored as key columns (server_id and instance_id) on this entity's own
        /// row.
        /// </summary>
        private readonly ORMRelationship<TorveNor.ServiceLayer.Services.Folder.Folder> hostInstance = new ORMRelationship<TorveNor.ServiceLayer.Services.Folder.Folder>("instance_id", ORMRelationshipType.KeyContained, false);
        [ORMField]
        private InstanceStatus status;
        /// <summary>
        /// ServerName and InstanceName rewrite these stored copies from the linked objects each
        /// time they are read.
        /// </summary>
        [ORMField]
        private string serverName;
        [ORMField]
        private string instanceName;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ServerInstance()
            : base()
        {
        }
        /// <summary>
        /// This constructor sets fields and links the objects
        /// </summary>
        public ServerInstance(Server server, TorveNor.ServiceLayer.Services.Folder.Folder instance)
        {
            Server = server;
            Instance = instance;
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public string ServerInstanceId
        {
            get { return serverInstanceId; }
            set { serverInstanceId = value; }
        }

        [ExcludeInDescription]
        public string ServerId
        {
            // Reads the relationship's Value directly rather than the Server property, so no Fetch
            // is triggered here. The value returned is the server's name, not a separate id.
            get
            {
                if (this.server.Value != null)
                    return this.server.Value.ServerName;
                return null;
            }
        }

        [ExcludeInDescription]
        public string HostInstanceId
        {
            get
            {
                if (this.hostInstance.Value != null)
                    return this.hostInstance.Value.FolderID;
                return null;
            }
        }

        [DataMember]
        public InstanceStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        [DataMember]
        public string ServerName
        {
            get 
            {
                // Recomputed from the linked server on every read, so the stored column follows
                // the server. The empty setter drops any assigned value, including one set during
                // deserialization.
                this.serverName = this.Server != null ? this.Server.ServerName : null;
                return serverName;
            }
            set { }
        }

        [DataMember]
        public string InstanceName
        {
            get 
            {
                // Same pattern as ServerName, but it takes the folder's EntityName.
                this.instanceName = this.Instance != null ? this.Instance.EntityName : null;
                return instanceName;
            }
            set { }
        }

        [DataMember]
        public string Url
        {
            get
            {
                // If it was registered without an instance, it can't be opened.
                if (this.Server != null && this.Instance != null)
                    return InstanceUtility.MakePortalUrlOnServer(this);
                // "n/a" is returned when either link is missing, because a portal URL needs both
                // the server and the instance.
                return "n/a";
            }
            set { }
        }

        [DataMember]
        public Server Server
        {
            get 
            {
                // Fetch runs only until the relationship reports it was fetched. Later reads reuse
                // the loaded value, and a value set through the setter is returned as is.
                if (!this.server.WasFetched())
                        this.server.Fetch();
                return this.server.Value; 
            }
            set { this.server.Value = value; }
        }

        [DataMember]
        [ExcludeInDescription]
        public TorveNor.ServiceLayer.Services.Folder.Folder Instance
        {
            get 
            {
                if (!this.hostInstance.WasFetched())
                    this.hostInstance.Fetch();
                return this.hostInstance.Value;
            }
            set { this.hostInstance.Value = value; }
        }

        [ExcludeInDescription]
        public InstanceData InstanceData
        {
            // Not stored. It is obtained through InstanceData.GetFromFolder from the Instance
            // folder on every read.
            get { return InstanceData.GetFromFolder(Instance); }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Returning no actions when either link is missing lets ServerInstanceActionsHelper
            // dereference Server and Instance without null checks.
            if (this.Server == null || this.Instance == null)
                return new BaseActionType[0];
            return ServerInstanceActionsHelper.GetActions(userContext, this);
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Both links are checked even when the entity is being deleted, while the defaults
            // below are filled only when it is not.
            if (this.Server == null)
                throw new LoggedException("Server must be defined");
            if (this.Instance == null)
                throw new LoggedException("Instance must be defined");
            if (!Deleted)
            {
                if (string.IsNullOrEmpty(EntityFolderID))
                {
                    // An entity without a folder is filed under its host instance folder, and
                    // SetStatus later adds log documents to that folder.
                    EntityFolderID = HostInstanceId;
                }

                if (string.IsNullOrEmpty(this.EntityName))
                {
                    // For example, server "srv1" and instance "Sales" give the name "srv1 - Sales"
                    // and the description "Instance 'Sales' assigned to server 'srv1'".
                    this.EntityName = string.Format("{0} - {1}", this.ServerName, this.InstanceName);
                }
                if (string.IsNullOrEmpty(this.EntityDescription))
                    this.EntityDescription = string.Format("Instance '{0}' assigned to server '{1}'", this.InstanceName, this.ServerName);
            }
        }

        public bool IsValid()
        {
            // Valid only when instance data exists, still has its folder, and a server is linked.
            return InstanceData != null && InstanceData.HasFolder() && Server != null;
        }

        public override void AfterSave()
        {
            base.AfterSave();
            
            // Runs after every save, not only after status changes.
            ClientEventsService.SendEvent("RefreshCurrentInstances", new ObjectPlatformEvent());
        }

        public void SetStatus(InstanceStatus instanceStatus, bool addComment = true, string comment = null)
        {
            Status = instanceStatus;
            // The status is stored before any comment or log step, so it stays persisted even if
            // one of those later steps throws.
            this.Store();

            if (addComment)
            {
                InstanceData.AddCommentAboutStatus(this);

                if (!string.IsNullOrEmpty(comment))
                {
                    InstanceData.AddComment(this + " changed status to " + instanceStatus + " with message", comment);
                }

                // On Failed, the instance's log is pulled from the remote server by InstanceName
                // and stored as a "Log" document in this entity's folder. If no file comes back, a
                // comment records that instead.
                if (Status == InstanceStatus.Failed)
                {
                    // uploading log files after failing

                    FileData fd = InterServerCommunicationProxy.GetLogFile(Server, this.InstanceName);
                    if (fd != null)
                    {
                        DocumentService.Instance.AddDocument(
                            UserContextHolder.GetCurrent(),
                            this.EntityFolderID,
                            new TitleDescriptionAndFile
                            {
                                Title = "Log",
                                Description = "LOG File at " + ServerName,
                                File = fd
                            }
                        );
                        InstanceData.AddCommentAboutLogFile(this);
                    }
                    else
                    {
                        InstanceData.AddComment(
                            "Logs file can't be retrieved",
                            "Logs file could not be retrieved from server: " + ServerName);
                    }
                }
            }

            // The folder is refreshed even when addComment is false.
            InstanceData.RefreshFolder();
        }

        internal bool CanBeStopped()
        {
            // With SplitInstancesToProcesses enabled, only a Started instance counts as stoppable;
            // otherwise a Starting one does too.
            if (Settings.GetSettings().SplitInstancesToProcesses)
                return Status == InstanceStatus.Started;
            return Status == InstanceStatus.Started || Status == InstanceStatus.Starting;
        }

        internal bool CanBeDeleted()
        {            
            // Prototype instances are never deletable, and neither is an instance that is still
            // Starting.
            if (InstanceData != null && InstanceData.IsPrototype())
                return false;
            
            if (Status == InstanceStatus.Starting)
                return false;

            return true;
        }

        internal string LogFileName
        {
            get
            {
                // For example, instance "Sales" gives "Sales.log". The download actions pass this
                // bare name, with no directory.
                return InstanceName + ".log";
            }
        }

        internal string UsageFileName
        {
            get
            {
                return InstanceName + ".Usage.csv";
            }
        }

        public bool Exists()
        {
            // Checks by primary key whether the row is still stored.
            return orm.Exists(this.ServerInstanceId, false, false);
        }

        internal void BeforeStopped()
        {
            // The Before and After hooks below forward to the instance data, passing this link so
            // the instance data can see which server the event concerns.
            InstanceData.BeforeStopped(this);
        }

        public void AfterStopped()
        {
            InstanceData.AfterStopped(this);
        }

        internal void BeforeStarted()
        {
            InstanceData.BeforeStarted(this);
        }

        public void AfterStarted()
        {
            InstanceData.AfterStarted(this);
        }
        public void AfterFailed()
        {
            InstanceData.AfterFailed(this);
        }

        internal void BeforeDisabled()
        {
            InstanceData.BeforeDisabled(this);
        }

        public void AfterDisabled()
        {
            InstanceData.AfterDisabled(this);
        }

        internal bool IsOnCurrentServer()
        {
            if (server == null)
                return false;
            return Server.IsCurrent();
        }

        public bool ShowAction(IPlatformEntity entity, BaseActionType action)
        {
            // Hides actions in the "Manage" or "Add" category when they have a Name, and any
            // action whose Name starts with "Delete". For example, "Delete Folder" is hidden and
            // "Start" in "Control Instance" is shown.
            if (action.Name != null)
            {
                if (action.Category == "Manage" || action.Category == "Add") return false;
            }
            if (action.Name != null && action.Name.StartsWith("Delete")) return false;
            return true;
        }

        public override string ToString()
        {
            // Used in user messages, for example "Sales at srv1", and falls back to "n/a" for a
            // missing side.
            return string.Format("{0} at {1}", InstanceName ?? "n/a", ServerName ?? "n/a");
        }

        internal void WaitForStatus( InstanceStatus requestedSatus, int timeoutInMin = 10, bool throwErrorOnTimeout = true)
        {
            // The status is read once before the loop, so a status that is already reached returns
            // without sleeping.
            Status = ServerInstanceService.Instance.GetServerInstanceStatus(UserContextHolder.GetCurrent(), serverInstanceId);

            var endTime = DateTime.Now.AddMinutes(timeoutInMin);

            // Polls every 10 seconds; with the default 10 minutes that is about 60 polls. Status
            // is updated in memory only and is not stored.
            while (Status != requestedSatus && DateTime.Now < endTime)
            {
                Thread.Sleep(TimeSpan.FromSeconds(10));
                Status = ServerInstanceService.Instance.GetServerInstanceStatus(UserContextHolder.GetCurrent(), serverInstanceId);
            }

            // With throwErrorOnTimeout false, the method returns quietly and leaves Status at the
            // last polled value.
            if (throwErrorOnTimeout && Status != requestedSatus)
                throw new LoggedException(string.Format("Server instance '{0}' has to be {1}, but it is {2} after {3} mins of awaiting", this, requestedSatus, Status, timeoutInMin));
        }

    }
}
