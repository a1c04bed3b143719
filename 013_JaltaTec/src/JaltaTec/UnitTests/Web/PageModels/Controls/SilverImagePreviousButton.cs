/*
 * Action control for a previous-image button whose clickable element is the img inside the layout
 * element. It checks CSS values on the layout element and uses a helper to check the image's alt
 * value.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverImagePreviousButton : BaseActionControl
    {
        protected SilverImagePreviousButton(BasePage page) : base(page)
        {
        }

        public SilverImagePreviousButton(BasePage page, string componentId) : base(page, componentId)
        {
            // Only this constructor sets ActionableElement; the protected constructor leaves it to
            // the base class.
            this.ActionableElement = this.ControlLayoutElement.FindElement(By.TagName("img"));
        }

        internal void AssertValidationStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message);
        }

        public void AssertControlAsSemantic(string expectedAltValue)
        {
            WebElementHelper.AssertIfImageControlIsSemantic(ControlLayoutElement, expectedAltValue);
        }
    }
}
