/*
 * Page control for the image form of the start-flow button. The clickable element and the element
 * whose CSS is asserted are looked up separately.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using SeleniumExtras.WaitHelpers;

namespace JaltaTec.UnitTests.Web.PageModels.End_Form_Controls
{
    class SilverStartFlowImageButton : BaseActionControl
    {
        public SilverStartFlowImageButton(BasePage page, string componentId) : base(page, componentId)
        {
            ActionableElement = FindElementByCss(ControlLayoutElement, ".startflowbutton.image-button-endform", true);
        }

        public void AssertImageButtonStyle(string css, string value, string message)
        {
            // The style check reads the .silver-start-flow-btn element, not ActionableElement, and
            // searches for it again on each call.
            var labelSpan = ControlLayoutElement.FindElement(By.ClassName("silver-start-flow-btn"));
            AssertCssValue(labelSpan, css, value, message);
        }
    }
}
