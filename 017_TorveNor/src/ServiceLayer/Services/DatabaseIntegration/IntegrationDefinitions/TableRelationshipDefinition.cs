/*
 * Stores a relationship between two database tables or views as an ORM entity. For each side it
 * keeps the table name, the table id, up to three field names, and a persisted list of the table's
 * columns. Table names are filled in on demand from the stored ids, by looking up a table
 * definition first and then a view definition. Column lists are read from the live database and
 * held in a three-minute cache. If a read fails, the last persisted list is returned instead. The
 * entity also offers edit and delete actions based on the user's permissions, and clears both
 * caches before each save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [TorveNor.ServiceLayer.Utilities.Exportable]
    public class TableRelationshipDefinition : AbstractDatabaseDefinition
    {
        /// <summary>
        /// fromTableName can be null while fromTableId is set. The FromTableName getter fills it in
        /// from the id the first time it is read.
        /// </summary>
        [ORMField] [WritableValue] private String fromTableName;
        [ORMField] [WritableValue] private String fromTableId;
        [ORMField] [WritableValue] private String fromField;
        [ORMField] [WritableValue] private String fromField1;
        [ORMField] [WritableValue] private String fromField2;

        [ORMField] [WritableValue] private String toTableName;
        [ORMField] [WritableValue] private String toTableId;
        [ORMField] [WritableValue] private String toField;
        [ORMField] [WritableValue] private String toField1;
        [ORMField] [WritableValue] private String toField2;

        /// <summary>
        /// Both getters treat a null Value as "no cached list" and read the columns again from the
        /// database. The cache lifetime is three minutes.
        /// </summary>
        private TimeBoundVariable<RelationshipColumnInfo[]> toInfo = new TimeBoundVariable<RelationshipColumnInfo[]>(TimeSpan.FromMinutes(3));
        private TimeBoundVariable<RelationshipColumnInfo[]> fromInfo = new TimeBoundVariable<RelationshipColumnInfo[]>(TimeSpan.FromMinutes(3));

        /// <summary>
        /// These persisted arrays hold the last column lists that were read successfully. They are
        /// returned when a refresh throws, so the caller gets stale data rather than an exception.
        /// </summary>
        [ORMField (typeof(ORMBinaryFieldConverter))]
        [WritableValue]
        private RelationshipColumnInfo[] toFields;
        [ORMField(typeof(ORMBinaryFieldConverter))]
        [WritableValue]
        private RelationshipColumnInfo[] fromFields;

        /// <summary>
        /// Returns the cached list if it is non-null. Otherwise it reads the columns of
        /// FromTableName, keeps only each column's name and type, and writes the result to both
        /// fromFields and the cache. If the driver returns null, both become null, and the next
        /// call tries the read again.
        /// </summary>
        public RelationshipColumnInfo[] GetFromTableFields(DataBaseTypeEnum type, string connectionString)
        {
            var ret = fromInfo.Value;
            if (ret == null)
            {
                try
                {
                    // Assigning to fromFields, not only to the cache, means the refreshed list is
                    // saved with the entity the next time it is stored.
                    fromFields =
                        DatabaseDriversHelper.GetAllTableColumns(type, connectionString, FromTableName, null, null, null)
                            ?.Select(c => new RelationshipColumnInfo {DbType = c.DBType, Name = c.Name}).ToArray();
                    fromInfo.Value = fromFields;
                }
                catch (Exception e)
                {
                    // The exception is swallowed after logging. The method then falls through and
                    // returns whatever fromFields held before, which may be null.
                    new Log("Database").Warn("could not refresh field defs on relationship " + EntityName);
                }
            }
            else
                return ret;
            return fromFields;
        }

        /// <summary>
        /// Works the same way as GetFromTableFields, but for ToTableName, toFields and the toInfo
        /// cache.
        /// </summary>
        public RelationshipColumnInfo[] GetToTableFields(DataBaseTypeEnum type, string connectionString)
        {
            var ret = toInfo.Value;
            if (ret == null)
            {
                try
                {
                    toFields =
                        DatabaseDriversHelper.GetAllTableColumns(type, connectionString, ToTableName, null, null, null)
                            ?.Select(c => new RelationshipColumnInfo { DbType = c.DBType, Name = c.Name }).ToArray();
                    toInfo.Value = toFields;
                }
                catch (Exception e)
                {
                    new Log("Database").Warn("could not refresh field defs on relationship " + EntityName);
                }
            }
            else
                return ret;
            return toFields; 
        }

        

        [DataMember]
        public String FromTableName
        {
            get
            {
                // The lookup tries DatabaseTableDefinition first, then DatabaseViewDefinition. A
                // name that is found is kept in the field, so later reads skip the ORM. If neither
                // definition exists, the name stays null and every read repeats both fetches.
                if(fromTableName == null && fromTableId != null)
                {
                    BaseDatabaseTableDefinition tableDefn =
                        new ORM<DatabaseTableDefinition>().Fetch(fromTableId, false, false);
                    if (tableDefn == null)
                        tableDefn = new ORM<DatabaseViewDefinition>().Fetch(fromTableId, false, false);
                    if(tableDefn != null)
                        fromTableName = tableDefn.TableName;
                }
                return this.fromTableName;
            }
            set { this.fromTableName = value; }
        }
        [DataMember]
        public String ToTableName
        {
            get
            {
                // Resolves the target side in the same way as FromTableName: table definition
                // first, then view definition.
                if (toTableName == null && toTableId != null)
                {
                    BaseDatabaseTableDefinition tableDefn =
                        new ORM<DatabaseTableDefinition>().Fetch(toTableId, false, false);
                    if (tableDefn == null)
                        tableDefn = new ORM<DatabaseViewDefinition>().Fetch(toTableId, false, false);
                        if (tableDefn != null)
                        toTableName = tableDefn.TableName;
                }
                return this.toTableName;
            }
            set { this.toTableName = value; }
        }
        [DataMember]
        public String FromTableId
        {
            get { return this.fromTableId; }
            set { this.fromTableId = value; }
        }
        [DataMember]
        public String FromField
        {
            get { return this.fromField; }
            set { this.fromField = value; }
        }
        [DataMember]
        public String FromField1
        {
            get { return this.fromField1; }
            set { this.fromField1 = value; }
        }
        [DataMember]
        public String FromField2
        {
            get { return this.fromField2; }
            set { this.fromField2 = value; }
        }
        [DataMember]
        public String ToTableId
        {
            get { return this.toTableId; }
            set { this.toTableId = value; }
        }
        [DataMember]
        public String ToField
        {
            get { return this.toField; }
            set { this.toField = value; }
        }
        [DataMember]
        public String ToField1
        {
            get { return this.toField1; }
            set { this.toField1 = value; }
        }
        [DataMember]
        public String ToField2
        {
            get { return this.toField2; }
            set { this.toField2 = value; }
        }

        /// <summary>
        /// Always false, so a table relationship is never offered as a lookup.
        /// </summary>
        public override bool CanBeLookup
        {
            get
            {
                return false;
            }
        }

        // Method to add the Relationship Definition Object context menu actions, Edit (Table Relationship) and Delete.
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // While the deployment lock is on, no actions are returned at all, not even delete.
            if (TorveNor.ServiceLayer.Settings.GetSettings().DeploymentLockEnabled)
                return actions.ToArray();

            if (AccountUtility.CanDesign(userContext))
            {
                // Editing needs design rights plus either admin rights or CanEdit on the entity's
                // folder.
                if (AccountUtility.HasAdminRights(userContext) || AccountUtility.CanDesignWithFolderPermission(userContext, this.EntityFolderID, FolderPermission.CanEdit))
                {
                    // Saving the dialog runs EditTableRelationshipCallback, which stores the
                    // edited AddEditTableRelationship.
                    actions.Add(new EditObjectAction(typeof(AddEditTableRelationship), "Edit Table Relationship", "Edits table relationship", null, "Edit Relationship", new AddEditTableRelationship(this), EditTableRelationshipCallback) { AllowGroupActions = false, Order = 0, OkActionName = "SAVE RELATIONSHIP", CancelActionName = null });
                }
            }

            if (AccountUtility.CanDesign(userContext))
            {
                // Delete is checked on its own with CanDelete. A user can therefore get delete
                // without edit, or edit without delete.
                if (AccountUtility.HasAdminRights(userContext) || AccountUtility.CanDesignWithFolderPermission(userContext, this.EntityFolderID, FolderPermission.CanDelete))
                {
                    // Asks for a yes/no confirmation, then calls
                    // TableRelationshipService.Instance.Delete.
                    actions.Add(new YesNoAction("Delete", "Delete Table Relationship", TableRelationshipService.Instance.Delete, "Delete Table Relationship", "Are you sure you want to delete this relationship ?"));
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// The cast expects data to be the AddEditTableRelationship that was passed to
        /// EditObjectAction. Any other object would throw InvalidCastException here.
        /// </summary>
        private void EditTableRelationshipCallback(AbstractUserContext userContext, object data)
        {
            ((AddEditTableRelationship)data).Store();
        }

        /// <summary>
        /// Places relationship types in the same folder as the table definition types.
        /// </summary>
        protected override Folder.Folder GetTypesFolder()
        {
            return DatabaseDefinitionsHelper.GetTableDefinitionTypesFolder();
        }

        /// <summary>
        /// Clearing both caches makes the next GetFromTableFields or GetToTableFields call read the
        /// columns again. This way a changed table name or id takes effect at once, instead of
        /// after up to three minutes.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            toInfo.Value = null;
            fromInfo.Value = null;
        }
    }

    /// <summary>
    /// Holds one column's name and database type as strings, copied from the driver's column
    /// metadata by the two field getters above.
    /// </summary>
    [Serializable]
    [Writable]
    public class RelationshipColumnInfo
    {
        [WritableValue] private string name;
        [WritableValue] private string dbType;

        public string Name
        {
            get => name;
            set => name = value;
        }
        public string DbType
        {
            get => dbType;
            set => dbType = value;
        }
    }
}
