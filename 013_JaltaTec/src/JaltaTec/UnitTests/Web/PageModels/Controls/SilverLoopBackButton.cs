/*
 * Treats the button tag inside the control's layout element as its actionable element and reports
 * whether that button is displayed or present.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    class SilverLoopBackButton : BaseActionControl
    {
        protected SilverLoopBackButton(BasePage page) : base(page)
        {
        }

        public SilverLoopBackButton(BasePage page, string componentId) : base(page, componentId)
        {
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("button"));
        }

        public bool IsDisplayed()
        {
            return ActionableElement.Displayed;
        }

        /// <summary>
        /// Looks the button up again on each call instead of using the cached ActionableElement.
        /// </summary>
        public bool IsSemantic()
        {
            return (GetButton() != null);
        }

        IWebElement GetButton()
        {
            return ControlLayoutElement.FindElementSafe(By.TagName("button"));
        }
    }
}
