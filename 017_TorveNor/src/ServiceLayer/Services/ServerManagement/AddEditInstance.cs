/*
 * Carries the values of an instance's add/edit form between the form and its handler. The
 * attributes place each property in a group, set its order, and hide or show it depending on other
 * boolean properties. The parameterless constructor defaults AutoStart to true. The add
 * constructor records where the instance will go, and the edit constructor fills the fields from
 * the instance folder, its InstanceData, its server assignments and its account joins. The two
 * dropdown sources, all server names and all work queue worker names, are computed each time they
 * are read.
 */
using System.Linq;
using TorveNor.Design.Flow.FlowQueues;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// What is edited when an instance is added to a contract or its settings are changed (see
    /// AddEditInstanceHandler): name, database, servers, accounts and the instance flags. Built
    /// for an edit from the instance folder, it starts with the instance's current values.
    /// </summary>
    public class AddEditInstance
    {
        public AddEditInstance()
        {
            // New instances start with AutoStart on; the edit constructor overwrites it only when
            // InstanceData exists.
            AutoStart = true;
        }

        /// <summary>
        /// For a new instance in the contract folder, on the given hosting configuration.
        /// </summary>
        public AddEditInstance(string contractFolderId, string hostingConfigurationId, bool useConnectionStringTemplate) : this()
        {
            ContractFolderId = contractFolderId;
            HostingConfigurationId = hostingConfigurationId;
            UseConnectionStringTemplate = useConnectionStringTemplate;
        }

        /// <summary>
        /// For an existing instance.
        /// </summary>
        public AddEditInstance(Folder.Folder instanceFolder) : this()
        {
            // IsEdit is the value that the BooleanPropertyHidden attribute on MigrateDatabase
            // reads, and MigrateAccounts and MigrateModules depend in turn on MigrateDatabase.
            EditInstanceFolder = instanceFolder;
            ContractFolderId = instanceFolder.EntityFolderID;
            InstanceName = instanceFolder.EntityName;
            Description = instanceFolder.EntityDescription;
            IsEdit = true;

            // Without InstanceData, the hosting, database, URL, worker and flag fields keep their
            // defaults, and AutoStart stays true.
            InstanceData instanceData = InstanceData.GetFromFolder(instanceFolder);
            if (instanceData != null)
            {
                HostingConfigurationId = instanceData.HostingConfigurationId;
                DatabaseName = instanceData.DatabaseName;
                DatabaseServerName = instanceData.DatabaseServerName;
                InstanceBaseUrl = instanceData.InstanceBaseUrl;
                // A null EnableClustering reads as false.
                EnableClustering = instanceData.EnableClustering.GetValueOrDefault();
                AutoStart = instanceData.AutoStart;
                EnableStatisticalTracking = instanceData.EnableStatisticalTracking;
                IgnoreAllCertificateErrors = instanceData.IgnoreAllCertificateErrors;
                WorkQueueWorker = instanceData.WorkQueueWorker;
            }

            SystemUserContext userContext = new SystemUserContext();
            // Servers holds the name of every assigned server. Server takes the first one, or null
            // when there is none, so the single-server field still shows a value if clustering is
            // switched off in the form.
            Servers = ServerInstanceService.Instance.GetServersAssignedToInstance(userContext, instanceFolder.FolderID).Select(s => s.ServerName).ToArray();
            Server = Servers.FirstOrDefault();

            // A null join list is treated as empty. Joins without an Account are skipped. Every
            // account goes into AccountEmails, and those flagged IsAdmin also go into
            // AdministratorEmails, so an administrator appears in both lists.
            InstanceUserJoin[] joins = InstanceUserJoin.GetByInstance(instanceFolder.FolderID) ?? new InstanceUserJoin[0];
            AccountEmails = joins.Where(j => j.Account != null).Select(j => j.Account.EmailAddress).ToArray();
            AdministratorEmails = joins.Where(j => j.Account != null && j.IsAdmin).Select(j => j.Account.EmailAddress).ToArray();
        }

        [PropertyHidden]
        public Folder.Folder EditInstanceFolder { get; set; }

        [PropertyHidden]
        public string ContractFolderId { get; set; }

        [PropertyHidden]
        public string HostingConfigurationId { get; set; }

        /// <summary>
        /// With the connection string template the database server is picked; without it the
        /// hosting configuration's own connection string decides it.
        /// </summary>
        [PropertyHidden]
        public bool UseConnectionStringTemplate { get; set; }

        [PropertyHidden]
        public bool IsEdit { get; set; }

        [PropertyClassification(new string[] { "Instance" }, "Instance Name", 0)]
        [RequiredProperty("Instance Name is required")]
        public string InstanceName { get; set; }

        [PropertyClassification(new string[] { "Instance" }, "Description", 1)]
        public string Description { get; set; }

        [PropertyClassification(new string[] { "Instance" }, "Instance Base Url", 2)]
        public string InstanceBaseUrl { get; set; }

        [PropertyClassification(new string[] { "Database" }, "Database Name", 0)]
        [RequiredProperty("Database Name is required")]
        public string DatabaseName { get; set; }

        [PropertyClassification(new string[] { "Database" }, "Database Server Name", 1)]
        [BooleanPropertyHidden("UseConnectionStringTemplate", false)]
        public string DatabaseServerName { get; set; }

        [PropertyClassification(new string[] { "Database" }, "Migrate Database", 2)]
        [BooleanPropertyHidden("IsEdit", true)]
        public bool MigrateDatabase { get; set; }

        [PropertyClassification(new string[] { "Database" }, "Migrate Accounts", 3)]
        [BooleanPropertyHidden("MigrateDatabase", false)]
        public bool MigrateAccounts { get; set; }

        [PropertyClassification(new string[] { "Database" }, "Migrate Modules", 4)]
        [BooleanPropertyHidden("MigrateDatabase", false)]
        public bool MigrateModules { get; set; }

        [PropertyHidden]
        public string[] AllServerNames
        {
            // Queried with a SystemUserContext and sorted by name on every read, so the Server
            // dropdown and the Servers list offer the current servers in alphabetical order.
            get { return ServersService.Instance.GetAll(new SystemUserContext()).Select(s => s.ServerName).OrderBy(s => s).ToArray(); }
        }

        [PropertyClassification(new string[] { "Servers" }, "Enable Clustering", 0)]
        public bool EnableClustering { get; set; }

        /// <summary>
        /// The one server of an instance without clustering.
        /// </summary>
        [PropertyClassification(new string[] { "Servers" }, "Server", 1)]
        [SelectStringEditor("AllServerNames", SelectStringEditorType.DropdownList, true)]
        [BooleanPropertyHidden("EnableClustering", true)]
        public string Server { get; set; }

        /// <summary>
        /// The servers of a clustered instance.
        /// </summary>
        [PropertyClassification(new string[] { "Servers" }, "Servers", 2)]
        [StringList("AllServerNames")]
        [BooleanPropertyHidden("EnableClustering", false)]
        public string[] Servers { get; set; }

        [PropertyClassification(new string[] { "Accounts" }, "Accounts", 0)]
        [SelectAccountsEditor]
        public string[] AccountEmails { get; set; }

        [PropertyClassification(new string[] { "Accounts" }, "Administrators", 1)]
        [SelectAccountsEditor]
        public string[] AdministratorEmails { get; set; }

        [PropertyClassification(new string[] { "Settings" }, "Auto Start", 0)]
        public bool AutoStart { get; set; }

        [PropertyClassification(new string[] { "Settings" }, "Enable Statistical Tracking", 1)]
        public bool EnableStatisticalTracking { get; set; }

        [PropertyClassification(new string[] { "Settings" }, "Ignore All Certificate Errors", 2)]
        public bool IgnoreAllCertificateErrors { get; set; }

        [PropertyHidden]
        public string[] AllWorkQueueWorkers
        {
            // Read from the current flow queue on each access, so the worker profile choices
            // follow its configured worker names.
            get { return FlowQueueService.CurrentFlowQueue.FlowQueueWorkerNames; }
        }

        [PropertyClassification(new string[] { "Settings" }, "Worker Profile", 3)]
        [SelectStringEditor("AllWorkQueueWorkers", SelectStringEditorType.DropdownList, true)]
        public string WorkQueueWorker { get; set; }
    }
}
