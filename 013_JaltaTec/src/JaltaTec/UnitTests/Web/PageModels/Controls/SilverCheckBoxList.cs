using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for a checkbox list. Items are matched by the text of their Mheight span, and
    /// selected items carry the "active" class.
    /// </summary>
    public class SilverCheckBoxList : BaseDataControl
    {
        IWebElement checkBoxList;

        public SilverCheckBoxList(BasePage page) : base(page) { }
        public SilverCheckBoxList(BasePage page, string componentId) : base(page, componentId) { }

        protected override bool CanOverflow => true;

        /// <summary>
        /// Cached, but found again when missing or stale, so callers survive a re-render of the
        /// list.
        /// </summary>
        public IWebElement CheckBoxList
        {
            get
            {
                if (checkBoxList == null || checkBoxList.IsStale())
                    checkBoxList = ControlLayoutElement.FindElementSafe(By.CssSelector(CheckboxListSelector));

                return checkBoxList;
            }
        }

        public override void Tabout()
        {
            // Keys go to the first div inside the list, which is also what IsActive checks.
            CheckBoxList?.FindElement(By.CssSelector(CheckboxListSelector + " div")).SendKeys(Keys.Tab);

        }

        public override bool IsActive()
        {
            return IsElementActive(CheckBoxList?.FindElement(By.CssSelector(CheckboxListSelector + " div")));
        }

        public override bool IsActiveWithWait(TimeSpan? timeout = null)
        {
            WaitUntil(() => IsActive(), timeout);

            return IsActive();
        }

        /// <summary>
        /// Setting this clicks the named items. It adds to the current selection rather than
        /// replacing it, and throws if a name is already selected.
        /// </summary>
        public string[] Selected
        {
            get
            {
                return GetSelectedCheckBoxesName();
            }
            set
            {
                ToggleSelection(value);
            }
        }

        protected virtual string CheckboxListSelector => ".silver-checkBoxList";

        protected virtual string CheckboxListItemSelector => ".SilverCheckBoxListMain";

        public void SelectAll()
        {
            // Throws as soon as any item is already selected, because ToggleSelection rejects
            // items that are already in the target state.
            ToggleSelection(AllCheckBoxesName);
        }

        public void Uncheck(params string[] checkBoxesName)
        {
            ToggleSelection(checkBoxesName, false);
        }

        public string[] AllCheckBoxes
        {
            get
            {
                return AllCheckBoxesName;
            }
        }

        public string[] GetAllVisibleCheckBoxes()
        {
            // Items hidden, for example by a search filter, still appear in AllCheckBoxes, but
            // they are dropped here by the Displayed check.
            var cbs = AllCheckBoxesElements;
            List<IWebElement> visibleCNBoxes = new List<IWebElement>();
            if (cbs.Count > 0)
            {
                foreach (var checkbox in cbs)
                {
                    if (checkbox.Displayed)
                    {
                        visibleCNBoxes.Add(checkbox);
                    }
                }
            }
            return GetCheckBoxesName(visibleCNBoxes.ToArray());
        }

        public void Search(string searchText)
        {
            // Clearing first makes the new text replace any earlier search instead of adding to
            // it. Enter applies the filter.
            ClearSearchBox();
            var searchbox = GetSearchBox();
            searchbox.SendKeys(searchText);
            searchbox.SendKeys(Keys.Enter);
        }

        public void ClearSearchBox()
        {
            var searchbox = GetSearchBox();
            searchbox.Clear();
            searchbox.SendKeys(Keys.Enter);
        }

        public bool HasCheckBoxes(params string[] checkBoxesName)
        {
            var result = false;
            var allCheckboxes = new List<string>();
            // Passes when the counts match and every expected name is present, regardless of
            // order. Returns the result of the last check within the 15 s.
            WaitUntil(() =>
            {
                allCheckboxes.Clear();
                allCheckboxes.AddRange(AllCheckBoxesName);
                result = checkBoxesName.Length == allCheckboxes.ToArray().Length;
                result &= checkBoxesName.All(allCheckboxes.Contains);
                return result;
            }, TimeSpan.FromSeconds(15));
            return result;
        }

        public bool HasSelectedCheckBoxes(string[] checkBoxesName)
        {
            var result = false;
            string[] AllSelectedCbs = GetSelectedCheckBoxesName();
            WaitUntil(() =>
            {
                AllSelectedCbs = GetSelectedCheckBoxesName();
                // Same comparison as HasCheckBoxes, but against the selected items, with up to 10
                // s for the selection to settle.
                result = checkBoxesName.Length == AllSelectedCbs.Length;
                result &= checkBoxesName.All(AllSelectedCbs.Contains);
                return result;
            }, TimeSpan.FromSeconds(10));
            return result;
        }

        public SilverCheckBoxList WaitForCheckBoxes()
        {
            WaitUntil(() =>
            {
                try
                {
                    var checkBoxList = CheckBoxList;
                    var checkbox = checkBoxList?.FindElementSafe(By.CssSelector(CheckboxListItemSelector));
                    // The list counts as ready only once the first item has its Mheight label,
                    // because item names are read from that span.
                    return checkbox != null && checkbox.IsStale() == false && checkbox.FindElementSafe(By.ClassName("Mheight")) != null;
                }
                catch (StaleElementReferenceException)
                {
                    // A re-render between lookups counts as "not ready yet" rather than failing
                    // the wait.
                    return false;
                }
            }, TimeSpan.FromSeconds(30));

            return this;
        }

        public void WaitForValidation()
        {
            WaitUntil(() =>
            {
                return GetAllIssues().Length >= 1;
            }, TimeSpan.FromSeconds(15));
        }

        // A horizontal checkbox list shows all its items in one row
        public bool IsHorizontal()
        {
            bool isHorizontal = false;

            DoSafeFromStaling(() =>
            {
                var items = ControlLayoutElement.FindElements(By.ClassName("checkbox"));

                if (items != null && items.Count > 0)
                {
                    // Every item is compared with the first item's top edge. An empty list reports
                    // false.
                    int top = items[0].Location.Y;

                    isHorizontal = items.All(t => t.Location.Y == top);
                }
            });

            return isHorizontal;
        }

        #region Private methods

        private string[] GetSelectedCheckBoxesName()
        {
            var result = new List<string>();
            var checkboxsName = CheckBoxList?.FindElements(By.ClassName("active"));
            if (checkboxsName.Count > 0)
            {
                foreach (var checkbox in checkboxsName)
                {
                    result.Add(GetCheckBoxName(checkbox));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Each matching item is clicked once. Unknown names are skipped silently, and an empty
        /// array does nothing.
        /// </summary>
        private void ToggleSelection(string[] checkBoxsName, bool select = true)
        {
            if (checkBoxsName.Length != 0)
            {
                var cbs = AllCheckBoxesElements;
                // The selection is read once before any click. If an item is already in the target
                // state, the exception is thrown after earlier items have been clicked.
                var selectedItems = Selected;
                if (cbs.Count > 0)
                {

                    foreach (string name in checkBoxsName)
                    {
                        // Matches the item's full text exactly, without trimming, unlike
                        // GetItemByName.
                        var cb = cbs.FirstOrDefault(x => x.Text.Equals(name));
                        if (cb != null)
                        {
                            //Already selected
                            if (select == true)
                            {
                                if (selectedItems.Contains(name))
                                {
                                    throw new Exception("Item:'" + name + "' is already selected");
                                }
                            }

                            //Already not selected
                            else
                            {
                                if (!selectedItems.Contains(name))
                                {
                                    throw new Exception("Item:'" + name + "' is already not selected");
                                }
                            }
                            IWebElement checkox = null;
                            // Waits up to 10 s for the item's span to be displayed before clicking
                            // it.
                            WaitUntil(() =>
                            {
                                checkox = cb.FindElementSafeWithWait(By.TagName("span"), timeout: 10);
                                return checkox != null && checkox.Displayed;
                            }, TimeSpan.FromSeconds(10));
                            checkox.ActionClick();
                        }
                    }
                }
            }

        }

        private string[] AllCheckBoxesName
        {
            get
            {
                return GetCheckBoxesName(AllCheckBoxesElements.ToArray());
            }
        }

        private string[] GetCheckBoxesName(IWebElement[] checkBoxs)
        {
            var result = new List<string>();
            if (checkBoxs.Length != 0)
            {
                foreach (var checkbox in checkBoxs)
                {
                    result.Add(GetCheckBoxName(checkbox));
                }
            }
            return result.ToArray();
        }

        private string GetCheckBoxName(IWebElement checkBox)
        {
            return checkBox.FindElement(By.ClassName("Mheight")).Text;
        }

        private ReadOnlyCollection<IWebElement> AllCheckBoxesElements
        {
            get
            {
                ReadOnlyCollection<IWebElement> checkboxElement = null;
                // Waits up to 30 s for the first item to be non-stale. An empty list ends the wait
                // at once and returns an empty collection.
                WaitUntil(() =>
                {
                    checkboxElement = CheckBoxList.FindElements(By.ClassName("checkbox"));

                    if (checkboxElement != null && checkboxElement.Count > 0)
                    {
                        return checkboxElement[0] != null && checkboxElement[0].IsStale() == false;
                    }
                    else
                        return true; //true to stop WaitUntil, do not fail the application
                }, TimeSpan.FromSeconds(30));

                return checkboxElement != null ? checkboxElement : new ReadOnlyCollection<IWebElement>(new List<IWebElement>());
            }
        }

        private IWebElement GetSearchBox()
        {
            return ControlLayoutElement.FindElement(By.ClassName("checkListBoxSearchBox")).FindElement(By.TagName("input"));
        }

        #endregion

        #region Styles assertion
        public virtual void AssertCheckboxListStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement.FindElement(By.CssSelector(CheckboxListSelector)), css, value, message, 2);
        }

        public virtual void AssertCheckboxListItemStyle(string css, string value, string message)
        {
            var checkBox = CheckBoxList.FindElement(By.ClassName("SilverCheckBoxListMain"));
            AssertCssValue(checkBox, css, value, message, 2);
        }

        public void AssertCheckBoxListItemLabelSpanStyle(string css, string value, string message)
        {
            var checkBoxLabel = CheckBoxList?.FindElement(By.CssSelector("span.Mheight"));
            AssertCssValue(checkBoxLabel, css, value, message, 2);
        }

        public virtual void AssertCheckboxListItemLabelStyle(string css, string value, string message)
        {
            var checkBox = CheckBoxList?.FindElement(By.CssSelector(".checkbox label"));
            AssertCssValue(checkBox, css, value, message, 2);
        }

        internal string GetCheckBoxListItemStyle(string css)
        {
            var checkBox = CheckBoxList?.FindElement(By.ClassName("checkbox"));
            return checkBox.GetCssValue(css);
        }

        #endregion

        public virtual bool HasFontFamily(string value)
        {
            var allLabels = CheckBoxList?.FindElement(By.TagName("label"));
            return HasFontFamily(allLabels, value);
        }

        #region Focus and scroll
        public virtual SilverCheckBoxList SetFocus(string name)
        {
            var checkBox = GetItemByName(name);
            checkBox.Focus();

            return this;
        }

        protected IWebElement GetItemByName(string name, bool throwIfNotFound = true)
        {
            // Names are trimmed before comparing. The enclosing list item is returned, not the
            // label span.
            var checkBox = CheckBoxList
                ?.FindElements(By.ClassName("Mheight"))
                ?.FirstOrDefault(s => s.Text?.Trim() == name);

            if (throwIfNotFound && checkBox == null)
            {
                throw new Exception("Item with name:'" + name + "' not found");
            }

            return checkBox.FindParent(CheckboxListItemSelector);
        }

        public override void SendKey(string key)
        {
            CheckBoxList?.FindElement(By.CssSelector(CheckboxListSelector + " div")).SendKeys(key);
        }
        #endregion

        #region Checkbox count verification

        private IWebElement[] GetAllSelectedCheckBox()
        {
            IWebElement[] selectedCheckBoxes = null;
            DoSafeFromStaling(()=> {
                selectedCheckBoxes = CheckBoxList.FindElementsSafe(By.ClassName("active")).ToArray();
            });
            return selectedCheckBoxes;
        }

        public void AssertSelectedCheckBoxCount(int expectedValue, string errorMessage,TimeSpan? wait=null)
        {
            // Waits for the count to settle, then asserts, so a count that still differs fails
            // with errorMessage.
            WaitUntil(() => GetAllSelectedCheckBox().Count() == expectedValue, wait);
            FrameworkUnitTestAssertion.AssertEqual(GetAllSelectedCheckBox().Count(), expectedValue, errorMessage);
        }
        #endregion
    }
}
