/*
 * Page model for an image button in web UI tests, whose actionable element is the img inside the
 * control's layout element. A click can lead into a confirmation dialog, and the error text is
 * read through an error dialog. The style and semantic assertions check either the whole layout
 * element or its silver-imagebutton element.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverImageButton : BaseActionControl
    {
        protected SilverImageButton(BasePage page) : base(page)
        {
        }

        public SilverImageButton(BasePage page, string componentId) : base(page, componentId)
        {
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("img"));
        }

        public ConfirmDialog ClickToConfirm(string yesButtonText = "Yes", string noButtonText = "No")
        {
            // The click comes first so the confirmation dialog exists before the returned
            // ButtonConfirmationDialog is used with the given button texts.
            Click();

            return new ButtonConfirmationDialog(this, yesButtonText, noButtonText, "Submit Form");
        }

        public string GetErrorMessage()
        {
            ErrorDialog errorDialog = GetErrorDialog();
            return errorDialog.GetErrorMessage();
        }

        public override IWebElement GetValidationHolder()
        {
            return ControlLayoutElement.FindElement(By.TagName("img"));
        }

        public void AssertValidationElementStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message, timeout: 2, spans: true);
        }

        public void AssertControlAsSemantic(string expectedAltValue)
        {
            WebElementHelper.AssertIfImageControlIsSemantic(ControlLayoutElement, expectedAltValue);
        }

        public void AsserImageButtonStyle(string css, string value, string messag)
        {
            var imagebutton = ControlLayoutElement.FindElement(By.ClassName("silver-imagebutton"));
            // The silver-imagebutton element is looked up on every call, and FindElement throws if
            // it is absent.
            AssertCssValue(imagebutton, css, value, messag, timeout: 2, spans: true);
        }
    }
}
