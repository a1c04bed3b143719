/*
 * Models for the entity picker dialog. EntityPickerTreeModel holds the entity types, filter names
 * and settings. Its main constructor writes the types and filters into the settings object as
 * well, so the settings carry them too. Subclasses set ShortTypeName to their runtime class name.
 * ElementRegistrationPickerModel obtains its filters and default settings from registries.
 * PickerFolder and TypedPickerFolder describe the folder nodes shown in the picker.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    /// <summary>
    /// Under DataContract, only members marked DataMember take part in data-contract serialization,
    /// so SessionID is left out.
    /// </summary>
    [DataContract]
    public class EntityPickerContentModel
    {
        [DataMember]
        public string RootFolderId { get; set; }
        [DataMember]
        public ElementType[] ElementTypes { get; set; }
        [DataMember]
        public EntityTypeInfo[] EntityTypeInfos { get; set; }
        [DataMember]
        public string EditingContextID { get; set; }
        public string SessionID { get; set; }
    }

    public class EntityPickerTreeModel
    {
        private EntityTypeInfo[] types;
        private string[] filterNames;
        /// <summary>
        /// A fresh instance serves the parameterless constructor; the main constructor replaces it
        /// with the caller's object.
        /// </summary>
        protected EntityPickerSettings settings = new EntityPickerSettings();

        public bool IsForMultiEntityActionHandler;

        /// <summary>
        /// Reported unless a subclass assigns its own name.
        /// </summary>
        private string shortTypeName = "DefaultEntityPickerModel";

        public virtual string ShortTypeName
        {
            get
            {
                return shortTypeName;
            }
            set
            {
                shortTypeName = value;
            }
        }

        public EntityPickerTreeModel()
        {
        }
        


        /// <summary>
        /// This should only be used for non-extentions.
        /// </summary>
        public EntityPickerTreeModel(string typeName, string[] filterNames, EntityPickerSettings settings)
            : this(new[] { new EntityTypeInfo(){ EntityTypeName = typeName} }, filterNames, settings)
        {
        }

        /// <summary>
        /// Keeps the caller's settings by reference and sets its Types and FilterNames, so that
        /// object is changed for anyone else holding it. Null settings throws.
        /// </summary>
        public EntityPickerTreeModel(EntityTypeInfo[] types, string[] filterNames, EntityPickerSettings settings)
        {
            this.types = types;
            this.Filters = filterNames;
            this.settings = settings;

            this.settings.Types = types;
            this.settings.FilterNames = filterNames;
        }

        public EntityPickerSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
            }
        }

        public EntityTypeInfo[] EntityTypeInfos
        {
            get
            {
                return types;
            }
            set
            {
                types = value;
            }
        }

        public string[] Filters
        {
            get
            {
                return filterNames;
            }
            set
            {
                filterNames = value;
            }
        }

        public ValidationIssue[] ValidationIssues { get; set;}

        public string OkActionName { get; set; }

        public string CancelActionName { get; set; }
    }

    public class ElementRegistrationPickerModel : EntityPickerTreeModel
    {
        public ElementRegistrationPickerModel()
        {
            // GetType() reports the runtime class, so a further subclass would report its own
            // name.
            ShortTypeName = GetType().Name;
        }

        /// <summary>
        /// Builds default settings for the folder, then builds filters from the element types with
        /// includeEmptySubElementType false and no behavior type.
        /// </summary>
        public ElementRegistrationPickerModel(string currentFolderId, ElementType[] elementTypes, string subElementType = null)
            : this(elementTypes, subElementType, false, null, BuildPickerSettings(currentFolderId))
        {
        }

        /// <summary>
        /// Looks up the registry default for ElementRegistration and sets CurrentFolderId on the
        /// returned object.
        /// </summary>
        static EntityPickerSettings BuildPickerSettings(string currentFolderId)
        {
            EntityPickerSettings settings = EntityPickerSettingsRegistry.GetDefault(typeof(ElementRegistration).FullName);
            settings.CurrentFolderId = currentFolderId;
            return settings;
        }

        /// <summary>
        /// The filter names come from EntitySearchFiltersRegistry; the entity type is fixed by the
        /// next constructor.
        /// </summary>
        public ElementRegistrationPickerModel(ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, string behaviorTypeName, EntityPickerSettings settings)
            : this(EntitySearchFiltersRegistry.BuildElementRegistrationFilters(elementTypes, subElementType, includeEmptySubElementType, behaviorTypeName), settings)
        {
        }

        /// <summary>
        /// Always targets ElementRegistration as the single entity type.
        /// </summary>
        public ElementRegistrationPickerModel(string[] filterNames, EntityPickerSettings settings)
            : base(new []{ new EntityTypeInfo() { EntityTypeName = typeof (ElementRegistration).FullName} }, filterNames, settings)
        {
            ShortTypeName = GetType().Name;
        }
    }

    public class FolderPickerModel : EntityPickerTreeModel
    {
        public FolderPickerModel()
        {
            ShortTypeName = GetType().Name;
        }
    }

    public class DecisionsTypePickerModel : EntityPickerTreeModel
    {
        /// <summary>
        /// Only the four-argument constructor sets this; it is null after the parameterless one.
        /// </summary>
        public Dictionary<string, string> UserDefinedTypeFolders { get; set; }
        public DecisionsTypePickerModel()
        {
            ShortTypeName = GetType().Name;
        }

        public DecisionsTypePickerModel(EntityTypeInfo[] types, string[] filterNames, EntityPickerSettings settings, Dictionary<string, string> userDefinedTypeFoldersInfo) : base(types, filterNames, settings)
        {
            ShortTypeName = GetType().Name;
            UserDefinedTypeFolders = userDefinedTypeFoldersInfo;
        }
    }

    public class PickerFolder
    {
        public PickerFolder()
        {}

        public PickerFolder(string id, string displayName, bool isFake = false, bool isExpanded = false)
        {
            Id = id;
            DisplayName = displayName;
            IsFake = isFake;
            IsExpanded = isExpanded;
        }

        /// <summary>
        /// Copies FolderID and FolderName, marks the folder as real and keeps it. A non-null
        /// displayName replaces the folder's name. Null folder throws.
        /// </summary>
        public PickerFolder(FolderForTree folder, string displayName = null, bool isExpanded = false) : this(folder.FolderID, folder.FolderName, false, isExpanded)
        {
            IsFake = false;
            Folder = folder;
            if (displayName != null)
            {
                DisplayName = displayName;
            }
        }

        public string Id { get; set; }
        public string DisplayName { get; set; }
        public bool IsFake { get; set; }
        public bool IsExpanded { get; set; }

        public FolderForTree Folder { get; private set; }

        /// <summary>
        /// No constructor sets these public fields, so they start at their defaults until a caller
        /// fills them.
        /// </summary>
        public bool HasSubFolders;
        public bool IsFavourite;
        public EntityHeaderData EntityHeader;
        public bool IsSelected;
    }

    /// <summary>
    /// Type picker folder which fakes having sub-types
    /// </summary>
    public class TypedPickerFolder : PickerFolder
    {
        /// <summary>
        /// Always marked as fake, with an id derived from the entity type.
        /// </summary>
        public TypedPickerFolder(EntityTypeInfo entityType, string displayName)
            : base(BuildId(entityType), displayName, true)
        {
            EntityType = entityType;
        }

        public EntityTypeInfo EntityType { get; private set; }

        /// <summary>
        /// The extension name is appended without a separator. "A.Order" with "Ext" gives
        /// "A.OrderExt_ENTITYPICKER_FOLDER_ID"; with no extension it gives
        /// "A.Order_ENTITYPICKER_FOLDER_ID".
        /// </summary>
        static string BuildId(EntityTypeInfo entityType)
        {
            return entityType.EntityTypeName + (!string.IsNullOrEmpty(entityType.ExtensionTypeName) ? entityType.ExtensionTypeName : string.Empty) + "_ENTITYPICKER_FOLDER_ID";
        }
    }
}
