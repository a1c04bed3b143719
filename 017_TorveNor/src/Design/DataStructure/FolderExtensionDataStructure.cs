/*
 * Describes a folder extension type: a database-stored structure whose generated class derives
 * from AbstractDefinedFolderExtention, with folder behavior based on
 * AbstractDefinedFolderExtensionBehavior. The ORM persists each setting as a private field, which
 * is written with the configuration. A plain pass-through property shows each setting in the
 * property editor, grouped under Folder or Actions with an order number. ShowEditAction and
 * ShowDeleteAction rename inherited flags. GetExpectedFolderStates reads states kept in the
 * extension folder, and OnEntityCreated is an empty hook for subclasses.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Data kept with a folder: the type's folder behavior shows the folder in the tree, and its
    /// flags pick which folder actions are offered. States expected of such folders are kept in
    /// the extension folder.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class FolderExtensionDataStructure : DefinedDataStructure
    {
        /// <summary>
        /// Defaults here are what a new structure starts with. Folders show in the tree, lock the
        /// screen on timeout and show default pages unless these are turned off.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showInTree = true;
        [WritableValue]
        [ORMField]
        private bool lockScreenOnTimeout = true;
        /// <summary>
        /// Stored through EnumFieldConverter rather than as a plain field. A new structure starts
        /// with the action bar shown.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private PortalActionsBarVisibility defaultActionBarVisibility = PortalActionsBarVisibility.Show;
        [WritableValue]
        [ORMField]
        private bool showDefaultFolderPages = true;
        /// <summary>
        /// Flag and name are stored apart: DefaultPageName keeps its value, null by default,
        /// whatever DefineDefaultPageName says.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool defineDefaultPageName = false;
        [WritableValue]
        [ORMField]
        private string defaultPageName = null;
        /// <summary>
        /// Every action flag from here on starts off, so a new structure offers none of these
        /// folder actions until they are turned on.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showAddAction = false;
        [WritableValue]
        [ORMField]
        private bool showDescriptionOnAdd = false;
        /// <summary>
        /// As with the page name, CreateActionName is kept even while OverrideCreateActionName is
        /// off.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool overrideCreateActionName = false;
        [WritableValue]
        [ORMField]
        private string createActionName = null;
        [WritableValue]
        [ORMField]
        private string addCategoryName = null;
        [WritableValue]
        [ORMField]
        private string addSubCategoryName = null;
        [WritableValue]
        [ORMField]
        private bool addCommentAction = false;
        [WritableValue]
        [ORMField]
        private bool addDocumentAction = false;
        [WritableValue]
        [ORMField]
        private bool addSubFolder = false;
        [WritableValue]
        [ORMField]
        private bool addToDo = false;
        [WritableValue]
        [ORMField]
        private bool changeNameAction = false;
        [WritableValue]
        [ORMField]
        private bool moveAction = false;
        [WritableValue]
        [ORMField]
        private bool managePermissions = false;
        /// <summary>
        /// Unlike the action flags above, this one starts on.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool canBeSetByUser = true;

        /// <summary>
        /// Folder extensions are database stored by default. This runs after the base constructor,
        /// so it replaces whatever storage option that set.
        /// </summary>
        public FolderExtensionDataStructure()
        {
            StorageOption = StorageOption.DatabaseStored;
        }

        /// <summary>
        /// The default base class for the type generated from this structure.
        /// </summary>
        [PropertyHidden]
        public override Type DefaultSuperClass => typeof(AbstractDefinedFolderExtention);

        /// <summary>
        /// Virtual and given as a full type name, so a subclass can point the folder behavior at
        /// another base type.
        /// </summary>
        [PropertyHidden]
        public virtual String FolderBehaviorBaseType => typeof(AbstractDefinedFolderExtensionBehavior).FullName;

        /// <summary>
        /// The heading under which these structures are grouped in the designer tree.
        /// </summary>
        [PropertyHidden]
        public override string TreeName => "Folder Extensions";

        /// <summary>
        /// The only virtual setting, so a subclass may fix or compute it. It takes position 0 in
        /// the Folder group.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Folder" }, "Can Be Set By User", 0)]
        public virtual bool CanBeSetByUser
        {
            // Like every setting here, this is a plain field read and write with no checks.
            // Persistence comes from the field's ORM attributes.
            get => canBeSetByUser;
            set => canBeSetByUser = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Folder" }, "Show In Tree", 1)]
        public bool ShowInTree
        {
            get => showInTree;
            set => showInTree = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Folder" }, "Lock Screen On Timeout", 2)]
        public bool LockScreenOnTimeout
        {
            get => lockScreenOnTimeout;
            set => lockScreenOnTimeout = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Folder" }, "Default Action Bar Visibility", 3)]
        public PortalActionsBarVisibility DefaultActionBarVisibility
        {
            get => defaultActionBarVisibility;
            set => defaultActionBarVisibility = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Folder" }, "Show Default Folder Pages", 4)]
        public bool ShowDefaultFolderPages
        {
            get => showDefaultFolderPages;
            set => showDefaultFolderPages = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Folder" }, "Define Default Page Name", 5)]
        public bool DefineDefaultPageName
        {
            get => defineDefaultPageName;
            set => defineDefaultPageName = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Folder" }, "Default Page Name", 6)]
        public string DefaultPageName
        {
            get => defaultPageName;
            set => defaultPageName = value;
        }


        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Show Add Action", 8)]
        public bool ShowAddAction
        {
            get => showAddAction;
            set => showAddAction = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Show Description On Add", 9)]
        public bool ShowDescriptionOnAdd
        {
            get => showDescriptionOnAdd;
            set => showDescriptionOnAdd = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Override Create Action Name", 10)]
        public bool OverrideCreateActionName
        {
            get => overrideCreateActionName;
            set => overrideCreateActionName = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Create Action Name", 11)]
        public string CreateActionName
        {
            get => createActionName;
            set => createActionName = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Category Name", 12)]
        public string AddCategoryName
        {
            get => addCategoryName;
            set => addCategoryName = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Sub Category Name", 13)]
        public string AddSubCategoryName
        {
            get => addSubCategoryName;
            set => addSubCategoryName = value;
        }



        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Comment Action", 16)]
        public bool AddCommentAction
        {
            get => addCommentAction;
            set => addCommentAction = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Document Action", 17)]
        public bool AddDocumentAction
        {
            get => addDocumentAction;
            set => addDocumentAction = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Sub Folder", 18)]
        public bool AddSubFolder
        {
            get => addSubFolder;
            set => addSubFolder = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add To Do", 19)]
        public bool AddToDo
        {
            get => addToDo;
            set => addToDo = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Change Name Action", 20)]
        public bool ChangeNameAction
        {
            get => changeNameAction;
            set => changeNameAction = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Move Action", 21)]
        public bool MoveAction
        {
            get => moveAction;
            set => moveAction = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Manage Permissions", 22)]
        public bool ManagePermissions
        {
            get => managePermissions;
            set => managePermissions = value;
        }

        /// <summary>
        /// The same flag as EditAction, under the name the folder actions read.
        /// </summary>
        [PropertyHidden]
        public bool ShowEditAction
        {
            // Hidden in the editor, so the flag is edited as EditAction. Reads and writes here
            // change that same value.
            get => EditAction;
            set => EditAction = value;
        }

        /// <summary>
        /// The same flag as DeleteAction, under the name the folder actions read.
        /// </summary>
        [PropertyHidden]
        public bool ShowDeleteAction
        {
            // The same pass-through as ShowEditAction, onto DeleteAction.
            get => DeleteAction;
            set => DeleteAction = value;
        }

        /// <summary>
        /// The states folders of this type are expected to pass through, kept in the extension
        /// folder.
        /// </summary>
        public ExpectedFolderState[] GetExpectedFolderStates()
        {
            // No extension folder means no states. The result is an empty array, not null, so
            // callers can loop over it directly.
            if (string.IsNullOrEmpty(ExtensionFolderId))
                return new ExpectedFolderState[0];
            // Reads every ExpectedFolderState stored in that folder.
            return Folder.GetEntitiesInFolder<ExpectedFolderState>(ExtensionFolderId);
        }

        /// <summary>
        /// Called once a folder entity of this type has been created; subclasses act on it.
        /// </summary>
        public virtual void OnEntityCreated(string entityId)
        {
        }
    }
}
