/*
 * Describes an entity picker editor for a property and hands its configuration to the editor at
 * edit time. Every constructor funnels into the last one, turning Type objects, type-name strings
 * or a single entity/extension pair, plus either three booleans or a ready PickerFolders mask,
 * into one EntityTypeInfo array, a title, a root folder ID, a folder mask and actions.
 * GetEditorData is the read path: it may replace the type list from the target, then returns a
 * dictionary holding the type array, any filter names and an EntityPickerSettings serialised to
 * JSON by BuildEntityPickerSettings. Subclasses change the picker by overriding the virtual
 * protected properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Properties.Attributes
{
    public class EntityPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.EntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "EntityPickerEditor";

        /// <summary>
        /// Dictionary keys under which GetEditorData stores the type array, the filter names and
        /// the JSON settings string.
        /// </summary>
        protected string ENTITY_TYPES_KEY = "EntityTypesInfo";
        protected string FILTER_NAMES_KEY = "FilterNames";
        protected string SETTINGS_KEY = "Settings";

        /// <summary>
        /// Its setter is private and no code here assigns it, so it stays null unless a subclass
        /// overrides the getter; GetEditorData then leaves out the filter-names entry.
        /// </summary>
        protected virtual string[] FilterNames { get; private set; }

        protected virtual PickerFolders ShowFolders { get { return this.showFolders; } }
        protected virtual PickerFolders ExpandFolders { get { return this.expandFolders; } }

        public virtual PickerActions Actions { get { return this.actions; } set { this.actions = value; } }

        protected virtual string RootFolderID { get; private set; }
        /// <summary>
        /// When a subclass sets this, the root folder ID is read at edit time from the named
        /// property of the edited object, and RootFolderID is ignored.
        /// </summary>
        protected virtual string RootFolderIdPropertyName { get; set; }
        /// <summary>
        /// Only set privately and never assigned here, so it stays null unless overridden; a value
        /// makes the settings use a system folder as the root.
        /// </summary>
        protected virtual SystemFolder? RootSystemFolder { get; private set; }

        protected virtual string SessionId { get; private set; }
        protected virtual string Title { get; private set; }

        protected PickerFolders showFolders = PickerFolders.DefaultShow;
        protected PickerFolders expandFolders = PickerFolders.DefaultExpand;
        protected PickerActions actions = PickerActions.None;
        /// <summary>
        /// The entity types the picker offers; GetEditorData may overwrite it with types supplied
        /// by the edited object.
        /// </summary>
        protected EntityTypeInfo[] typesInfo;
        protected virtual string CreateEntityFolderId { get; private set; }
        protected virtual PickerEntityVisibility EntityVisibility { get; private set; }
        protected virtual PickerFolderVisibility FolderVisibility { get; private set; }

        /// <summary>
        /// Type names become EntityTypeInfo entries with no extension type; the three booleans
        /// (true, false, true) give the default folder mask.
        /// </summary>
        public EntityPickerEditorAttribute(string[] typeClassNames, string rootFolderId, string title, string editorTypeName = EDITOR_TYPE_NAME, string mvcEditorTypeName = MVC_EDITOR_TYPE_NAME)
            : this(BuildEntityTypes(typeClassNames), rootFolderId, title, editorTypeName, mvcEditorTypeName, true, false, true, PickerActions.Default)
        {
        }

        /// <summary>
        /// No root folder is given, so RootFolderID stays null.
        /// </summary>
        public EntityPickerEditorAttribute(Type[] types, string title)
            : this(BuildEntityTypes(types), null, title, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME, true, false, true, PickerActions.Default)
        {

        }

        public EntityPickerEditorAttribute(Type[] types, string rootFolderID, string title, bool showCurrentFolderNode = true, bool showParentFolderNode = false, bool showRootFolderNode = true, PickerActions actions = PickerActions.Default)
            : this(BuildEntityTypes(types), rootFolderID, title, BuildShowFolders(showCurrentFolderNode, showParentFolderNode, showRootFolderNode), actions)
        {
        }

        /// <summary>
        /// Builds a one-element type array from the entity and extension names.
        /// </summary>
        public EntityPickerEditorAttribute(string entityTypeName, string extensionTypeName, string rootFolderID, string title, bool showCurrentFolderNode = true, bool showParentFolderNode = false, bool showRootFolderNode = true, PickerActions actions = PickerActions.Default)
            : this(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = entityTypeName, ExtensionTypeName = extensionTypeName } }, rootFolderID, title, BuildShowFolders(showCurrentFolderNode, showParentFolderNode, showRootFolderNode), actions)
        {

        }

        public EntityPickerEditorAttribute(string entityTypeName, string extensionTypeName, string rootFolderID, string title, PickerFolders showFolders, PickerActions actions)
            : this(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = entityTypeName, ExtensionTypeName = extensionTypeName } }, rootFolderID, title, showFolders, actions)
        {

        }

        public EntityPickerEditorAttribute(EntityTypeInfo[] types, string rootFolderID, string title, string editorClassName = EDITOR_TYPE_NAME, string mvcEditorClassName = MVC_EDITOR_TYPE_NAME, bool showCurrentFolderNode = true, bool showParentFolderNode = false, bool showRootFolderNode = true, PickerActions actions = PickerActions.Default)
            : this(types, rootFolderID, title, BuildShowFolders(showCurrentFolderNode, showParentFolderNode, showRootFolderNode), actions, editorClassName, mvcEditorClassName)
        {
        }

        /// <summary>
        /// Target of every other constructor: the editor names go to the base class and the rest is
        /// stored for GetEditorData; the expand mask keeps its DefaultExpand initial value.
        /// </summary>
        public EntityPickerEditorAttribute(EntityTypeInfo[] types, string rootFolderID, string title, PickerFolders showFolders, PickerActions actions, string editorClassName = EDITOR_TYPE_NAME, string mvcEditorClassName = MVC_EDITOR_TYPE_NAME)
            : base(editorClassName, mvcEditorClassName)
        {
            this.typesInfo = types;
            this.Title = title;
            this.RootFolderID = rootFolderID;
            this.showFolders = showFolders;
            this.actions = actions;
        }

        /// <summary>
        /// Each false argument XORs its flag into the DefaultShow mask; with the defaults (true,
        /// false, true) only the Parent flag is toggled.
        /// </summary>
        private static PickerFolders BuildShowFolders(bool showCurrentFolderNode, bool showParentFolderNode, bool showRootFolderNode)
        {
            PickerFolders showFolders = PickerFolders.DefaultShow;

            if(!showRootFolderNode)
                showFolders ^= PickerFolders.Root;

            if(!showCurrentFolderNode)
                showFolders ^= PickerFolders.Current;

            if(!showParentFolderNode)
                showFolders ^= PickerFolders.Parent;
                                    
            return showFolders;
        }

        /// <summary>
        /// Uses each type's FullName and defers to the string overload; a null or empty array gives
        /// an empty result.
        /// </summary>
        private static EntityTypeInfo[] BuildEntityTypes(Type[] types)
        {
            if(!ArrayUtilities.IsEmpty(types))
                return BuildEntityTypes(types.Select<Type, string>(t => t.FullName).ToArray());

            return new EntityTypeInfo[0];
        }

        /// <summary>
        /// Each name becomes an EntityTypeInfo with only EntityTypeName set, e.g. {"A", "B"} gives
        /// two entries with no extension type.
        /// </summary>
        private static EntityTypeInfo[] BuildEntityTypes(string[] typeNames)
        {
            if(!ArrayUtilities.IsEmpty(typeNames))
            {
                return typeNames.Select<string, EntityTypeInfo>(name => 
                {
                    EntityTypeInfo info = new EntityTypeInfo();
                    info.EntityTypeName = name;

                    return info;

                }).ToArray();
            }

            return new EntityTypeInfo[0];
        }

        /// <summary>
        /// Returns the type array, the filter names when present and the serialised settings; the
        /// target and member are used only for the type list and the root folder lookup.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> editorData = new Dictionary<string, object>();

            if (target != null && target is IEntityTypeInfoProvider)
            {
                // Overwrites the attribute's own field, so the settings built below and later
                // calls both see the target's types; a null result becomes an empty array.
                typesInfo = ((IEntityTypeInfoProvider)target).GetEntityTypeInfo() ?? new EntityTypeInfo[0];
            }

            editorData[ENTITY_TYPES_KEY] = this.typesInfo;

            if (!ArrayUtilities.IsEmpty(FilterNames))
                editorData[FILTER_NAMES_KEY] = FilterNames;

            // Must run after the type list is refreshed, because the settings copy typesInfo.
            editorData[SETTINGS_KEY] = BuildEntityPickerSettings(target, member);

            return editorData;
        }

        /// <summary>
        /// Copies the attribute's effective values, including overridden virtual properties, into
        /// an EntityPickerSettings and returns it as JSON.
        /// </summary>
        private string BuildEntityPickerSettings(object target, MemberInformation member)
        {
            EntityPickerSettings settings = new EntityPickerSettings();
            settings.Types = typesInfo;
            settings.FilterNames = this.FilterNames;
            settings.ShowFolders = this.ShowFolders;
            settings.ExpandFolders = this.ExpandFolders;
            settings.Actions = this.Actions;

            if(!string.IsNullOrEmpty(this.RootFolderIdPropertyName))
                settings.RootFolderId = this.GetMemberValue(target, this.RootFolderIdPropertyName) as string;
            else
                settings.RootFolderId = this.RootFolderID;

            settings.Title = this.Title;
            settings.CreateEntityFolderId = this.CreateEntityFolderId;
            settings.EntityVisibility = this.EntityVisibility;
            settings.FolderVisibility = this.FolderVisibility;

            // A system-folder root is flagged alongside RootFolderId, which keeps whatever value
            // was set above.
            if(this.RootSystemFolder.HasValue)
            {
                settings.UseSystemFolderAsRoot = true;
                settings.RootSystemFolder = this.RootSystemFolder.Value;
            }

            return settings.ToString();
        }

        /// <summary>
        /// Looks up a property by exact name, public or not, instance or static, and returns the
        /// value of the first match.
        /// </summary>
        protected object GetMemberValue(object target, string memberName, bool throwIfError = true)
        {
            try
            {
                var members = target.GetType().FindMembers(System.Reflection.MemberTypes.Property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, (m, c) => m.Name == (string)c && m is System.Reflection.PropertyInfo, memberName);
                // A missing property is raised here so that it, like any failure in the lookup or
                // the read, reaches the catch below.
                if (members == null || members.Length == 0)
                    throw new Exception("No members found with name: " + memberName);

                System.Reflection.PropertyInfo propInfo = (System.Reflection.PropertyInfo)members[0];
                return propInfo.GetValue(target, null);
            }
            catch(Exception e)
            {
                // Failures are rethrown wrapped with the member name unless throwIfError is false,
                // in which case null is returned.
                if(throwIfError)
                    throw new Exception("Error getting member value with name: " + memberName, e);

                return null;
            }
        }
    }
}
