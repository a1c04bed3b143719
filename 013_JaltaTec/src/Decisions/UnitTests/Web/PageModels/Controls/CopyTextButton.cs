/*
 * Page model for a copy-text button control; its clickable element is the button found in the
 * control's layout.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;


namespace Decisions.UnitTests.Web.PageModels.Controls
{
	public class CopyTextButton : BaseActionControl
	{
		public CopyTextButton(JaltaTec.UnitTests.Web.BasePage page, string componentId) : base(page, componentId)
		{
			this.ActionableElement = this.FindElementByCss(this.ControlLayoutElement, ".dp-copy-button__button",true);
		}
	}
}
