/*
 * Drives and checks a checklist editor inside a property-grid field for UI tests. Initialize
 * caches the checkbox container, and later item reads start from it: GetAllItems collects the
 * displayed labels, GetItem picks one label by exact text and returns the checkbox input inside
 * it, and the toggle, presence and selection methods build on GetItem. Assertions read the page
 * inside WaitUntil, keep the last reading in a local, and assert or throw on that value once the
 * wait ends. The select-all button and the search box are looked up from FieldContainer afresh on
 * each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium.Support.Extensions;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class CheckListEditor : BaseEditor
    {
        /// <summary>
        /// Set only by Initialize; every item and selected-count lookup searches inside this
        /// element, so Initialize must have run before them.
        /// </summary>
        private IWebElement checkListEditor;
        public CheckListEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        protected override void Initialize()
        {
            checkListEditor = FieldContainer.FindElementSafe(By.ClassName("dpc-checklist-editor__checkboxes"));
        }


        #region List Items 

        /// <summary>
        /// Returns labels in page order, displayed ones only; hidden duplicate labels would
        /// otherwise show up twice in counts and text comparisons.
        /// </summary>
        private IWebElement[] GetAllItems()
        {
            IWebElement[] allItems = null;
            DoSafeFromStaling(() =>
            {
                allItems = checkListEditor
                    .FindElementsSafe(By.TagName("label"))
                    // checking the displayed items only since there can be duplicate labels in some cases for UI purpose.
                    .Where(i => i.Displayed).ToArray();
            });

            return allItems;
        }

        /// <summary>
        /// Compares texts in order with SequenceEqual, so expected {"A","B"} against a list showing
        /// B then A fails even though the same items are there. The list is cleared before each
        /// read so a repeated check never appends to the previous reading, and the failure message
        /// shows the final reading.
        /// </summary>
        public void AssertAllItems(string[] items, string failMessage, int timeout = 10)
        {
            bool result = false;
            var actualItems = new List<string>();
            WaitUntil(() =>
            {
                actualItems.Clear();
                actualItems.AddRange(GetAllItems().Select(i => i.Text));
                return result = actualItems.SequenceEqual(items);
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result,
                $"{failMessage}, expected {string.Join(",", items)} but getting {string.Join(",", actualItems)}");
        }
        
        public int AllItemsCount => GetAllItems().Count();

        #endregion

        #region Item Selection/Unselection

        /// <summary>
        /// Returns null when no displayed label has exactly this text; a match yields the checkbox
        /// input inside the label, not the label itself.
        /// </summary>
        private IWebElement GetItem(string itemText)
        {
            IWebElement element = null;
            DoSafeFromStaling(() =>
            {
                element = GetAllItems().FirstOrDefault(i => i.Text == itemText) // Get items container by text
                    ?.FindElementSafe(By.ClassName("dpc-checkbox__input")); //Get checkbox
            });

            return element;
        }

        public bool IsItemPresent(string itemText, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetItem(itemText) != null, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Names are handled in the given order and the first missing one throws, leaving any items
        /// clicked before it toggled. Each click flips the current state, so naming the same item
        /// twice leaves it as it was.
        /// </summary>
        public void ToggleSelectionOfItem(params string[] itemText)
        {
            if (itemText.Count() > 0)
            {
                foreach (string item in itemText)
                {
                    if (IsItemPresent(item))
                    {
                        var items = GetItem(item);
                        new Actions(_driver).Click(items).Perform();
                    }
                    else
                    {
                        throw new Exception($"{item} item is not present under check list editor.");
                    }
                }
            }
        }

        #endregion


        #region Select/Deselect All

        /// <summary>
        /// Found anew under FieldContainer on each access, so it is null when the button is not
        /// rendered, which SelectDeselectAllButtonDisplayed checks for.
        /// </summary>
        private IWebElement SelectDeselectAllButton => FieldContainer.FindElementSafe(By.ClassName("dpc-editor-config-button"));

        public void SelectDeselectAll()
        {
            SelectDeselectAllButton.Click();
        }

        public bool SelectDeselectAllButtonDisplayed()
        {
            var element = SelectDeselectAllButton;
            return element != null && element.Displayed;
        }

        #endregion

        #region Select/Desect Assertion

        /// <summary>
        /// Counts every checked checkbox input in the container, not only those whose labels are
        /// displayed, so it is not bound to the filtered list from GetAllItems.
        /// </summary>
        public int SelectedItemCount =>
            checkListEditor.FindElementsSafe(By.CssSelector("input[type='checkbox']")).Where(s => s.Selected).Count();

        /// <summary>
        /// The failure message reads SelectedItemCount again, so it reports the count at the moment
        /// the message is built.
        /// </summary>
        public void AssertSelectedItemCount(int count, string failMesssage, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = SelectedItemCount == count, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(
                result,
                $"Fail: '{failMesssage}, expected selected count as '{count}' but getting '{SelectedItemCount}'.");
        }

        /// <summary>
        /// Stops at the first unselected name with a plain Exception; an empty array performs no
        /// checks and passes.
        /// </summary>
        public void AssertSelectedItems(string[] itemText, string failMessage = null)
        {
            if (itemText.Count() > 0)
            {
                foreach (string item in itemText)
                {
                    var result = IsItemSelected(item);
                    if (!result) throw new Exception($"{failMessage} {item} item is not selected, expected it to be selected.");
                }
            }
        }

        public void AssertDeselectedItems(string[] itemText, string failMessage = null)
        {
            if (itemText.Count() > 0)
            {
                foreach (string item in itemText)
                {
                    var result = IsItemSelected(item);
                    if (result) throw new Exception($"{failMessage} {item} item is selected, expected it to be deselected.");
                }
            }
        }

        /// <summary>
        /// The wait's predicate is satisfied only when the checkbox reads selected, so for a
        /// deselected item the five-second wait runs out before false is returned.
        /// </summary>
        private bool IsItemSelected(string itemTest)
        {
            var result = false;
            DoSafeFromStaling(() =>
            {                
                WaitUntil(() =>
                {
                    result = GetItem(itemTest).Selected;
                    return result;
                }, TimeSpan.FromSeconds(5));
            });

            return result;
        }

        #endregion

        #region Search

        public SearchBox Search => new SearchBox(_driver, FieldContainer);

        #endregion
    }
}
