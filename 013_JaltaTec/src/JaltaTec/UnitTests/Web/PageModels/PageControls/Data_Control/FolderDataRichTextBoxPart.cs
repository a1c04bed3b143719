/*
 * Models a rich text box part. The constructor finds the editable div inside the part's main
 * container once, and Text, IsReadOnly, the font and CSS checks and IsTextContains all act on that
 * cached element. The full-screen button is looked up again on each call.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control
{
    public class FolderDataRichTextBoxPart : BaseSilverPart
    {
        /// <summary>
        /// Narrows the main container to an element whose id contains
        /// FolderDataRichTextBoxContainer_, which the constructor then searches.
        /// </summary>
        protected override string MainContainerSelector { get => "[id*='FolderDataRichTextBoxContainer_']"; }

        private IWebElement richTextArea;

        public FolderDataRichTextBoxPart(BasePage page, string componentId) : base(page, componentId)
        {
            this.richTextArea = this.MainContainer.FindElementSafe(By.CssSelector(".Richareacontainer div"));
        }
        private IWebElement FullScreenButton()
        {
            return this.SilverPartLayoutElement.FindElementSafe(By.ClassName("Fullview"));
        }
        public new string Text
        {
            get { return this.richTextArea.Text; }
            // SendKeys types the value in addition to any existing content rather than replacing
            // it.
            set { this.richTextArea.SendKeys(value); }
        }
        public bool IsFullScreenButtonDisplayed { get => FullScreenButton() != null; }
        public string FullScreenButtonText { get => FullScreenButton().Text; }
        public bool IsReadOnly
        {
            // Read-only only when contenteditable is exactly "false"; if the attribute is missing,
            // the comparison is false and the box counts as editable.
            get => richTextArea.GetAttribute("contenteditable") == "false";

        }
        public override bool HasFontFamily(string cssValue)
        {
            return HasFontFamily(richTextArea, cssValue);
        }
        public override void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(richTextArea, css,cssValue, message,isRgb: true);
        }
        public bool IsTextContains(string text)
        {
            bool result = false;
            // result holds the outcome of the last poll in the 10 second wait.
            WaitUntil(() => result = this.Text.Contains(text), TimeSpan.FromSeconds(10));
            return result;
        }
    }
}
