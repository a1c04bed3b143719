/*
 * Persistent, folder-scoped hosting configuration that ties a hosting type to a hosting database
 * and exposes editable properties, actions and validation to the UI. The database is stored as the
 * HostingDatabase key but is shown and set by its name through DatabaseConnection, resolved on
 * every access through a shared ORM. Setters raise PropertyChanged for dependent properties, so
 * attribute-driven visibility updates as the user edits. The action set depends on HostingType:
 * shared-server configurations offer adding instances and assigning modules, while other types
 * start a flow. A per-customer default named Default can be looked up, or created on demand.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServerManagement.Communication;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Instances
{
    [ORMEntity("hosting_configuration")]
    [DataContract]
    [Writable]
    [Exportable]
    public class HostingConfiguration : AbstractFolderEntity, INotifyPropertyChanged, IValidationSource
    {
        private static Log log = new Log(typeof(HostingConfiguration));
        /// <summary>
        /// Shared by every configuration to look up hosting databases by key or to list them all.
        /// </summary>
        private static ORM<HostingDatabase> dbORM = new ORM<HostingDatabase>();

        /// <summary>
        /// Name that marks a folder's default configuration; GetDefaultConfig compares it
        /// case-sensitively.
        /// </summary>
        private const string DEFAULT_NAME = "Default";

		[ORMPrimaryKeyField]
		[DataMember]
        [WritableValue]
        [PropertyHidden]
        public string HostingConfigurationId { get; set; }

		/// <summary>
		/// Key of the referenced HostingDatabase; DatabaseConnection translates it to and from that
		/// database's name.
		/// </summary>
		[ORMField]
		[WritableValue]
		private string databaseConnectionId;

        [ORMField]
        [WritableValue]
        private bool useConnectionStringTemplate;
        
        [ORMField]
        [WritableValue]
        private bool dropInstanceDataBase;

        [ORMField]
        [WritableValue]
        private ConfigurationHostingType hostingType;

        public HostingConfiguration()
        {
        }

        /// <summary>
        /// True only for a shared-server configuration that uses the connection string template. In
        /// that case the database choice is hidden and validation does not require it.
        /// </summary>
        [PropertyHidden]
        public bool IsDataBaseConnectionHidden => this.HostingType == ConfigurationHostingType.SharedServer && this.useConnectionStringTemplate;

        [PropertyHiddenByValue("IsDataBaseConnectionHidden", true, true)]
        [SelectStringEditor("AllDatabaseConfigNames", SelectStringEditorType.DropdownList, true)]
        [DataMember]
        [PropertyClassification("Database Connection", 2)]
        public string DatabaseConnection
        {
            get
            {
                // A null key, or a key with no matching database, yields null, which
                // GetValidationIssues reports as a missing connection.
                var database = dbORM.Fetch(this.databaseConnectionId);

                return database?.EntityName;
            }
            set
            {
                // Null or empty clears the reference without any lookup.
                if (String.IsNullOrEmpty(value))
                {
                    this.databaseConnectionId = value;
                    OnPropertyChanged(nameof(DatabaseConnection));
                    return;
                }

                // The name must match exactly one hosting database. No match and duplicate names
                // both throw, leaving the stored key unchanged; for example, two databases both
                // named LOCAL make LOCAL impossible to set.
                var databases = dbORM.Fetch(false).Where(x => x.DatabaseConfigurationName == value).ToArray();

                if (databases == null || databases.Length != 1)
                    throw new BusinessRuleException("Cannot Set Database Connection");

                this.databaseConnectionId = databases[0].DatabaseId;

                OnPropertyChanged(nameof(DatabaseConnection));
            }
        }

        [DataMember]
        [PropertyHidden]
        public string DatabaseConnectionString
        {
            get
            {
                // Resolved from the current key on every read; assignments through the internal
                // setter have no effect.
                var database = dbORM.Fetch(this.databaseConnectionId);

                return database?.DatabaseConnectionString;
            }
            internal set
            {

            }
        }

        [PropertyHidden]
        [DataMember]
        public string DatabaseConnectionId
        {
            // Sets the key directly, with no lookup and no change notification, as
            // EnsureDefaultConfig does with the local database key.
            get { return this.databaseConnectionId; }
            set { this.databaseConnectionId = value; }
        }

        [PropertyHidden(true)]
        public string[] AllDatabaseConfigNames
        {
            // Supplies the options for the DatabaseConnection dropdown: the names of all hosting
            // databases. The setter does nothing.
            get
            {
                return dbORM.Fetch(false).Select(x => x.EntityName).ToArray();
            }
            set { }
        }

        [PropertyClassification("Use Default Conection String Template", 2)]
        [PropertyHiddenByValue("HostingType", ConfigurationHostingType.SharedServer)]
        public bool UseConnectionStringTemplate
        {
            get { return this.useConnectionStringTemplate; }
            // Also notifies the two properties whose visibility and value depend on the template
            // flag.
            set
            {
                this.useConnectionStringTemplate = value;
                OnPropertyChanged(nameof(UseConnectionStringTemplate));
                OnPropertyChanged(nameof(IsDataBaseConnectionHidden));
                OnPropertyChanged(nameof(DatabaseConnection));
            }
        }

        /// <summary>
        /// Kept in a single field, serialized by the XML field converter.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [DataMember]
        [PropertyClassification("Parameters", 4)]
        public HostingEnvironmentParameter[] Parameters { get; set; }

        [ORMField]
        [DataMember]
        [PropertyClassification("Encryption Key", 5)]
        public byte[] EncryptionKey { get; set; }
        
        [ORMField]
        [DataMember]
        [PropertyClassification("Base URL To Portal", 3)]
        public string BaseURLToPortal { get; set; }

        [PropertyClassification("Hosting Type", 1)]
        [EnumEditor(SelectStringEditorType.RadioList, true)]
        public ConfigurationHostingType HostingType
        {
            get { return this.hostingType; }
            // Changing the type re-evaluates IsDataBaseConnectionHidden and the DatabaseConnection
            // field, and decides which actions GetActions offers.
            set
            {
                this.hostingType = value;
                OnPropertyChanged(nameof(HostingType));
                OnPropertyChanged(nameof(IsDataBaseConnectionHidden));
                OnPropertyChanged(nameof(DatabaseConnection));
            }
        }

        [PropertyClassification("Drop Database on Instance Delete", 7)]
        [PropertyHiddenByValue("HostingType", ConfigurationHostingType.SharedServer)]
        public bool DropInstanceDataBase
        {
            get
            {
                // Reading coerces the flag to false for any non-shared-server type and raises a
                // change. Switching HostingType away from SharedServer therefore clears a
                // previously set flag on the next read.
                if (this.HostingType != ConfigurationHostingType.SharedServer && this.dropInstanceDataBase)
                {
                    this.dropInstanceDataBase = false;
                    OnPropertyChanged(nameof(DropInstanceDataBase));
                }
                return this.dropInstanceDataBase;
            }
            set
            {
                this.dropInstanceDataBase = value;
                OnPropertyChanged(nameof(DropInstanceDataBase));
            }
        }

        [PropertyClassification("Configuration Name", 0)]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
                OnPropertyChanged(nameof(EntityName));
            }
        }

		[PropertyClassification("Description", 6)]
		[ExcludeInDescription]
		[RichTextInputEditor]
		public override string EntityDescription
		{
			get
			{
				return base.EntityDescription;
			}

			set
			{
				base.EntityDescription = value;
			}
		}

        /// <summary>
        /// Places the new configuration in the given customer folder.
        /// </summary>
        public HostingConfiguration(string customerFolderId)
        {
            this.EntityFolderID = customerFolderId;
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            
            // A sequential GUID is assigned only on first save, so re-saving keeps the existing
            // key.
            if (String.IsNullOrEmpty(this.HostingConfigurationId))
            {
                HostingConfigurationId = SequentialGuid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Callback for the module selection action; it forwards the chosen module names for this
        /// configuration's folder.
        /// </summary>
        void ProxySetContractApplications(AbstractUserContext usercontext, string entityid, string[] answer)
        {
            Communication.ControlInstanceCommunicationProxy.SetContractApplications(usercontext, this.EntityFolderID, answer);
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var actions = new List<BaseActionType>();

            actions.AddRange(base.GetActions(userContext, types));

            if (HostingType == ConfigurationHostingType.SharedServer)
            {
                // The new-instance form is seeded with this configuration's folder, key and
                // template flag, and its OK handler creates the instance.
                actions.Add((new EditObjectAction(typeof(AddEditInstance), "Add Instance", "Adds an instance", null, 
                    "Add Instance", 
                    new AddEditInstance(this.EntityFolderID, HostingConfigurationId, UseConnectionStringTemplate), 
                    delegate (AbstractUserContext context, object obj) {  AddEditInstanceHandler.Create(context, (AddEditInstance)obj); }) 
                {
					DisplayType = ActionDisplayType.Primary, 
					Order = 0, 
					RefreshScope = ActionRefreshScope.OwningFolder, 
					OkActionName = "Add Instance", 
					CancelActionName = null 
				}));

                // Both lists are fetched through the proxy each time actions are built. Existing
                // modules are preselected, and all modules are offered in sorted order.
                var allApplications = Communication.ControlInstanceCommunicationProxy.GetAllApplications();
                var existingApplications = Communication.ControlInstanceCommunicationProxy.GetExistingApplications(this.EntityFolderID);
                actions.Add((new MakeMultiStringSelectionAction("Assign Modules", "Assigns modules to contract", 
                    new InvokeServiceParamMethod<string[]>(ProxySetContractApplications) , 
                     MakeMultiSelectionType.CheckedListBox, 
                    "Assign modules to install", 
                    "Select Modules", 
                    "OK", 
                    existingApplications, (from string app in allApplications
                                                 orderby app
                                                 select app
                                                ).ToArray())
                    { 
						DisplayType = ActionDisplayType.Primary,
						Order = 2, 
						RefreshScope = ActionRefreshScope.OwningFolder 
					})
                );
            }
            else
            {
                // Non-shared types instead get a flow action that receives this configuration's
                // key as HostingEnvironmentId.
                actions.Add(new RunFlowWithDataAction("Create EC2 Instance", null, null, "d2738931-e346-11e6-9e52-5cf3706a0203", new DataPair[]{new DataPair("HostingEnvironmentId", HostingConfigurationId)}, false)
                {
                    RefreshScope = ActionRefreshScope.OwningFolder
                });
            }

            // Offered for every hosting type; saving stores this object itself.
            actions.Add(
                new EditObjectAction(typeof(HostingConfiguration), "Edit Configuration", null, "Hosting Configuration", this, delegate () { Store(); })
                {
                    OkActionName = "SAVE",
                    CancelActionName = null
                }
                );

            return actions.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static HostingConfiguration EnsureDefaultConfig(string customerFolderId)
        {
            // A found default is returned unchanged. Otherwise a shared-server default is created
            // and stored, pointing at the local hosting database key that
            // HostingDatabase.CreateDefaultLocal uses, with the template enabled.
            HostingConfiguration result = GetDefaultConfig(customerFolderId);
            // True when an existing default was found.
            bool created = result != null;
            if (!created)
            {
                result = new HostingConfiguration(customerFolderId)
                {
                    EntityName = DEFAULT_NAME,
                    HostingType = ConfigurationHostingType.SharedServer,
                    DatabaseConnectionId = HostingDatabase.LOCAL_HOSTING_DATABASE_ID,
                    UseConnectionStringTemplate = true
                };
                result.Store();
            }
            else
            {
                log.Debug("Default hosting configuration already created at " + customerFolderId);
            }

            return result;
        }

        public static HostingConfiguration GetDefaultConfig(string customerFolderId)
        {
            var folderORM = new ORM<Folder.Folder>();

            var folder = folderORM.Fetch(customerFolderId);

            // A missing folder is an error, whereas a folder without a configuration named Default
            // returns null.
            if (folder == null)
            {
                throw new LoggedException("Customer Folder is not found by Id: " + customerFolderId);
            }

            // If several configurations share the name, the first match wins. A renamed default is
            // no longer found, so EnsureDefaultConfig would create a new one.
            var resultConfig = folder.GetEntitiesOfType<HostingConfiguration>().FirstOrDefault(c => c.EntityName == DEFAULT_NAME);

            return resultConfig;
        }

        /// <summary>
        /// Returns any validation issues.
        /// </summary>
        /// <returns></returns>
        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            // check for database connection field
            if (!this.IsDataBaseConnectionHidden && String.IsNullOrEmpty(this.DatabaseConnection))
            {
                issues.Add(new ValidationIssue(this, "DatabaseConnection is required field", "DatabaseConnection is not specified", BreakLevel.Fatal, nameof(DatabaseConnection)));
            }

            // check for name
            if (String.IsNullOrEmpty(this.EntityName))
            {
                issues.Add(new ValidationIssue(this, "Configuration Name is required field", "Configuration Name is not specified", BreakLevel.Fatal, nameof(EntityName)));
            }

            return issues.ToArray();
        }
    }
}
