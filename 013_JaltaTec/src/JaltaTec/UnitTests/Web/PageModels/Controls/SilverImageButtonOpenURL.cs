/*
 * Page model for an image button that opens a URL in web UI tests, treating the input inside the
 * control's layout element as its actionable element.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverImageButtonOpenURL : BaseActionControl
    {
        protected SilverImageButtonOpenURL(BasePage page) : base(page)
        {
        }

        public SilverImageButtonOpenURL(BasePage page, string componentId) : base(page, componentId)
        {
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("input"));
        }

        public bool IsDisplayed()
        {
            return ActionableElement.Displayed;
        }

        public void AssertValidationElementStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message, timeout: 2, spans: true);
        }

        public bool IsSemantic()
        {
            // True only when the safe input lookup returns non-null. When no input exists, the
            // constructor's FindElement would throw instead.
            return GetButton() != null;
        }

        private IWebElement GetButton()
        {
            return ControlLayoutElement.FindElementSafe(By.TagName("input"));
        }
    }
}
