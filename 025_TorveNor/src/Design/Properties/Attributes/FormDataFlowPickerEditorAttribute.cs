/*
 * Picker attribute over flow and sync element registrations. It records a fixed behavior type name
 * and replaces FilterNames with the single full name of SyncFlowElementTypeFilter, built anew on
 * each read.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormDataFlowPickerEditorAttribute : ElementRegistrationPickerEditor
    {
        public FormDataFlowPickerEditorAttribute() : base(new [] { ElementType.Flow, ElementType.Sync })
        {
            this.BehaviorTypeName = "TorveNor.Design.Flow.Behaviors.FormDataFlowBehavior";
        }
        
        protected override string[] FilterNames 
        {
            get { return new[] { typeof(SyncFlowElementTypeFilter).FullName }; }
        }
    }
}
