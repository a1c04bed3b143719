/*
 * Supplies a property editor with the data it needs to pick entities. The constructors record the
 * allowed entity types, given as type names or as Type objects, along with a title and a root
 * folder id. GetEditorData later builds a dictionary holding the entity types, the filter names
 * when there are any, and a settings string. When the target implements IEntityTypeInfoProvider,
 * its types take the place of those given to the constructor. Derived classes override the virtual
 * properties to change which folders, actions and filters reach the settings.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Used on EntityEntity reference properties to limit configuration options while
    /// also providing a configurable selection tool to select entities from the System.
    /// </summary>
    public class SelectEntityEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// These editor type names go to the base class when a constructor is not given other
        /// names.
        /// </summary>
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.SelectEntityEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "EntityPickerEditor";

        /// <summary>
        /// These are the dictionary keys that GetEditorData writes. They are protected fields, so a
        /// derived class can change them.
        /// </summary>
        protected string ENTITY_TYPES_KEY = "EntityTypesInfo";
        protected string FILTER_NAMES_KEY = "FilterNames";
        protected string SETTINGS_KEY = "Settings";

        /// <summary>
        /// Only the constructors fill this list, and it is used only when the target supplies no
        /// types of its own.
        /// </summary>
        private List<EntityTypeInfo> typesInfo = new List<EntityTypeInfo>();
        protected virtual string[] FilterNames { get; set; }

        /// <summary>
        /// By default the picker shows five folder kinds, expands only Root and offers no actions.
        /// </summary>
        protected virtual PickerFolders ShowFolders { get { return showFolders; } }
        protected virtual PickerFolders ExpandFolders { get { return expandFolders; } }
        protected virtual PickerActions Actions { get { return options; } }

        /// <summary>
        /// The setters are private, so the constructors set only RootFolderID and Title.
        /// RootSystemFolder, SessionId and CreateEntityFolderId stay null unless a derived class
        /// overrides them.
        /// </summary>
        protected virtual string RootFolderID { get; private set; }
        protected virtual SystemFolder? RootSystemFolder { get; private set; }
        protected virtual string SessionId { get; private set; }
        protected virtual string Title { get; private set; }
        protected virtual string CreateEntityFolderId { get; private set; }

        private PickerFolders showFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root | PickerFolders.All | PickerFolders.Current;
        private PickerFolders expandFolders = PickerFolders.Root;
        private PickerActions options = PickerActions.None;

        /// <summary>
        /// This chains with an empty Type array, so the other constructor sets the title and root
        /// folder, then this one adds one entry per name. A null or empty array leaves the list
        /// empty.
        /// </summary>
        public SelectEntityEditorAttribute(string[] typeClassNames, string rootFolderId, string title, string editorTypeName = EDITOR_TYPE_NAME, string mvcEditorTypeName = MVC_EDITOR_TYPE_NAME)
            : this(new Type[0], rootFolderId, title, editorTypeName, mvcEditorTypeName)
        {
            if (typeClassNames != null && typeClassNames.Length > 0)
            {
                foreach (string typeClassName in typeClassNames)
                {
                    typesInfo.Add(new EntityTypeInfo { EntityTypeName = typeClassName });
                }
            }
        }
        public SelectEntityEditorAttribute(Type[] types, string rootFolderID, string title)
            : this(types, rootFolderID, title, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {

        }

        public SelectEntityEditorAttribute(Type[] types, string rootFolderID, string title, string editorClassName, string mvcEditorClassName)
            : base(editorClassName, mvcEditorClassName)
        {
            if (types != null && types.Length > 0)
            {
                foreach (var type in types)
                {
                    // Each type is recorded by its FullName.
                    typesInfo.Add(new EntityTypeInfo { EntityTypeName = type.FullName });
                }
            }
            this.Title = title;
            this.RootFolderID = rootFolderID;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // The provider's types take the place of typesInfo here. A null result from the
            // provider becomes an empty array, so the key is always set.
            if (target != null && target is IEntityTypeInfoProvider)
            {
                dictionary[ENTITY_TYPES_KEY] = ((IEntityTypeInfoProvider)target).GetEntityTypeInfo() ?? new EntityTypeInfo[0];
            }
            else
            {
                dictionary[ENTITY_TYPES_KEY] = typesInfo.ToArray();
            }
            // The filter key is left out entirely when there are no filter names.
            if (!ArrayUtilities.IsEmpty(FilterNames))
                dictionary[FILTER_NAMES_KEY] = FilterNames;

            dictionary[SETTINGS_KEY] = BuildEntityPickerSettings();

            return dictionary;
        }

        /// <summary>
        /// Packs the virtual properties into an EntityPickerSettings object and returns it in its
        /// ToString form.
        /// </summary>
        private string BuildEntityPickerSettings()
        {
            EntityPickerSettings settings = new EntityPickerSettings
            {
                ShowFolders = this.ShowFolders,
                ExpandFolders = this.ExpandFolders,
                Actions = this.Actions,
                RootFolderId = this.RootFolderID,
                UseSystemFolderAsRoot = this.RootSystemFolder != null,
                Title = this.Title,
                SessionId = this.SessionId,
                CreateEntityFolderId = this.CreateEntityFolderId
            };

            // The nullable is copied into the settings only when it has a value, which matches
            // UseSystemFolderAsRoot above.
            if (this.RootSystemFolder != null)
                settings.RootSystemFolder = this.RootSystemFolder.Value;

            return settings.ToString();
        }
    }
}
