/*
 * Page model for a copy-text control shown as a link, with the link element as its clickable
 * element. Its two assertions ask a shared helper whether the link sits at the expected horizontal
 * or vertical alignment within the control's layout. When it does not, they throw a
 * FrameworkAssertion that names the expected alignment.
 */
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using Welnotec.Components;
using TorveNor.Design.Properties;

namespace Decisions.UnitTests.Web.PageModels.Controls
{
	public class CopyTextLink : JaltaTec.UnitTests.Web.PageModels.Controls.BaseActionControl
	{
		public CopyTextLink(JaltaTec.UnitTests.Web.BasePage page, string componentId) : base(page, componentId)
		{
			this.ActionableElement = this.FindElementByCss(this.ControlLayoutElement, ".dp-copy-button__link", true);
		}

		public void AssertHorizontalAlignment(LabelAlignment alignment)
		{
			bool isStyleApplied = JaltaTec.UnitTests.WebTestsHelper.IsHorizontallyAligned(ControlLayoutElement, ActionableElement, alignment, 2);
			if (!isStyleApplied)
				throw new FrameworkAssertion(string.Format("Horizontal alignment is not working on the CopyTextLink. Expected alignment '{0}'", alignment));
		}

		public void AssertVerticalAlignment(LabelVerticalAlignment alignment)
		{
			bool isStyleApplied = JaltaTec.UnitTests.WebTestsHelper.IsVerticallyAligned(ControlLayoutElement, ActionableElement, alignment, 2);
			if (!isStyleApplied)
				throw new FrameworkAssertion(string.Format("Vertical alignment is not working on the CopyTextLink. Expected alignment '{0}'", alignment));
		}
	}
}
