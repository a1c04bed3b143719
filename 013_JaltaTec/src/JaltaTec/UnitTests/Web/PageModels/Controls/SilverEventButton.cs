/*
 * Models a button control for Selenium tests: the actionable element is the button tag inside the
 * control's layout element, looked up again on each access, and the public methods assert its CSS
 * or report whether such a button exists.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverEventButton : BaseActionControl
    {
        protected SilverEventButton(BasePage page) : base(page)
        {
        }
        public SilverEventButton(BasePage page, String componentId) : base(page, componentId)
        {
        }

        protected override IWebElement ActionableElement 
        { 
            get => ControlLayoutElement.FindElement(By.TagName("button")); 
            set => base.ActionableElement = value; 
        }

        public void AssertValidationElementStyle(String css, String value, String message)
        {
            AssertCssValue(ActionableElement, css, value, message);
        }

        /// <summary>
        /// Uses the safe lookup, so a missing button gives false, whereas reading ActionableElement
        /// goes through FindElement, which throws when nothing matches.
        /// </summary>
        public Boolean IsSemantic()
        {
            return GetButton() != null;
        }

        private IWebElement GetButton()
        {
            return ControlLayoutElement.FindElementSafe(By.TagName("button"));
        }
    }
}
