/*
 * Wraps the data description path field. Text reads and replaces the search input's value,
 * IsTextMatched polls that value, and AddInput opens a callout from the ADD INPUT button, types a
 * name and confirms it. Button lookups pick the first editor button whose caption contains the
 * given text.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class DataDescriptionPathEditor : BaseEditor
    {
        public DataDescriptionPathEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        private IWebElement PathEditorInput => FieldContainer.FindElementSafe(By.ClassName("dpc-search-field__input"));

        public string Text
        {
            get { return PathEditorInput.GetAttribute("value"); }
            // Clears the field before typing, so the new value replaces the old one instead of
            // being appended. No Enter is sent.
            set { PathEditorInput.Clear(); PathEditorInput.SendKeys(value); }
        }

        public bool IsTextMatched(string text)
        {
            bool isMatched = false;

            WaitUntil(delegate
            {
                return isMatched = Text.Equals(text);
            }, TimeSpan.FromSeconds(15));

            return isMatched;
        }

        private IWebElement PathEditorAddInput => FieldContainer.FindElementsSafe(By.ClassName("dpc-ddpath-editor__button")).FirstOrDefault(s => s.Text.Contains("ADD INPUT"));
        public void AddInput(string inputName)
        {
            PathEditorAddInput.Click();

            var calloutLayer = new Decisions.UnitTests.Web.PageModels.Common.CalloutLayer(); 
            // The callout is looked up on the whole page through _driver, not inside
            // FieldContainer. The lookup waits up to 10 seconds for the callout to open.
            var calloutInput = _driver.FindElementSafeWithWait(By.CssSelector(calloutLayer.SectionCssSelector), 10);
            var addButton = calloutInput.FindElementSafe(By.CssSelector(".dpc-ddpath-editor-callout__input input"));

            addButton.SendKeys(inputName);
            // The spinner wait sits between typing and confirming, so the confirm click only
            // happens once the spinner is gone.
            this.WaitUntilSpinnerGone();
            calloutInput.FindElementSafe(By.CssSelector(".dpc-ddpath-editor-callout__button")).Click();

        }

        private IWebElement PathEditorEdit => FieldContainer.FindElementsSafe(By.ClassName("dpc-ddpath-editor__button")).FirstOrDefault(s => s.Text.Contains("EDIT"));

        public void Edit()
        {
            PathEditorEdit.Click();
        }
    }
}
