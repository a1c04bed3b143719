/*
 * Sets up an entity picker for choosing a type. The parameterless constructor passes
 * EntityPickerEditorAttribute five values: a fixed list of seven type names, a folder id, a title,
 * an assembly-qualified editor type name and a short editor name. ShowFolders is overridden to
 * return PickerFolders.All.
 */
using System;

using NorbeTix;

using NorbeTix.UI.Design.Interfaces;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes.Internal;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// An AttributeControl that will create an editor for selecting a type
    /// </summary>
    public class TypePickerEditorAttribute : EntityPickerEditorAttribute
    {
        /// <summary>
        /// The folder string has the same text as Constants.DATA_STRUCTURES_FOLDER_ID but is
        /// written out here, so a change to one must be made to both. Each of the seven type names
        /// also appears in Constants.ALL_PICKABLE_TYPE_NAMES.
        /// </summary>
        public TypePickerEditorAttribute()
            : base(new string[] {
                    "TorveNor.Design.DataStructure.NativeDataType",
                    "TorveNor.Design.DataStructure.DefinedDataStructure",
                    "TorveNor.Design.DataStructure.EnumDataType",
                    "TorveNor.Design.DataStructure.LeasedDataStructure",
                    "TorveNor.Design.DataStructure.FolderEntityDataStructure",
                    "TorveNor.Design.DataStructure.SimpleDataStructure",
                    "TorveNor.Design.DataStructure.DefinedExternalEntity"
                },
                "DATA STRUCTURES FOLDER",
                "Pick Type",
                "Silverdark.Editors.EntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "EntityPickerEditor"
            )
        {
        }

        /// <summary>
        /// The value is the same for every instance, and subclasses inherit it unless they override
        /// it again.
        /// </summary>
        protected override PickerFolders ShowFolders
        {
            get
            {
                return PickerFolders.All;
            }
        }

    }
}
