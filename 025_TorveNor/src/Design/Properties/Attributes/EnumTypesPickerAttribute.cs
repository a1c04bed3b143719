/*
 * Presets the entity picker for the two data type names under a fixed root folder and title. It
 * overrides FilterNames so the enum-types filter is always sent, and overrides ShowFolders so All
 * is used in place of the constructor's flags.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public class EnumTypesPickerAttribute : EntityPickerEditorAttribute
    {
        public EnumTypesPickerAttribute()
            : base(new[] { "TorveNor.Design.DataStructure.NativeDataType", "TorveNor.Design.DataStructure.EnumDataType" },
                    "DATA STRUCTURES FOLDER",
                    "Enum Picker")
        {
        }

        protected override string[] FilterNames
        {
            get
            {
                return new[] { "TorveNor.ServiceLayer.Services.SearchFilters.EnumTypesFilter" };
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
