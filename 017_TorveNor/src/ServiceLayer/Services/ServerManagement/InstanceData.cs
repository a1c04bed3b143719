using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// What the control instance knows of one hosted instance, kept as the extension data of the
    /// instance folder: name, database, hosting configuration, the flags pushed to the instance,
    /// and the counts of users and servers. EntityId is the instance folder id.
    /// </summary>
    [DataContract]
    [ORMEntity("instance_data")]
    [ExtensionForType(typeof(Folder.Folder))]
    [Writable]
    [Exportable]
    public class InstanceData : AbstractEntityExtensionData
    {
        /// <summary>
        /// Folder id of the system prototype instance that new instance databases are restored
        /// from.
        /// </summary>
        internal const string PROTOTYPE_INSTANCE_ID = "PROTOTYPE_INSTANCE_85F93B4F-7FC3-47E9-B437-CC59CA47336B";

        private static ORM<InstanceData> orm = new ORM<InstanceData>();

        [WritableValue]
        [ORMField]
        private string instanceName;

        [WritableValue]
        [ORMField]
        private string databaseName;

        [WritableValue]
        [ORMField]
        private string databaseServerName;

        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string databaseConnectionString;

        [WritableValue]
        [ORMField]
        private string instanceBaseUrl;

        [WritableValue]
        [ORMField]
        private string hostingConfigurationId;

        [WritableValue]
        [ORMField]
        private bool autoStart = true;

        [WritableValue]
        [ORMField]
        private bool? enableClustering;

        [WritableValue]
        [ORMField]
        private bool enableStatisticalTracking;

        [WritableValue]
        [ORMField]
        private bool ignoreAllCertificateErrors;

        [WritableValue]
        [ORMField]
        private string workQueueWorker;

        [WritableValue]
        [ORMField]
        private bool dropDatabaseAfterDelete;

        [WritableValue]
        [ORMField]
        private int numberOfUsers;

        [WritableValue]
        [ORMField]
        private int numberOfServers;

        [WritableValue]
        [ORMField]
        private DateTime? lastLoginDate;

        public InstanceData()
        {
        }

        /// <summary>
        /// Set only from code, through the instance actions and services.
        /// </summary>
        public override bool IsUserSettable => false;

        #region properties

        [DataMember]
        [PropertyClassification(new string[] { "Instance" }, "Instance Name", 0)]
        public string InstanceName
        {
            get { return instanceName; }
            set { instanceName = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Database" }, "Database Name", 0)]
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Database" }, "Database Server Name", 1)]
        public string DatabaseServerName
        {
            get { return databaseServerName; }
            set { databaseServerName = value; }
        }

        /// <summary>
        /// The connection string last worked out by UpdateAllInfoAndStore; GetDatabaseConnectionString
        /// always works it out afresh.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string DatabaseConnectionString
        {
            get { return databaseConnectionString; }
            set { databaseConnectionString = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Instance" }, "Instance Base Url", 1)]
        public string InstanceBaseUrl
        {
            get { return instanceBaseUrl; }
            set { instanceBaseUrl = value; }
        }

        [DataMember]
        [PropertyHidden]
        public string HostingConfigurationId
        {
            get { return hostingConfigurationId; }
            set { hostingConfigurationId = value; }
        }

        /// <summary>
        /// Null when no configuration id is set or none is stored under it.
        /// </summary>
        public HostingConfiguration HostingConfiguration
        {
            get
            {
                if (string.IsNullOrEmpty(HostingConfigurationId))
                    return null;
                return new ORM<HostingConfiguration>().Fetch(HostingConfigurationId, false, false);
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Instance" }, "Auto Start", 2)]
        public bool AutoStart
        {
            get { return autoStart; }
            set { autoStart = value; }
        }

        /// <summary>
        /// Unset counts as off for the callers.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Instance" }, "Enable Clustering", 3)]
        public bool? EnableClustering
        {
            get { return enableClustering; }
            set { enableClustering = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Instance" }, "Enable Statistical Tracking", 4)]
        public bool EnableStatisticalTracking
        {
            get { return enableStatisticalTracking; }
            set { enableStatisticalTracking = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Instance" }, "Ignore All Certificate Errors", 5)]
        public bool IgnoreAllCertificateErrors
        {
            get { return ignoreAllCertificateErrors; }
            set { ignoreAllCertificateErrors = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Instance" }, "Work Queue Worker", 6)]
        public string WorkQueueWorker
        {
            get { return workQueueWorker; }
            set { workQueueWorker = value; }
        }

        /// <summary>
        /// Set by DeleteInstanceWithDatabase just before the instance is deleted.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool DropDatabaseAfterDelete
        {
            get { return dropDatabaseAfterDelete; }
            set { dropDatabaseAfterDelete = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Usage" }, "Number Of Users", 0)]
        public int NumberOfUsers
        {
            get { return numberOfUsers; }
            set { numberOfUsers = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Usage" }, "Number Of Servers", 1)]
        public int NumberOfServers
        {
            get { return numberOfServers; }
            set { numberOfServers = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Usage" }, "Last Login Date", 2)]
        public DateTime? LastLoginDate
        {
            get { return lastLoginDate; }
            set { lastLoginDate = value; }
        }

        #endregion

        #region lookups

        /// <summary>
        /// Null for a null folder or a folder without instance data.
        /// </summary>
        public static InstanceData GetFromFolder(Folder.Folder folder)
        {
            if (folder == null)
                return null;
            return folder.GetExtensionData<InstanceData>();
        }

        public static InstanceData GetByFolderID(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
                return null;
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_id", QueryMatchType.Equals, folderId) }).FirstOrDefault();
        }

        public static InstanceData GetByName(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName))
                return null;
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("instance_name", QueryMatchType.Equals, instanceName) }).FirstOrDefault();
        }

        public static InstanceData[] GetAll()
        {
            return orm.Fetch();
        }

        /// <summary>
        /// The instances whose folders sit directly in the given (contract) folder.
        /// </summary>
        public static InstanceData[] GetAllInFolder(string folderId)
        {
            return GetAll().Where(i => i.GetFolder() != null && i.GetFolder().EntityFolderID == folderId).ToArray();
        }

        public Folder.Folder GetFolder()
        {
            return GetEntity<Folder.Folder>();
        }

        public bool HasFolder()
        {
            return GetFolder() != null;
        }

        /// <summary>
        /// The contract folder is the folder the instance folder is in.
        /// </summary>
        public string GetContractFolderId()
        {
            Folder.Folder folder = GetFolder();
            return folder == null ? null : folder.EntityFolderID;
        }

        public bool IsPrototype()
        {
            return EntityId == PROTOTYPE_INSTANCE_ID;
        }

        public bool IsStarted()
        {
            return ServerInstanceService.Instance.GetStartedServerInstances(new SystemUserContext(), EntityId).Length > 0;
        }

        public bool IsStarting()
        {
            return ServerInstanceService.Instance.GetByInstance(new SystemUserContext(), EntityId).Any(si => si.Status == InstanceStatus.Starting);
        }

        /// <summary>
        /// The prototype and an instance still starting on some server cannot be deleted.
        /// </summary>
        public bool CanBeDeleted()
        {
            return !IsPrototype() && !IsStarting();
        }

        #endregion

        #region database

        /// <summary>
        /// From the hosting configuration's own connection string when it has one, else from the
        /// portal's instance template; see InstanceDatabaseConnectionHelper.
        /// </summary>
        public string GetDatabaseConnectionString()
        {
            return InstanceDatabaseConnectionHelper.GetDatabaseConnectionString(HostingConfigurationId, DatabaseName, DatabaseServerName);
        }

        /// <summary>
        /// The instance connection string without its database, for work on the server itself
        /// (exists, create, drop, restore).
        /// </summary>
        public string GetDatabaseServerConnectionString()
        {
            return InstanceDatabaseConnectionHelper.RemoveDatabaseName(GetDatabaseConnectionString());
        }

        /// <summary>
        /// The size of the instance database in MB, read from the database server on every call.
        /// </summary>
        public int DatabaseSizeMb
        {
            get { return DynamicORM.DatabaseDriver.GetDatabaseSizeMb(GetDatabaseConnectionString()); }
        }

        /// <summary>
        /// What the instances manager needs to start or stop the instance: its name is the app
        /// domain name, its base directory sits beside the control instance's one.
        /// </summary>
        public InstanceParameters GetInstanceParameters()
        {
            return new InstanceParameters()
            {
                AppDomainName = InstanceName,
                InstanceId = EntityId,
                TypeOfInstance = InstanceType.HostedInstance,
                BaseDirectory = Path.Combine(Settings.GetSettings().InstanceBaseDirectory, InstanceName),
                DatabaseConnectString = GetDatabaseConnectionString()
            };
        }

        #endregion

        #region updates

        public void UpdateNumberOfUsers()
        {
            NumberOfUsers = (InstanceUserJoin.GetByInstance(EntityId) ?? new InstanceUserJoin[0]).Length;
        }

        public void UpdateNumberOfServers()
        {
            NumberOfServers = ServerInstanceService.Instance.GetByInstance(new SystemUserContext(), EntityId).Length;
        }

        /// <summary>
        /// Works out the connection string and the counts again and stores the record.
        /// </summary>
        public void UpdateAllInfoAndStore()
        {
            DatabaseConnectionString = GetDatabaseConnectionString();
            UpdateNumberOfUsers();
            UpdateNumberOfServers();
            Store();
        }

        public void SetAutoStart(bool autoStart)
        {
            AutoStart = autoStart;
            Store();
        }

        /// <summary>
        /// A copy that is not yet stored: it has no id and belongs to no folder.
        /// </summary>
        public object Clone()
        {
            InstanceData clone = (InstanceData)MemberwiseClone();
            clone.ExtensionId = null;
            clone.EntityId = null;
            clone.ClearCachedEntity();
            clone.NumberOfUsers = 0;
            clone.NumberOfServers = 0;
            clone.LastLoginDate = null;
            return clone;
        }

        /// <summary>
        /// Tells open views of the instance folder to reload.
        /// </summary>
        public void RefreshFolder()
        {
            ClientEventsService.SendEvent(EntityId, new FolderChangedMessage(EntityId));
        }

        #endregion

        #region comments

        /// <summary>
        /// Adds a system comment to the instance folder.
        /// </summary>
        public void AddComment(string title, string description)
        {
            Comment.CommentService.Instance.AddSystemComment(new SystemUserContext(), EntityId, new Comment.Comment
            {
                CommentName = title,
                CommentDescription = description
            });
        }

        /// <summary>
        /// Records the new status of a server instance, and who caused it, as a comment.
        /// </summary>
        public void AddCommentAboutStatus(ServerInstance serverInstance)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            Comment.Comment comment = new Comment.Comment
            {
                CommentName = string.Format("{0} is {1}", serverInstance, serverInstance.Status),
                CommentDescription = string.Format("Instance '{0}' changed status to {1} at server '{2}'", serverInstance.InstanceName, serverInstance.Status, serverInstance.ServerName)
            };
            comment.ExtensionData = new InstanceCommentExtension(serverInstance.Status)
            {
                InitiatedBy = userContext == null || userContext.GetAccount() == null ? null : userContext.GetAccount().EmailAddress
            };
            Comment.CommentService.Instance.AddSystemComment(new SystemUserContext(), EntityId, comment);
        }

        public void AddCommentAboutLogFile(ServerInstance serverInstance)
        {
            AddComment("Log file attached", string.Format("The log file of {0} is attached to the instance", serverInstance));
        }

        #endregion

        #region lifecycle

        public void BeforeCreated()
        {
            HostingEventLauncher.Run(HostingEventType.InstanceBeforeCreated, this);
        }

        public void AfterCreated()
        {
            HostingEventLauncher.Run(HostingEventType.InstanceAfterCreated, this);
        }

        public void BeforeDeleted()
        {
            HostingEventLauncher.Run(HostingEventType.InstanceBeforeDeleted, this);
        }

        public void AfterDeleted()
        {
            HostingEventLauncher.Run(HostingEventType.InstanceAfterDeleted, this);
        }

        public void BeforeMoved()
        {
            HostingEventLauncher.Run(HostingEventType.InstanceBeforeMoved, this);
        }

        public void AfterMoved()
        {
            HostingEventLauncher.Run(HostingEventType.InstanceAfterMoved, this);
        }

        public void BeforeStarted(ServerInstance serverInstance)
        {
            HostingNotificationSender.Send(HostingNotificationType.Starting, serverInstance);
            HostingEventLauncher.Run(HostingEventType.InstanceBeforeStarted, serverInstance);
        }

        public void AfterStarted(ServerInstance serverInstance)
        {
            HostingNotificationSender.Send(HostingNotificationType.Started, serverInstance);
            HostingEventLauncher.Run(HostingEventType.InstanceAfterStarted, serverInstance);
        }

        public void BeforeStopped(ServerInstance serverInstance)
        {
            HostingNotificationSender.Send(HostingNotificationType.Stopping, serverInstance);
            HostingEventLauncher.Run(HostingEventType.InstanceBeforeStopped, serverInstance);
        }

        public void AfterStopped(ServerInstance serverInstance)
        {
            HostingNotificationSender.Send(HostingNotificationType.Stopped, serverInstance);
            HostingEventLauncher.Run(HostingEventType.InstanceAfterStopped, serverInstance);
        }

        public void AfterFailed(ServerInstance serverInstance)
        {
            HostingNotificationSender.Send(HostingNotificationType.Failed, serverInstance);
        }

        public void BeforeDisabled(ServerInstance serverInstance)
        {
            HostingNotificationSender.Send(HostingNotificationType.Disabling, serverInstance);
        }

        public void AfterDisabled(ServerInstance serverInstance)
        {
            HostingNotificationSender.Send(HostingNotificationType.Disabled, serverInstance);
        }

        #endregion
    }
}
