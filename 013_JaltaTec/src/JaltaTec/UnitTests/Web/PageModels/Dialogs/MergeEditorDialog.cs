/*
 * Models the merge text editor dialog. It exposes the merge tree, built at construction, and a
 * rich text control created on first use. Text reads and writes that control, and Save clicks the
 * save button found at construction.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class MergeEditorDialog : Dialog
    {
        public MergeTree MergeTree { get; private set; }
        private RichTextControl richTextControl = null;
        private IWebElement saveButton = null;

        public MergeEditorDialog(BasePage page) : base(page, "Merge Text Editor", ".propertyWindow", false, false)
        {
            // The tree is built from "#MergeTree" in the body as soon as the dialog is built.
            MergeTree = new MergeTree(page, FindElementByCss(DialogBodyElement, "#MergeTree", true));
            saveButton = ContainerElement.FindElementSafe(By.Id("ctl00_Content_TextMergeEditor_Save"));
        }

        public RichTextControl RichTextControl 
        {
            get
            {
                // Created once and reused, so later reads share the same control instance.
                if (richTextControl == null) richTextControl = new RichTextControl(_driver, DialogBodyElement);
                return richTextControl;
            }
        }
        public string Text
        {
            get
            {
                return RichTextControl.GetValue();
            }
            set
            {
                RichTextControl.SetValue(value);
            }
        }

        /// <summary>
        /// Clicks without waiting for any result.
        /// </summary>
        public void Save() => saveButton.Click();
    }
}
