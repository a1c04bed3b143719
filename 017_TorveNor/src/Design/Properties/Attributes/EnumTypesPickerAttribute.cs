/*
 * Configures an entity-picker editor that lets a property select either the native enum data type
 * or enum data structures, rooted in the data structures folder and titled "Enum Picker". The
 * overrides narrow results with the enum types filter and show all folders.
 */
using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Properties.Attributes
{
    public class EnumTypesPickerAttribute : EntityPickerEditorAttribute
    {
        public EnumTypesPickerAttribute()
            : base(new string[] {
                "TorveNor.Design.DataStructure.NativeDataType", // always allow selecting native enum
                "TorveNor.Design.DataStructure.EnumDataType"
            },
            "DATA STRUCTURES FOLDER", "Enum Picker",
            "Silverdark.Editors.EntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TypePickerEditor")
        { }

        protected override string[] FilterNames
        {
            get
            {
                // The filter is passed by its full type name as a string.
                return new string[] { typeof(EnumTypesFilter).FullName };
            }
        }

        protected override PickerFolders ShowFolders
        {
            get
            {
                return PickerFolders.All;
            }
        }
    }
}
