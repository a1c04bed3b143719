/*
 * Declares the folder picker for string properties, marked as runtime selectable. Each constructor
 * reaches an EntityPickerEditorAttribute base constructor with folder entity type entries: either
 * one plain entry or, through BuildEntityTypes, one entry per extension type. A constructor may
 * also fill a system root folder, a folder visibility or a behavior type name. The overrides hand
 * these to the base, the behavior name as a search filter name from EntitySearchFiltersRegistry,
 * and any field left unset keeps null or the enum default.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Properties.Attributes
{
	[RuntimeSelectablePropertyEditor]
    public class FolderPickerEditorAttribute : EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
	{
		private const string FOLDER_TYPE_NAME = "TorveNor.ServiceLayer.Services.Folder.Folder";
		private const string EDITOR_TYPE_NAME = "Silverdark.Editors.FolderPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string MVC_EDITOR_TYPE_NAME = "FolderPickerEditor";
		
		private const string DEFAULT_TITLE = "Pick Folder";

		/// <summary>
		/// Null unless the SystemFolder constructor ran; RootSystemFolder returns it.
		/// </summary>
		private SystemFolder? systemFolder;
		/// <summary>
		/// Set only by constructors that take a PickerFolderVisibility, directly or through a
		/// chain. The PickerFolders constructors leave it at the enum's default value.
		/// </summary>
		private PickerFolderVisibility folderVisibility;
		private string behaviorTypeName;
		
		public FolderPickerEditorAttribute() : this((string)null, DEFAULT_TITLE, PickerFolderVisibility.Visible) { }

        /// <summary>
        /// Resolves to the rootFolderId/behavior-type constructor with no root folder and a null
        /// behavior type, so FilterNames stays empty.
        /// </summary>
        public FolderPickerEditorAttribute(PickerFolders showFolders) : this(null, null, DEFAULT_TITLE, showFolders, PickerActions.Default) { }

		public FolderPickerEditorAttribute(string rootFolderId, PickerFolderVisibility folderVisibility = PickerFolderVisibility.Visible) : this(rootFolderId, DEFAULT_TITLE, folderVisibility) { }
        
		/// <summary>
		/// this() first builds the default picker with Visible folders, and then the system folder
		/// is stored for RootSystemFolder.
		/// </summary>
		public FolderPickerEditorAttribute(SystemFolder systemRootFolder) : this()
			=> this.systemFolder = systemRootFolder;
		
        /// <summary>
        /// Passes a null root folder id to the base and stores the given name in
        /// RootFolderIdPropertyName instead. A null behavior type leaves behaviorTypeName unset.
        /// </summary>
        public FolderPickerEditorAttribute(string rootFolderIdPropertyName, string title,
            Type folderBehaviorType, PickerFolders showFolders = PickerFolders.DefaultShow,
            PickerActions actions = PickerActions.Default) 
            : base(new EntityTypeInfo[]{ new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME } }, null, title, showFolders, actions, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {
            RootFolderIdPropertyName = rootFolderIdPropertyName;
            if (folderBehaviorType != null)
                behaviorTypeName = folderBehaviorType.FullName;
        }

        /// <summary>
        /// The argument is read without a null check, so it must be non-null. In every other
        /// respect the picker is the default one.
        /// </summary>
        public FolderPickerEditorAttribute(Type folderBehaviorType) : this() 
        {
            behaviorTypeName = folderBehaviorType.FullName;
        }

        public FolderPickerEditorAttribute(string rootFolderId, Type folderBehaviorType, string title,
            PickerFolders showFolders, PickerActions actions)
            : base(new EntityTypeInfo[]{ new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME } }, rootFolderId, title, showFolders, actions, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME) 
        {
            if (folderBehaviorType != null)
                behaviorTypeName = folderBehaviorType.FullName;
        }

        /// <summary>
        /// Apart from the extension-type constructor, this is the only one whose editor type names
        /// can be replaced, as PathPickerEditor does. It also stores folderVisibility.
        /// </summary>
        public FolderPickerEditorAttribute(string rootFolderId, string title,
            PickerFolderVisibility folderVisibility = PickerFolderVisibility.Visible,
            string editorTypeName = EDITOR_TYPE_NAME, string mvcEditorTypeName = MVC_EDITOR_TYPE_NAME)
            : base(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME } }, rootFolderId, title, editorTypeName, mvcEditorTypeName)
        {
            this.folderVisibility = folderVisibility;
        }

        /// <summary>
        /// Wraps the single name into an array. A null name still gives a one-element array, so
        /// BuildEntityTypes produces one folder entry whose ExtensionTypeName is null.
        /// </summary>
        public FolderPickerEditorAttribute(string extensionTypeName, string rootFolderId, string title, 
            PickerFolderVisibility folderVisibility = PickerFolderVisibility.Visible)
            : this(new[] { extensionTypeName }, rootFolderId, title, folderVisibility) { }

        public FolderPickerEditorAttribute(string[] extensionTypeNames, string rootFolderId, string title,
            PickerFolderVisibility folderVisibility = PickerFolderVisibility.Visible,
            string editorTypeName = EDITOR_TYPE_NAME, string mvcEditorTypeName = MVC_EDITOR_TYPE_NAME)
            : base(BuildEntityTypes(extensionTypeNames), rootFolderId, title, editorTypeName, mvcEditorTypeName)
        {
            this.folderVisibility = folderVisibility;
        }

        /// <summary>
        /// An empty input yields the same single plain folder entry the other constructors use.
        /// Otherwise each name becomes its own entry, so {"A","B"} gives two folder entries with
        /// extensions A and B.
        /// </summary>
        private static EntityTypeInfo[] BuildEntityTypes(string[] extensionTypes)
        {
            if (ArrayUtilities.IsEmpty(extensionTypes))
                return new[] { new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME } };

            return extensionTypes.Select(ext => new EntityTypeInfo() { EntityTypeName = FOLDER_TYPE_NAME, ExtensionTypeName = ext}).ToArray();
        }

        protected override SystemFolder? RootSystemFolder => systemFolder;
        protected override PickerFolderVisibility FolderVisibility => folderVisibility;

        /// <summary>
        /// Builds a new array on each read: one registry filter name when a behavior type was
        /// given, otherwise an empty array.
        /// </summary>
        protected override string[] FilterNames => !string.IsNullOrEmpty(behaviorTypeName)
            ? new[] { EntitySearchFiltersRegistry.GetBehaviorFilterName(behaviorTypeName) }
            : new string[0];
        
        public Type[] GetForTypes()
		{
			return new Type[] { typeof(string) };
		}
	}
}
