/*
 * Picker over rule element registrations with a fixed behavior type name, the title "Pick Rule"
 * and PickerActions.All.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormRulePickerEditorAttribute : ElementRegistrationPickerEditor                   
    {
        public FormRulePickerEditorAttribute() : base(new[]{ ElementType.Rule }, "TorveNor.Design.Form.FormRuleBehavior", null, false, "Pick Rule", PickerActions.All)
        {
        }
    }
}
