using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    /// <summary>
    /// Page model for the mobile text report view, found under the container matched by
    /// CSS_SELECTOR; every element lookup is scoped to ReportView.
    /// </summary>
    public class MobileTextView : MobileBaseReportView
    {
        /// <summary>
        /// Css Selector for locating Text report view section
        /// </summary>
        private const string CSS_SELECTOR = ".report-text-view";

        public MobileTextView(MobileReportViewer mobileReportViewer) : base(mobileReportViewer, CSS_SELECTOR)
        {
        }

        /// <summary>
        /// These properties look the element up again on every access, so each call sees the
        /// current page; FindElementSafe is used so a missing element can be tested for null.
        /// </summary>
        private IWebElement Search => ReportView.FindElementSafe(By.ClassName("search-box-container"));
        private IWebElement SearchInput => Search.FindElementSafe(By.ClassName("search-box"));

        /// <summary>
        /// Check that if searchbar is present in text report
        /// </summary>
        /// <param name="timeout">Maximum time in seconds to check if search box is displayed</param>
        /// <returns>True if search box is displayed, otherwise false</returns>
        public bool HasSearchBar(int timeout = 5)
        {
            bool result = false;
            // The lambda assigns result on each poll, so after a timeout the method returns the
            // last observed state instead of throwing.
            WaitUntil(() => result = SearchInput != null && SearchInput.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Clears the search text from search box
        /// </summary>
        public void ClearSearch()
        {
            IWebElement crossIcon = null;
            // crossIcon is looked up again on each poll, so an icon that appears later is found.
            WaitUntil(() => (crossIcon = Search.FindElementSafe(By.ClassName("clear"))) != null && crossIcon.Displayed, TimeSpan.FromSeconds(10));
            crossIcon.SafeClick();
        }

        /// <summary>
        /// Set Text in search box
        /// </summary>
        public string SearchText
        {
            get => SearchInput.GetAttribute("value");
            set
            {
                // Setting the text first clears the box through the clear icon, so the new value
                // replaces the old one and is not appended to it; this requires the clear icon to
                // be shown.
                ClearSearch();
                SearchInput.SendKeys(value);
            }
        }

        /// <summary>
        /// Rows and groups are searched inside this container; hidden list items are filtered out,
        /// so the indices used below count only rows that are displayed.
        /// </summary>
        private IWebElement RowContainer => ReportView.FindElementSafe(By.ClassName("report-row-container"));

        /// <summary>
        /// Return array of rows which are in current page
        /// </summary>
        private IWebElement[] Rows => RowContainer.FindElementsSafe(By.CssSelector(".list-items li")).Where(i => i.Displayed).ToArray();

        /// <summary>
        /// Assert thet total number of rows
        /// </summary>
        /// <param name="expectedRowCount">Expected number of rows to be present in the report view</param>
        /// <param name="failMessage">Message to display if assert fails</param>
        /// <param name="timeout">Maximum time in seconds to get the result</param>
        public void AssertRowsCount(int expectedRowCount, string failMessage, int timeout = 5)
        {
            bool result = false;
            // The count is read again on each poll, so a later change in the row count is seen,
            // and the exception reports the last reading.
            var rowsCount = 0;
            WaitUntil(() => result = (rowsCount = Rows.Count()).Equals(expectedRowCount), TimeSpan.FromSeconds(timeout));
            if (!result)
                throw new Exception($"{failMessage} Expected rows count - {expectedRowCount}, Actual rows count - {rowsCount}");
        }

        /// <summary>
        /// Returns row at specified index
        /// </summary>
        /// <param name="index">index of row which is to be fetched</param>
        /// <returns>row element as <see cref="IWebElement"/> </returns>
        private IWebElement GetRow(int index)
        {
            // The index is zero based over the displayed rows only; an index outside that range
            // throws IndexOutOfRangeException.
            return Rows[index];
        }

        /// <summary>
        /// Returns text of row at specified index
        /// </summary>
        /// <param name="index">index of row which is to be fetched</param>
        /// <returns>text of row as string </returns>
        public string GetRowValue(int index)
        {
            return GetRow(index).Text;
        }

        /// <summary>
        /// Assert that text of row matches
        /// </summary>
        /// <param name="index">index of row which is to be fetched</param>
        /// <param name="expectedText">expected text of row</param>
        /// <param name="failMessage">Message to display if assert fails</param>
        public void AssertRowText(int index, string expectedText, string failMessage, int timeOut = 5)
        {
            bool result = false;
            // This is a substring match, so the expected text "Total" also passes for a row
            // reading "Total 42"; after a timeout the message reads the row again.
            WaitUntil(() => result = GetRowValue(index).Contains(expectedText), TimeSpan.FromSeconds(timeOut));
            if (!result)
                throw new Exception($"{failMessage} Expected row text - {expectedText}, Actual rows text - {GetRowValue(index)}");
        }

        /// <summary>
        /// Returns the first <see cref="IWebElement"/> of row which has same text as specified
        /// </summary>
        /// <param name="text">Text which is need to matched</param>
        /// <returns>row element as <see cref="IWebElement"/> </returns>
        private IWebElement GetRowContainingText(string text)
        {
            // Returns the first displayed row whose text contains the given text, or null when
            // none matches; callers that click it directly get a null element when there is no
            // match.
            return Rows.FirstOrDefault(i => i.Text.Contains(text));
        }

        /// <summary>
        /// Check row containing text is present in current page
        /// </summary>
        /// <param name="text">text to be match</param>
        /// <param name="timeOut">Maximum time in seconds to check if row containing text is present</param>
        public bool HasRowContainingText(string text, int timeOut = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetRowContainingText(text) != null, TimeSpan.FromSeconds(timeOut));
            return result;
        }

        /// <summary>
        /// Click on row containing text
        /// </summary>
        /// <param name="text">text to be match</param>
        public void ClickOnRowContainingText(string text)
        {
            GetRowContainingText(text).Click();
        }

        /// <summary>
        /// Click on row using its index
        /// </summary>
        /// <param name="index">index of row which is to be fetched</param>
        public void ClickOnRow(int index)
        {
            GetRow(index).Click();
        }

        /// <summary>
        /// Returns 'Load more' link below the rows
        /// </summary>
        private IWebElement LoadMoreLink => RowContainer.FindElementSafe(By.ClassName("load-more-btn"));

        /// <summary>
        /// Check the presence of 'Load more' link
        /// </summary>
        /// <param name="timeout">Maximum time in seconds to check if link is present</param>
        public bool HasLoadMoreLink(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = LoadMoreLink != null && LoadMoreLink.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Click on the 'Load more' link
        /// </summary>
        public void ClickOnLoadMoreLink()
        {
            LoadMoreLink.Click();
        }

        /// <summary>
        /// Returns array of group which are in current page
        /// </summary>
        private IWebElement[] Groups => ReportView.FindElementsSafe(By.ClassName("collapsible")).ToArray();

        /// <summary>
        /// Assert that total number of groups matches
        /// </summary>
        /// <param name="expectedGroupsCount">Expected number of groups to be present in the report view</param>
        /// <param name="failMessage">Message to display if assert fails</param>
        /// <param name="timeout">Maximum time in seconds to get the result</param>
        public void AssertGroupsCount(int expectedGroupsCount, string failMessage, int timeout = 5)
        {
            bool result = false;
            // Same pattern as the row count: the group count is taken again on each poll, so the
            // wait picks up later changes.
            var groupsCount = 0;
            WaitUntil(() => result = (groupsCount = Groups.Count()).Equals(expectedGroupsCount), TimeSpan.FromSeconds(timeout));
            if (!result)
                throw new Exception($"{failMessage} Expected groups count - {expectedGroupsCount}, Actual groups count - {groupsCount}");
        }

        /// <summary>
        /// Returns group which has same text as specified
        /// </summary>
        /// <param name="groupText">Text of group</param>
        /// <returns>group element as <see cref="IWebElement"/> </returns>
        private IWebElement GetGroupContainingText(string groupText)
        {
            // Groups are matched by substring over their whole text, which includes the text of
            // their child rows, so a row value can match a group.
            return Groups.FirstOrDefault(i => i.Text.Contains(groupText));
        }

        /// <summary>
        /// Check group containing text is present in current page
        /// </summary>
        /// <param name="groupText">text to be match</param>
        /// <param name="timeOut">Maximum time in seconds to check</param>
        public bool HasGroupContainingText(string groupText, int timeOut = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetGroupContainingText(groupText) != null && GetGroupContainingText(groupText).Displayed, TimeSpan.FromSeconds(timeOut));
            return result;
        }

        /// <summary>
        /// Check if group is expanded
        /// </summary>
        /// <param name="groupText">text to be match</param>
        /// <param name="timeOut">Maximum time in seconds to check</param>
        public bool HasGroupExpanded(string groupText, int timeOut = 5)
        {
            bool result = false;
            // A group counts as expanded when it lacks the ui-collapsible-collapsed class; if no
            // group matches, the lookup returns null and reading its class fails.
            WaitUntil(() => result = !GetGroupContainingText(groupText).HasClass("ui-collapsible-collapsed"), TimeSpan.FromSeconds(timeOut));
            return result;
        }

        /// <summary>
        /// Check if group is collapsed
        /// </summary>
        /// <param name="groupText">text to be match</param>
        /// <param name="timeOut">Maximum time in seconds to check</param>
        public bool HasGroupCollapsed(string groupText, int timeOut = 5)
        {
            bool result = false;
            // This nests a wait inside a wait: each poll calls HasGroupExpanded, which can itself
            // wait up to 5 seconds while the group stays collapsed.
            WaitUntil(() => result = !HasGroupExpanded(groupText), TimeSpan.FromSeconds(timeOut));
            return result;
        }       

        /// <summary>
        /// Click on group containing text
        /// </summary>
        /// <param name="groupText">text to be match</param>
        public void ClickOnGroup(string groupText)
        {
            // Checks that the group is present and displayed first, so a missing group gives a
            // clear failure message instead of an error on a null element.
            if (!HasGroupContainingText(groupText))
                throw new Exception($"Fail: Group having text '{groupText}' is not present.");

            // The click goes to the heading inside the group, which toggles whether it is
            // collapsed or expanded.
            var groupLink = GetGroupContainingText(groupText).FindElementSafe(By.ClassName("ui-collapsible-heading"));
            groupLink.Click();
        }

        /// <summary>
        /// Get array of rows satisfying same level condition
        /// </summary>
        /// <param name="groupText">group text to be use in search query</param>
        public IWebElement[] GetRowsOfGroup(string groupText)
        {
            // Only rows that are displayed are counted, so the rows of a collapsed group give an
            // empty array.
            return GetGroupContainingText(groupText).FindElementsSafe(By.CssSelector(".list-items li")).Where(i => i.Displayed).ToArray();
        }

        /// <summary>
        /// Assert that rows count satifying same level matches
        /// </summary>
        /// <param name="groupText">group text to be use in search query</param>
        /// <param name="expectedRowCount">Expected number of rows</param>
        /// <param name="failMessage">Message to display if assert fails</param>
        /// <param name="timeout">Maximum time in seconds to get the result</param>
        public void AssertRowCountOfGroup(string groupText, int expectedRowCount, string failMessage, int timeout = 5)
        {
            bool result = false;
            // The row count of the group is taken again on each poll, as in the other count
            // assertions.
            var groupsRowCount = 0;
            WaitUntil(() => result = (groupsRowCount = GetRowsOfGroup(groupText).Count()).Equals(expectedRowCount), TimeSpan.FromSeconds(timeout));
            if (!result)
                throw new Exception($"{failMessage} Expected groups Rows count - {expectedRowCount}, Actual groups Rows count - {groupsRowCount}");
        }

        /// <summary>
        /// Checks if no data banner is displayed in text report
        /// </summary>
        /// <param name="timeout">Maximum time in seconds to check</param>
        /// <returns>true if banner is displayed else false </returns>
        public bool HasNoDataToDisplay(int timeout = 5)
        {
            // The banner is looked up again on each poll, so a banner that appears later is seen.
            bool result = false;
            WaitUntil(() => result = ReportView.FindElementSafe(By.ClassName("no-data-available-container"))?.Displayed == true, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public bool HasRowSelectedWithWait(int index, TimeSpan timeout)
        {
            var isRowSelected = false;
            // The selection class is on the enclosing .text-report-list and not on the li itself,
            // so the parent is checked.
            WaitUntil(() => isRowSelected = GetRow(index).FindParent(".text-report-list").HasClass("rowselected"), timeout);
            return isRowSelected;
        }
    }
}
