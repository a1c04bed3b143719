/*
 * Page model for a sub data flow control rendered as a button. The button element under the layout
 * becomes the actionable element, and the style and semantic checks use it.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using Welnotec.Components;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
   public class SilverSubDataFlowButton : BaseActionControl
    {
        protected SilverSubDataFlowButton(BasePage page) : base(page) { }

        public SilverSubDataFlowButton(BasePage page, string componentId) : base(page, componentId)
        {
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("button"));
        }

        public void AssertValidationElementStyle(string css, string value, string message)
        {
            AssertCssValue(ActionableElement, css, value, message, includeTolorableMargin: true);
        }

        /// <summary>
        /// True when the layout contains a button element, which is looked up again on each call.
        /// </summary>
        public bool IsSemantic() => GetButton() != null;
        private IWebElement GetButton() => ControlLayoutElement.FindElementSafe(By.TagName("button"));

    }
}
