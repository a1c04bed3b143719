/*
 * Page control for the hyperlink form of the start-flow button. Its horizontal and vertical
 * alignment assertions compare the link against the control's layout element and throw
 * FrameworkAssertion when the position does not match the requested alignment.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using Welnotec.Components;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using SeleniumExtras.WaitHelpers;

namespace JaltaTec.UnitTests.Web.PageModels.End_Form_Controls
{
    public class SilverStartFlowHyperlinkButton : BaseActionControl
    {
        public SilverStartFlowHyperlinkButton(BasePage page, string componentId) : base(page, componentId)
        {
            // The selector has no space, so a single element must carry both startflowbutton and
            // hyperlink-button.
            ActionableElement = FindElementByCss(ControlLayoutElement, ".startflowbutton.hyperlink-button", true);
        }

        public void AssertHorizontalAlignmet(TorveNor.Design.Properties.LabelAlignment alignment)
        {
            // WebTestsHelper judges the link's position relative to ControlLayoutElement; a false
            // result becomes an exception whose message names the expected alignment.
            bool isHorizontallyAligned = WebTestsHelper.IsHorizontallyAligned(ControlLayoutElement, ActionableElement, alignment);
            if (!isHorizontallyAligned)
                throw new FrameworkAssertion(" StartFlowHyperLinkButton is not horizontally aligned in given alignment. Expected horizontal alignment as '" + alignment.ToString() + "'");
        }
        public void AssertVerticalAlignmet(TorveNor.Design.Properties.LabelVerticalAlignment alignment)
        {
            bool isVerticallyAligned = WebTestsHelper.IsVerticallyAligned(ControlLayoutElement, ActionableElement, alignment);
            if (!isVerticallyAligned)
                throw new FrameworkAssertion(" StartFlowHyperLinkButton is not vertically aligned in given alignment. Expected vertical alignment as'" + alignment.ToString() + "'");
        }
    }
}
