/*
 * Base page model for list-style composite form controls, where items are named by their trimmed
 * visible text. AllItems, IsItemSelected and ActionElement are the hooks a derived control
 * overrides to describe its markup. Selection, deselection, the Ensure checks and the focus
 * helpers all work only through those hooks. Nothing is cached, so every access queries the page
 * again.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    /// <summary>
    /// A list of a composite form (list box, radio buttons, combo box): its items, by their text, and
    /// which of them are selected.
    /// </summary>
    public abstract class BaseListCompositeControl : BaseCompositeControl
    {
        public BaseListCompositeControl(BasePage page, string id) : base(page, id)
        { }

        /// <summary>
        /// Default markup: every element with class MuiListItem-root under the control, copied to a
        /// new array on each access.
        /// </summary>
        protected virtual IWebElement[] AllItems => ControlLayoutElement.FindElementsSafe(By.ClassName("MuiListItem-root")).ToArray();

        /// <summary>
        /// By default an item is selected when it carries the Mui-selected class itself.
        /// </summary>
        protected virtual bool IsItemSelected(IWebElement element) => element.HasClass("Mui-selected");

        /// <summary>
        /// The element that takes the focus and the keys.
        /// </summary>
        protected virtual IWebElement ActionElement => AllItems.FirstOrDefault();

        /// <summary>
        /// Exact match after trimming. With duplicate texts the first item wins, and an unknown
        /// text gives null.
        /// </summary>
        private IWebElement GetItem(string item) => AllItems.FirstOrDefault(i => i.Text.Trim() == item);

        private string[] SelectedItems => AllItems.Where(IsItemSelected).Select(i => i.Text.Trim()).ToArray();

        public void SelectItem(string item)
        {
            SelectItems(item);
        }

        public virtual void SelectItems(params string[] items)
        {
            foreach (string item in items)
            {
                IWebElement element = GetItem(item);
                FrameworkUnitTestAssertion.AssertNotNull(element, $"Fail: '{item}' is not in the list.");
                // A click toggles the item, so one that is already selected is skipped rather than
                // clicked off again. An unknown item fails the not-null assertion before any
                // click.
                if (!IsItemSelected(element))
                    element.Click();
            }
        }

        public void DeSelectItem(string item)
        {
            DeSelectItems(item);
        }

        public virtual void DeSelectItems(params string[] items)
        {
            foreach (string item in items)
            {
                IWebElement element = GetItem(item);
                FrameworkUnitTestAssertion.AssertNotNull(element, $"Fail: '{item}' is not in the list.");
                // Mirror of SelectItems: only selected items are clicked, so deselecting an item
                // that is already off does nothing.
                if (IsItemSelected(element))
                    element.Click();
            }
        }

        public void EnsureSelectedItem(string item)
        {
            EnsureSelectedItems(item);
        }

        public virtual void EnsureSelectedItems(params string[] items)
        {
            string[] selected = null;
            // Both sides are sorted before SequenceEqual, so order does not matter but counts do.
            // Expecting A,B passes for a selection of B,A and fails for A alone. selected keeps
            // the last poll's list for the message.
            WaitUntil(() => (selected = SelectedItems).OrderBy(i => i).SequenceEqual(items.OrderBy(i => i)), TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(selected.OrderBy(i => i).SequenceEqual(items.OrderBy(i => i)),
                $"Fail: Selected items do not match. Expected: {string.Join(", ", items)} but getting: {string.Join(", ", selected)}");
        }

        public void EnsureListItems(string[] items)
        {
            string[] actual = null;
            // Unlike the selection check, this one is not sorted, so items must appear in the
            // given order. Expecting A,B fails on a list showing B,A.
            WaitUntil(() => (actual = AllItems.Select(i => i.Text.Trim()).ToArray()).SequenceEqual(items), TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(actual.SequenceEqual(items),
                $"Fail: List items do not match. Expected: {string.Join(", ", items)} but getting: {string.Join(", ", actual)}");
        }

        public void Focus()
        {
            ActionElement.Focus();
        }

        /// <summary>
        /// Active means the ActionElement has focus, which by default is the first list item.
        /// </summary>
        public override bool IsActive()
        {
            return IsElementActive(ActionElement);
        }
    }
}
