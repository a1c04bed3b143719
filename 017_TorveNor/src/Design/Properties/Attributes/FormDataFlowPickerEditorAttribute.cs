/*
 * Sets up a picker editor that lists flow and sync elements and binds them to a form data flow
 * behavior type name. It narrows the candidates with two search filters.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormDataFlowPickerEditorAttribute : ElementRegistrationPickerEditor
    {
        public FormDataFlowPickerEditorAttribute()
            : base(new ElementType[] { ElementType.Flow, ElementType.Sync })
        {
            this.BehaviorTypeName = "TorveNor.Design.Flow.Behaviors.FormDataFlowBehavior";
        }

        protected override string[] FilterNames
        {
            get
            {
                // Each filter is named by the full type name of its class, so renaming a filter
                // class changes these strings.
                return new string[] { 
                    typeof(FlowElementTypeFilter).FullName,
                    typeof(ExcludeSystemFolderFilter).FullName
                };
            }
        }
    }
}
