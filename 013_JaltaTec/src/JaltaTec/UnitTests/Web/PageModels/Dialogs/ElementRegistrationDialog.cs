/*
 * Models the save dialog for registering an element. It looks up its name input, description
 * textarea and the save and don't-save buttons once, in the constructor, and keeps those
 * references. Name and Description read and type into the first two fields. Save and DontSave end
 * the dialog, each waiting for the page to settle.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    class ElementRegistrationDialog : Dialog
    {
        private readonly IWebElement textbox;
        private readonly IWebElement textArea;
        private IWebElement saveButton;
        private IWebElement dontSave = null;
        /// <summary>
        /// The save dialog of the title; with no title, the save dialog that shows.
        /// </summary>
        public ElementRegistrationDialog(BasePage page, string dialogTitle = null) : base(page, dialogTitle, ".dp-save-dialog .ui-dialog-content", true, true)
        {
            // The name box is the first input inside the dialog body, so any input added before it
            // in the markup would be picked up instead.
            textbox = DialogBodyElement.FindElementSafe(By.TagName("input"));
            textArea = DialogBodyElement.FindElementSafe(By.CssSelector("[id^='save-dialog-textarea']"));
            saveButton = ContainerElement.FindElementSafe(By.Id("ctl00_Content_SaveAsWidgetDialog_btnSave"));
            dontSave = ContainerElement.FindElementSafe(By.Id("ctl00_Content_SaveAsWidgetDialog_btnDontSave"));
        }

        public string Name
        {
            get => textbox.GetAttribute("value");
            // SendKeys types after any existing text; assigning "B" to a field holding "A" leaves
            // "AB".
            set => textbox.SendKeys(value);
        }

        public string Description
        {
            get => textArea.GetAttribute("value");
            set => textArea.SendKeys(value);
        }

        /// <summary>
        /// The click and the spinner wait both run inside DoSafeFromStaling, so the whole save step
        /// is handled as one action.
        /// </summary>
        public void Save() => DoSafeFromStaling(() =>
        {
            saveButton.Click();
            WaitUntilSpinnerGone();
        });

        public void DontSave()
        {
            // If the don't-save button was not found at construction, the call does nothing and
            // does not wait.
            if(dontSave != null)
            {
                dontSave.Click();
                WaitUntil(() => IsDialogClosed());
            }
        }

        /// <summary>
        /// Looked up again on each read, not cached like the other elements.
        /// </summary>
        public string Notes => DialogBodyElement.FindElementSafe(By.ClassName("dp-notes__text")).Text;
    }
}
