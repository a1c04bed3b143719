/*
 * Configures an entity-picker property editor for nine data-structure and data-type entity kinds,
 * rooted at a named folder. It reports string as its value type. The constructors hand the type
 * names, folder name, title and editor type name to the base picker attribute. The overrides
 * choose which folders appear and which start expanded.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using System;

namespace TorveNor.Design.Properties
{
    [RuntimeSelectablePropertyEditor]
    public sealed class DataPairTypeListEditorAttribute : EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// Delegates to the titled constructor, so both paths share one type list and editor setup.
        /// </summary>
        public DataPairTypeListEditorAttribute() : this("Pick Type")
        {
        }

        /// <summary>
        /// Candidate types are given by full name as strings, and the editor by an
        /// assembly-qualified name plus a short name.
        /// </summary>
        public DataPairTypeListEditorAttribute(string title) : base(new string[] { 
            "TorveNor.Design.DataStructure.NativeDataType"
            ,"TorveNor.Design.DataStructure.DefinedDataStructure"
            ,"TorveNor.Design.DataStructure.SimpleDataStructure"
            ,"TorveNor.Design.DataStructure.FolderEntityDataStructure"
            ,"TorveNor.Design.DataStructure.FolderExtensionDataStructure"
            ,"TorveNor.Design.DataStructure.FlowExecutionExtensionDataStructure"
            ,"TorveNor.Design.DataStructure.EntityExtensionDataStructure"
            ,"TorveNor.Design.DataStructure.SimpleFlowStructure"
            ,"TorveNor.Design.DataStructure.EnumDataType"}, "DATA STRUCTURES FOLDER", title,
            "Silverdark.Editors.EntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "EntityPickerEditor") { }
        protected override PickerFolders ShowFolders
        {
            // Flags are combined with bitwise OR, so four folder groups are shown together.
            get { return PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root | PickerFolders.All; }
        }
        protected override PickerFolders ExpandFolders
        {
            get { return PickerFolders.Root; }
        }
        public override Type TypeOverride
        {
            // Matches GetForTypes, which also names only string.
            get { return typeof(string); }
        }

        public Type[] GetForTypes()
        {
            // A new one-element array is built on each call, so callers cannot change a shared
            // instance.
            return new Type[] { typeof(string) };
        }

    }
}
