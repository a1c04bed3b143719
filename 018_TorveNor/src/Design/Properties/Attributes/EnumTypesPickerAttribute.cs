/*
 * Configures the entity picker to offer native and enum data types from a fixed root folder, with
 * a search filter and every folder shown.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public class EnumTypesPickerAttribute : EntityPickerEditorAttribute
    {
        /// <summary>
        /// Passes two type names, a root folder ID and a title; the string constructor adds the
        /// default editor names and folder flags.
        /// </summary>
        public EnumTypesPickerAttribute() : base(new string[] { "TorveNor.Design.DataStructure.NativeDataType", "TorveNor.Design.DataStructure.EnumDataType" }, "DATA STRUCTURES FOLDER", "Enum Picker")
        {
        }

        /// <summary>
        /// Returns one filter name, so GetEditorData adds a filter-names entry for this picker.
        /// </summary>
        protected override string[] FilterNames
        {
            get 
            {
                return new string[] { "TorveNor.ServiceLayer.Services.SearchFilters.EnumTypesFilter" }; 
            }
        }

        protected override PickerFolders ShowFolders 
        { 
            get
            {
                //Always show all folders for this picker
                return PickerFolders.All; 
            } 
        }
    }
}
