/*
 * Registers a picker editor that offers only Flow and Sync element registrations, and records a
 * behavior type name for it.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Properties.Attributes
{
    public class ChartDataFlowPickerEditorAttribute : ElementRegistrationPickerEditor
    {
        public ChartDataFlowPickerEditorAttribute()
            : base(new[] { ElementType.Flow, ElementType.Sync })
        {
            this.BehaviorTypeName = "TorveNor.Design.Flow.ChartDataFlowBehavior";
        }
    }
}
