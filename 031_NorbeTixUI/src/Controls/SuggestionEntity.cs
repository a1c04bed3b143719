/*
 * Holds the data for one suggestion row. It can be built from entity header data, platform entity
 * data or sub-folder data, and each constructor maps that source's fields onto the same
 * properties. The overloads that take tags chain to the matching single-argument constructor and
 * then attach the tags. EntityType holds a short type name and EntityTypeName holds the name that
 * IsFolder compares with Folder's full type name, so the two can differ for the same entity.
 */
using System;
namespace NorbeTix.UI.Controls
{
    public class SuggestionEntity
    {
        private string folderId;
        private string entityName; 
        private string entityType; 
        private string description;
        private string entityId;
        private string entityTypeName;
        private string[] entityTags;
        /// <summary>
        /// Free-form payload that no constructor sets.
        /// </summary>
        private object tag;

        public string FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }
        public string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }
        public string EntityType
        {
            get { return entityType; }
            set { entityType = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string EntityId
        {
            get { return entityId; }
            set { entityId = value; }
        }
        public string EntityTypeName
        {
            get { return entityTypeName; }
            set { entityTypeName = value; }
        }
        public string[] EntityTags
        {
            get { return entityTags; }
            set { entityTags = value; }
        }
        public object Tag
        {
            get { return tag;}
            set { tag = value; }
        }
        public SuggestionEntity()
        {
        }
        /// <summary>
        /// A header describing a folder uses its own Id as FolderId, and any other entity uses the
        /// id of the folder that contains it. The test compares ShortTypeName with the simple class
        /// name of Folder, without its namespace.
        /// </summary>
        public SuggestionEntity(TorveNor.Data.ORMapper.EntityHeaderData entityHeaderData)
        {
            if (entityHeaderData.ShortTypeName == typeof(TorveNor.ServiceLayer.Services.Folder.Folder).Name)
                FolderId = entityHeaderData.Id;
            else
                FolderId = entityHeaderData.FolderID;
            EntityName = entityHeaderData.EntityName;
            EntityType = entityHeaderData.ShortTypeName;
            Description = entityHeaderData.EntityDescription; 
            EntityId = entityHeaderData.Id;
            EntityTypeName = entityHeaderData.TypeName;
        }
        /// <summary>
        /// Both FolderId and EntityId take the same Id whatever the entity type is, and
        /// EntityTypeName comes from the Type field.
        /// </summary>
        public SuggestionEntity(TorveNor.ServiceLayer.Services.Folder.PlatformEntityData platformEntityData)
        {
            FolderId = platformEntityData.Id;
            EntityName = platformEntityData.Name;
            EntityType = platformEntityData.ShortTypeName;
            Description = platformEntityData.Description;
            EntityId = platformEntityData.Id;
            EntityTypeName = platformEntityData.Type;
        }
        /// <summary>
        /// Runs the header constructor first, so every mapped field is set before the tags are
        /// attached.
        /// </summary>
        public SuggestionEntity(TorveNor.Data.ORMapper.EntityHeaderData entityHeaderData, string[] tags)
            : this(entityHeaderData)
        {
            EntityTags = tags;
        }
        public SuggestionEntity(TorveNor.ServiceLayer.Services.Folder.PlatformEntityData platformEntityData, string[] tags)
            : this(platformEntityData) 
        {
            EntityTags = tags;
        }
        /// <summary>
        /// Fills EntityTypeName with Folder's full name so that IsFolder returns true. Description
        /// and tags stay null.
        /// </summary>
        public SuggestionEntity(TorveNor.ServiceLayer.Services.Folder.SubFolderData subFolderData)
        {
            FolderId = subFolderData.FolderId;
            EntityName = subFolderData.FolderDisplayName;
            EntityType = typeof(TorveNor.ServiceLayer.Services.Folder.Folder).Name;
            EntityId = subFolderData.FolderId;
            EntityTypeName = typeof(TorveNor.ServiceLayer.Services.Folder.Folder).FullName;
        }
        /// <summary>
        /// Requires an exact match with Folder's full type name, so an object built with the
        /// parameterless constructor, where EntityTypeName is null, reports false.
        /// </summary>
        public bool IsFolder
        {
            get { return EntityTypeName == typeof (TorveNor.ServiceLayer.Services.Folder.Folder).FullName; }
        }
    }
}
