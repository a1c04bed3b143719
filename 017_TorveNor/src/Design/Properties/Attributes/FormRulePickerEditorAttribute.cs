/*
 * Registers a picker that lists only rule elements, bound to a form rule behavior type name,
 * titled "Pick Rule" and allowing all picker actions.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormRulePickerEditorAttribute : ElementRegistrationPickerEditor
    {

        public FormRulePickerEditorAttribute()
            : base(
                    new ElementType[] { 
                        ElementType.Rule
                    }, "TorveNor.Design.Form.FormRuleBehavior", null, false, "Pick Rule",
                    PickerActions.All
                    )
        {
        }


    }
}
