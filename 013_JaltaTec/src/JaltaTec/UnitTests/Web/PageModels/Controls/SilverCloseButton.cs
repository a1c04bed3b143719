/*
 * Models a close-form button for Selenium page tests: the public constructor finds the button
 * inside the control's layout element, and the click methods return a dialog model for the close
 * confirmation.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverCloseButton : BaseActionControl
    {
        protected SilverCloseButton(BasePage page) : base(page) { }

        public SilverCloseButton(BasePage page, string componentId): base(page, componentId)
        {
            // Matches the first descendant whose id contains the fragment; FindElement throws if
            // none exists, so construction fails without the button.
            ActionableElement = ControlLayoutElement.FindElement(By.CssSelector("[id*='SilverCloseFormButton']"));
        }

        /// <summary>
        /// Reads the value attribute, which holds the caption of an input button.
        /// </summary>
        public override string Text => ActionableElement.GetAttribute("value");


        public ConfirmDialog ClickToConfirm()
        {
            Click();
            return new ConfirmDialog(this, "Close Form");
        }

        public void CssValue(string css, string value, string message)
        {
            AssertCssValue(ActionableElement, css, value, message);
        }

        public void Click()
        {
            ActionableElement.Click();
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless overload above, so this one runs
        /// only when some text is given.
        /// </summary>
        public ConfirmDialog ClickToConfirm(string yesButtonText = "Yes", string noButtonText = "No")
        {
            Click();
            return new ButtonConfirmationDialog(this, yesButtonText, noButtonText, "Close Form");
        }

        public bool IsSemantic()
        {
            // True when GetButton returns a non-null element.
            return GetButton() != null;
        }

        private IWebElement GetButton()
        {
            return ControlLayoutElement.FindElementSafe(By.TagName("input"));
        }
    }
}
