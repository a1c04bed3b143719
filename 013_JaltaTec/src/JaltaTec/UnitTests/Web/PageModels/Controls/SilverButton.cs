/*
 * Page-model control for a button inside a layout element; clicks go to the first button tag found
 * in that element, and a confirming click hands back a dialog model tied to this button.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverButton : BaseActionControl
    {
        #region constructors

        protected SilverButton(BasePage page) : base(page)
        {
        }

        public SilverButton(BasePage page, string componentId) : base(page, componentId)
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// The empty setter discards assignments, so the element is looked up again inside the
        /// layout element on every read instead of being stored.
        /// </summary>
        protected override IWebElement ActionableElement { get => this.ControlLayoutElement.FindElementSafe(By.TagName("button")); set { } }

        #endregion

        #region methods to perform an action

        public ConfirmDialog ClickToConfirm(string yesButtonText = "Yes", string noButtonText = "No")
        {
            // The click happens before the dialog model is built, so the returned model describes
            // a dialog already triggered.
            this.Click();
            return new ButtonConfirmationDialog(this, yesButtonText, noButtonText, "Submit Form");

        }



        #endregion

        #region methods to get properties

        public bool IsSemantic()
        {
            // Uses the same button-tag lookup as ActionableElement.
            return GetButton() != null;
        }

        #endregion

        #region privates

        private IWebElement GetButton()
        {
            return this.ControlLayoutElement.FindElementSafe(By.TagName("button"));
        }

        #endregion
    }
}
