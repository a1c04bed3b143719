/*
 * Drives the Data Definitions field in a property grid through Selenium. It opens the config
 * editor, reads the list items rendered in the field, and asserts or removes those items by their
 * visible text. Every lookup is scoped to FieldContainer from BaseEditor. Item lookups go through
 * GetAllItems, which re-reads the li elements on each call, so a polling loop always sees the
 * current list.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class DataDefinitionsPropertyEditor : BaseEditor
    {
        public DataDefinitionsPropertyEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) 
        {
        }

        public void ShowEditor()
        {
            GetShowEditorLinkButton.Click();
        }

        private IWebElement GetShowEditorLinkButton
        {
            get { return FieldContainer.FindElementSafe(By.ClassName("dpc-editor-config-button")); }
        }

        /// <summary>
        /// The lookup sits inside a stale-element retry because the list re-renders as items are
        /// added or removed. The result is an array snapshot taken at that moment.
        /// </summary>
        private IWebElement[] GetAllItems()
        {
            IWebElement[] linkItems = null;
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                linkItems = FieldContainer.FindElements(By.TagName("li")).ToArray();
            });

            return linkItems;
        }

        /// <summary>
        /// Matches by substring and returns the first hit in DOM order, so looking up "Name" also
        /// matches an item reading "FirstName" if that item comes first. Returns null when no item
        /// matches.
        /// </summary>
        private IWebElement GetLinkItem(string item)
        {
            return GetAllItems()
                .FirstOrDefault(s => s.Text.Contains(item));
        }

        public void AssertItemCounts(int expectedCount, string failMessage, int timeout = 5)
        {
            var actualCount = 0;
            bool isMatched = false;

            // Polls until the li count equals expectedCount or timeout seconds pass. actualCount
            // keeps the last count seen, so the failure message reports it, e.g. expected 3 but
            // getting 2.
            this.WaitUntil(delegate
            {
                actualCount = GetAllItems().Count();
                return isMatched = actualCount.Equals(expectedCount);
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(isMatched, $"{failMessage} expected count as '{expectedCount}' but getting '{actualCount}'");
        }

        public void AssertAddedData(params string[] itemsName)
        {
            IWebElement addedItem = null;

            // Each name gets its own wait of up to 10 seconds. The assertion fails on the first
            // name that never appears, and its message lists all expected names against the texts
            // currently shown.
            foreach (string item in itemsName)
            {
                this.DoSafeFromStaling(() =>
                {
                    WaitUntil(() =>
                    {
                        addedItem = GetLinkItem(item);
                        return addedItem != null;
                    }, TimeSpan.FromSeconds(10));
                });

                FrameworkUnitTestAssertion.AssertNotNull(addedItem,
                    $"Fail: Added input data is not displayed on Data Definition property editor, expected: {string.Join(",", itemsName)} and getting: {string.Join(",", GetAllItems().Select(s => s.Text))}");
            }
        }

        public void RemoveAddedData(params string[] itemsName)
        {
            foreach (string item in itemsName)
            {
                IWebElement deleteIcon = null;
                // No timeout is passed, so the wait uses WaitUntil's default. The null-conditional
                // keeps polling while the item itself is still missing.
                this.WaitUntil(() =>
                {
                    deleteIcon = GetLinkItem(item)?.FindElementSafe(By.ClassName("dpc-list-item__remove"));
                    return deleteIcon != null;
                });

                FrameworkUnitTestAssertion.AssertNotNull(deleteIcon,
                    "Fail: Remove icon is not displayed on Added input data");

                // Items are removed one at a time in the order given, and each click happens
                // before the next name is looked up.
                deleteIcon.Click();
            }
        }

        public bool HasValidation()
        {
            // Checks once without waiting, so call it after the action that should raise the error
            // has settled.
            return FieldContainer.FindElementSafe(By.ClassName("dpc-validation-text--error")) != null;
        }

        public bool IsShowEditorLinkButtonDisplayed
        {
            get
            {
                return GetShowEditorLinkButton != null && GetShowEditorLinkButton.Displayed;
            }
        }
    }
}
