/*
 * Page model for a list field in a property grid. It reads, counts, adds, removes and edits list
 * items. Items are found by class name inside `FieldContainer` and looked up again on every call.
 * Reads are wrapped in `DoSafeFromStaling`, and conditions that depend on the page updating are
 * polled with `WaitUntil`. Subclasses change how an item is removed or edited by overriding
 * `ClickOnRemoveLink` and `Edit`, and all the remove helpers route through `ClickOnRemoveLink`.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class LinkArrayEditor : BaseEditor
    {
        public LinkArrayEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) {}

        IWebElement[] GetAllItems()
        {
            IWebElement[] items = null;
            DoSafeFromStaling(() => items = FieldContainer.FindElementsSafe(By.ClassName("dpc-array-editor__listitem")).ToArray());
            return items; 
        }

        public int GetItemCount()
        {
            return GetAllItems().Length;
        }

        public bool MatchItemCountWithWait(int count, int timeout = 5)
        {
            bool result = false;
            // The count is read again on each poll. The method returns false after `timeout`
            // seconds instead of throwing.
            WaitUntil(() => result = GetItemCount() == count, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void AssertItemCount(int count, string failMessage, int timeout = 5)
        {
            bool result = false;
            int actualCount = 0;
            // `actualCount` keeps the last count read, so the message shows, for example,
            // "expected '3' but getting '2'".
            WaitUntil(() => result = (actualCount = GetItemCount()) == count, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected '{count}' but getting '{actualCount}'.");
        }

        protected IWebElement GetItem(object textOrIndex)
        {
            // A string selects the first item whose text contains it, so "Step" also matches "Step
            // 2". Any other value is converted to an index into the current items, so 0 is the
            // first item, and an index past the end throws.
            if (textOrIndex.GetType() == typeof(string))
                return GetAllItems().FirstOrDefault(s => s.Text.Contains(textOrIndex.ToString()));
            return GetAllItems()[Convert.ToInt32(textOrIndex)];
        }

        public bool HasItem(string expectedItem, int timeout = 5)
        {
            bool result = false;
            // The item must exist and also be clickable. A match by text alone is not enough.
            WaitUntil(() => result = (GetItem(expectedItem) != null) && (GetItem(expectedItem).IsClickable()), TimeSpan.FromSeconds(timeout));
            return result;
        }

        public string[] GetAllAddedItems()
        {
            string[] items = null;
            // Texts are trimmed, so whitespace around the rendered item text does not affect
            // comparisons.
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () => items = GetAllItems().Select(x => x.Text.Trim()).ToArray());
            return items;
        }

        public void AssertItemAdded(string expectedItem, string failMessage)
        {
            FrameworkUnitTestAssertion.Assert(HasItem(expectedItem), failMessage + ", Expected : " + expectedItem + ", Actual : " + String.Join(", ",
                GetAllAddedItems()));
        }

        public void AssertItems(string[] expectedItems, string failMessage)
        {
            DoSafeFromStaling(() =>
            {
                bool result = false;
                string[] actualItems = null;
                // This `WaitUntil` call passes no timeout, so the helper's own default applies.
                // The wait and the assert both run inside `DoSafeFromStaling`.
                WaitUntil(() => result = (actualItems = GetAllAddedItems()).SequenceEqual(expectedItems));
                FrameworkUnitTestAssertion.Assert(result, (failMessage + ", Expected : " + string.Join(", ", expectedItems) + ", Actual : " +
                    string.Join(", ", actualItems)));
            });
        }

        protected virtual void ClickOnRemoveLink(IWebElement item)
        {
            IWebElement removeButton = null;
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // The remove button is revealed by hovering over the item title. The hover is
                    // repeated on each poll because the node may be re-created.
                    item.FindElementSafeWithWait(By.ClassName("dpc-array-editor__listitem-title")).Hover();
                    removeButton = item.FindElementSafe(By.ClassName("dpc-list-item__remove"));
                    return result = (removeButton != null && removeButton.IsClickable());
                }, TimeSpan.FromSeconds(20)); //Wait Max 20 seconds.  As the Layout Entity plugin under testing can be reloaded, therefore the node will be re-created as a new node in the editing area.
            });
            FrameworkUnitTestAssertion.Assert(result, "Remove button is not displayed after hover on the added item.");
            removeButton.Click();
        }

        public void Remove(object textOrIndex)
        {
            ClickOnRemoveLink(GetItem(textOrIndex));
        }

        public void RemoveListItems(params string [] items)
        {
            // Each name is looked up again just before its removal, because every removal changes
            // the rendered list.
            Array.ForEach(items, item => ClickOnRemoveLink(GetItem(item)));
        }

        public void RemoveAllListItems()
        {
            // The texts are taken as a snapshot first, and each one is then removed by a substring
            // match on its text.
            RemoveListItems(GetAllAddedItems());
        }

        public virtual void Edit(object textOrIndex)
        {
            DoSafeFromStaling(() => GetItem(textOrIndex).Hover().FindElementSafe(By.ClassName("dpc-list-item__edit")).Click());
        }

        IWebElement[] AllConfigButtons => FieldContainer.FindElements(By.ClassName("dpc-editor-config-button")).ToArray();

        public void Add()
        {
            // `Contains("ADD")` matches any config button label that includes ADD, and the first
            // one in page order is clicked.
            DoSafeFromStaling(() => AllConfigButtons.FirstOrDefault(a => a.Text.Contains("ADD")).Click());
        }

        public void ClearAll()
        {
            // Unlike `Add`, this needs the exact text "CLEAR ALL".
            DoSafeFromStaling(() => AllConfigButtons.FirstOrDefault(a => a.Text.Equals("CLEAR ALL")).Click());
        }
    }
}
