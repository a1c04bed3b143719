using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// Base for what is defined on an integrated database: tables, views, queries, stored
    /// procedures and relationships. A definition lives in the database's folder, whose
    /// DatabaseData extension holds the connection; definitions that return data get a data
    /// structure in their types folder, tied to them by DefinitionId.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    public abstract class AbstractDatabaseDefinition : AbstractFolderEntity, IExportable
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string definitionId;

        [ORMField]
        [WritableValue]
        private bool canBeLookup;

        [ORMField]
        [WritableValue]
        private string databaseName;

        [DataMember]
        public string DefinitionId
        {
            get { return definitionId; }
            set { definitionId = value; }
        }

        /// <summary>
        /// Whether the definition may feed lookup lists (see DBLookupListProvider).
        /// </summary>
        [DataMember]
        public virtual bool CanBeLookup
        {
            get { return canBeLookup; }
            set { canBeLookup = value; }
        }

        /// <summary>
        /// The connection settings of the database the definition is based on: the one named by
        /// DatabaseName, else the database folder that holds the definition. Null when not found.
        /// </summary>
        public DatabaseData GetDatabaseData()
        {
            if (!string.IsNullOrEmpty(databaseName))
            {
                return EntityCache<DatabaseData>.GetCache().AllEntities.FirstOrDefault(d => d.GetEntity() != null && d.GetEntity().EntityName == databaseName);
            }
            Folder.Folder folder = GetFolder();
            return folder == null ? null : folder.GetExtensionData<DatabaseData>();
        }

        /// <summary>
        /// Set when the definition is based on another database, named here, instead of the
        /// database folder that holds it.
        /// </summary>
        [DataMember]
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        public DataBaseTypeEnum DBType
        {
            get { return GetDatabaseData().DBType; }
        }

        public string ConnectionString
        {
            get { return GetDatabaseData().ConnectionString; }
        }

        public string AgentId
        {
            get { return GetDatabaseData().AgentId; }
        }

        public IORMDatabaseInterface GetDriver()
        {
            DatabaseData data = GetDatabaseData();
            return DatabaseDriversInfo.GetDriver(data.DBType, data.ConnectionString, data.EntityId);
        }

        /// <summary>
        /// Designers may delete a definition when they are administrators or may delete in the
        /// database folder; nothing is offered while the deployment lock is on.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            if (Settings.GetSettings().DeploymentLockEnabled)
                return actions.ToArray();

            if (AccountUtility.CanDesign(userContext) && (AccountUtility.HasAdminRights(userContext) || AccountUtility.CanDesignWithFolderPermission(userContext, this.EntityFolderID, FolderPermission.CanDelete)))
            {
                actions.Add(new DeleteEntityAction(this.GetType(), "Delete", "Deletes " + this.EntityName));
            }

            return actions.ToArray();
        }

        /// <summary>
        /// The folder that holds the data structures made for definitions of this kind.
        /// </summary>
        protected abstract Folder.Folder GetTypesFolder();

        /// <summary>
        /// Adds the definition's data structure and the record tying it to the definition.
        /// </summary>
        public virtual IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> result = new List<IORMEntity>(entities ?? new IORMEntity[0]);
            if (string.IsNullOrEmpty(definitionId))
            {
                return result.ToArray();
            }
            DatabaseDefinitionType definitionType = DatabaseDefinitionsHelper.GetDefitionType(definitionId);
            if (definitionType != null)
            {
                result.Add(definitionType);
                var dataStructure = DatabaseDefinitionsHelper.GetDefinedDataStructureById(definitionId, false);
                if (dataStructure != null)
                {
                    result.Add(dataStructure);
                }
            }
            return result.ToArray();
        }
    }
}
