/*
 * Page model for a sub data flow control rendered as an image. The img under the layout is the
 * element acted on and also serves as the validation holder.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using Welnotec.Components;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverSubDataFlowImage : BaseActionControl
    {
        protected SilverSubDataFlowImage(BasePage page) : base(page) { }

        public SilverSubDataFlowImage(BasePage page, string componentId) : base(page, componentId)
        {
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("img"));
        }
       
        public void AssertValidationElementStyle(string css, string value, string message)
        {
            // Unlike the validation holder, styles here are read from the layout element, not from
            // the img.
            AssertCssValue(ControlLayoutElement, css, value, message, includeTolorableMargin: true);
        }

        public override IWebElement GetValidationHolder()
        {
            return ControlLayoutElement.FindElement(By.TagName("img"));
        }

        public void AssertControlAsSemantic(string expectedAltValue)
        {
            // Hands the semantic check, with the expected alt text, to WebElementHelper on the
            // layout element.
            WebElementHelper.AssertIfImageControlIsSemantic(ControlLayoutElement, expectedAltValue);
        }
    }
}
