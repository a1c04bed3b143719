/*
 * Page model over a report's text view, used by UI tests to read and assert on rows, row
 * checkboxes, row selection, group headers and their expand/collapse state. Rows are reached two
 * ways: by position through the TextOutputTextData elements, and by id through the rowid attribute
 * of .textView-row elements via GetRowByID, which the checkbox, selection and color members build
 * on. Group members find a header by a substring of its id and the group's rows by the same
 * substring of their parentid, and read the header's state from its arrow icon class. Most checks
 * poll with WaitUntil, then return the last outcome or raise a FrameworkAssertion showing expected
 * and actual values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class TextView : BaseReportView, IRowsValueProvider
    {
        private const string TEXT_SELECTOR = "textview";
        public TextView(Common.ReportViewer reportViewer)
            : base(reportViewer, TEXT_SELECTOR)
        {

        }
        /// <summary>
        /// Validate the elements are loaded.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is view loaded; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsViewLoaded()
        {
            // Polls up to 20 seconds for the container to be shown and to carry the textview
            // class; the test is run once more on the next line, so the result comes from a fresh
            // check rather than from the wait.
            WaitUntil(() => ReportView.Displayed && ReportView.HasClass(TEXT_SELECTOR), TimeSpan.FromSeconds(20));
            return ReportView.Displayed && ReportView.HasClass(TEXT_SELECTOR);
        }

        /// <summary>
        /// Re-queried on every access, so indexes and counts follow the current page, in the order
        /// FindElements returns them.
        /// </summary>
        private IWebElement[] Rows => ReportView.FindElements(By.ClassName("TextOutputTextData")).ToArray();

        private string[] GetAllRowsValue()
        {
            var listOfRow = new List<string>();
            foreach (var row in Rows)
            {
                // Text is trimmed so that whitespace around the rendered row does not break the
                // exact comparisons in HasExpectedRowsValue and AssertExpectedRowValues.
                listOfRow.Add(row.Text.Trim());
            }

            return listOfRow.ToArray();
        }

        public bool HasExpectedRowsValue(params string[] rowValues)
        {
            // SequenceEqual needs the same count and order: expected {"a","b"} against rows
            // "b","a" gives false, and an empty argument list matches only a view with no rows.
            return rowValues.SequenceEqual(GetAllRowsValue());
        }

        public bool NumberOfRowsWithWait(int expectedRowCount)
        {
            bool result = false;
            // The assignment inside the lambda keeps the outcome of the last poll as the return
            // value.
            WaitUntil(() => result = NumberOfRows.Equals(expectedRowCount), TimeSpan.FromSeconds(15));
            return result;
        }

        public void AssertExpectedRowValues(string[] rowValues, string failMessage, int timeOut = 2)
        {
            // Waits up to timeOut seconds (default 2), then compares again; the rows are read a
            // third time to build the message.
            WaitUntil(() => rowValues.SequenceEqual(GetAllRowsValue()), TimeSpan.FromSeconds(timeOut));
            if (!rowValues.SequenceEqual(GetAllRowsValue()))
            {
                // Example message for a failing check: "Rows wrong , Expected : a, b, Actual : a".
                throw new FrameworkAssertion(failMessage + " , Expected : " + string.Join(", ", rowValues) + ", Actual : " + string.Join(", ", GetAllRowsValue()));
            }
        }

        public string GetRowValues(int rowIndex)
        {
            // rowIndex is zero-based into Rows; an index outside the array throws
            // IndexOutOfRangeException.
            return Rows[rowIndex].Text.Trim();
        }

        public bool RowHasValue(int rowIndex, string rowValue, int timeOut = 2)
        {
            bool result = false;
            // Same last-poll capture as NumberOfRowsWithWait; timeOut is in seconds.
            WaitUntil(() => result = GetRowValues(rowIndex).Equals(rowValue), TimeSpan.FromSeconds(timeOut));
            return result;
        }

        /// <summary>
        /// Counts only TextOutputTextData elements, so group headers are not included.
        /// </summary>
        public int NumberOfRows => Rows.Length;

        /// <summary>
        /// validations Number Of Rows in text report view
        /// </summary>
        /// <param name="numberOfRows"></param>
        /// <returns></returns>
        public bool IsNumberOfRowsMatched(int numberOfRows)
        {
            bool result = false;
            // Same check as NumberOfRowsWithWait with a fixed 5 second limit.
            WaitUntil(() => result = NumberOfRows.Equals(numberOfRows), TimeSpan.FromSeconds(5));
            return result;
        }

        protected override IWebElement GetRowByID(string rowID)
        {
            IWebElement row = null;
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                row = ReportView.FindElementSafe(By.CssSelector(".textView-row[rowid='" + rowID + "']"));
                // The lambda throws when no row matches rowID, so a missing id becomes an
                // exception naming the id instead of a null handed to callers that immediately
                // chain FindElementSafe on the row.
                if(row == null) throw new Exception("Row with rowId: " + rowID + " is not found");
            });
            
            return row;
        }

        private IWebElement GetCheckBoxToSelectRow(string rowId)
        {
            return GetRowByID(rowId).FindElementSafe(By.ClassName("checkbox"));
        }
        /// <summary>
        /// check multiple rows CheckBox displayed, used to verify the selection persists after selection
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        public bool HasCheckBoxToSelectRowsDisplayed(string[] rowId)
        {
            bool status = false;
            for (int i = 0; i < rowId.Length; i++)
            {
                status = GetCheckBoxToSelectRow(rowId[i]).Displayed;
            }
            return status;
        }

        public void SelectCheckBoxOfRow(string rowId)
        {
            // This same click is what DeselectRowsCheckBox uses to clear a selected row.
            GetCheckBoxToSelectRow(rowId).Click();
        }

        public void SelectMultipleRowsUsingShiftKey(string uptoRowId)
        {
            // Holds left Shift while clicking the checkbox of uptoRowId and releases it in the
            // same built chain; which rows end up selected is decided by the page.
            Actions action = new Actions(_driver);
            action.KeyDown(Keys.LeftShift)
                .Click(GetCheckBoxToSelectRow(uptoRowId))
                .KeyUp(Keys.LeftShift)
                .Build()
                .Perform();
        }

        public void DeselectRowsCheckBox(string[] rowId)
        {
            // Clicks happen only when every listed row is currently selected; if any one is not,
            // no row is clicked.
            if (HasRowsCheckBoxSelected(rowId))
            {
                for (int i = 0; i < rowId.Length; i++)
                {
                    GetCheckBoxToSelectRow(rowId[i]).Click();
                }
            }
        }

        /// <summary>
        /// Counts label.active elements across the whole view, not within a single row.
        /// </summary>
        public int GetCheckBoxSelectedRowsCount => ReportView.FindElementsSafe(By.CssSelector("label.active")).ToArray().Length;

        /// <summary>
        /// check multiple rows CheckBox selected
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        public bool HasRowsCheckBoxSelected(params string[] rowId)
        {
            // Starts true so an empty array yields true; the loop stops at the first row without
            // an active label and the result is false.
            bool status = true;
            for (int i = 0; i < rowId.Length; i++)
            {
                if (GetRowByID(rowId[i]).FindElementSafe(By.CssSelector("label.active")) != null && status)
                {
                    status = true;
                }
                else
                {
                    status = false;
                    break;
                }
            }
            return status;
        }

        /// <summary>
        /// Click on indicated Row
        /// </summary>
        /// <returns></returns>
        public void ClickOnTextOfRow(string rowId)
        {
            // Clicks the first p element inside the row, i.e. its text rather than its checkbox.
            GetRowByID(rowId).FindElementSafe(By.TagName("p")).Click();
        }

        /// <summary>
        /// validate the Row is selected or not
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        public bool HasRowSelected(string rowId)
        {
            // Row selection is read from a textReportSelected element inside the row, separately
            // from checkbox state (label.active).
            return GetRowByID(rowId).FindElementSafe(By.ClassName("textReportSelected")) != null;
        }

        /// <summary>
        /// validate the Row is selected or not with wait
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        public bool HasRowSelectedWithWait(string rowId, TimeSpan timeout)
        {
            bool isRowSelected = false;
            // The last poll's result is returned once the given timeout ends or the row shows as
            // selected.
            WaitUntil(() => isRowSelected = HasRowSelected(rowId), timeout);
            return isRowSelected;
        }

        /// <summary>
        /// Re-queried on each access, and TotalGroupHeaders keeps the returned order.
        /// </summary>
        private IWebElement[] GroupHeaders => ReportView.FindElementsSafe(By.ClassName("TextOutputReportGroupHeader")).ToArray();
        /// <summary>
        /// return group headers name in string [], where group headers are displayed in Total Count order
        /// </summary>
        /// <returns></returns>
        public string[] TotalGroupHeaders()
        {
            var headers = new List<string>();
            foreach (var header in GroupHeaders)
            {
                // Header text is not trimmed, unlike row values, so expected names must match
                // exactly, including whitespace.
                var totalGroup = header.Text;
                headers.Add(totalGroup);
            }
            return headers.ToArray();
        }

        public void AssertGroupingRowHeadeCount(int count, string failMessage, int timeout = 5)
        {
            bool result = false;
            var actualCount = 0;
            // Both result and actualCount are set on every poll, so a failure reports the count
            // from the last poll, e.g. expected '3' but getting '2'.
            WaitUntil(() => result = (actualCount = TotalGroupHeaders().Count()) == count, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, string.Format("Fail: '{0}', expected count as '{1}', but getting '{2}'", failMessage, count, actualCount));
        }

        /// <summary>
        /// validate group headers name with expected header list 
        /// </summary>
        public void AssertGroupingRowHeader(string[] expectedGroupHeader, string failMessage)
        {
            // Compared once without waiting, order included; the headers are read again for the
            // message.
            bool isListEqual = TotalGroupHeaders().SequenceEqual(expectedGroupHeader);
            FrameworkUnitTestAssertion.Assert(isListEqual, "Fail: '" + failMessage + "', expected group headers as '" + string.Join(", ", expectedGroupHeader) + "', but getting '" + string.Join(", ", TotalGroupHeaders()) + "'");
        }

        /// <summary>
        /// return all recordID's listed under header name in string [], where group headers are displayed in Total Count order
        /// </summary>
        /// <param name="headerName"></param>
        /// <returns></returns>
        public string[] TotalGroupedRecords(string headerName)
        {
            // Takes the first header whose text equals headerName exactly and moves up to its
            // .textView-row container, since the sibling search below works at row level.
            var header = GroupHeaders.FirstOrDefault(s => s.Text.Equals(headerName)).FindParent(".textView-row");

            // Uses jQuery on the page to find the next following sibling row holding a group header, selected or
            // not, to serve as the end marker for nextUntil.
            var secondHeader = WaitableDriver.GetElementByJavaScript(
                @"return $(arguments[0]).nextAll('.textView-row').find('.TextOutputReportGroupHeader,  .TextOutputReportGroupHeaderSelected').parent()[0]",
                header);

            var recordIds = new List<string>();
            // nextUntil returns the sibling rows after header up to but not including
            // secondHeader; for rows H1, r1, r2, H2 it yields r1 and r2.
            var foundElements = (ReadOnlyCollection<IWebElement>)_driver.ExecuteScript("return $(arguments[0]).nextUntil(arguments[1])", header, secondHeader);
            foreach (IWebElement s in foundElements)
            {
                // Each row's text is taken as rendered, without trimming.
                var val = s.Text;
                recordIds.Add(val);
            }
            var records = recordIds.ToArray();
            return records;
        }
        /// <summary>
        /// To verify Row color by verifying Row CSSValue with RGBA format
        /// </summary>
        /// <param name="rowId"></param>
        /// <param name="rbgaValue"></param>
        /// <param name="message"></param>
        public override void AssertRowBackgroundColor(string rowId, string rbgaValue, string message)
        {
            // The color is read from the row's textView-td cell rather than the row element; the
            // expected value is rgba text such as "rgba(255, 0, 0, 1)".
            AssertCssValue(GetRowByID(rowId).FindElementSafe(By.ClassName("textView-td")), "background-color", rbgaValue, message);
        }
        /// <summary>
        /// To verify Row color by verifying Row CSSValue with RGBA format
        /// </summary>
        /// <param name="rowId"></param>
        /// <param name="rbgaValue"></param>
        /// <param name="message"></param>
        public override void AssertRowForegroundColor(string rowId, string rbgaValue, string message)
        {
            // Same cell as the background check, using the color property.
            AssertCssValue(GetRowByID(rowId).FindElementSafe(By.ClassName("textView-td")), "color", rbgaValue, message);
        }

        public void ToggleExpandCollapse(GroupHeaderState state, string groupName)
        {
            var header = GetGroupHeaderByName(groupName);
            var expandCollapseIcon = GetExpandCollapseIconForGroup(header);
            // Arrow-down means expanded and arrow-right collapsed, so the header is clicked only
            // when its state differs from the requested one; asking for the current state, or an
            // icon with neither class, leads to no click.
            if (expandCollapseIcon.HasClass("TextOutputReportGroupHeaderArrowDown") && state == GroupHeaderState.Collapse)
            {
                header.Click();
            }
            else if (expandCollapseIcon.HasClass("TextOutputReportGroupHeaderArrowRight") && state == GroupHeaderState.Expand)
            {
                header.Click();
            }
        }

        private IWebElement GetExpandCollapseIconForGroup(IWebElement header)
        {
            IWebElement expandCollapseIcon = null;
            WaitUntil(() =>
            {
                // The first span inside the header is taken as the icon; after 5 seconds without
                // one a FrameworkAssertion names the header text.
                expandCollapseIcon = header.FindElementSafe(By.TagName("span"));
                return expandCollapseIcon != null;
            }, TimeSpan.FromSeconds(5));
            if (expandCollapseIcon == null)
            {
                throw new FrameworkAssertion("expand/collapse icon not found on group header for group name:" + header.Text.Trim());
            }
            return expandCollapseIcon;
        }

        private IWebElement GetGroupHeaderByName(string groupName)
        {
            IWebElement header = null;
            WaitUntil(() =>
            {
                // Matches any element whose id contains "_" plus groupName, so "Open" also matches
                // an id ending in "_Opened"; the first match is used.
                header = ReportView.FindElementSafe(By.CssSelector("[id*='_" + groupName + "']"));
                return header != null;
            }, TimeSpan.FromSeconds(5));
            if (header == null)
            {
                throw new FrameworkAssertion("Group header not found for group name:" + groupName);
            }
            return header;
        }

        public GroupHeaderState GroupHeaderCurrentState(string groupName)
        {
            var groupHeader = GetGroupHeaderByName(groupName);
            var expandCollapseIcon = GetExpandCollapseIconForGroup(groupHeader);
            // Any icon without the arrow-down class counts as collapsed.
            if (expandCollapseIcon.HasClass("TextOutputReportGroupHeaderArrowDown"))
            {
                return GroupHeaderState.Expand;
            }
            return GroupHeaderState.Collapse;
        }

        public GroupHeaderState GroupRowsCurrentState(string groupName)
        {
            var groupRows = GetAllRowsUnderGroupHeader(groupName);
            // Expanded if at least one of the group's rows is displayed; a group with no rows
            // found counts as collapsed.
            var displayedRow = groupRows.FirstOrDefault(x => x.Displayed);
            if (displayedRow != null)
            {
                return GroupHeaderState.Expand;
            }
            return GroupHeaderState.Collapse;
        }

        private IWebElement[] GetAllRowsUnderGroupHeader(string groupName)
        {
            // Uses the same substring rule as GetGroupHeaderByName, applied to parentid.
            return ReportView.FindElementsSafe(By.CssSelector("[parentid*='_" + groupName + "']")).ToArray();
        }

        public void AssertGroupState(string groupName, GroupHeaderState headerState)
        {
            // Both the header icon and the rows' visibility must agree with headerState, and the
            // icon is checked first.
            if (GroupHeaderCurrentState(groupName) != headerState)
            {
                throw new FrameworkAssertion("Fail: '" + groupName + "' header is expected to be in " + headerState + ",but it is not");
            }
            // Holds the visibility that contradicts headerState, for the message: an expanded
            // group whose rows show nothing reads "records are still hidden".
            string groupRowsExpectedDisplayed = headerState == GroupHeaderState.Expand ? "hidden" : "visible";
            if (GroupRowsCurrentState(groupName) != headerState)
            {
                throw new FrameworkAssertion("Fail: '" + groupName + "' header is in " + headerState + ", but its records are still " + groupRowsExpectedDisplayed);
            }
        }
    }
}
