/*
 * Wraps a combo box found under a given parent element for UI tests: the input, clear icon and
 * arrow icon are looked up inside that element on each access, each by a primary selector with a
 * second selector tried when the first finds nothing. The opened drop-down list is instead
 * searched across the whole page and taken as the first displayed match, and the item methods read
 * options from it by exact text. Reads and checks run inside WaitUntil and report the last
 * outcome, while IsStale lets an owner notice the parent element has gone and build a new wrapper.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class CommonComboBox : BasePage
    {
        /// <summary>
        /// The only element kept; it is never refreshed, so once it goes stale the wrapper has to
        /// be replaced.
        /// </summary>
        IWebElement mainCombo;

        public CommonComboBox(BasePage page, IWebElement parentElement) : base(page)
        {
            mainCombo = parentElement;
        }

        public bool IsStale => mainCombo.IsStale();

        #region Text Box

        /// <summary>
        /// Tries ".commondropdowninput input" first and falls back to ".dpc-combo-box__input" only
        /// when that finds nothing.
        /// </summary>
        private IWebElement Input => mainCombo.FindElementSafe(By.CssSelector(".commondropdowninput input")) ?? mainCombo.FindElementSafe(By.CssSelector(".dpc-combo-box__input"));

        public string Value
        {
            get
            {
                string text = null;
                DoSafeFromStaling(() => { text = Input.GetAttribute("value"); });
                return text;
            }

            set => SetValue(value);
        }


        /// <summary>
        /// Sends keys without clearing first, so typing "ab" into a field holding "x" leaves "xab".
        /// </summary>
        public void AppendText(string text)
        {
            Input.SendKeys(text);
        }

        public bool IsLoaded()
        {
            var isLoaded = default(bool);
            WaitUntil(() => isLoaded = Input != null);
            return isLoaded;
        }

        /// <summary>
        /// Selects all and deletes by keyboard, then waits up to three seconds for Value to read
        /// empty; whether it got there is not reported.
        /// </summary>
        public void Clear()
        {
            Input.SendKeys(Keys.Control + "a" + Keys.Delete);
            WaitUntil(() =>
            {
                return String.IsNullOrEmpty(Value);
            }, TimeSpan.FromSeconds(3));
        }
        #endregion

        #region Cross Icon

        IWebElement CrossIcon => mainCombo.FindElementSafe(By.ClassName("dp-delete-icon")) ?? mainCombo.FindElementSafe(By.ClassName("dpc-combo-box__clear"));

        /// <summary>
        /// The input is focused before the icon is clicked, and both steps run inside one
        /// DoSafeFromStaling call.
        /// </summary>
        public void ClickOnCrossIcon()
        {
            DoSafeFromStaling(() =>
            {
                Input.Focus();
                CrossIcon.Click();
            });
        }

        #endregion

        #region Arrow Icon

        IWebElement ArrowIcon => mainCombo.FindElementSafe(By.ClassName("common-dropdown-Arrow")) ?? mainCombo.FindElementSafe(By.ClassName("dpc-combo-box__arrow-down"));

        public void ClickOnArrowIcon()
        {
            Actions action = new Actions(_driver);
            action.Click(ArrowIcon).Perform();
        }

        #endregion

        #region List Options

        /// <summary>
        /// Searched from the driver rather than mainCombo, so any displayed list on the page
        /// qualifies; "dpc-drop-down" lists are tried before "viewPicker-list" ones, and null means
        /// neither kind is displayed.
        /// </summary>
        protected IWebElement List => _driver.FindElements(By.ClassName("dpc-drop-down"))?.FirstOrDefault(s => s.Displayed)
                                      ?? _driver.FindElements(By.ClassName("viewPicker-list"))?.FirstOrDefault(s => s.Displayed);

        /// <summary>
        /// Perform the given action on the opened list.
        /// Provide action in the lambda expression and get all variable with argument of List wedriver.
        /// </summary>
        /// <param name="action"></param>
        public void PerformActionOnList(Action<IWebElement> action)
        {
            // The list is read once at call time and is passed as null when nothing is open.
            action.Invoke(List);
        }

        /// <summary>
        /// Get if the list is displayed or hidden.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool IsListDisplayed(int timeout = 5)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() => result = List != null && List.Displayed, TimeSpan.FromSeconds(timeout));
            });

            return result;
        }

        public bool IsListHidden(int timeout = 5)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                // True once no displayed list of either class is found within the timeout.
                WaitUntil(() => result = List == null, TimeSpan.FromSeconds(timeout));
            });

            return result;
        }

        private IWebElement[] GetAllListItems
        {
            get
            {
                IWebElement[] allItems = null;
                DoSafeFromStaling(() =>
                {
                    // Prefers "dpc-drop-down__option" elements and falls back to every li in the
                    // list only when none are found.
                    allItems = List.FindElementsSafe(By.ClassName("dpc-drop-down__option")).ToArray();
                    if (allItems?.Count() < 1)
                    {
                        allItems = List.FindElementsSafe(By.TagName("li")).ToArray();
                    }
                });

                return allItems;
            }
        }

        /// <summary>
        /// Get the item count.
        /// </summary>
        public int ItemCount => GetAllListItems.Count();

        /// <summary>
        /// Assert the item count with the given count.
        /// </summary>
        /// <param name="expectedCount"></param>
        /// <param name="failMessage"></param>
        public void AssertListItemsCount(int expectedCount, string failMessage)
        {
            var result = false;
            // No timeout is passed, so WaitUntil's default applies; the message reads ItemCount
            // again at the time it is built.
            WaitUntil(() => result = ItemCount == expectedCount);
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected list item count as '{expectedCount}' but getting '{ItemCount}'.");
        }

        /// <summary>
        /// Get all the list item text.
        /// </summary>
        /// <returns></returns>
        public string[] GetListItemsText()
        {
            return GetAllListItems.Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// Get the given list item by text value.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private IWebElement GetItem(string item)
        {
            // Exact, case-sensitive text match returning the first such item, or null when none
            // matches.
            return GetAllListItems.FirstOrDefault(i => i.Text == item);
        }

        /// <summary>
        /// Check whether the item is present in the DDL.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool HasItem(string item, int timeout = 10)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                // A matching item that is present but not displayed counts as missing.
                WaitUntil(() => result = GetItem(item) != null && GetItem(item).Displayed,
                        TimeSpan.FromSeconds(timeout));
            });
            return result;
        }

        /// <summary>
        /// Select an item from the combo list.
        /// </summary>
        /// <param name="item"></param>
        public void SelectItem(string item, Boolean useTreeView = false)
        {
            // With useTreeView the list is driven through a TreeView, asserting the node is
            // visible before clicking it; otherwise the first item whose text matches exactly is
            // clicked.
            if (useTreeView)
            {
                TreeView t = new TreeView(_driver, List, true, true);
                FrameworkUnitTestAssertion.Assert(t.IsNodeVisible(item, true, 60, false),"Fail: '" + item + "' is not present in the list.");
                t.Click(item);
            }
            else
            {
                GetItem(item).Click();
            }
        }

        /// <summary>
        /// Get if the item is having active class or not.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool MatchSelectedItem(string item, int timeout = 5)
        {
            var result = false;
            WaitUntil(() =>
            {
                // Either the "dpc-drop-down__option__current" class or, failing that, the "active"
                // class counts as the current item.
                result = GetItem(item).HasClass("dpc-drop-down__option__current");
                if (!result) result = GetItem(item).HasClass("active");
                return result;
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Get if the item is having focused class or not.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool ItemHasFocus(string item, int timeout = 5)
        {
            var result = false;
            WaitUntil(() => result = GetItem(item).HasClass("dpc-drop-down__option__focused"), TimeSpan.FromSeconds(timeout));
            return result;
        }

        #endregion

        #region Private

        /// <summary>
        /// Each attempt clears the field, types the whole text and pauses one second before
        /// comparing Value, so a repeated attempt starts from an empty field instead of adding to
        /// the earlier text.
        /// </summary>
        private void SetValue(string text)
        {
            WaitUntil(() =>
            {
                Input.ClearValue();
                Input.SendKeys(text);
                System.Threading.Thread.Sleep(1000);
                return Value == text;
            }, TimeSpan.FromSeconds(5));
        }

        #endregion
    }

    
}
