/*
 * Picker over registered Rule elements. It passes a behavior type name, null, false, the "Pick
 * Rule" title and all picker actions to the base constructor.
 */
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormRulePickerEditorAttribute : ElementRegistrationPickerEditor
	{
		public FormRulePickerEditorAttribute() 
            : base(new ElementType[] { ElementType.Rule }, 
                    "TorveNor.Design.Form.FormRuleBehavior", null, false, 
                    "Pick Rule", PickerActions.All) { }
	}
}
