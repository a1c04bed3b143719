/*
 * Models a wizard's next button: the constructor finds the ".silver-wizardnextbutton" wrapper
 * under the control layout and makes the input button inside it the actionable element.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverWizardNextButton : BaseActionControl
    {
        private IWebElement wizardNextButton;
        public SilverWizardNextButton(BasePage page, string componentId) : base(page, componentId)
        {
            wizardNextButton = FindElementByCss(ControlLayoutElement, ".silver-wizardnextbutton");
            ActionableElement = wizardNextButton.FindElement(By.CssSelector("input[type='button']"));
        }

        /// <summary>
        /// An input button shows its caption through the value attribute rather than as inner text.
        /// </summary>
        public override string Text => ActionableElement.GetAttribute("value");

        public void AssertCssValue(string css, string value, string message)
        {
            AssertCssValue(ActionableElement, css, value, message);
        }
    }
}
