/*
 * Picker over registered Flow and Sync elements. It narrows the candidates by giving the base
 * class the full type names of two search filters.
 */
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormDataFlowPickerEditorAttribute : ElementRegistrationPickerEditor
    {
        public FormDataFlowPickerEditorAttribute() : 
            base(new ElementType[] { ElementType.Flow, ElementType.Sync }) { }
        
        /// <summary>
        /// A new two-element array is built on every read. It holds the at-least-one-data filter
        /// first and the sync-flow-or-rule filter second.
        /// </summary>
        protected override string[] FilterNames
        {
            get
            {
                return new string[] 
                {
                    typeof(AtLeastOneDataSearchFilter).FullName,
                    typeof(SyncFlowOrRuleSearchFilter).FullName
                };
            }
        }
    }
}
