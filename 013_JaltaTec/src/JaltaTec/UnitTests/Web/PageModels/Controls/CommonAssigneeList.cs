/*
 * Page model for an assignee picker that sits inside a given parent element. It has a search box,
 * a drop-down of suggestions and a list of assignee entries. AddAssignee types a name into the
 * search box and clicks the first suggestion that contains it. Entries are removed or restored by
 * hovering over them and clicking an icon inside them; IsAssigneeRemoved and IsAssigneeAdded check
 * for the "dpc-assignee--removed" class on the matching entry. The checks poll with WaitUntil
 * until a timeout and then return or assert the last result they saw.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System;
using JaltaTec.UnitTests.Web.PageModels.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class CommonAssigneeList : BaseSubPage
    {
        private IWebElement parentElement;
        private SearchBox SearchBox = null;

        public CommonAssigneeList(BasePage basePage, IWebElement parentElement) : base(basePage)
        {
            this.parentElement = parentElement;
        }

        public SearchBox Search
        {
            get
            {
                // The search box is built on first access and then reused, so every call on this
                // instance works with the same SearchBox.
                if (SearchBox == null)
                    SearchBox = new SearchBox(_driver, parentElement);
                return SearchBox;
            }
        }

        public string InputText => Search.Text;

        public void AssertInputText(string text, string failMessage, int timeout = 10)
        {
            bool result = false;
            // The lambda stores each poll result in result, so the assertion sees the last outcome
            // even when WaitUntil times out; the message reads InputText again to show the current
            // text.
            WaitUntil(() => result = InputText == text, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected '" + text + "' but getting '" + InputText + "'.");
        }

        private IWebElement GetPopUpLayer()
        {
            // The drop-down is looked up across the whole page through WaitableDriver, not inside
            // parentElement.
            return WaitableDriver.GetElementByCssSelector(".dpc-drop-down");
        }

        private IWebElement GetItem(string name)
        {
            IWebElement item = null;
            DoSafeFromStaling(() =>
            {
                // Matching is by substring, so "Ann" also matches "Anna", and the first match
                // wins; if the popup is missing, the null-conditional gives null and the wait
                // keeps polling.
                WaitUntil(() => (item = GetPopUpLayer()?.FindElements(By.ClassName("dpc-assignee--suggestion")).FirstOrDefault(s => s.Text.Contains(name))) != null);
            });
            return item;
        }

        public void AddAssignee(string assignee)
        {
            DoSafeFromStaling(() =>
            {
                // Search.Remove runs before the new text is set; if no suggestion is found, the
                // null-conditional skips the click and nothing is added.
                Search.Remove();
                Search.Text = assignee;

                GetItem(assignee)?.Click();
            });
        }

        private IWebElement GetAssigneeList()
        {
            return parentElement.FindElementSafe(By.ClassName("dpc-assignees__list"));
        }

        private IWebElement GetAssignee(string accountOrGroupText)
        {
            // Returns the first entry whose text contains the given string, or null when none
            // does; callers below call methods on it without a null check.
            return GetAssigneeList().FindElements(By.ClassName("dpc-assignee")).FirstOrDefault(s => s.Text.Contains(accountOrGroupText));
        }

        public bool HasAssignee(string assignee, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() =>
            {
                var elem = GetAssignee(assignee);
                // An entry only counts when it is both in the list and displayed.
                return result = elem != null && elem.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void AssertAssigneeCount(int expectedCount, string failMessage, int timeout = 5)
        {
            bool result = false;
            var actualCount = 0;
            // actualCount is updated on every poll, so the failure message reports the last count
            // seen rather than zero.
            WaitUntil(() => result = (actualCount = GetAllAssignees().Count) == expectedCount, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count as '{expectedCount}' but getting '{actualCount}'.");
        }

        public void RemoveAssignee(string assignee)
        {
            var elem = GetAssignee(assignee);
            // The entry is hovered over before the delete icon is looked up inside it.
            elem.Hover();
            var icon = elem.FindElementSafe(By.ClassName("dpc-restorable-list-item__delete-icon"));
            icon.Click();
        }

        public bool IsAssigneeRemoved(string assignee, int timeout = 5)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() => result = GetAssignee(assignee).HasClass("dpc-assignee--removed"), TimeSpan.FromSeconds(timeout));
            });
            return result;
        }

        public void RestoreAssignee(string assignee)
        {
            var elem = GetAssignee(assignee);
            elem.Hover();
            var icon = elem.FindElementSafe(By.ClassName("dpc-restorable-list-item__restore-icon"));
            icon.Click();
        }

        public bool IsAssigneeAdded(string assignee, int timeout = 5)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                // This is the inverse of IsAssigneeRemoved: it succeeds once the matched entry no
                // longer carries the removed class.
                WaitUntil(() => result = !GetAssignee(assignee).HasClass("dpc-assignee--removed"), TimeSpan.FromSeconds(timeout));
            });
            return result;
        }

        public List<string> GetAllAssignees()
        {
            var list = GetAssigneeList().FindElements(By.ClassName("dpc-assignee")).Select(item => item.Text).ToList();
            return list;
        }
    }
}
