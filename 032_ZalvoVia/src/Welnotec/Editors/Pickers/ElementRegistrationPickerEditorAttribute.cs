/*
 * Property attribute that records which element types a picker may offer and where its folder tree
 * starts, given either as a folder id or as a SystemFolder, and hands these to the editor as a
 * keyed dictionary. Each public constructor goes through the private three-argument one, which
 * fixes the editor type name and forwards to the protected constructor that sets the defaults.
 * GetEditorData writes exactly one of the two root keys, together with the element types, the two
 * folder switches and, if set, the filter.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace Welnotec.Editors.Pickers
{
    /// <summary>
    /// Editor for the ElementRegistrationPickerEditorAttribute
    /// </summary>
   [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    
    public class ElementRegistrationPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Keys under which GetEditorData stores each setting; changing a value changes the
        /// dictionary the editor receives.
        /// </summary>
        public const string ELEMENT_TYPES_KEY = "ElementTypes";
        public const string SYSTEM_FOLDER_KEY = "RootFolder";
        public const string ROOT_FOLDER_ID_KEY = "RootFolderId";
        public const string SHOW_SHARED_FOLDER = "ShowShared";
        public const string SHOW_ALL_FOLDER = "ShowAll";
        public const string FILTER = "Filter";

        public SystemFolder? RootFolder { get; private set; }
        public string RootFolderId { get; private set; }
        /// <summary>
        /// Unlike the read-only settings, these two have public setters, so attribute usage can
        /// replace the constructor defaults.
        /// </summary>
        public bool ShowSharedFolder { get; set; }
        public bool ShowAllFolders { get; set; }
        public ElementType[] ElementTypes { get; private set; }
        public BaseElementRegistrationFilter Filter { get; set; }

        //Required to inject the element type
        private ElementRegistrationPickerEditorAttribute(string rootFolderId, SystemFolder? rootFolder, ElementType[] elementTypes) :
            this("Welnotec.Editors.Pickers.ElementRegistrationPickerEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                rootFolderId, rootFolder, elementTypes )
        { }

        public ElementRegistrationPickerEditorAttribute(SystemFolder rootFolder, params ElementType[] elementTypes ) : this(null, rootFolder, elementTypes) {}

        public ElementRegistrationPickerEditorAttribute(string rootFolderId, params ElementType[] elementTypes) : this(rootFolderId, default(SystemFolder?), elementTypes) { }

        public ElementRegistrationPickerEditorAttribute(params ElementType[] elementTypes) : this((string)null, default(SystemFolder?), elementTypes){ }

        protected ElementRegistrationPickerEditorAttribute(string className, string rootFolderId, SystemFolder? rootFolder, ElementType[] elementTypes) : base(className)
        {
            RootFolderId = rootFolderId;
            RootFolder = rootFolder;
            ElementTypes = elementTypes;
            // Shared folders are shown unless the root is exactly SystemFolder.Private: no root
            // gives true, Private gives false, and any other folder gives true.
            ShowSharedFolder = !RootFolder.HasValue || RootFolder.Value != SystemFolder.Private;
            ShowAllFolders = true;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result[ELEMENT_TYPES_KEY] = ElementTypes;

            // A non-blank folder id takes precedence over a system folder; if neither is given,
            // RootFolderId is still written with its null or blank value and RootFolder is
            // omitted.
            if (!string.IsNullOrWhiteSpace(RootFolderId) || !RootFolder.HasValue)
                result[ROOT_FOLDER_ID_KEY] = RootFolderId;
            else
                result[SYSTEM_FOLDER_KEY] = RootFolder.Value;
            result[SHOW_SHARED_FOLDER] = ShowSharedFolder;
            result[SHOW_ALL_FOLDER] = ShowAllFolders;

            if (Filter != null)
                result[FILTER] = Filter;
            return result;
        }
    }
}
