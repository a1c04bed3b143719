/*
 * Models a wizard's previous button by finding the ".silver-wizardpreviousbutton" wrapper and
 * using the input button inside it as the actionable element.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;


namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverWizardPreviousButton : BaseActionControl
    {
        private IWebElement wizardPreviousButton;
        public SilverWizardPreviousButton(BasePage page, string componentId) : base(page, componentId)
        {
            wizardPreviousButton = FindElementByCss(ControlLayoutElement, ".silver-wizardpreviousbutton");
            ActionableElement = wizardPreviousButton.FindElement(By.CssSelector("input[type='button']"));
        }

        /// <summary>
        /// The caption is read from the value attribute, because an input button has no inner text.
        /// </summary>
        public override string Text => ActionableElement.GetAttribute("value");

        public void AssertCssValue(string css, string value, string message)
        {
            AssertCssValue(ActionableElement, css, value, message);
        }
    }
}
