/*
 * Page model for a compact merge editor control. The button found at construction opens a
 * MergeEditorDialog, and Text reads the trimmed rendered HTML display so it can be polled against
 * an expected value.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class CompactMergeEditor : BaseDataControl
    {
        private IWebElement mergeEditorButton = null;

        public CompactMergeEditor(BasePage page, string componentId) : base(page, componentId)
        {
            mergeEditorButton = ControlLayoutElement.FindElementSafe(By.ClassName("merge-edit-btn"));
        }

        public MergeEditorDialog ClickMergeEditLink()
        {
            mergeEditorButton.Click();
            return new MergeEditorDialog(this);
        }

        public string Text
        {
            get
            {
                // Gives null when the display element is not found.
                return (ControlLayoutElement.FindElementSafe(By.ClassName("merge-html-display")))?.Text.Trim();
            }
        }

        public void AssertUntilTextMatch(string expectedValue, string errorMessage, TimeSpan? wait = null)
        {
            WaitUntil(() => (Text == expectedValue), wait);
            // The text is checked again after the wait, because the outcome of WaitUntil is not
            // used; a mismatch throws FrameworkAssertion with the latest text.
            if (Text != expectedValue)
                throw new FrameworkAssertion($"Error: {errorMessage} Expected: '{expectedValue}' and actual: '{Text}'.");
        }
    }
}
