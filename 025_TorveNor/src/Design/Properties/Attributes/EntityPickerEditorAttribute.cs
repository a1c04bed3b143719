/*
 * Supplies an entity picker editor with its data: the entity types to offer, optional filter names
 * and a JSON settings string. Every constructor ends in the one taking EntityTypeInfo[] and
 * PickerFolders. On the way, BuildEntityTypes turns Type objects or type names into EntityTypeInfo
 * entries, and BuildShowFolders turns the three boolean flags into PickerFolders. At edit time
 * GetEditorData may swap the stored type list for one the target supplies, then adds the settings
 * that BuildEntityPickerSettings reads from the virtual properties. Subclasses change the result
 * by overriding those properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class EntityPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        #region CONTSTANTS

        /// <summary>
        /// Default assembly-qualified editor type name handed to the base constructor; the next
        /// constant is the shorter name used for the MVC editor.
        /// </summary>
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.EntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "EntityPickerEditor";

        #endregion

        #region FIELDS

        /// <summary>
        /// Keys of the dictionary returned by GetEditorData; they are protected instance fields
        /// rather than constants, so a subclass can rename them.
        /// </summary>
        protected string ENTITY_TYPES_KEY = "EntityTypesInfo";
        protected string FILTER_NAMES_KEY = "FilterNames";
        protected string SETTINGS_KEY = "Settings";

        /// <summary>
        /// Set by the constructor, but GetEditorData overwrites it when the target is an
        /// IEntityTypeInfoProvider, and the replacement stays on this instance for later calls.
        /// </summary>
        protected EntityTypeInfo[] typesInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Each class name becomes an EntityTypeInfo with no extension type; this chains to the
        /// EntityTypeInfo[] overload, so folders and actions take that overload's defaults.
        /// </summary>
        public EntityPickerEditorAttribute(
                string[] typeClassNames,
                string rootFolderId,
                string title,
                string editorTypeName = EDITOR_TYPE_NAME,
                string mvcEditorTypeName = MVC_EDITOR_TYPE_NAME)
            : this(BuildEntityTypes(typeClassNames),
                rootFolderId,
                title,
                editorTypeName,
                mvcEditorTypeName) { }

        /// <summary>
        /// Passes a null root folder, so unless RootFolderIdPropertyName is set, the serialized
        /// settings carry no root folder.
        /// </summary>
        public EntityPickerEditorAttribute(
                Type[] types,
                string title)
            : this(BuildEntityTypes(types),
                null,
                title) { }

        public EntityPickerEditorAttribute(
               Type[] types,
               string rootFolderID,
               string title,
               bool showCurrentFolderNode = true,
               bool showParentFolderNode = false,
               bool showRootFolderNode = true,
               PickerActions actions = PickerActions.Default)
            : this(BuildEntityTypes(types),
                rootFolderID,
                title,
                BuildShowFolders(showCurrentFolderNode, showParentFolderNode, showRootFolderNode),
                actions) { }

        /// <summary>
        /// Describes a single entity type, optionally paired with an extension type name that
        /// becomes part of the registry key in EntityPickerSettingsRegistry.
        /// </summary>
        public EntityPickerEditorAttribute(
               string entityTypeName,
               string extensionTypeName,
               string rootFolderID,
               string title,
               bool showCurrentFolderNode = true,
               bool showParentFolderNode = false,
               bool showRootFolderNode = true,
               PickerActions actions = PickerActions.Default)
            : this(new[] { new EntityTypeInfo { EntityTypeName = entityTypeName, ExtensionTypeName = extensionTypeName } },
                rootFolderID,
                title,
                BuildShowFolders(showCurrentFolderNode, showParentFolderNode, showRootFolderNode),
                actions) { }

        public EntityPickerEditorAttribute(
               string entityTypeName,
               string extensionTypeName,
               string rootFolderID,
               string title,
               PickerFolders showFolders,
               PickerActions actions)
            : this(new[] { new EntityTypeInfo { EntityTypeName = entityTypeName, ExtensionTypeName = extensionTypeName } },
                rootFolderID,
                title,
                showFolders,
                actions) { }


        public EntityPickerEditorAttribute(
            EntityTypeInfo[] types,
            string rootFolderID,
            string title,
            string editorClassName = EDITOR_TYPE_NAME,
            string mvcEditorClassName = MVC_EDITOR_TYPE_NAME,
            bool showCurrentFolderNode = true,
            bool showParentFolderNode = false,
            bool showRootFolderNode = true,
            PickerActions actions = PickerActions.Default)
            : this(types,
                rootFolderID,
                title,
                BuildShowFolders(showCurrentFolderNode, showParentFolderNode, showRootFolderNode),
                actions,
                editorClassName,
                mvcEditorClassName) { }


        /// <summary>
        /// All other constructors arrive here. expandFolders is not a parameter, so it keeps its
        /// DefaultExpand initializer.
        /// </summary>
        public EntityPickerEditorAttribute(
                EntityTypeInfo[] types,
                string rootFolderID,
                string title,
                PickerFolders showFolders,
                PickerActions actions,
                string editorClassName = EDITOR_TYPE_NAME,
                string mvcEditorClassName = MVC_EDITOR_TYPE_NAME)
            :
                base(editorClassName, mvcEditorClassName)
        {
            this.typesInfo = types;
            this.Title = title;
            this.RootFolderID = rootFolderID;
            this.showFolders = showFolders;
            // Overwrites the None initializer of the actions field; through the other overloads
            // this is PickerActions.Default unless a caller passes a value.
            this.actions = actions;
        }

        /// <summary>
        /// Starts from DefaultShow and flips a flag with XOR for each false argument, so the result
        /// depends on which of Root, Current and Parent DefaultShow already holds.
        /// </summary>
        private static PickerFolders BuildShowFolders(
               bool showCurrentFolderNode,
               bool showParentFolderNode,
               bool showRootFolderNode)
        {
            PickerFolders showFolders = PickerFolders.DefaultShow;
            if (!showRootFolderNode)
                showFolders ^= PickerFolders.Root;
            if (!showCurrentFolderNode)
                showFolders ^= PickerFolders.Current;
            if (!showParentFolderNode)
                showFolders ^= PickerFolders.Parent;
            return showFolders;
        }

        /// <summary>
        /// Reduces each Type to its FullName and reuses the string overload, so both forms give
        /// entries with only EntityTypeName set.
        /// </summary>
        private static EntityTypeInfo[] BuildEntityTypes(Type[] types)
        {
            if (!ArrayUtilities.IsEmpty(types))
                return BuildEntityTypes(
                       types.Select(t => t.FullName).ToArray());
            else
                return new EntityTypeInfo[0];
        }

        private static EntityTypeInfo[] BuildEntityTypes(string[] typeNames)
        {
            // If ArrayUtilities.IsEmpty reports the input empty, the result is an empty array.
            if (!ArrayUtilities.IsEmpty(typeNames))
            {
                return typeNames.Select(name => new EntityTypeInfo { EntityTypeName = name })
                                .ToArray();
            }
            else
                return new EntityTypeInfo[0];
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Added to the editor data only when non-empty, but always copied into the settings.
        /// </summary>
        protected virtual string[] FilterNames { get; set; }

        /// <summary>
        /// These getters are what the settings read; a subclass that overrides them bypasses the
        /// values given to the constructor.
        /// </summary>
        protected virtual PickerFolders ShowFolders { get { return this.showFolders; } }
        protected virtual PickerFolders ExpandFolders { get { return this.expandFolders; } }
        protected PickerFolders showFolders = PickerFolders.DefaultShow;
        protected PickerFolders expandFolders = PickerFolders.DefaultExpand;


        public virtual PickerActions Actions { get { return this.actions; } set { this.actions = value; } }
        protected PickerActions actions = PickerActions.None;


        /// <summary>
        /// Used as the root folder only when RootFolderIdPropertyName is null or empty.
        /// </summary>
        protected virtual string RootFolderID { get; private set; }

        /// <summary>
        /// Property path rooted on the target of this editor, used to restrict beginning folder location
        /// </summary>
        protected virtual string RootFolderIdPropertyName { get; set; }

        protected virtual SystemFolder? RootSystemFolder { get; private set; }
        protected virtual string SessionId { get; private set; }
        protected virtual string Title { get; private set; }
        protected virtual string CreateEntityFolderId { get; private set; }
        protected virtual PickerEntityVisibility EntityVisibility { get; private set; }
        protected virtual PickerFolderVisibility FolderVisibility { get; private set; }

        #endregion

        #region Overridable methods

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = new System.Collections.Generic.Dictionary<string, object>();
            // A provider target takes precedence over the constructor's types; a null result
            // becomes an empty array.
            if (target != null && target is IEntityTypeInfoProvider)
            {
                typesInfo = (target as IEntityTypeInfoProvider).GetEntityTypeInfo() ?? new EntityTypeInfo[0];
            }

            // Always written, even when empty, so the editor can rely on this key.
            data[ENTITY_TYPES_KEY] = typesInfo;

            if(!ArrayUtilities.IsEmpty(this.FilterNames))
                data[FILTER_NAMES_KEY] = this.FilterNames;

            // The settings go into the dictionary as a JSON string, not as an object.
            data[SETTINGS_KEY] = this.BuildEntityPickerSettings(target, member);
            return data;
        }


        /// <summary>
        /// Builds and returns a string containing a serialized EntityPickerSettings object.
        /// </summary>
        /// <returns></returns>
        private string BuildEntityPickerSettings(object target, MemberInformation member)
        {
            EntityPickerSettings settings;
            // RootFolderId comes from the named property on the target when a path is set. A
            // non-string value becomes null through the "as" cast. A missing property throws,
            // because throwIfError defaults to true.
            settings = new EntityPickerSettings
            {
                Types = this.typesInfo,
                FilterNames = this.FilterNames,
                ShowFolders = this.ShowFolders,
                ExpandFolders = this.ExpandFolders,
                Actions = this.Actions,
                RootFolderId =
                    !string.IsNullOrEmpty(RootFolderIdPropertyName) ? //if there is a path value for current value
                        this.GetMemberValue(target, RootFolderIdPropertyName) as string : // get the value
                        this.RootFolderID, //else use root folder ID provided by property
                Title = this.Title,
                CreateEntityFolderId = this.CreateEntityFolderId,
                EntityVisibility = EntityVisibility,
                FolderVisibility = FolderVisibility,
            };

            // A system folder only adds to the settings; RootFolderId is still filled in as above.
            if (this.RootSystemFolder.HasValue)
            {
                settings.UseSystemFolderAsRoot = true;
                settings.RootSystemFolder = this.RootSystemFolder.Value;
            }

            return settings.ToString();
        }

        /// <summary>
        /// Looks up a property by exact, case-sensitive name among public and non-public, instance
        /// and static properties, and reads the first match. A null target also fails inside the
        /// try. With throwIfError false, every failure returns null instead of an exception.
        /// </summary>
        protected object GetMemberValue(object target, string memberName, bool throwIfError = true)
        {
            try
            {
                MemberInfo[] members = target.GetType().FindMembers(
                    MemberTypes.Property,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static,
                    (m, c) => (m.Name == (c as string)) && (m as PropertyInfo) != null,
                    memberName);

                // The exception thrown here is caught by the handler below and wrapped again.
                if (members == null || members.Length == 0)
                    throw new Exception("No members found with name: " + memberName);

                var prop = (PropertyInfo)members[0];
                return prop.GetValue(target, null);
            }
            catch (Exception e)
            {
                if (throwIfError)
                    throw new Exception("Error getting member value with name: " + memberName, e);
                return null;
            }
        }

        #endregion
    }
}
