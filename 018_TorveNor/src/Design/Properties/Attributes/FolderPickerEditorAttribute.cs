/*
 * Marks a string property to be edited with a folder picker. Every constructor ends in an
 * EntityPickerEditorAttribute base constructor, given folder entity types, a root folder id, a
 * title and the desktop and MVC editor type names. Three private fields are set by only some
 * constructors: a system root folder, a folder visibility and a behavior type name. The base class
 * reads them back through the RootSystemFolder, FolderVisibility and FilterNames overrides.
 * BuildEntityTypes turns optional extension type names into the entity type list.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class FolderPickerEditorAttribute : EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// Every EntityTypeInfo built in this class carries this entity type name, with or without
        /// an extension type name.
        /// </summary>
        private const string FOLDER_TYPE_NAME = "TorveNor.ServiceLayer.Services.Folder.Folder";
        
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.FolderPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "FolderPickerEditor";
        private const string DEFAULT_TITLE = "Pick Folder";
        

        /// <summary>
        /// Stays null unless the SystemFolder constructor runs; RootSystemFolder returns it as is.
        /// </summary>
        private SystemFolder? systemFolder;
        /// <summary>
        /// Set only by the constructors that reach the overloads taking a PickerFolderVisibility;
        /// the PickerFolders/PickerActions paths leave it at the enum's default value.
        /// </summary>
        PickerFolderVisibility folderVisibility;
        /// <summary>
        /// When non-empty, FilterNames turns it into one search filter name through the registry;
        /// otherwise no filters are returned.
        /// </summary>
        string behaviorTypeName;
        
        public FolderPickerEditorAttribute()
            : this(null, DEFAULT_TITLE, PickerFolderVisibility.Visible, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        { }

        /// <summary>
        /// Routes through the obsolete overload with a null property name and a null behavior type,
        /// so RootFolderIdPropertyName ends up null and no behavior filter is added.
        /// </summary>
        public FolderPickerEditorAttribute(PickerFolders showFolders)
            : this(null, null, DEFAULT_TITLE, showFolders, PickerActions.Default)
        { }

        public FolderPickerEditorAttribute(string rootFolderId, PickerFolderVisibility folderVisibility = PickerFolderVisibility.Visible)
            : this(rootFolderId, DEFAULT_TITLE, folderVisibility, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        { }

        /// <summary>
        /// The chained constructor passes a null root folder id, so the only root given is this
        /// system folder.
        /// </summary>
        public FolderPickerEditorAttribute(SystemFolder systemRootFolder)
            : this(null, DEFAULT_TITLE, PickerFolderVisibility.Visible, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {
            systemFolder = systemRootFolder;
        }

        /// <summary>
        /// Obsolete - please refrain from using.  This is only here for backwards support
        /// </summary>
        public FolderPickerEditorAttribute(string rootFolderIdPropertyName, string title, Type folderBehaviorType, PickerFolders showFolders = PickerFolders.DefaultShow, PickerActions actions = PickerActions.Default)
            : base(new EntityTypeInfo[]{ new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME }}, 
                    null, title, showFolders, actions, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME )
        {
            // The base receives a null root folder id, so the root is named only through this
            // property name.
            this.RootFolderIdPropertyName = rootFolderIdPropertyName;
            if (folderBehaviorType != null)
                this.behaviorTypeName = folderBehaviorType.FullName;
        }

        /// <summary>
        /// folderBehaviorType must not be null, because FullName is read without a check.
        /// </summary>
        public FolderPickerEditorAttribute(Type folderBehaviorType) : this()
        {
            behaviorTypeName = folderBehaviorType.FullName;
        }

        public FolderPickerEditorAttribute(string rootFolderId, Type folderBehaviorType, string title, PickerFolders showFolders, PickerActions actions)
            : base(new EntityTypeInfo[]{ new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME }}, 
                   rootFolderId, title, showFolders, actions, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {
            if (folderBehaviorType != null)
                this.behaviorTypeName = folderBehaviorType.FullName;
        }

        /// <summary>
        /// Sends the fixed flags true, false, true and default picker actions to the base, then
        /// stores the visibility.
        /// </summary>
        public FolderPickerEditorAttribute(
            string rootFolderId,
            string title,
            PickerFolderVisibility folderVisibility = PickerFolderVisibility.Visible,
            string editorTypeName = EDITOR_TYPE_NAME,
            string mvcEditorTypeName = MVC_EDITOR_TYPE_NAME)
            : base(new EntityTypeInfo[]{ new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME }}, 
                    rootFolderId, title, editorTypeName, mvcEditorTypeName, 
                    true, false, true,
                    PickerActions.Default)
        {
            this.folderVisibility = folderVisibility;
        }


        /// <summary>
        /// Wraps the single extension type name in a one-element array and uses the default editor
        /// names.
        /// </summary>
        public FolderPickerEditorAttribute(
            string extensionTypeName,
            string rootFolderId,
            string title,
            PickerFolderVisibility folderVisibility = PickerFolderVisibility.Visible)
            : this(new string[] { extensionTypeName }, rootFolderId, title, folderVisibility, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {
        }

        public FolderPickerEditorAttribute(
            string[] extensionTypeNames,
            string rootFolderId,
            string title,
            PickerFolderVisibility folderVisibility = PickerFolderVisibility.Visible,
            string editorTypeName = EDITOR_TYPE_NAME,
            string mvcEditorTypeName = MVC_EDITOR_TYPE_NAME)
            : base(BuildEntityTypes(extensionTypeNames),
                    rootFolderId,
                    title,
                    editorTypeName,
                    mvcEditorTypeName,
                    true, false, true,
                    PickerActions.Default)
        {
            this.folderVisibility = folderVisibility;
        }

        /// <summary>
        /// An empty list gives one plain folder entry; otherwise each name gives one folder entry
        /// with that extension. For example, {"A","B"} gives two entries, both with the folder type
        /// name, with extensions "A" and "B".
        /// </summary>
        private static EntityTypeInfo[] BuildEntityTypes(string[] extensionTypes)
        {
            if (ArrayUtilities.IsEmpty(extensionTypes))
                return new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME } };

            return extensionTypes
                    .Select((string ext) =>
                            {
                                return new EntityTypeInfo()
                                {
                                    EntityTypeName = FOLDER_TYPE_NAME,
                                    ExtensionTypeName = ext,
                                };
                            })
                    .ToArray();
        }
        
        protected override SystemFolder? RootSystemFolder
        {
            get { return this.systemFolder; }
        }

        protected override PickerFolderVisibility FolderVisibility
        {
            get { return this.folderVisibility; }
        }
        
        protected override string[] FilterNames
        {
            get
            {
                // For example, a behavior name "X.Y" yields a one-element array holding
                // GetBehaviorFilterName("X.Y"); a null or empty name yields a zero-length array.
                return !string.IsNullOrEmpty(behaviorTypeName)
                    ? new string[] {Services.SearchFilters.EntitySearchFiltersRegistry.GetBehaviorFilterName(behaviorTypeName)}
                    : new string[0];
            }
        }
        
        /// <summary>
        /// Offers this editor only for string properties when editors are chosen at runtime.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }
    }
}
