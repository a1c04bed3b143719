/*
 * A Writable-marked rule input that adds nothing to FormCustomRuleInput.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;

namespace NorbeTix.UI.Forms
{
	[WritableAttribute]
    public class FormOutcomeRuleInput: FormCustomRuleInput
    {
		public FormOutcomeRuleInput()
		{
		
		}
    }
}
