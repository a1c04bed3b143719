using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// The header of an entity: one row of entity_header_data per platform entity, whatever its
    /// table. The database triggers of the entity tables (see the script storages) keep the rows in
    /// step with the entities, so the header of any entity can be read by its id alone, and the
    /// entity itself found through TypeName (GetEntity).
    /// </summary>
    [ORMEntity("entity_header_data")]
    [DataContract]
    public class EntityHeaderData : BaseORMEntityWithLogicalDelete
    {
        [ORMPrimaryKeyField("id")]
        private string id;

        [ORMField("entity_name")]
        private string entityName;

        [ORMField("entity_description", typeof(TextFieldConverter))]
        private string entityDescription;

        [ORMField("entity_folder_id", typeof(KeyFieldConverter))]
        private string folderID;

        [ORMField("created_by")]
        private string createdBy;

        [ORMField("created_on_date")]
        private DateTime createdOnDate = new DateTime(0, DateTimeKind.Utc);

        [ORMField("modified_by")]
        private string modifiedBy;

        [ORMField("modified_date")]
        private DateTime modifiedDate = new DateTime(0, DateTimeKind.Utc);

        [ORMField("archived")]
        private bool archived;

        [ORMField("archived_by")]
        private string archivedBy;

        [ORMField("archived_date")]
        private DateTime archivedDate = new DateTime(0, DateTimeKind.Utc);

        [ORMField("administrator_view_only")]
        private bool administratorViewOnly;

        [ORMField("hidden")]
        private bool hidden;

        [ORMField("state")]
        private string state;

        [ORMField("entity_type_name")]
        private string typeName;

        [ORMField("entity_type_short_name")]
        private string shortTypeName;

        [ORMField("table_name")]
        private string tableName;

        [ORMField("extension_type_name")]
        private string extensionTypeName;

        [ORMField("all_tags_data")]
        private string allTagsData;

        [ORMField("search_contents", typeof(TextFieldConverter))]
        private string searchContents;

        public EntityHeaderData()
        {
        }

        /// <summary>
        /// The header of an entity in memory, as the triggers would write it for that entity.
        /// </summary>
        public EntityHeaderData(AbstractEntity entity)
        {
            Type type = entity.GetType();
            this.id = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, false);
            this.entityName = entity.EntityName;
            this.entityDescription = entity.EntityDescription;
            this.createdBy = entity.CreatedBy;
            this.createdOnDate = entity.CreatedOnDate;
            this.modifiedBy = entity.ModifiedBy;
            this.modifiedDate = entity.ModifiedDate;
            this.archived = entity.Archived;
            this.archivedBy = entity.ArchivedBy;
            this.archivedDate = entity.ArchivedDate;
            this.state = entity.State;
            this.typeName = type.FullName;
            this.shortTypeName = type.Name;
            this.tableName = ORMEntityAttribute.Of(type)?.GetTableName(type);
            this.extensionTypeName = entity.ExtensionData?.GetType().FullName;
            this.allTagsData = entity.AllTagsData;
            this.Deleted = entity.Deleted;
            this.DeletedBy = entity.DeletedBy;
            this.DeletedOn = entity.DeletedOn;

            AbstractFolderEntity folderEntity = entity as AbstractFolderEntity;
            if (folderEntity != null)
            {
                this.folderID = folderEntity.EntityFolderID;
                this.hidden = folderEntity.Hidden;
                this.administratorViewOnly = folderEntity.AdministratorViewOnly;
            }
        }

        [DataMember]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        public string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }

        [DataMember]
        public string EntityDescription
        {
            get { return entityDescription; }
            set { entityDescription = value; }
        }

        /// <summary>
        /// The folder that holds the entity; null for entities that are not in a folder.
        /// </summary>
        [DataMember]
        public string FolderID
        {
            get { return folderID; }
            set { folderID = value; }
        }

        [DataMember]
        public string CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; }
        }

        [DataMember]
        public DateTime CreatedOnDate
        {
            get { return createdOnDate; }
            set { createdOnDate = value; }
        }

        [DataMember]
        public string ModifiedBy
        {
            get { return modifiedBy; }
            set { modifiedBy = value; }
        }

        [DataMember]
        public DateTime ModifiedDate
        {
            get { return modifiedDate; }
            set { modifiedDate = value; }
        }

        [DataMember]
        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        [DataMember]
        public string State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Full name of the entity's type.
        /// </summary>
        [DataMember]
        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }

        /// <summary>
        /// Short name of the entity's type, e.g. "Folder" or "Flow".
        /// </summary>
        [DataMember]
        public string ShortTypeName
        {
            get { return shortTypeName; }
            set { shortTypeName = value; }
        }

        /// <summary>
        /// Full name of the type of the entity's extension data, if it has some.
        /// </summary>
        [DataMember]
        public string ExtensionTypeName
        {
            get { return extensionTypeName; }
            set { extensionTypeName = value; }
        }

        /// <summary>
        /// Words and word prefixes of the name that the entity search matches.
        /// </summary>
        [DataMember]
        public string SearchContents
        {
            get { return searchContents; }
            set { searchContents = value; }
        }

        /// <summary>
        /// Fetches the entity this header describes, from its type and id; null when the type is
        /// not loaded or the entity is gone.
        /// </summary>
        public AbstractEntity GetEntity()
        {
            if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(id))
                return null;

            Type type = TypeUtilities.FindTypeByFullName(typeName, true);
            if (type == null)
                return null;

            return new DynamicORM().Fetch(type, id, false, false) as AbstractEntity;
        }
    }
}
