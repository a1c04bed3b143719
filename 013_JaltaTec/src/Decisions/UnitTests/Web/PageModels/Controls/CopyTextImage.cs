/*
 * Page model for a copy-text control shown as an image; the image inside the control's layout is
 * its clickable element.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls
{
	public class CopyTextImage : BaseActionControl
	{
		public CopyTextImage(JaltaTec.UnitTests.Web.BasePage page, string componentId) : base(page, componentId)
		{
			this.ActionableElement = this.FindElementByCss(this.ControlLayoutElement, ".dp-copy-button__image", true); 
		}

	}
}
