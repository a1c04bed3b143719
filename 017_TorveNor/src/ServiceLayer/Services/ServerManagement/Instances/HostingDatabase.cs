/*
 * Persistent, folder-scoped record of a named database connection string that hosting
 * configurations reference by DatabaseId. Its name is the entity name, exposed as
 * DatabaseConfigurationName, which HostingConfiguration matches when a database is chosen by name.
 * A single edit action edits this object in place and stores it. CreateDefaultLocal seeds a local
 * entry on demand.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Instances
{
	[ORMEntity("hosting_database")]
	[DataContract]
	[Writable]
	public class HostingDatabase : AbstractFolderEntity, INotifyPropertyChanged, IValidationSource
	{
		/// <summary>
		/// Fixed key of the local entry; HostingConfiguration.EnsureDefaultConfig points new
		/// defaults at it.
		/// </summary>
		public const string LOCAL_HOSTING_DATABASE_ID = "LOCAL_HOSTING_DATABASE";
		public const string LOCAL_HOSTING_DATABASE_NAME = "LOCAL";

		public event PropertyChangedEventHandler PropertyChanged;

		[ORMPrimaryKeyField]
		[PropertyHidden]
		[DataMember]
		public string DatabaseId { get; set; }

		/// <summary>
		/// Alias for EntityName, so setting it renames the entity and changes what
		/// DatabaseConnection lookups match.
		/// </summary>
		[DataMember]
		public string DatabaseConfigurationName
		{
			get
			{
				return EntityName;
			}
			set
			{
				EntityName = value;
			}
		}

		[ORMField(typeof(TextFieldConverter))]
		[DataMember]
		public string DatabaseConnectionString { get; set; }

		[PropertyHidden]
		[DataMember]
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

		[PropertyHidden]
		[DataMember]
		public override string EntityName
		{
			get
			{
				return base.EntityName;
			}
			set
			{
				base.EntityName = value;
			}
		}

		/// <summary>
		/// Imposes no validation rules.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			return new ValidationIssue[0];
		}

		public override void BeforeSave()
		{
			base.BeforeSave();
			// Only entities without a key get a sequential GUID, so the fixed local key set by
			// CreateDefaultLocal is kept.
			if (string.IsNullOrEmpty(DatabaseId))
			{
				DatabaseId = SequentialGuid.NewGuid().ToString();
			}
		}

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return (
                    new List<BaseActionType>(base.GetActions(userContext, types))
                    {
                        new EditObjectAction(typeof(HostingDatabase), "Edit Connection", "Edit Hosting Database Configuration Data", "Edit Connection", GetConnection, SaveConnection)
                    }
                    )
                .ToArray();
        }

        /// <summary>
        /// The editor works on this instance itself, so edits apply directly and SaveConnection
        /// stores them.
        /// </summary>
        private object GetConnection()
        {
            return this;
        }

        private void SaveConnection(AbstractUserContext userContext, object obj)
        {
            var orm = new DynamicORM();
            orm.Store(this);
        }

        /// <summary>
        /// Looks for the local entry by key in the entity cache. If it is absent, stores one in the
        /// hosting databases folder using the instance's own database connection string; calls made
        /// after it exists do nothing.
        /// </summary>
        internal static void CreateDefaultLocal()
        {
            HostingDatabase[] all = EntityCache<HostingDatabase>.GetCache().FindAll(delegate(HostingDatabase hd) { return hd != null && Equals(hd.DatabaseId, LOCAL_HOSTING_DATABASE_ID); });
            bool isCreated = !ArrayUtilities.IsEmpty(all);
            if (!isCreated)
            {
                var defaultDatabase = new HostingDatabase()
                {
                    EntityFolderID = "HOSTING DATABASES FOLDER",
                    DatabaseConfigurationName = LOCAL_HOSTING_DATABASE_NAME,
                    DatabaseId = LOCAL_HOSTING_DATABASE_ID,
                    DatabaseConnectionString = Settings.InstanceSettings.DatabaseConnectString
                };
                defaultDatabase.Store();
            }
        }
	}
}
