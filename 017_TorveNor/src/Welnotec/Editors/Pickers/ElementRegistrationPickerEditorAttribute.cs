/*
 * Configures an element registration picker for a property. Constructors record the element types
 * and a root folder, given either as an id string or as a SystemFolder. GetEditorData packs these
 * values and the display flags into a dictionary under the key constants. Every public constructor
 * ends in the protected one, which also sets the defaults for the folder flags.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace Welnotec.Editors.Pickers
{
    /// <summary>
    /// Attribute for Setting up the element registration picker
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ElementRegistrationPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Keys of the dictionary built by GetEditorData.
        /// </summary>
        public const string ELEMENT_TYPES_KEY = "ElementTypes";
        public const string SYSTEM_FOLDER_KEY = "RootFolder";
        public const string ROOT_FOLDER_ID_KEY = "RootFolderId";
        public const string SHOW_SHARED_FOLDER = "ShowShared";
        public const string SHOW_ALL_FOLDER = "ShowAll";
        public const string FILTER = "Filter";

        public SystemFolder? RootFolder
        {
            get;
            private set;
        }

        public string RootFolderId
        {
            get;
            private set;
        }

        public ElementType[] ElementTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// Optional filter for finding elements in the repository
        /// </summary>
        public BaseElementRegistrationFilter Filter
        {
            get;
            set;
        }

        /// <summary>
        /// Private overload that supplies the editor type name to the protected constructor.
        /// </summary>
        private ElementRegistrationPickerEditorAttribute(string rootFolderId, SystemFolder? rootFolder, ElementType[] elementTypes)
            : this("Silverdark.Editors.Pickers.ElementRegistrationPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", rootFolderId, rootFolder, elementTypes)
        {
        }

        /// <summary>
        /// The (string)null cast selects the private three-argument constructor.
        /// </summary>
        public ElementRegistrationPickerEditorAttribute(SystemFolder rootFolder, params ElementType[] elementTypes)
            : this((string)null, rootFolder, elementTypes)
        {
        }

        public ElementRegistrationPickerEditorAttribute(string rootFolderId, params ElementType[] elementTypes)
            : this(rootFolderId, null, elementTypes)
        {
        }

        public ElementRegistrationPickerEditorAttribute(params ElementType[] elementTypes)
            : this((string)null, null, elementTypes)
        {
        }

        /// <summary>
        /// Derived attributes can pass their own editor type name here.
        /// </summary>
        protected ElementRegistrationPickerEditorAttribute(string className, string rootFolderId, SystemFolder? rootFolder, ElementType[] elementTypes)
            : base(className)
        {
            this.RootFolderId = rootFolderId;
            this.RootFolder = rootFolder;
            this.ElementTypes = elementTypes;

            // Shared folders are shown by default unless the root is SystemFolder.Components; both
            // flags can be changed afterwards through their setters.
            this.ShowSharedFolder = !this.RootFolder.HasValue || this.RootFolder.Value != SystemFolder.Components;
            this.ShowAllFolders = true;
        }

        public bool ShowSharedFolder
        {
            get;
            set;
        }

        public bool ShowAllFolders
        {
            get;
            set;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> editorData = new Dictionary<string, object>();
            // ElementTypes is always written, even when it is null.
            editorData[ElementRegistrationPickerEditorAttribute.ELEMENT_TYPES_KEY] = this.ElementTypes;

            // A non-blank id wins over RootFolder, and when neither is set the id key is still
            // written, possibly with null. Example: RootFolder Components with no id writes
            // RootFolder=Components; a non-blank id with RootFolder set writes only RootFolderId.
            if (!String.IsNullOrWhiteSpace(this.RootFolderId) || !this.RootFolder.HasValue)
            {
                editorData[ElementRegistrationPickerEditorAttribute.ROOT_FOLDER_ID_KEY] = this.RootFolderId;
            }
            else
            {
                editorData[ElementRegistrationPickerEditorAttribute.SYSTEM_FOLDER_KEY] = this.RootFolder.Value;
            }

            editorData[ElementRegistrationPickerEditorAttribute.SHOW_SHARED_FOLDER] = this.ShowSharedFolder;
            editorData[ElementRegistrationPickerEditorAttribute.SHOW_ALL_FOLDER] = this.ShowAllFolders;

            // Filter is added only when set, so readers of the dictionary must treat this key as
            // optional.
            if (this.Filter != null)
            {
                editorData[ElementRegistrationPickerEditorAttribute.FILTER] = this.Filter;
            }

            return editorData;
        }
    }
}
