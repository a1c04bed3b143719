using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    /// <summary>
    /// The dialog that a file control opens to upload files: a drop area with its choose-file
    /// label, and OK and Cancel buttons in the footer.
    /// </summary>
    public class FileUploadDialog : Dialog
    {
        public FileUploadDialog(BasePage page, string dialogTitle = "File Upload") :
            base(page, dialogTitle, DIALOG_BODY_SELECTOR, false, false)
        {
        }

        public FileUploadArea FileUploadArea => new FileUploadArea(this, DialogBodyElement);

        /// <summary>
        /// Footer buttons in their order: OK, then Cancel.
        /// </summary>
        private IWebElement[] Buttons => ContainerElement.FindElementsSafe(By.CssSelector(".ui-dialog-buttonpane button")).ToArray();
        private IWebElement OkButton => Buttons.ElementAtOrDefault(0);
        private IWebElement CancelButton => Buttons.ElementAtOrDefault(1);

        /// <summary>
        /// Drops the file on the dialog's drop area and waits for its upload.
        /// </summary>
        public void DragAndDropFile(string filePath)
        {
            WebElementHelper.DragAndDropFile(_driver, DialogBodyElement, filePath);
        }

        public void WaitTillUploadComplete()
        {
            WebElementHelper.WaitTillUploadComplete(_driver);
        }

        public void ClickOk()
        {
            FrameworkUnitTestAssertion.AssertNotNull(OkButton, "Fail: OK button is not found on the file upload dialog.");
            OkButton.Click();
        }

        public void AssertChooseFileTextStyle(string css, string cssValue, string message)
        {
            AssertCssValue(FileUploadArea.ChooseFile, css, cssValue, message);
        }

        /// <summary>
        /// Checks the texts that follow the user's language: the OK and Cancel buttons, the drop
        /// area and the choose-file label; case is ignored, as the buttons show their text in capitals.
        /// </summary>
        public void AssertTextOnTranslatableAreas(string okText, string cancelText, string uploadAreaText, string chooseFileText, string message)
        {
            bool Matches(string actual, string expected) => string.Equals(actual?.Trim(), expected, StringComparison.OrdinalIgnoreCase);
            FrameworkUnitTestAssertion.Assert(Matches(OkButton?.Text, okText), $"{message}: OK button shows '{OkButton?.Text}', expected '{okText}'.");
            FrameworkUnitTestAssertion.Assert(Matches(CancelButton?.Text, cancelText), $"{message}: Cancel button shows '{CancelButton?.Text}', expected '{cancelText}'.");
            FrameworkUnitTestAssertion.Assert(Matches(FileUploadArea.UploadAreaText, uploadAreaText), $"{message}: upload area shows '{FileUploadArea.UploadAreaText}', expected '{uploadAreaText}'.");
            FrameworkUnitTestAssertion.Assert(Matches(FileUploadArea.ChooseFileText, chooseFileText), $"{message}: choose file label shows '{FileUploadArea.ChooseFileText}', expected '{chooseFileText}'.");
        }
    }
}
