/*
 * Models for entity picker trees. A base model holds entity types, filter names and settings, with
 * subclasses for element registrations, folders and decision types that set ShortTypeName to their
 * class name. Folder classes describe the nodes of the picker tree. The main constructor also
 * writes the types and filter names into the settings object, so model and settings share the same
 * arrays.
 */
using System.Collections.Generic;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Folder.Types;
using System.ComponentModel;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Data.ORMapper;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    public class EntityPickerTreeModel
    {
        /// <summary>
        /// Starts as a fresh object so the parameterless constructor has non-null settings; the
        /// other constructors replace it with the caller's instance.
        /// </summary>
        protected EntityPickerSettings settings = new EntityPickerSettings();
        /// <summary>
        /// Default short name; every subclass here overwrites it with its own class name.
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
        public bool IsForMultiEntityActionHandler;
        private EntityTypeInfo[] types;
        private string[] filterNames;

        public EntityPickerTreeModel()
        {

        }

        /// <summary>
        /// Wraps a single type name in a one-element EntityTypeInfo array and delegates.
        /// </summary>
        public EntityPickerTreeModel(string typeName, string[] filterNames, TorveNor.Design.Properties.Attributes.EntityPickerSettings settings)
            :this(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeName } }, filterNames, settings)
        {
        }

        /// <summary>
        /// The caller's settings object is changed in place, with its Types and FilterNames set to
        /// these arrays, and a null settings throws. Later assignments to EntityTypeInfos or
        /// Filters do not update Settings.
        /// </summary>
        public EntityPickerTreeModel(EntityTypeInfo[] types, string[] filterNames, TorveNor.Design.Properties.Attributes.EntityPickerSettings settings)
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
    }

    public class ElementRegistrationPickerModel : EntityPickerTreeModel
    {
        public ElementRegistrationPickerModel()
        {
            ShortTypeName = GetType().Name;
        }

        /// <summary>
        /// Chain: default ElementRegistration settings with the current folder, then filters built
        /// from the element types and optional sub-type (empty sub-types excluded, no behavior
        /// type), then the base constructor with the single ElementRegistration type.
        /// </summary>
        public ElementRegistrationPickerModel(string currentFolderId, ElementType[] elementTypes, string subElementType = null)
            : this(elementTypes, subElementType, false, null, BuildPickerSettings(currentFolderId))
        {
        }

        private static EntityPickerSettings BuildPickerSettings(string currentFolderId)
        {
            // Sets CurrentFolderId on the object the registry returns and passes that same object
            // on.
            EntityPickerSettings settings = EntityPickerSettingsRegistry.GetDefault(typeof(ElementRegistration).FullName);
            settings.CurrentFolderId = currentFolderId;
            return settings;
        }

        public ElementRegistrationPickerModel(ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, string behaviorTypeName, EntityPickerSettings settings)
            :this(EntitySearchFiltersRegistry.BuildElementRegistrationFilters(elementTypes, subElementType, includeEmptySubElementType, behaviorTypeName), settings)
        {
        }

        public ElementRegistrationPickerModel(string[] filterNames, EntityPickerSettings settings)
            : base(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeof(ElementRegistration).FullName } }, filterNames, settings)
        {
            // Runs after the base constructor, so the class name replaces the default short name.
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
        public DecisionsTypePickerModel()
        { 
            ShortTypeName = GetType().Name;
        }

        public DecisionsTypePickerModel(EntityTypeInfo[] types, string[] filterNames, EntityPickerSettings settings, Dictionary<string, string> userDefinedTypeFoldersInfo)
            : base(types, filterNames, settings)
            
        {
            // Keeps the caller's dictionary reference rather than a copy.
            this.UserDefinedTypeFolders = userDefinedTypeFoldersInfo; 
            ShortTypeName = GetType().Name;
        }

        public Dictionary<string,string> UserDefinedTypeFolders { get; set; } 
    }

    public class PickerFolder
    {
        public PickerFolder()
        {
        }

        public PickerFolder(string id, string displayName, bool isFake = false, bool isExpanded = false)
        {
            Id = id;
            DisplayName = displayName;
            IsFake = isFake;
            IsExpanded = isExpanded;
        }

        /// <summary>
        /// Copies the folder's id and name and keeps the folder itself; a non-null displayName
        /// replaces the name, e.g. a folder named Reports with displayName "My Reports" shows "My
        /// Reports". A null folder throws.
        /// </summary>
        public PickerFolder(FolderForTree folder, string displayName = null, bool isExpanded = false)
            : this(folder.FolderID, folder.FolderName, false, isExpanded)
        {
            IsFake = false;
            Folder = folder;
            if (displayName != null)
                DisplayName = displayName;
        }

        public bool HasSubFolders;
        public bool IsFavourite;
        public EntityHeaderData EntityHeader = null;
        public bool IsSelected;

        public string Id { get; set; }
        public string DisplayName { get; set; }
        public bool IsFake { get; set; }
        public bool IsExpanded { get; set; }
        public FolderForTree Folder { get; private  set; }
    }

    public class TypedPickerFolder : PickerFolder
    {
        /// <summary>
        /// Always fake, with an id derived from the entity type.
        /// </summary>
        public TypedPickerFolder(EntityTypeInfo entityType, string displayName)
            : base(BuildId(entityType), displayName, true)
        {
            EntityType = entityType;
        }

        public EntityTypeInfo EntityType { get; private set; }

        private static string BuildId(EntityTypeInfo entityType)
        {
            // Concatenates the type name, any extension name and a fixed suffix, e.g. Order with
            // extension Ext gives "OrderExt_ENTITYPICKER_FOLDER_ID", and a null or empty extension
            // gives "Order_ENTITYPICKER_FOLDER_ID".
            return entityType.EntityTypeName + (!string.IsNullOrEmpty(entityType.ExtensionTypeName) ? entityType.ExtensionTypeName : string.Empty) + "_ENTITYPICKER_FOLDER_ID";
        }
    }
}
