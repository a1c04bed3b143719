/*
 * Drives a report's grid view in Selenium-based browser tests. It finds the header, rows, cells,
 * group headers, checkboxes and summary elements by CSS class or attribute inside the report view,
 * acts on them with clicks, hovers, drags and key presses, and checks them with assertions. Most
 * lookups go through the GridViewControl property, which caches one control and rebuilds it when
 * that control reports stale. Cells and headers of a named column are found by the key that
 * ConvertDisplayNameToColumnName builds, such as "is_married_SPLITTER_0" for "Is Married" at index
 * 0. Sorting, grouping and filtering are read or changed through the grid filter layer opened from
 * the report header, and changes take effect on Apply. Checks mostly poll with WaitUntil, keep the
 * last outcome in a captured local and report that value afterwards.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.Utils;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using Welnotec.Components;
using Welnotec.Components.Page;
using Welnotec.Components.Page.ReportViewer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using static JaltaTec.UnitTests.Web.PageModels.Common.NotificationBox;
using static JaltaTec.UnitTests.Web.Utils.CssHelper;
using static JaltaTec.UnitTests.Web.WebElementHelper;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using static TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class GridView : BaseReportView
    {
        #region CONSTANTS

        /// <summary>
        /// Class of the checkbox input inside each row's selection cell and inside the header's
        /// select-all box. Its Selected state is what the selection checks and GetSelectedRowsCount
        /// read.
        /// </summary>
        public const string SELECT_ICON_CLASS = "dpc-checkbox__input";
        /// <summary>
        /// Class of a group header inside the data container. AllGroupHeaders and
        /// AssertAllGroupHeadersHeight find, count and measure the elements that carry it.
        /// </summary>
        public const string GROUP_HEADER_CLASS = "dp-report-grid-viewer__groupheader";
        // Column headers of the test reports' person data, and the row action that runs a report.
        public const string COLUMN_AGE = "Age";
        public const string COLUMN_IS_MARRIED = "Is Married";
        /// <summary>
        /// Text of the row action that runs a report, kept here for callers that pick it from an
        /// action list.
        /// </summary>
        public const string REPORT_VIEWER_NORMAL_ACTION_LIST_RUN_REPORT = "Run Report";
        /// <summary>
        /// Class a row holder carries when it is the single selected row. Both
        /// HasRowSelectedWithWait callers hand it to GridViewControl.
        /// </summary>
        private const string SINGLE_SELECTED_ROW_CLASS = "dp-report-grid-viewer__row-holder--selected";

        #endregion CONSTANTS

        #region FIELDS

        /// <summary>
        /// The report viewer this grid belongs to. Its ReportHeader opens the grid filter layer,
        /// and its ReportViewerElement is where the mouse is parked after sorting from the header.
        /// </summary>
        protected ReportViewer reportViewer;
        /// <summary>
        /// Backing store for the GridViewControl property. It is read and replaced only inside that
        /// getter, so a stale control is swapped out before anyone uses it.
        /// </summary>
        protected GridViewControl gridViewControl;

        #endregion FIELDS

        #region CONSTRUCTOR

        protected string gridSelector;

        /// <summary>
        /// The class name selector is handed to the base view and also stored in gridSelector. Its
        /// default "gridView" applies when no other class name is given.
        /// </summary>
        public GridView(ReportViewer reportViewer, string classNameSelector = "gridView") : base(reportViewer, classNameSelector)
        {
            this.reportViewer = reportViewer;
            gridSelector = classNameSelector;
        }

        #endregion CONSTRUCTOR

        #region HELPERS

        /// <summary>
        /// Grid control, generally there will be common grid control used in grid, ribbon and pivot - base
        /// Override this in derived class if required
        /// </summary>
        protected GridViewControl GridViewControl
        {
            get
            {
                // A new control is built on first use and again whenever the cached one reports
                // IsStale, so callers get a control built over the current ReportView after the
                // grid re-renders.
                if (gridViewControl == null || gridViewControl.IsStale())
                    gridViewControl = new GridViewControl(this, ReportView);
                return gridViewControl;
            }
        }

        /// <summary>
        /// Open column properties editor by column name via filter layer
        /// </summary>
        public void OpenColumnPropertiesEditor(string columnName)
        {
            // Opens the grid filter layer from the report header and, on that layer, the editor
            // for the named column. The name goes to the layer as given and is not converted to
            // the grid's column key.
            reportViewer.ReportHeader.ClickOnGridFilter().ClickOnEditColumn(columnName);
        }

        /// <summary>
        /// Check column header is visible or not
        /// </summary>
        public bool HasColumnHeaderDisplayed()
        {
            var element = GridViewControl.GetColumnHeaderContainer();
            // A missing container gives false instead of an exception, because the null check runs
            // before Displayed is read.
            return element != null && element.Displayed;
        }

        /// <summary>
        /// Asserts expected column header names and ensures column persisted in set order
        /// </summary>
        public void AssertExpectedColumnNames(string[] expectedNames, string failMessage, int timeout = 5)
        {
            // Expected names are uppercased before they are handed on, so "Is Married" is compared
            // as "IS MARRIED". Header texts come from the .dp-report-grid-viewer__header-name
            // elements.
            GridViewControl.AssertColumnsName(".dp-report-grid-viewer__header-name",
                                    expectedNames.Select(i => i.ToUpper()).ToArray(), failMessage, timeout);
        }

        /// <summary>
        /// Asserts column row value order. The wait is retried retryCount times; with expectedRowCount
        /// it also asserts that the grid shows that many data rows.
        /// </summary>
        public void AssertColumnValues(string columnName, int index, string[] expectedValues, string failMessage = "", int timeOut = 5, bool isFirstLetterCapital = false,
            int retryCount = 1, int? expectedRowCount = null)
        {
            // An empty failMessage is replaced with a default message that names the column. A
            // null message is not empty, so it is passed on unchanged.
            failMessage = failMessage == string.Empty ? "Fail: Column '" + columnName + "' values does not match" : failMessage;
            columnName = ConvertDisplayNameToColumnName(columnName, index, isFirstLetterCapital);
            // retryCount multiplies the wait rather than repeating it: timeOut 5 and retryCount 3
            // give one wait of 15 seconds. The selector matches any element whose col-name
            // contains the converted key.
            GridViewControl.AssertColumnValues("[col-name*='" + columnName + "']", expectedValues, failMessage, timeOut * retryCount);
            // The row count is read a second time to build the message, so the reported Actual can
            // differ from the value that failed if the grid changes in between.
            if (expectedRowCount.HasValue)
                FrameworkUnitTestAssertion.Assert(GetDataRowsCount() == expectedRowCount.Value, failMessage + ", Expected rows : " + expectedRowCount + ", Actual : " + GetDataRowsCount());
        }

        /// <summary>
        /// Polls for up to 10 seconds. With matchInSequence (or exactOrder) the cell texts must equal
        /// expectedValues in order. Without it, the check passes when every displayed value appears
        /// somewhere in expectedValues, whatever the order or count. ignoreCase compares the texts
        /// without regard to case, isNumeric compares them as numbers, removeEmptyValues leaves empty
        /// cells out, and trim false compares the cells' texts as shown, untrimmed. isVerifyExpectedValuesEqual
        /// false is matchInSequence false; isVerifyExpectedValuesEqualAsSet passes when the displayed values
        /// and expectedValues hold the same values, whatever the order or repeats.
        /// </summary>
        public bool ColumnHasExpectedValuesWithWait(string columnName, int index, string[] expectedValues, bool isFirstLetterCapital = false, bool matchInSequence = true,
            bool ignoreCase = false, bool isNumeric = false, bool removeEmptyValues = false, bool trim = true, bool? exactOrder = null,
            bool isVerifyExpectedValuesEqual = true, bool isVerifyExpectedValuesEqualAsSet = false)
        {
            // result keeps the outcome of the last poll, and that value is returned once WaitUntil
            // ends.
            bool result = false;
            // When exactOrder is given, it overrides matchInSequence. isVerifyExpectedValuesEqual
            // false turns order checking off. For example, exactOrder false with matchInSequence
            // true gives an unordered check.
            bool inSequence = (exactOrder ?? matchInSequence) && isVerifyExpectedValuesEqual;
            string columnSelector = "[col-name*='" + ConvertDisplayNameToColumnName(columnName, index, isFirstLetterCapital) + "']";
            // With isNumeric, both texts are parsed as invariant-culture decimals under
            // NumberStyles.Any, so "1,000.0" matches "1000" and a text that does not parse matches
            // nothing. Otherwise texts are compared ordinally, and case is ignored when ignoreCase
            // is set.
            Func<string, string, bool> equal = (actual, expected) => isNumeric
                ? decimal.TryParse(actual, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal a) && decimal.TryParse(expected, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal e) && a == e
                : string.Equals(actual, expected, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            WaitUntil(() =>
            {
                // Cells are read again on every poll, so values that arrive late are picked up.
                // With trim false, the raw Text of each cell element is used.
                var actualValues = trim ? GridViewControl.GetCellValuesByColumnName(columnSelector)
                    : GridViewControl.GetAllColumnCells(columnSelector).Select(cell => cell.Text).ToArray();
                // removeEmptyValues drops blank and whitespace-only cells, so an empty cell cannot
                // make an ordered check fail on length.
                if (removeEmptyValues)
                    actualValues = actualValues.Where(value => !string.IsNullOrWhiteSpace(value)).ToArray();
                // The set check passes when every value on each side appears on the other side:
                // displayed ["A","A","B"] against expected ["B","A"] passes, while displayed ["A"]
                // against expected ["A","B"] fails. The unordered check below tests only the
                // displayed side, so displayed ["A","A"] passes against ["A","B"], and no
                // displayed values at all also pass. The ordered check needs equal lengths and a
                // match at each position.
                if (isVerifyExpectedValuesEqualAsSet)
                    return result = actualValues.All(actual => expectedValues.Any(expected => equal(actual, expected)))
                        && expectedValues.All(expected => actualValues.Any(actual => equal(actual, expected)));
                // Sequence does not matter - If expected values are not displayed as per selection in column's sorting
                if (!inSequence)
                    return result = actualValues.All(actual => expectedValues.Any(expected => equal(actual, expected)));
                else
                    return result = actualValues.Length == expectedValues.Length && actualValues.Zip(expectedValues, equal).All(matched => matched);
            }, TimeSpan.FromSeconds(10));
            return result;
        }

        /// <summary>
        /// Gets header cell by column name
        /// </summary>
        private IWebElement GetHeaderCellByColumnName(string displayColumnName, int index, bool isFirstLetterCapital = false)
        {
            // The element found by an id containing the converted key is an inner element.
            // FindParent climbs from it to the .dp-report-grid-viewer__header-column, and width,
            // hover and the sort icon are all read from that column.
            displayColumnName = ConvertDisplayNameToColumnName(displayColumnName, index, isFirstLetterCapital);
            IWebElement element = GridViewControl.GetColumnHeaderContainer().FindElementSafe(By.CssSelector("[id*='" + displayColumnName + "']"));
            // The lookup returns null rather than throwing, so this assertion turns a missing
            // header into a clear failure before FindParent is reached.
            FrameworkUnitTestAssertion.AssertNotNull(element, "Fail: Column header not found with id " + displayColumnName);
            return element.FindParent(".dp-report-grid-viewer__header-column");
        }

        /// <summary>
        /// Asserts column header has tooltip
        /// </summary>
        public void AssertColumnHeaderHasTooltip(string displayColumnName, int index, bool isFirstLetterCapital = false)
        {
            string columnName = ConvertDisplayNameToColumnName(displayColumnName, index, isFirstLetterCapital);
            // Unlike GetHeaderCellByColumnName, this climbs to the .dp-grid-column ancestor, where
            // the title attribute is expected.
            IWebElement element = GridViewControl.GetColumnHeaderContainer().FindElementSafe(By.CssSelector("[id*='" + columnName + "']")).FindParent(".dp-grid-column");
            Assert(element.HasAttribute("title"), "Fail: column header '" + columnName + "' does not have title attribute to display tool-tip");
            string title = element.GetAttribute("title");
            // The tooltip is compared with the display name as passed, exactly and
            // case-sensitively, not with the converted key.
            Assert(title.Equals(displayColumnName), "Fail: Tool-tip not matching with column name, Expected: " + displayColumnName
                + ", Actual: " + title);
        }

        /// <summary>
        /// Gets the column width
        /// </summary>
        public int GetColumnWidth(string displayColumnName, int index, bool isFirstLetterCapital = false)
        {
            IWebElement headerCell = GetHeaderCellByColumnName(displayColumnName, index, isFirstLetterCapital);
            // The width in pixels as the browser lays out the header column.
            return headerCell.Size.Width;
        }

        public void ResizeColumn(string displayColumnName, int index, int offfSetX)
        {
            // isFirstLetterCapital stays false here, so the key is lowercased, as in
            // "age_SPLITTER_0".
            IWebElement headerCell = GetHeaderCellByColumnName(displayColumnName, index);
            IWebElement resizer = headerCell.FindElementSafe(By.ClassName("dp-grid-column__resizer"));
            // A missing resizer throws at once instead of failing partway through the drag.
            if (resizer == null)
                throw new Exception("re-sizer element is not found on column " + displayColumnName + ".");

            Actions actions = new Actions(_driver);
            // The drag presses on the resizer, moves offfSetX pixels along x only (positive values
            // move right) and releases, all as one performed action chain.
            actions.ClickAndHold(resizer).MoveByOffset(offfSetX, 0).Release().Build().Perform();
        }

        /// <summary>
        /// Asserts column header has correct width
        /// </summary>
        public void AssertColumnWidth(string displayColumnName, int index, int expectedWidth, bool isFirstLetterCapital = false, string failMessage = null)
        {
            bool hasExpectedWidth = false;
            int columnWidth = 0;
            // Each poll measures the column again and keeps the width it read, so the message
            // shows the last width seen. HasSizeNearToExpextedSize allows 3 pixels either way, so
            // an expected 150 accepts 147 to 153.
            WaitUntil(() => hasExpectedWidth = HasSizeNearToExpextedSize(columnWidth = GetColumnWidth(displayColumnName, index, isFirstLetterCapital), expectedWidth), TimeSpan.FromSeconds(10));
            Assert(hasExpectedWidth, $"Fail:{failMessage}, Width of '{displayColumnName}' is expected to be {expectedWidth}px, but getting {columnWidth}px");
        }

        /// <summary>
        /// Has add column link
        /// </summary>
        public bool HasAddColumnLink(int timeout = 10)
        {
            // Opens the filter layer from the report header and asks it about the link; the layer
            // stays open afterwards.
            return reportViewer.ReportHeader.ClickOnGridFilter().HasAddColumnLink(timeout);
        }

        public void ApplyCurrentGridFilterLayerChanges()
        {
            // A new layer object is built over the driver and applied, so it acts on whichever
            // grid filter layer is open in the page at that moment. Open one first, for example
            // with OpenFilter.
            new GridViewFilterLayer(_driver).Apply();
        }

        /// <summary>
        /// Clicks on column header
        /// </summary>
        public void ClickOnColumnHeader()
        {
            // Clicks the header container as a whole, not any particular column.
            GridViewControl.GetColumnHeaderContainer().Click();
        }

        #endregion HELPERS

        #region CELL_CLICK

        public IWebElement GetSpecificColumnOfRow(string rowId, string columnName, int index, bool isFirstLetterCapital = false)
        {
            // rowId is a row ID that GetRowByID converts to int. The cell is found by its col-name
            // key, and FindParent returns the enclosing .dp-report-grid-viewer__cell-holder, which
            // is the element that clicking and editing act on.
            return FindElementByCss(this.GetRowByID(rowId), "[col-name*='" + ConvertDisplayNameToColumnName(columnName, index, isFirstLetterCapital) + "']", true).FindParent(".dp-report-grid-viewer__cell-holder");
        }

        public IWebElement GetSpecificColumnOfRow(int rowIndex, string columnName, int index, bool isFirstLetterCapital = false)
        {
            // Same lookup, but the row is taken by its zero-based position among the report view's
            // row holders rather than by ID.
            return FindElementByCss(GetRowByIndex(rowIndex), "[col-name*='" + ConvertDisplayNameToColumnName(columnName, index, isFirstLetterCapital) + "']", true).FindParent(".dp-report-grid-viewer__cell-holder");
        }

        /// <summary>
        /// Checks that the grid has a numbering column
        /// </summary>
        /// <returns>If we have a numbering column</returns>
        public bool HasNumberingColumn()
        {
            bool result = false;
            // Searches the whole report view for a row number element inside DoSafeFromStaling.
            // One numbered row is enough to return true.
            DoSafeFromStaling(() =>
            {
                IWebElement numbering = ReportView.FindElementSafe(By.ClassName("dp-report-grid-viewer__row-number"));
                result = numbering != null;
            });
            return result;
        }

        /// <summary>
        /// Asserts the numbering, if there is a numbering column
        /// </summary>
        /// <param name="rowNumbers">The numbers expected</param>
        public void AssertRowNumbers(string[] rowNumbers, string failMsg = null)
        {
            // Numbers are read from the data container in document order and trimmed. The
            // comparison needs the same order and count, so ["1","2","3"] fails against a grid
            // that shows 1 and 2.
            string[] rowNumbersInGrid = GridViewControl.GetDataContainer().FindElementsSafe(By.ClassName("dp-report-grid-viewer__row-number")).Select(x => x.Text.Trim()).ToArray();

            Assert(rowNumbersInGrid.SequenceEqual(rowNumbers), "Fail:" + (failMsg != null ? failMsg + "," : string.Empty) + " Expected: " + string.Join(",", rowNumbers) + ", Actual: " + string.Join(",", rowNumbersInGrid));
        }

        /// <summary>
        /// Gets the row in a grid control - this method was used specifically to get row handle to get multi select icon in grid, pivot and ribbon
        /// </summary>
        /// <returns></returns>
        protected override IWebElement GetRowByID(string rowID)
        {
            // rowID must be a decimal integer text: "12" becomes 12, a non-numeric text throws
            // FormatException, and a null string becomes 0.
            return GridViewControl.GetRowByID(Convert.ToInt32(rowID)); ;
        }

        private IWebElement GetRowByText(string text)
        {
            // The text lookup is delegated to the control, which decides which row matches the
            // text.
            return GridViewControl.GetRowByText(text);
        }

        /// <summary>
        /// Asserts the row is present
        /// </summary>
        /// <returns></returns>
        public bool IsRowPresent(string entityName, int timeout = 10)
        {
            bool result = false;
            // Polls for up to timeout seconds. A row that exists but is hidden counts as absent.
            WaitUntil(() =>
            {
                IWebElement e = GetRowByText(entityName);
                return result = e != null && e.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Selects the entity for action
        /// </summary>
        /// <param name="entityName">The name of the entity</param>
        public void SelectEntity(string entityName)
        {
            // The control finds the row by text and performs the click.
            GridViewControl.ClickOnRowByText(entityName);
        }

        /// <summary>
        /// Click on row in From data viewer from nativateTo dialog
        /// </summary>
        public override void SelectRowById(string rowId)
        {
            // The ID text goes through Convert.ToInt32 as in GetRowByID, so a non-numeric ID
            // throws FormatException before any click.
            GridViewControl.GetRowByID(Convert.ToInt32(rowId)).Click();
        }

        public void HoverOnRowById(string rowId)
        {
            // The row is looked up by ID with the same conversion, and the pointer is moved over
            // it.
            GridViewControl.GetRowByID(Convert.ToInt32(rowId)).Hover();
        }

        public void SelectRowByIndex(int index)
        {
            // index is a zero-based position among the report view's row holders, not a row ID.
            GetRowByIndex(index).Click();
        }

        /// <summary>
        /// Gets the del select row count for delete action purpose
        /// </summary>
        /// <returns></returns>
        public int GetSelectedRowsCount()
        {
            // Counts the checkbox inputs inside the data container whose Selected is true. Rows
            // without a checkbox add nothing.
            var count = GridViewControl.GetDataContainer().FindElementsSafe(By.ClassName(SELECT_ICON_CLASS)).Where(X => X.Selected).Count();
            return count;
        }

        public bool MatchSelectedRowCountWithWait(int expecetdRowCount, int timeout = 5)
        {
            bool result = false;
            // The count is taken again on each poll until it equals the expected number or timeout
            // seconds pass, and the last comparison is returned.
            WaitUntil(() => result = GetSelectedRowsCount() == expecetdRowCount, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Gets the grid view control row
        /// </summary>
        /// <param name="rowIndex">The index of the row</param>
        /// <returns></returns>
        protected override IWebElement GetRowByIndex(int rowIndex)
        {
            // Row holders are taken in document order across the whole report view.
            // ElementAtOrDefault gives null for an index past the end, for example index 3 when
            // three rows are shown.
            return this.ReportView.FindElementsSafe(By.ClassName("dp-report-grid-viewer__row-holder")).ElementAtOrDefault(rowIndex);
        }

        /// <summary>
        /// Checks the cell color
        /// </summary>
        /// <param name="isForecolor">Is the color to check the fore color</param>
        /// <param name="rowId">The row id</param>
        /// <param name="columnName">The column name</param>
        /// <param name="colorRbga">The expected color</param>
        /// <param name="message">The error message if fails</param>
        /// <param name="index">The column index, to resolve the same name issue</param>
        public void AssertCellColor(bool isForecolor, string rowId, string columnName, int index, string colorRbga, string message, bool isFirstLetterCapital = false, int timeout = 0)
        {
            // The colour is read from the cell holder around the data cell, not from the inner
            // cell element, and the row is taken by ID.
            IWebElement cell = GetDataCellHolder(GetRowByID(rowId), columnName, index, isFirstLetterCapital);

            if (!isForecolor)
            {
                // timeout defaults to 0, which gives WaitUntil no time to wait, so by default the
                // colour is read once. The expected value must match the browser's computed CSS
                // text, such as "rgba(255, 0, 0, 1)".
                WaitUntil(() => cell.GetCssValue("background-color") == colorRbga, TimeSpan.FromSeconds(timeout));
                AssertCssValue(cell, "background-color", colorRbga, message);
            }
            else
            {
                // Same check against the text colour.
                WaitUntil(() => cell.GetCssValue("color") == colorRbga, TimeSpan.FromSeconds(timeout));
                AssertCssValue(cell, "color", colorRbga, message);
            }
        }

        /// <summary>
        /// Checks the column is visible
        /// </summary>
        /// <param name="columnName">The column name</param>
        public bool HasColumnVisibleWithWait(string columnName, int index, int timeout = 2, bool isFirstLetterCapital = false)
        {
            // Visibility is tested on the header whose id contains the key, and a missing header
            // gives false.
            var element = GridViewControl.GetColumnHeaderContainer().FindElementSafe(By.CssSelector("[id*='" + ConvertDisplayNameToColumnName(columnName, index, isFirstLetterCapital) + "']"));
            return element != null && element.Displayed;
        }

        /// <summary>
        /// Context clicks on row
        /// </summary>
        /// <param name="entityName">The entity name</param>
        public void ContextClickOnEntity(string entityName)
        {
            // The lookup and the click run inside one DoSafeFromStaling call, so the row handle is
            // not held outside it. The pointer is moved onto the row before the right click.
            DoSafeFromStaling(() =>
            {
                IWebElement row = GetRowByText(entityName);
                row.Hover().ContextClick();
            });
        }

        /// <summary>
        /// Gets count of data row
        /// </summary>
        /// <returns>The count of rows including invisible ones as well</returns>
        public int GetDataRowsCount()
        {
            return GridViewControl.GetDataRowsCount();
        }

        /// <summary>
        /// Matches data row with expected within time out
        /// </summary>
        public bool MatchDataRowsCountWithWait(int expecetdRowCount, TimeSpan timeOut)
        {
            return GridViewControl.MatchDataRowsCountWithWait(expecetdRowCount, timeOut);
        }

        /// <summary>
        /// Selects the row
        /// </summary>
        /// <param name="entityName">The entity name</param>
        public void SelectRowByText(string entityName)
        {
            // The row is found by text through the control and clicked directly, whereas
            // SelectEntity leaves the click to the control.
            GridViewControl.GetRowByText(entityName).Click();
        }

        /// <summary>
        /// Hovers the mouse over the specified row
        /// </summary>
        /// <param name="rowText">The text of the row to hover over</param>
        public void HoverOnRow(string rowText)
        {
            this.GetRowByText(rowText).Hover();
        }

        /// <summary>
        /// Asserts row values are having expectedValues order as in column sorting
        /// </summary>
        public void AssertRowValues(int rowId, string[] expectedValues, string failMessage, int timeout = 5)
        {
            List<string> actualValues = new List<string>();
            bool result = false;

            // Each poll clears the list and reads every .dp-report-grid-viewer__cell in the row in
            // document order. Texts are not trimmed and must equal expectedValues one by one, with
            // the same count. The list outlives the wait, so the failure message shows the last
            // read.
            WaitUntil(() =>
            {
                actualValues.Clear();
                IWebElement[] cells = GridViewControl.GetRowByID(rowId).FindElementsSafe(By.ClassName("dp-report-grid-viewer__cell")).ToArray();
                actualValues.AddRange(cells.Select(i => i.Text));
                return result = actualValues.SequenceEqual(expectedValues);
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, failMessage + ", Expected : " + string.Join(", ", expectedValues) + ", Actual : " + string.Join(", ", actualValues));
        }

        /// <summary>
        /// Gets cell value
        /// </summary>
        public string GetCellValue(string rowIndex, string columnName, int columnIndex = 0, bool isFirstLetterCapital = false)
        {
            // rowIndex is parsed as a zero-based position, not a row ID, so "0" means the first
            // row holder. The cell text is trimmed.
            return GetDataCell(GetRowByIndex(Convert.ToInt32(rowIndex)), columnName, columnIndex, isFirstLetterCapital).Text.Trim();
        }

        /// <summary>
        /// Assert the existence and value of the row value
        /// </summary>
        public void AssertCellValue(int rowIndex, string columnName, int columnIndex, string expectedValue, bool isFirstLetterCapital = false, int timeout=5)
        {
            string cellValue = string.Empty;
            bool isCellValueMatched = false;

            WaitUntil(() =>
            {
                // While the row is missing, cellValue keeps the last value read and the poll
                // continues. The row is looked up again for the cell read.
                IWebElement row = GetRowByIndex(rowIndex);
                if(row != null)
                    cellValue = GetDataCell(GetRowByIndex(rowIndex), columnName, columnIndex, isFirstLetterCapital).Text.Trim();

                // The comparison is exact and case-sensitive on the trimmed text.
                return isCellValueMatched = cellValue.Equals(expectedValue);
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(isCellValueMatched, $"Cell with ColIndex: {columnIndex} RowIndex: {rowIndex} value does not matched. Expected {expectedValue} but getting {(cellValue)}");
        }

        /// <summary>
        /// Gets data cell handle
        /// </summary>
        protected IWebElement GetDataCell(IWebElement row, string columnName, int columnIndex, bool isFirstLetterCapital = false)
        {
            IWebElement cell = null;
            bool result = false;

            // No timeout is given, so WaitUntil's default applies. The poll stops as soon as a
            // cell in this row has a col-name containing the key.
            WaitUntil(() => result = (cell = row.FindElementSafe(By.CssSelector("[col-name*='" + ConvertDisplayNameToColumnName(columnName, columnIndex, isFirstLetterCapital) + "']"))) != null);
            // Turns a missing cell into a failed assertion that names the column and index.
            FrameworkUnitTestAssertion.Assert(result, $"Data cell with index {columnIndex} not found for Column : {columnName}.");
            return cell;
        }
        private IWebElement GetDataCellHolder(IWebElement row, string columnName, int columnIndex, bool isFirstLetterCapital = false)
        {
            // Returns the .dp-report-grid-viewer__cell-holder around the data cell, where colours
            // and icons are read.
            return GetDataCell(row, columnName, columnIndex, isFirstLetterCapital).FindParent(".dp-report-grid-viewer__cell-holder");
        }

        public void AssertColumnTextWrapping(string rowId, string columnName, int index, string wrapValue, string message, bool isFirstLetterCapital = false)
        {
            // rowId is parsed as a zero-based row index, not a row ID. The white-space value, such
            // as "nowrap", is read on the inner data cell.
            IWebElement dataCell = GetDataCell(GetRowByIndex(Convert.ToInt32(rowId)), columnName, index, isFirstLetterCapital);
            AssertCssValue(dataCell, "white-space", wrapValue, message);
        }

        public void AssertColumnTextAllignment(string columnName, int columnIndex, LabelAlignment alignment, string failMsg, bool isFirstLetterCapital = false)
        {
            // Alignment is checked on the first row only, comparing the data cell with its cell
            // holder.
            var dataCell = GetDataCell(GetRowByIndex(0), columnName, columnIndex, isFirstLetterCapital);
            var container = dataCell.FindParent(".dp-report-grid-viewer__cell-holder");
            var result = GridCellTextAllignment(container, dataCell, alignment);
            Assert(result, failMsg);
        }

        public void AssertColumnCellHasCustomCssClass(string columnName, int columnIndex, string cssClass, bool isFirstLetterCapital = false, int rowIndex = 0)
        {
            var dataCell = GetDataCell(GetRowByIndex(rowIndex), columnName, columnIndex, isFirstLetterCapital);
            // The custom class is expected on the .dp-report-grid-viewer__cell-content ancestor,
            // not on the cell itself.
            var contentHolder = dataCell.FindParent(".dp-report-grid-viewer__cell-content");
            Assert(contentHolder.HasClass(cssClass), "Fail: Column cell does not have custom CSS class provided to column '"
                + columnName + "'.");
        }
        public void AssertColumnCellStyle(string columnName, int columnIndex, Dictionary<string, string> styles, bool isFirstLetterCapital = false, int rowIndex = 0, string condition = null)
        {
            var dataCell = GetDataCell(GetRowByIndex(rowIndex), columnName, columnIndex, isFirstLetterCapital);
            // Each style key decides where it is checked: font-family goes through HasFontFamily
            // on the cell, text-decoration is read on the .dp-report-grid-viewer__cell-content
            // ancestor, and any other property is read on the cell. condition only adds text to
            // the failure messages.
            foreach (var item in styles)
            {
                if (item.Key == "font-family")
                    Assert(HasFontFamily(dataCell, item.Value), "Fail: Column Values does not has correct 'font-family' " + condition);
                else if(item.Key == "text-decoration")
                    AssertCssValue(dataCell.FindParent(".dp-report-grid-viewer__cell-content"), "text-decoration", item.Value, "Fail: Column Values does not has correct CSS style "+ condition);
                else
                    AssertCssValue(dataCell, item.Key, item.Value, "Fail: Column Values does not has correct CSS style " + condition);
            }
        }

        /// <summary>
        /// get the cell text alignment in html format
        /// </summary>
        /// <param name="container"> The parent where the actual text is placed </param>
        /// <param name="element"> Actual field that contain the text </param>
        /// <param name="alignment">  Expected alignment of the text to be checked for </param>
        public bool GridCellTextAllignment(IWebElement container, IWebElement element, LabelAlignment alignment)
        {
            // Compares the left edge, centre or right edge of the text element with the same edge
            // of its container. The halves use integer division before the conversion to double,
            // so a width of 201 gives 100.
            Point containerLoc = container.Location;
            Point eLocation = element.Location;
            double halfContainerWidth = container.Size.Width / 2;
            double halfElementWidth = element.Size.Width / 2;

            double actualAlignmentPosition = double.NaN;
            double expAlignmentPosition = double.NaN;

            // Worked example for Center: a container at x 100 with width 200 gives 200, and an
            // element at x 150 with width 100 gives 200, so the difference 0 passes. For Left, a
            // container at x 100 and an element at x 112 give -12, which lies outside -10 to 10.
            switch (alignment)
            {
                case LabelAlignment.Left:
                    expAlignmentPosition = containerLoc.X;
                    actualAlignmentPosition = eLocation.X;
                    break;
                case LabelAlignment.Center:
                    expAlignmentPosition = containerLoc.X + halfContainerWidth;
                    actualAlignmentPosition = eLocation.X + halfElementWidth;
                    break;
                case LabelAlignment.Right:
                    expAlignmentPosition = containerLoc.X + container.Size.Width;
                    actualAlignmentPosition = eLocation.X + element.Size.Width;
                    break;
            }

            double alignmentResTotal = expAlignmentPosition - actualAlignmentPosition;
            // The difference must lie between -10 and 10 as IsBetween judges it, so offsets of a
            // few pixels still pass.
            return WebTestsHelper.IsBetween(alignmentResTotal, -10, 10);
        }

        //Click methods
        public void ClickOnSpecificColumnOfRow(string rowId, string columnName, int index, bool isFirstLetterCapital = false)
        {
            // The cell holder is found and clicked inside DoSafeFromStaling.
            DoSafeFromStaling(() => GetSpecificColumnOfRow(rowId, columnName, index, isFirstLetterCapital).Click());
        }

        public void ClickOnSpecificColumnOfRow(string textOnRow, int colIndex)
        {
            // colIndex counts the row's cell holders from zero in document order, so it can differ
            // from the index used in column keys.
            var row = GetRowByText(textOnRow).FindElementsSafe(By.ClassName("dp-report-grid-viewer__cell-holder")).ElementAtOrDefault(colIndex);
            
            // An index past the last cell gives null, and the method then returns without clicking
            // or failing.
            if (row == null) { return; }

            // The click goes through ExecuteClickEvent with the driver rather than through the
            // element's own Click.
            row.ExecuteClickEvent(this._driver);
        }

        public void ClickOnSpecificColumnOfRow(int rowId, int colIndex)
        {
            // The row is found by ID through the string form of rowId. The index rules and the
            // silent return are the same as in the text overload.
            var row = GetRowByID(rowId.ToString()).FindElementsSafe(By.ClassName("dp-report-grid-viewer__cell-holder")).ElementAtOrDefault(colIndex);
            if (row == null) { return; }

            row.ExecuteClickEvent(this._driver);
        }

        public void EditColumn(string rowId, string columnName, int index, bool isFirstLetterCapital = false)
        {
            // The same cell is clicked twice, with a fresh lookup each time, so the second click
            // reaches the cell as it stands after the first. IsCellEditable can then confirm
            // whether the cell shows its editing markup.
            this.ClickOnSpecificColumnOfRow(rowId, columnName, index, isFirstLetterCapital);
            this.ClickOnSpecificColumnOfRow(rowId, columnName, index, isFirstLetterCapital);
        }
        public void SendValueToEditedCell(string rowId, string columnName, int index, string value, bool clearAndEnter = true, bool isFirstLetterCapital = false)
        {
            IWebElement webElement = GetSpecificColumnOfRow(rowId, columnName, index, isFirstLetterCapital);
            // The first input inside the cell holder receives the keys, so the cell must already
            // be in editing; see EditColumn.
            IWebElement element = webElement.FindElementSafe(By.TagName("input"));
            if (clearAndEnter)
                element.SendKeys(Keys.Shift + Keys.Home + Keys.Backspace);//select all
            element.SendKeys(value);
        }

        /// <summary>
        /// Checks the cell is in editable state
        /// </summary>
        /// <param name="rowId">The row id</param>
        /// <param name="columnName">The column name</param>
        /// <returns></returns>
        public bool IsCellEditable(string rowId, string columnName, int index, TimeSpan? timeout = null, bool isFirstLetterCapital = false, bool expectedCondition = true)
        {
            bool IsCellEditable = false;
            // A missing timeout becomes five seconds.
            if (!timeout.HasValue)
                timeout = TimeSpan.FromSeconds(5);
            // Each poll fetches the cell again. With expectedCondition true it waits for both the
            // editing div and an input to be present; with false it waits for both to be gone. A
            // cell holding only one of them gives false either way, and the last poll's result is
            // returned.
            DoSafeFromStaling(() => WaitUntil(() =>
            {
                var cell = GetSpecificColumnOfRow(rowId, columnName, index, isFirstLetterCapital);
                IWebElement textDiv = cell.FindElementSafe(By.ClassName("dp-report-grid-viewer__editing-cell"));
                IWebElement input = cell.FindElementSafe(By.TagName("input"));
                if (expectedCondition)
                {
                    return IsCellEditable = textDiv != null && input != null;
                }
                else
                {
                    return IsCellEditable = textDiv == null && input == null;
                }
            }, timeout));
            return IsCellEditable;
        }

        /// <summary>
        /// Checks that the cell has a link and is blue
        /// </summary>
        public bool CellValueIsLink(int rowId, string columnName, int columnIndex, bool isFirstLetterCapital = false)
        {
            var cell = GetDataCell(GetRowByIndex(rowId), columnName, columnIndex, isFirstLetterCapital);

            // Either a span or an anchor counts as link markup.
            bool result = cell.FindElementSafe(By.TagName("span")) != null || cell.FindElementSafe(By.TagName("a")) != null;
            // The colour must equal this exact computed CSS string; any other value or format
            // gives false.
            bool color = cell.GetCssValue("color") == "rgba(230, 115, 0, 1)";
            // Returns false when there is no link markup, and otherwise the result of the colour
            // test.
            return !result ? false : color;
        }

        public void AssertColumnValuesAreDefaultActionLink(bool condition, string failMessage, string columnName, int columnIndex, bool isFirstLetterCapital = false)
        {
            string columnSelector = "[col-name*='" + ConvertDisplayNameToColumnName(columnName, columnIndex, isFirstLetterCapital) + "']";
            // The cells come from the whole column through the substring key match.
            IWebElement[] cells = GridViewControl.GetAllColumnCells(columnSelector);
            bool result = false;
            // Each cell must carry the default-action class when condition is true and lack it
            // when condition is false. A column with no cells asserts nothing.
            foreach (IWebElement cell in cells)
            {
                result = cell.HasClass("dp-report-grid-viewer__cell-default-action") == condition;
                Assert(result, failMessage);
            }
        }

        public void ClickOnCellLink(int rowId, string columnName, int columnIndex, bool isFirstLetterCapital = false)
        {
            var cell = GetDataCell(GetRowByIndex(rowId), columnName, columnIndex, isFirstLetterCapital);
            var link = cell.FindElementSafe(By.TagName("a"));
            // The anchor must exist here, so a cell with only a span, which CellValueIsLink
            // accepts, fails.
            FrameworkUnitTestAssertion.AssertNotNull(link, "Fail: Link cell does not have anchor tag");
            link.Click();
        }

        /// <summary>
        /// Asserts the value of the row of the column value
        /// </summary>
        /// <param name="rowId">The row id</param>
        /// <param name="columnName">The column name</param>
        /// <param name="value">The expected value</param>
        public void AssertValueOfSpecificColumnOfRow(string rowId, string columnName, int index, string value, string failMessage, bool isFirstLetterCapital = false)
        {
            bool result = false;
            string actualValue = null;
            // No timeout is given, so WaitUntil's default applies. The text of the cell holder is
            // compared exactly and untrimmed, and the last text read goes into the message.
            WaitUntil(() => result = (actualValue = GetSpecificColumnOfRow(rowId, columnName, index, isFirstLetterCapital).Text) == value);
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected value as '" + value + "' but getting '" + actualValue + "'");
        }

        #endregion CELL_CLICK

        #region SELECTION

        /// <summary>
        /// Select all icon, which cannot be found by findslection, opened issue for the same
        /// </summary>
        private IWebElement SelectAllIcon
        {
            // Looked up again in the header container on every access, so it reflects the header
            // as currently rendered.
            get => GridViewControl.GetColumnHeaderContainer().
                FindElementSafe(By.ClassName("dp-report-grid-viewer__header-checkbox"));
        }

        public bool HasRowSelectionIconVisible(int rowId)
        {
            // Visibility is judged on dpc-checkbox__icon, the drawn box, while selection state is
            // read from the SELECT_ICON_CLASS input.
            var selectIcon = GridViewControl.GetRowByID(rowId).FindElementSafe(By.ClassName("dpc-checkbox__icon"));
            return selectIcon != null && selectIcon.Displayed;
        }

        public bool HasRowSelectionIconVisibleWithWait(int rowId)
        {
            bool result = false;
            // Polls with WaitUntil's default timeout until the icon shows.
            WaitUntil(() =>
            {
                return result = HasRowSelectionIconVisible(rowId);
            });
            return result;
        }

        /// <summary>
        /// Clicks on the multi select icon on a row
        /// </summary>
        /// <param name="rowId">The row id</param>
        public void ClickOnMultiSelectIconFromRow(int rowId)
        {
            // Clicks the checkbox input of the row with that ID.
            GetMultiSelectIconFromRow(rowId).Click();
        }

        /// <summary>
        /// Assert multi multi select icon status checked/un-checked
        /// </summary>
        /// <param name="rowId">row id</param>
        /// <param name="condition">is selected</param>
        /// <returns></returns>
        public bool HasRowSelectIconChecked(int rowId, bool condition = true, int timeOut = 2)
        {
            // The wait's own outcome is discarded and the state is read once more, so the return
            // value reflects the page at the moment of return. With condition false, the wait is
            // for the box to be cleared.
            WaitUntil(()
                    => GetMultiSelectIconFromRow(rowId).Selected == condition,
                    TimeSpan.FromSeconds(timeOut));
            // required for further checker
            return GetMultiSelectIconFromRow(rowId).Selected == condition;
        }

        public void AssertSelectedRowIDs(int[] selectedRowIDs, string failMessage = null)
        {
            // Each ID gets its own wait of up to 5 seconds, and the IDs may be listed in any
            // order.
            foreach (var rowId in selectedRowIDs)
            {
                bool result = HasRowSelectIconChecked(rowId, true, 5);
                Assert(result, $"Fail: Row with id '{rowId}' is not selected, {failMessage}.");
            }
        }

        /// <summary>
        /// Select all icon click
        /// </summary>
        public void SelectAllRows()
        {
            // Clicks the select-all box found in the header container.
            SelectAllIcon.Click();
        }

        public GridView ToggleSelectAllBySpacebar()
        {
            // Waits up to 10 seconds for the input inside the select-all box, moves focus to it,
            // and toggles it with Space.
            CheckTheCheckBoxBySpaceBar(SelectAllIcon.FindElementSafeWithWait(By.ClassName(SELECT_ICON_CLASS), 10));
            return this;
        }

        public GridView CheckRowCheckBoxBySpacebar(string text)
        {
            // The same keyboard toggle, applied to the checkbox of the row matched by text.
            CheckTheCheckBoxBySpaceBar(GetMultiSelectIconFromText(text));
            return this;
        }

        public GridView CheckNextRowCheckBoxBySpacebar()
        {
            // Sends one Tabout and then Space, so focus must already be on the checkbox just
            // before the target. The method returns this so it chains with the other spacebar
            // methods.
            Tabout();
            SendKey(Keys.Space);
            return this;
        }

        private void CheckTheCheckBoxBySpaceBar(IWebElement checkBox)
        {
            // When the checkbox already has focus, no tabbing happens. Otherwise Tabout is called
            // on each poll until the active element equals the checkbox or 10 seconds pass, and
            // Space is sent after the wait whatever the outcome.
            if (!checkBox.Equals(GetDriver().SwitchTo().ActiveElement()))
            {
                WaitUntil(() =>
                {
                    Tabout();
                    return checkBox.Equals(GetDriver().SwitchTo().ActiveElement());
                }, TimeSpan.FromSeconds(10));
            }
            SendKey(Keys.Space);
        }

        /// <summary>
        /// Asserts all rows are selected
        /// </summary>
        public bool SelectAllChecked
        {
            // Reads Selected on the input inside the select-all box, waiting up to 10 seconds for
            // that input to exist.
            get => SelectAllIcon.FindElementSafeWithWait(By.ClassName(SELECT_ICON_CLASS), 10).Selected;
        }

        /// <summary>
        /// Has select all icon, which enables to multi select the row in grid control, common for report, pivot and ribbon
        /// </summary>
        /// <returns></returns>
        public bool HasSelectAllIconVisible()
        {
            // The property is evaluated twice, so the box is looked up twice.
            return SelectAllIcon != null && SelectAllIcon.Displayed;
        }

        /// <summary>
        /// Gets select icon visible for selected row to enable multi as well as single mode
        /// </summary>
        /// <param name="rowId">The row id</param>
        /// <returns></returns>
        private IWebElement GetMultiSelectIconFromRow(int rowId)
        {
            // Finds the row by ID through the control, then the checkbox input inside it.
            return GridViewControl.GetRowByID(rowId).FindElementSafe(By.ClassName(SELECT_ICON_CLASS));
        }

        /// <summary>
        /// Gets multi select icon from text
        /// </summary>
        private IWebElement GetMultiSelectIconFromText(string text)
        {
            // The same lookup, with the row found by text.
            return GridViewControl.GetRowByText(text).FindElementSafe(By.ClassName(SELECT_ICON_CLASS));
        }

        /// <summary>
        /// Clicks on the multi select icon on a row
        /// </summary>
        /// <param name="text">The row Text</param>
        public void ClickOnMultiSelectIconFromRowText(string text)
        {
            GetMultiSelectIconFromText(text).Click();
        }

        /// <summary>
        /// Assert multi select icon status checked/un-checked
        /// </summary>
        /// <param name="text">row Text</param>
        /// <param name="condition">is selected</param>
        /// <returns></returns>
        public bool HasRowSelectIconChecked(string text, bool condition = true)
        {
            // As in the ID overload, the wait's outcome is dropped and the state is read once more
            // for the return value. The wait here is fixed at 10 seconds.
            WaitUntil(()
                    => GetMultiSelectIconFromText(text).Selected == condition,
                    TimeSpan.FromSeconds(10));
            // required for further checker
            return GetMultiSelectIconFromText(text).Selected == condition;
        }

        public void AssertSelectedRowsByText(string[] texts, bool condition = true)
        {
            // Each text gets its own wait of up to 10 seconds. With condition false, the message
            // reads "is not expected to be selected".
            foreach (string text in texts)
            {
                bool result = false;
                WaitUntil(()
                        => result = GetMultiSelectIconFromText(text).Selected == condition,
                        TimeSpan.FromSeconds(10));
                Assert(result, "Fail: Row with text '" + text + "' is " + (condition ? "" : "not") + " expected to be selected");
            }
        }

        public void AssertSelectedRowCount(int expecetdRowCount, int timeout = 5)
        {
            bool result = false;
            // Polls for up to timeout seconds. The count in the message is read once more after
            // the wait.
            WaitUntil(() => result = GetSelectedRowsCount() == expecetdRowCount, TimeSpan.FromSeconds(timeout));
            Assert(result, $"Fail: Selected row count not matching, Expected {expecetdRowCount}, Actual: {GetSelectedRowsCount()}");
        }

        public void EnableMutiSelectModeByKeys(string key)
        {
            // Sends the given key through SendKey; this method does nothing else.
            SendKey(key);
        }

        public void SelectAllByKeyCombo()
        {
            // Ctrl is held while "a" is typed and then released, all in one performed chain.
            // SelectAllRowsByKeys sends the same chord as a single key string instead.
            Actions action = new Actions(this._driver);
            action.KeyDown(Keys.LeftControl);
            action.SendKeys("a");
            action.KeyUp(Keys.LeftControl).Build().Perform();
        }

        #endregion SELECTION

        #region SORTING

        /// <summary>
        /// Has sorting
        /// </summary>
        public bool HasSortingEnabled()
        {
            using GridViewFilterLayer filterLayer = OpenFilter();
            // The using declaration disposes the layer when the method returns, after the check
            // has run.
            return filterLayer.HasSortingSectionDisplayed();
        }

        /// <summary>
        /// Opens grid filter layer
        /// </summary>
        public virtual GridViewFilterLayer OpenFilter()
        {
            GridViewFilterLayer filterLayer = null;
            // Each poll clicks the grid filter button again and gives the layer 1 second to show,
            // so a click that did not open it is retried. The outer wait uses WaitUntil's default
            // timeout, and the last layer object is returned even if it never showed.
            WaitUntil(() =>
            {
                filterLayer = reportViewer.ReportHeader.ClickOnGridFilter();
                return filterLayer.IsFilterLayerDisplayed(1);
            });
            return filterLayer;
        }

        /// <summary>
        /// Checks the option to sort the column
        /// </summary>
        /// <param name="column">The column</param>
        public bool IsColumnSortable(string column, int columnIndex = -1)
        {
            // A columnIndex of 0 or more checks the header: the column is hovered and the sort
            // icon must appear within 3 seconds. The default -1 asks the filter layer instead, by
            // display name.
            if (columnIndex > -1)
            {
                IWebElement headerCell = GetHeaderCellByColumnName(column, columnIndex);
                headerCell.Hover();
                IWebElement sortIcon = headerCell.FindElementSafeWithWait(By.ClassName("dp-report-grid-viewer__header-sort-icon"), 3);
                return sortIcon != null && sortIcon.Displayed;
            }
            return OpenFilter().IsColumnSortable(column, true);
        }

        /// <summary>
        /// Checks there are any sorted columns present
        /// </summary>
        public bool CheckAnySortedColumnPresent()
        {
            // Clicks the grid filter once, without the retry that OpenFilter adds.
            return reportViewer.ReportHeader.ClickOnGridFilter().HasAnySorting();
        }

        /// <summary>
        /// Checks the sorting order
        /// </summary>
        /// <param name="columnName">The column</param>
        /// <param name="order">The order</param>
        public bool CheckSortingOrder(string columnName, SortingOrder order)
        {
            using GridViewFilterLayer filterLayer = OpenFilter();
            // The layer is disposed when the method returns.
            return filterLayer.CheckHasSortingOrder(columnName, order);
        }

        public bool CheckSortingOrder (string columnName, int index, SortingOrder order)
        {
            // Delegates to the filter-layer check by column name.
            return CheckSortingOrder(columnName, order);
        }
        /// <summary>
        /// Asserts the sorting order
        /// </summary>
        public GridView AssertSortingOrder(string columnName, int index, SortingOrder order)
        {
            bool result;
            // The sort icon is looked up inside the header column with a wait of up to 10 seconds.
            // Its classes and visibility show the order.
            IWebElement headerColumn = GetHeaderCellByColumnName(columnName, index).FindElementSafeWithWait(By.ClassName("dp-report-grid-viewer__header-sort-icon"), 10);
            string SORT_ASC_CLASS = "dp-report-grid-viewer__header-sorted-asc";
            string SORT_DESC_CLASS = "dp-report-grid-viewer__header-sorted-desc";

            // Ascending needs the icon displayed with the asc class and without the desc class;
            // Descending is the mirror case.
            switch (order)
            {
                case SortingOrder.Ascending:
                    result = headerColumn.Displayed && headerColumn.HasClass(SORT_ASC_CLASS) && !headerColumn.HasClass(SORT_DESC_CLASS);
                    break;
                case SortingOrder.Descending:
                    result = headerColumn.Displayed && headerColumn.HasClass(SORT_DESC_CLASS) && !headerColumn.HasClass(SORT_ASC_CLASS);
                    break;
                case SortingOrder.None:
                // None, and any unlisted value, passes only when the icon is hidden.
                default: result = !headerColumn.Displayed; break;
            }

            // The header check must pass first. The filter-layer check then opens the layer and
            // must agree with it.
            Assert(result, "Fail: '" + columnName + "' does not have '" + order.ToString() + "' sorting order on column header");
            Assert(CheckSortingOrder(columnName, order), "Fail: '" + columnName + "' does not have '" + order.ToString() + "' sorting order on grid filter layer");
            return this;
        }

        /// <summary>
        /// Checks the option to sort a column using navigation layer
        /// </summary>
        public bool CheckSortingOptionForColumn(string columnName)
        {
            return OpenFilter().IsColumnSortable(columnName, true);
        }

        /// <summary>
        /// Does the sorting by column
        /// </summary>
        public void DoSortingByColumn(string columnName, SortingOrder sorting, bool isEditing = false)
        {
            OpenFilter().AddSorting(columnName, sorting, isEditing).Apply();
        }

        /// <summary>
        /// Toggles sorting on columns
        /// </summary>
        public GridView ToggleSortingOnColumnFromHeader(string columnName, int index, int toggleTimes = 1)
        {
            // The sort icon is found before the hover and checked for visibility after it.
            IWebElement headerCell = GetHeaderCellByColumnName(columnName, index);
            IWebElement headerColumn = headerCell.FindElementSafeWithWait(By.ClassName("dp-report-grid-viewer__header-sort-icon"), 10);
            headerCell.Hover();
            Assert(headerColumn.Displayed, "Fail: Sorting icon is not displayed on hovering on column header");
            // Each click is followed by a wait for the spinner to go, so toggleTimes 2 waits for
            // the spinner twice. toggleTimes 0 clicks nothing but still checks the icon and moves
            // the mouse.
            for (int i = 0; i < toggleTimes; i++)
            {
                headerColumn.ActionClick();
                WaitUntilSpinnerGone();
            }
            // moving mouse away using action, 
            // here using SendKeys or Mouse.mouseMove() both could not move away, since test was fluctuating.
            Actions action = new Actions(_driver);
            action.MoveToElement(reportViewer.ReportViewerElement, 0, 0).Build().Perform();
            return this;
        }

        #endregion SORTING

        #region GROUPING

        /// <summary>
        /// Gets all grouping headers
        /// </summary>
        private IWebElement[] AllGroupHeaders
        {
            get
            {
                IWebElement[] allGroupHeaders = null;
                // Headers are collected from the data container inside DoSafeFromStaling, and each
                // access runs the lookup again.
                DoSafeFromStaling(() =>
                {
                    allGroupHeaders = GridViewControl.GetDataContainer().FindElementsSafe(By.ClassName(GROUP_HEADER_CLASS)).ToArray();
                });
                return allGroupHeaders;
            }
        }

        /// <summary>
        /// validating groupRow containment in Data Container
        /// </summary>
        public bool RowDataIsUnderGroup(string rowByText, string groupHeader)
        {
            bool isRowUnderGroup = false;
            DoSafeFromStaling(() =>
            {
                // The nearest .dp-report-grid-viewer__group ancestor of the row decides, which
                // with nested grouping is the innermost group. That group's left header text is
                // trimmed and compared exactly.
                var parentGroup = GridViewControl.GetRowByText(rowByText).FindParent(".dp-report-grid-viewer__group");
                isRowUnderGroup = parentGroup.FindElementSafe(By.ClassName("dp-report-grid-viewer__groupheader-left")).Text.Trim().Equals(groupHeader);
            });
            return isRowUnderGroup;
        }

        /// <summary>
        /// Gets the count of grouping headers present in data viewer
        /// </summary>
        public int GroupingHeaderCount
        {
            // Counts by running the AllGroupHeaders lookup again.
            get => AllGroupHeaders.Count();
        }

        public void AssertGroupingRowHeaderCount(int exectedCount, string failMessage)
        {
            int actualCount = 0;
            bool result = false;
            // Polls for up to 10 seconds and keeps the last count for the message.
            WaitUntil(() => result = (actualCount = GroupingHeaderCount) == exectedCount, TimeSpan.FromSeconds(10));
            Assert(result, $"Fail: '{failMessage}', expected group headers count as '{exectedCount}', but getting '{actualCount}'");
        }

        /// <summary>
        /// Asserts group headers text
        /// </summary>
        public void AssertGroupingRowHeader(string[] expectedGroupHeader, string failMessage)
        {
            var actualGroupHeaders = new List<string>();
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Comparison starts only once at least one header exists, so an empty
                    // expectedGroupHeader cannot pass. Line breaks inside a header become spaces,
                    // so "A\r\nB" is compared as "A B". The wait allows 15 seconds.
                    if (GroupingHeaderCount > 0)
                    {
                        actualGroupHeaders.Clear();
                        actualGroupHeaders = AllGroupHeaders.Select(t => t.Text.Replace("\r\n", " ")).ToList();
                        result = actualGroupHeaders.SequenceEqual(expectedGroupHeader);
                    }
                    return result;
                }, TimeSpan.FromSeconds(15));
            });
            Assert(result, "Fail: '" + failMessage + "', expected group headers as '" + string.Join(", ", expectedGroupHeader)
                + "', but getting '" + string.Join(", ", actualGroupHeaders) + "'");
        }

        /// <summary>
        /// Checks whether grouping is enabled or not
        /// </summary>
        public bool HasGroupingEnabled()
        {
            var filterLayer = OpenFilter();
            try
            {
                return filterLayer.HasGroupingEnabled();
            }
            finally
            {
                // The finally block closes the layer whether the check returns or throws.
                filterLayer.CloseLayer();
            }
        }

        /// <summary>
        /// Checks the option to group by the column
        /// </summary>
        public bool IsColumnGroupable(string column)
        {
            bool isColumnPresent = false;
            DoSafeFromStaling(() =>
            {
                // A fresh filter layer is opened for the check inside DoSafeFromStaling.
                isColumnPresent = OpenFilter().IsColumnGroupable(column, true);
            });
            return isColumnPresent;
        }

        /// <summary>
        /// Gets the group row
        /// </summary>
        private IWebElement GetGroupingRow(IWebElement root, string row)
        {
            // The col-name must equal row exactly here, unlike the substring match used for cells.
            // The first matching header under root is returned.
            return root.FindElementSafe(By.CssSelector(".dp-report-grid-viewer__groupheader-name[col-name='" + row + "']"));
        }

        /// <summary>
        /// Checks for any grouping headers in the grid or not
        /// </summary>
        public bool CheckAnyGroupingRowPresent()
        {
            DoSafeFromStaling(() =>
            {
                // Waits up to 2 seconds for a header, then counts again to produce the result.
                WaitUntil(()
                    => AllGroupHeaders.Count() > 0,
                    TimeSpan.FromSeconds(2));
            });
            return AllGroupHeaders.Count() > 0;
        }

        /// <summary>
        /// Asserts group header is present as expected
        /// </summary>
        /// <param name="count">Expected count</param>
        public void AssertTotalGroupHeaders(int count)
        {
            int actualCount = 0;
            DoSafeFromStaling(() =>
            {
                // Polls for up to 2 seconds and keeps the last count for the message.
                WaitUntil(()
                    => (actualCount = AllGroupHeaders.Count()) == count,
                    TimeSpan.FromSeconds(2));
            });
            Assert(actualCount == count, $"Fail: Grouping row count not matching, Expected: {count}, Actual: {actualCount}");
        }

        /// <summary>
        /// Checks whether grouping headers are present in the grid or not
        /// </summary>
        /// <param name="groupRows">The group rows</param>
        public bool HasGroupingRowsPresentInHierarchical(string[] groupRows, bool isLastValueAsRow = false)
        {
            // root starts at the data container and narrows to each matched header's group, so
            // each name must be nested inside the previous one. For ["A","B"], B must be a group
            // header inside A's group.
            IWebElement root = GridViewControl.GetDataContainer();
            // The final entry is recognised by its value, so an earlier entry with the same value
            // is treated the same way.
            string lastOfGroupRows = groupRows.LastOrDefault();
            bool result = false;
            foreach (string groupRow in groupRows)
            {
                // With isLastValueAsRow, the last entry is not a group header. It must appear in
                // the text of the first data row under the current root, so ["A","B","x"] needs
                // "x" in that row within B's group.
                if (isLastValueAsRow && groupRow == lastOfGroupRows)
                {
                    result = root.FindElementSafe(By.ClassName("dp-report-grid-viewer__row")).Text.Contains(lastOfGroupRows);
                    continue;
                }
                IWebElement groupColumnElement = root.FindElementSafe(By.CssSelector(".dp-report-grid-viewer__groupheader-name[col-name='" + groupRow + "']"));
                if (groupColumnElement != null)
                {
                    result = true;
                    root = groupColumnElement.FindParent(".dp-report-grid-viewer__group");
                    continue;
                }
                else
                {
                    // A missing header ends the walk with false.
                    return false;
                }
            }

            // An empty groupRows returns false, because result starts false.
            return result;
        }

        /// <summary>
        /// Has grouping rows present within waiting time
        /// </summary>
        /// <param name="v"></param>
        /// <param name="groupRows"></param>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        public bool HasGroupingRowsPresentByLevelByWait(int v, string[] groupRows, TimeSpan timeSpan)
        {
            // Wraps each string in a GroupRow and runs the GroupRow overload once.
            var groupRowsObj = groupRows.Select(x => new GroupRow(x)).ToArray();
            return HasGroupingRowsPresentInHierarchical(groupRowsObj);
        }

        /// <summary>
        /// Checks whether grouping headers are present in the grid or not
        /// </summary>
        /// <param name="groupRows">The group rows</param>
        public bool HasGroupingRowsPresentInHierarchical(GroupRow[] groupRows)
        {
            // Unlike the string overload, root is not narrowed, and each entry is searched from
            // the data container. A root entry needs its header anywhere there. A child entry
            // needs its ParentGroup header, and then its own header inside that parent's group.
            IWebElement root = GridViewControl.GetDataContainer();
            bool result = false;
            foreach (GroupRow row in groupRows)
            {
                if (row.IsRoot)
                {
                    IWebElement groupedRow = GetGroupingRow(root, row.Group);
                    result = groupedRow != null;
                    if (!result) return false;
                    continue;
                }

                IWebElement parentRow = GetGroupingRow(root, row.ParentGroup);
                if (parentRow != null)
                {
                    IWebElement parent = parentRow.FindParent(".dp-report-grid-viewer__group");
                    IWebElement childRow = GetGroupingRow(parent, row.Group);
                    result = childRow != null;
                    if (!result) return false;
                    continue;
                }
                else
                {
                    // A missing parent header gives false at once; an empty array also returns
                    // false.
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Makes grouping on the column
        /// </summary>
        public void AddGrouping(string column)
        {
            // Adds grouping in a freshly opened filter layer and applies it.
            OpenFilter().AddGrouping(column).Apply();
        }

        /// <summary>
        /// Removes grouping from the column
        /// </summary>
        public void RemoveGrouping(string column)
        {
            // Removes the grouping in a freshly opened filter layer and applies the change.
            OpenFilter().RemoveGrouping(column).Apply();
        }

        /// <summary>
        /// Checks group by column
        /// </summary>
        public bool HasGroupingByColumn(string column)
        {
            // Opens the layer with a single click, without the retry that OpenFilter adds.
            var viewLayer = reportViewer.ReportHeader.ClickOnGridFilter();
            return viewLayer.HasGrouping(column, true);
        }
        #endregion GROUPING

        #region FILTERING
        /// <summary>
        /// Checks any filter present on layer
        /// </summary>
        public bool CheckAnyFilterPresent()
        {
            // Opens the layer through OpenFilter, so the click is retried until the layer shows.
            var viewLayer = OpenFilter();
            return viewLayer.CheckAnyFilterPresent(true);
        }
        /// <summary>
        /// Assert column filtering
        /// </summary>
        public bool HasColumnFiltering(string filteringColumn, string searchedTerm)
        {
            var viewLayer = reportViewer.ReportHeader.ClickOnGridFilter();
            return viewLayer.HasColumnFiltering(filteringColumn, searchedTerm, true);
        }

        /// <summary>
        /// Remove filtering on specified column, or clears complete filter layer
        /// </summary>
        /// <param name="whichColumn">column name whose filter needs to be removed, to delete complete filter for layer use default argument value</param>
        public void RemoveColumnFiltering(string whichColumn = null)
        {
            // With no column, the whole filter is removed through RemoveFiltering, which is called
            // without Apply. A named column's filter is removed and the change is then applied.
            if (whichColumn == null)
            {
                OpenFilter().RemoveFiltering();
            }
            else
            {
                OpenFilter().RemoveColumnFilter(whichColumn).Apply();
            }
        }

        /// <summary>
        /// Makes filtering on the column
        /// </summary>
        public void DoColumnFiltering(string column, string value)
        {
            // Adds a filter on column matching value in a fresh layer and applies it.
            OpenFilter().AddColumnFilter(column, value).Apply();
        }

        /// <summary>
        ///  Checks the option to filter the column
        /// </summary>
        public bool IsColumnFilterable(string column)
        {
            return reportViewer.ReportHeader.ClickOnGridFilter().IsColumnFilterable(column, true);
        }
        #endregion FILTERING

        #region DEFAULT_ACTION_AND_CONTEXT_CLICk_MENU

        /// <summary>
        /// Asserts row selection by row ID
        /// </summary>
        public bool HasRowSelected(string rowID, int timeout = 2)
        {
            // Converts the seconds to a TimeSpan. rowID must parse as an integer.
            return HasRowSelectedWithWait(rowID, TimeSpan.FromSeconds(timeout));
        }
        /// <summary>
        /// Gets default action from rowId or text
        /// </summary>
        private IWebElement GetDefaultAction(object textOrId)
        {
            IWebElement row;
            // A string is looked up as row text. Anything else is cast to int and looked up as a
            // row ID, so a boxed int works, any other type throws InvalidCastException, and a null
            // textOrId throws at GetType.
            if (textOrId.GetType().Equals(typeof(string)))
                row = GridViewControl.GetRowByText((string)textOrId);
            else
                row = GridViewControl.GetRowByID((int)textOrId);
            IWebElement defaultActions = row.FindElementSafe(By.ClassName("dp-report-grid-viewer__cell-default-action"));
            // The message shows the ID or text exactly as it was passed.
            Assert(defaultActions != null, $"Default action button for row with ID/Text: '{textOrId}' not found");
            return defaultActions;
        }

        /// <summary>
        /// Clicks on the default row action
        /// </summary>
        public void ClickOnDefaultRowAction(int rowId)
        {
            GetDefaultAction(rowId).Click();
        }

        /// <summary>
        /// Clicks on the default row action
        /// </summary>
        public void ClickOnDefaultRowAction(string text)
        {
            GetDefaultAction(text).Click();
        }
        /// <summary>
        /// Checks that the row has a default action
        /// </summary>
        /// <param name="rowId">The row id</param>
        /// <returns>If the row has a default action</returns>
        public bool HasDefaultRowAction(int rowId)
        {
            var action = GridViewControl.GetRowByID(rowId).FindElementSafe(By.ClassName("dp-report-grid-viewer__cell-default-action"));
            // A default action that is hidden counts as absent.
            return action != null && action.Displayed;
        }

        /// <summary>
        /// Runs the default action by name
        /// </summary>
        /// <param name="rowText">The row text</param>
        public void RunDefaultActionByName(string rowText)
        {
            var action = GridViewControl.GetRowByText(rowText).FindElementSafe(By.ClassName("dp-report-grid-viewer__cell-default-action"));
            // Fails with the row text in the message when the row has no default-action element.
            Assert(action != null, "Default action '" + rowText + "' button for row not found");
            action.Click();
        }

        /// <summary>
        /// Executes the action for the row
        /// </summary>
        /// <param name="rowText">The row text</param>
        /// <param name="actionName">The name of the action</param>
        public void ExecuteActionForRow(string rowText, string actionName)
        {
            // The row is hovered and right-clicked, and the context menu gets up to 20 seconds to
            // show before the named action is clicked.
            ContextClickOnEntity(rowText);
            var menu = new ContextMenu(_driver);
            Assert(menu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as '" + rowText + "'.");
            menu.ClickOnAction(actionName);
        }

        /// <summary>
        /// Has row expanded
        /// </summary>
        public bool HasRowExpanded(int rowId, bool condition, int timeout = 5)
        {
            bool result = false;
            // A row counts as expanded while it is displayed, so condition false waits up to
            // timeout seconds for it to be hidden. The last comparison is returned.
            WaitUntil(()
                => result = GridViewControl.GetRowByID(rowId).Displayed == condition,
                TimeSpan.FromSeconds(timeout));
            return result;
        }

        internal bool HasRowExpandedByRowIndex(int rowIndex, bool isExpanded)
        {
            // A single read without waiting, with the row taken by position.
            return GetRowByIndex(rowIndex).Displayed == isExpanded;
        }

        /// <summary>
        /// Clicks on grouping row, this will expand and collapse the row
        /// </summary>
        public void ClickOnGropingRow(GroupRow row)
        {
            // Clicks the header-name element of the group found through GetGroupingRow.
            GetGroupingRow(row).Click();
        }

        /// <summary>
        /// Has expanded icon on grouping row
        /// </summary>
        public bool HasExpandedIconOnGroupingRow(GroupRow row, bool condition)
        {
            // The icon button is a sibling of the header name. The dpc-icon inside it must carry
            // the expand-icon class when condition is true and lack it when condition is false.
            IWebElement button = GetGroupingRow(row).FindSibling(".dp-report-grid-viewer__groupheader-iconbutton");
            return button.FindElementSafe(By.ClassName("dpc-icon")).HasClass("dp-report-grid-viewer__groupheader-expandicon") == condition;
        }

        /// <summary>
        /// Gets the grouping row from group row body
        /// </summary>
        private IWebElement GetGroupingRow(GroupRow row)
        {
            IWebElement value = null;
            // Root groups are searched in the whole data container. Other groups are found through
            // the first header named ParentGroup, then its enclosing group, then the child header
            // inside that group.
            if (row.IsRoot)
            {
                value = GetGroupingRow(GridViewControl.GetDataContainer(), row.Group);
            }
            else
            {
                IWebElement parentGroup = GetGroupingRow(GridViewControl.GetDataContainer(), row.ParentGroup);
                parentGroup = parentGroup.FindParent(".dp-report-grid-viewer__group");
                value = GetGroupingRow(parentGroup, row.Group);
            }
            return value;
        }

        /// <summary>
        /// Has preview panel displayed
        /// </summary>
        public bool HasPreviewPanelDisplayed(PreviewPanelMode mode)
        {
            // Mode None with no panel gives false. In other cases Displayed is read on a second
            // lookup.
            if (GetPreViewPanelByMode(mode) == null && mode == PreviewPanelMode.None)
                return false;
            return GetPreViewPanelByMode(mode).Displayed;
        }

        private IWebElement GetPreViewPanelByMode(PreviewPanelMode mode)
        {
            IWebElement preViewElement = null;
            switch (mode)
            {
                // InLine, RightSide and unlisted modes leave the element null.
                case PreviewPanelMode.InLine:
                    break;

                // OutSide and ToolTip share one lookup across the whole page rather than just the
                // report view, and assert that the panel exists.
                case PreviewPanelMode.OutSide:
                case PreviewPanelMode.ToolTip:
                    preViewElement = _driver.FindElementByCssSelector(".menu-container .DataGridPreviewActions");
                    FrameworkUnitTestAssertion.AssertNotNull(preViewElement, "No tool tip preview panel found on after clicking on data row");
                    break;

                case PreviewPanelMode.RightSide:
                    break;

                case PreviewPanelMode.None:
                    // None looks for the panel inside the report view.
                    preViewElement = ReportView.FindElementSafe(By.CssSelector(".reportPreviewActions"));
                    break;

                default:
                    break;
            }

            return preViewElement;
        }

        #endregion DEFAULT_ACTION_AND_CONTEXT_CLICk_MENU

        #region ROW_ICON

        public void CheckIconByIconType(string rowId, RowIconType iconType, string message, string colorRbga = "", int columnIndex = 0)
        {
            IWebElement rowIcon = null;
            // Circle and GhostCircle find their icon by class in the row with that ID and hand it
            // to CheckIconTypeOfRow for the colour check. Image is asserted here. None passes a
            // null icon, so only the row's text colour is checked.
            switch (iconType)
            {
                case RowIconType.Circle:
                    rowIcon = GetRowByID(rowId).FindElementSafe(By.ClassName("dp-report-grid-viewer__row-circle"));
                    CheckIconTypeOfRow(rowId, iconType, message, colorRbga, rowIcon);
                    break;

                case RowIconType.GhostCircle:
                    rowIcon = GetRowByID(rowId).FindElementSafe(By.ClassName("dp-report-grid-viewer__row-ghost-circle"));
                    CheckIconTypeOfRow(rowId, iconType, message, colorRbga, rowIcon);
                    break;

                case RowIconType.Image:
                    rowIcon = GetRowByID(rowId).FindElementSafe(By.ClassName("dp-report-grid-viewer__row-image"));
                    Assert(rowIcon != null && rowIcon.Displayed, $"Fail: Image Icon not found on row with ID: {rowId}");
                    break;

                case RowIconType.None:
                    CheckIconTypeOfRow(rowId, iconType, message, colorRbga, rowIcon);
                    break;
            }
        }

        public void CheckIconTypeOfColumn(int rowId, string columnName, RowIconType iconType, string message, string colorRbga = "", int columnIndex = 0)
        {
            // rowId is used as a zero-based row index here, and the icon is searched in the cell
            // holder of the named column.
            IWebElement cellContentHolder = GetDataCellHolder(GetRowByIndex(rowId), columnName, columnIndex);
            IWebElement rowIcon = null;
            switch (iconType)
            {
                case RowIconType.Circle:
                    rowIcon = cellContentHolder.FindElementSafe(By.ClassName("dp-report-grid-viewer__row-circle"));
                    // For Circle and GhostCircle, CheckIconTypeOfRow uses the row text only in its
                    // messages, so passing the index does not change the lookup.
                    CheckIconTypeOfRow(rowId.ToString(), iconType, message, colorRbga, rowIcon);
                    break;
                case RowIconType.GhostCircle:
                    rowIcon = cellContentHolder.FindElementSafe(By.ClassName("dp-report-grid-viewer__row-ghost-circle"));
                    CheckIconTypeOfRow(rowId.ToString(), iconType, message, colorRbga, rowIcon);
                    break;

                case RowIconType.Image:
                    rowIcon = cellContentHolder.FindElementSafe(By.ClassName("dp-report-grid-viewer__row-image"));
                    Assert(rowIcon != null && rowIcon.Displayed, $"Fail: Image Icon not found on column with index {columnIndex} of row ID: {rowId}");
                    break;

                case RowIconType.None:
                    // None checks the cell holder's text colour directly and does not look for an
                    // icon.
                    AssertCssValue(cellContentHolder, "color", colorRbga, message);
                    break;
            }
        }

        public bool CheckColumnCellDoesNotHaveAnyIcon(int rowId, string columnName, int columnIndex = 0)
        {
            // rowId is a row index here. The result is true only when none of the three icon
            // classes is found in the cell holder.
            IWebElement cellContentHolder = GetDataCellHolder(GetRowByIndex(rowId), columnName, columnIndex);
            IWebElement circleIcon = cellContentHolder.FindElementSafe(By.ClassName("dp-report-grid-viewer__row-circle"));
            IWebElement ghostIcon = cellContentHolder.FindElementSafe(By.ClassName("dp-report-grid-viewer__row-ghost-circle"));
            IWebElement imageIcon = cellContentHolder.FindElementSafe(By.ClassName("dp-report-grid-viewer__row-image"));
            return circleIcon == null && ghostIcon == null && imageIcon == null;
        }
        #endregion ROW_ICON

        #region COLUMN_ACTION_ICON

        public bool HasColumnActionPresent(string column, int index, GridViewAction action)
        {
            // Opens the grid filter layer and asks it about the column's action icon.
            return reportViewer.ReportHeader.ClickOnGridFilter().HasColumnActionIconPresent(column, action);
        }

        public bool AssertColumnTitle(string columnName, int index, string expectedTitle, int timeout = 2, bool isFirstLetterCapital=false)
        {
            bool hasTitle = false;
            // The header text is trimmed and compared ignoring case, and the outcome is returned
            // rather than asserted.
            WaitUntil(() => hasTitle = GridViewControl.GetColumnHeaderContainer().FindElementSafe(By.CssSelector("[id*='" + ConvertDisplayNameToColumnName(columnName, index, isFirstLetterCapital) + "']")).Text.Trim().Equals(expectedTitle, StringComparison.OrdinalIgnoreCase),
                TimeSpan.FromSeconds(timeout));
            return hasTitle;
        }

        #endregion COLUMN_ACTION_ICON

        #region NAVIGATION_DIALOG

        /// <summary>
        /// The navigation in layer dialog element
        /// </summary>
        /// <returns></returns>
        private IWebElement NavigationInLayerDialog()
        {
            // Searched across the whole page on every call.
            return _driver.FindElementSafe(By.ClassName("NavigationLayer"));
        }

        /// <summary>
        /// Whether the navigation in layer dialog is displayed or not
        /// </summary>
        /// <returns>If it is displayed 'true' otherwise 'false'</returns>
        public bool IsNavigationInLayerDialogDisplayed(int timeout = 5)
        {
            // The result is read again after the wait.
            WaitUntil(() =>
                        NavigationInLayerDialog() != null && NavigationInLayerDialog().Displayed,
                        TimeSpan.FromSeconds(timeout));
            return NavigationInLayerDialog() != null && NavigationInLayerDialog().Displayed;
        }

        public void WaitForNavigationLayerSpinner()
        {
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // The wait ends when the spinner element is missing or hidden, and the dialog
                    // is looked up again on each poll.
                    var loadingNavigationLayerSpinner = NavigationInLayerDialog().FindElementSafe(By.Id("LoadingNavigationLayerSpinner"));
                    return loadingNavigationLayerSpinner == null || !loadingNavigationLayerSpinner.Displayed;
                });
            });
        }

        /// <summary>
        /// click the navigation in layer dialog close button
        /// </summary>
        public void NavigationInLayerDialogCloseButton()
        {
            IWebElement close = null;
            // Waits up to 3 seconds for the close button before clicking it.
            WaitUntil(() =>
            {
                close = NavigationInLayerDialog().FindElementSafe(By.ClassName("NavigationLayerViewCloseButton"));
                return close != null;
            }, TimeSpan.FromSeconds(3));
            close.Click();
        }

        /// <summary>
        /// Switch to navigation dialog header tab from the navigation in layer dialog
        /// clicks on the list tab of navigation dialog
        /// </summary>
        public void NavigationInLayerDialogHeader()
        {
            IWebElement tile = null;
            WaitUntil(() =>
            {
                // The tab link whose title is "List" in the dialog's tab bar.
                tile = NavigationInLayerDialog().FindElementSafe(By.CssSelector(".ui-tabs-nav a[title='List']"));
                return tile != null;
            }, TimeSpan.FromSeconds(5));
            tile.Click();
        }

        /// <summary>
        /// Click on Row in Navigation Dialog layer for specified ID
        /// </summary>
        public void ClickOnRowOfNavigationInLayerDialog(string rowId)
        {
            // The selector ends in :visible, which is a jQuery extension rather than standard CSS,
            // and the id must equal rowId exactly.
            IWebElement listRowToBeSelected = WaitableDriver.GetElementByCssSelector(NavigationInLayerDialog(), "[id='" + rowId + "']:visible", true);
            listRowToBeSelected.Click();
        }

        #endregion NAVIGATION_DIALOG

        #region DesignerFolderViewerPart
        public bool IsDesignerFolderViewerPartDispalyed(int timeOut = 5)
        {
            IWebElement designerFolderViewerPart = null;
            bool result = false;
            DoSafeFromStaling(() =>
            {
                // Waits up to timeOut seconds for the element anywhere in the page, and throws if
                // it is still missing, so the method either returns true or throws.
                WaitUntil(() =>
                {
                    designerFolderViewerPart = _driver.FindElementSafe(By.ClassName("DesignerFolderViewerPart"));
                    result = designerFolderViewerPart != null;
                    return result;
                }, TimeSpan.FromSeconds(timeOut));
                if (designerFolderViewerPart == null)
                    throw new Exception("DesignerFolderViewPart not found");
            });
            return result;
        }
        #endregion DesignerFolderViewerPart

        #region INLINE_URL

        private IWebElement InlineUrlField(string rowId)
        {
            // The inline URL field is found inside the row with that ID.
            return GetRowByID(rowId).FindElementSafe(By.ClassName("ReportInlineUrlField"));
        }

        /// <summary>
        /// Gets the html link text
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        public string CalculatedColumnFieldText(string rowId)
        {
            return InlineUrlField(rowId).Text;
        }

        /// <summary>
        /// Click on the inline url field at specific row
        /// </summary>
        /// <param name="rowId">The row id</param>
        public void ClickOnInlineUrlField(string rowId)
        {
            InlineUrlField(rowId).Click();
        }

        #endregion INLINE_URL

        #region SUB_TOTAL
        private IWebElement SubTotalSummary
        {
            // Looked up again on each access, so IsSubTotalSummaryDisplayed performs two lookups.
            get => ReportView.FindElementSafe(By.ClassName("dp-report-grid-viewer__aggregation-summary-text"));
        }

        public bool IsSubTotalSummaryDisplayed
        {
            get => SubTotalSummary != null && SubTotalSummary.Displayed;
        }

        /// <summary>
        /// asserts sum of calculation
        /// </summary>
        /// <param name="value"></param>
        public bool SummaryOfSubTotal(string value, int timeout = 10)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                // The summary text must contain value as a substring, so "10" also matches "100".
                // Polls for up to timeout seconds.
                WaitUntil(() => result = SubTotalSummary.Text.Contains(value), TimeSpan.FromSeconds(timeout));
            });
            return result;
        }

        public int SubTotalRowCount()
        {
            // Counts every aggregate element in the report view's group headers.
            var subTotalRows = ReportView.FindElementsSafe(By.ClassName("dp-report-grid-viewer__groupheader-agg-data"));
            return subTotalRows.Count();
        }

        public void AssertGroupingRowsSubTotal(string[] expectedValueOfCount, string failMessage)
        {
            var subTotalList = new List<string>();
            // Each poll rebuilds the list of trimmed aggregate texts in document order. They must
            // match expectedValueOfCount in order and count within 5 seconds, and the assertion
            // compares them once more afterwards.
            WaitUntil(() =>
            {
                subTotalList.Clear();
                var subTotalData = ReportView.FindElementsSafe(By.ClassName("dp-report-grid-viewer__groupheader-agg-data"));
                foreach (var subTotal in subTotalData)
                {
                    subTotalList.Add(subTotal.Text.Trim());
                }
                return subTotalList.ToArray().SequenceEqual(expectedValueOfCount);
            }, TimeSpan.FromSeconds(5));
            Assert(subTotalList.ToArray().SequenceEqual(expectedValueOfCount), $"{failMessage}, Expected : " + string.Join(", ", expectedValueOfCount) + ", Actual : " + string.Join(", ", subTotalList));
        }
        #endregion SUB_TOTAL

        #region COMBINED_COLUMN

        /// <summary>
        /// Checks for combined column data
        /// </summary>
        public bool IsColumnDataCombined(string[] columnOne, string[] columnTwo, string[] expectedResult)
        {
            string[] columnCombinedValues = CombineTwoColumnData(columnOne, columnTwo);
            // The combined pairs must equal expectedResult in order and count.
            return expectedResult.SequenceEqual(columnCombinedValues);
        }

        #endregion COMBINED_COLUMN

        #region PERCENTAGE_BAR

        public double CalculateWidthOfPercentageBar(double cellValue, int bottomBound, int topBound)
        {
            double totalWidth = 0;
            // Values below bottomBound give 0, and values at or above topBound give 100.
            if (cellValue < bottomBound)
            {
                return totalWidth;
            }
            else if (cellValue >= topBound)
            {
                totalWidth = 100;
            }
            else if (cellValue < topBound)
            {
                // Between the bounds, the value is divided by the sum of both bounds: 25 with
                // bounds 0 and 50 gives 25/50*100 = 50, and 30 with bounds 10 and 50 gives
                // 30/60*100 = 50.
                totalWidth = (cellValue / (bottomBound + topBound)) * 100;
            }
            // Truncation drops the fraction, so 33.9 becomes 33, the same rounding
            // GetPercentageBarWidth applies.
            totalWidth = Math.Truncate(totalWidth);
            return totalWidth;
        }

        private IWebElement GetPercentageBar(string rowId, int columnIndex)
        {
            // The bar is searched inside the cell holder at columnIndex.
            return GetContentHolderCell(rowId, columnIndex).FindElementSafe(By.ClassName("dp-report-grid-viewer__percent-bar-chart"));
        }
        private IWebElement GetContentHolderCell(string rowId, int columnIndex)
        {
            // The first .dp-report-grid-viewer__row in the row with that ID holds the cells, and
            // columnIndex counts its cell holders from zero.
            IWebElement RowHolder = GetRowByID(rowId).FindElementSafe(By.ClassName("dp-report-grid-viewer__row"));
            return RowHolder.FindElementsSafe(By.ClassName("dp-report-grid-viewer__cell-holder"))[columnIndex];
        }

        /// <summary>
        /// Gets the percentage bar width
        /// </summary>
        public double GetPercentageBarWidth(string rowId, int columnIndex)
        {
            IWebElement percentageBar = GetPercentageBar(rowId, columnIndex).FindElementSafe(By.TagName("div"));
            // The width is taken from the inline style of the bar's first inner div, not from
            // layout.
            string width = percentageBar.GetAttribute("style");
            string num = Regex.Match(width, @"width: (.+?)%").Groups[1].Value.ToString();
            double convert = Convert.ToDouble(num);
            convert = Math.Truncate(convert);
            return convert;
        }

        /// <summary>
        /// Gets the background color being used in percentage bar
        /// </summary>
        public void AssertPercentageBarBackgroundColor(string rowId, int columnIndex, string colorRbga, string message)
        {
            IWebElement percentageBar = GetPercentageBar(rowId, columnIndex).FindElementSafe(By.TagName("div"));
            // Reads the computed background colour of the same inner div.
            AssertCssValue(percentageBar, "background-color", colorRbga, message);
        }

        /// <summary>
        /// Checks that the percentage bar is displayed
        /// </summary>
        public bool IsPercentageBarDisplayed(string rowId, int columnIndex)
        {
            var icon = GetPercentageBar(rowId, columnIndex);
            return icon != null && icon.Displayed;
        }
        #endregion PERCENTAGE_BAR

        #region SELECTED_ROW_INDICATOR

        public void HasSelectedRowIndicatorType(int rowId, SelectedRowsStyle style)
        {
            switch (style)
            {
                // The platform's styles: the row painted in the primary colour, or an indicator
                // (its right side indicator is a setting of its own, checked by HasRightIndicator).
                case SelectedRowsStyle.PrimaryColor:
                    Assert(HasRowBackground(rowId), $"Fail: Selected row:{rowId} does not have RowBackground style");
                    break;

                // The indicator styles expect the left indicator.
                default:
                    Assert(HasLeftIndicator(rowId), $"Fail: Selected row:{rowId} does not have Left Side Indicator style ");
                    break;
            }
        }

        public bool HasLeftIndicator(int rowId)
        {
            // Looks for the selected-indicator element inside the row with that ID.
            var element = GridViewControl.GetRowByID(rowId).FindElementSafe(By.ClassName("dp-report-grid-viewer__row-holder--selected-indicator"));
            return element != null && element.Displayed;
        }

        private IWebElement RightIndicator(int rowId)
        {
            return GridViewControl.GetRowByID(rowId).FindElementSafe(By.ClassName("dp-report-grid-viewer__row-holder--selected-indicator-right"));
        }

        public bool HasRightIndicator(int rowId)
        {
            var element = RightIndicator(rowId);
            return element != null && element.Displayed;
        }

        public bool HasArrowAsRightIndicator(int rowId)
        {
            // The arrow is searched for inside the right indicator.
            var element = RightIndicator(rowId).FindElementSafe(By.ClassName("dp-report-grid-viewer__row-holder-indicator--arrow"));
            return element != null && element.Displayed;
        }

        private bool HasRowBackground(int rowId)
        {
            IWebElement rowHandle = GridViewControl.GetRowByID(rowId);
            // Reads the class on the row handle itself rather than on a child element.
            return rowHandle.HasClass("dp-report-grid-viewer__row-holder--selected-background");
        }
        #endregion SELECTED_ROW_INDICATOR

        #region COLUMN_HEADER_STYLE

        public void AssertStyleForColumnHeader(bool forFont, string cssProperty, string cssValue, string failMessage)
        {
            if (forFont)
            {
                // The font check reads the second header name, at index 1. The other check reads
                // the header container.
                IWebElement headerColumn = GridViewControl.GetColumnHeaderContainer().FindElementsSafe(By.ClassName("dp-report-grid-viewer__header-name"))[1];
                AssertCssValue(headerColumn, cssProperty, cssValue, failMessage);
            }
            else
            {
                AssertCssValue(GridViewControl.GetColumnHeaderContainer(), cssProperty, cssValue, failMessage);
            }
        }

        #endregion COLUMN_HEADER_STYLE

        #region ROW_GROUPING_HEIGHT

        public void AssertAllRowsHeight(int height)
        {
            // Heights must match exactly, with no tolerance and no wait. A grid with no rows
            // passes.
            var rows = GridViewControl.GetAllRows();
            foreach (var row in rows)
            {
                Assert(row.Size.Height == height, $"Fail: Row height not matched, Actual: {row.Size.Height} Expected: {height}");
            }
        }

        public void AssertAllGroupHeadersHeight(int height)
        {
            var groupHeaders = GridViewControl.GetDataContainer().FindElementsSafe(By.ClassName(GROUP_HEADER_CLASS)).ToArray();
            // Unlike the row check, at least one group header must exist.
            Assert(groupHeaders.Count() > 0, "Fail: No grouping headers found");
            foreach (var groupHeader in groupHeaders)
            {
                Assert(groupHeader.Size.Height == height, $"Fail: Height not matched for group header '{groupHeader.Text.Trim()}' Actual: {groupHeader.Size.Height} Expected: {height}");
            }
        }
        #endregion ROW_GROUPING_HEIGHT

        #region PAGINATION
        public GridViewPaginationBar Pagination
        {
            // A new pagination bar object is built on each access, bound to the current report
            // view.
            get => new GridViewPaginationBar(this, ReportView, ".dp-report-grid-viewer__pagination");
        }
        protected override IWebElement NoDataElement()
        {
            // The no-data marker inside the report view.
            return ReportView.FindElementSafe(By.ClassName("dp-report-grid-viewer__no-data"));
        }
        #endregion PAGINATION

        #region NOTIFICATION

        /// <summary>
        /// Asserts whether the notification message is as expected
        /// </summary>
        /// <returns>If the notification has the expected content</returns>
        public bool SelectedRowValueOnNotificationPopup(BasePage basePage, string content)
        {
            NotificationBox notification = new NotificationBox(basePage);
            // The notification is closed after it is read, whatever the result.
            bool result = notification.HasExpectedContent(content);
            notification.CloseNotification();
            return result;
        }
        #endregion NOTIFICATION


        #region SELECTED_ROW

        public bool HasRowSelectedWithWait(string rowId, TimeSpan timeOut)
        {
            // rowId is parsed to int, and selection is judged by SINGLE_SELECTED_ROW_CLASS.
            return GridViewControl.HasRowSelectedWithWait(Convert.ToInt32(rowId), SINGLE_SELECTED_ROW_CLASS, timeOut);
        }

        public bool HasRowSelectedbyText(string rowText, int timeOut = 5)
        {
            return GridViewControl.HasRowSelectedWithWait(rowText, SINGLE_SELECTED_ROW_CLASS, TimeSpan.FromSeconds(timeOut));
        }

        #endregion SELECTED_ROW

        #region UNIT_TEST

        public string[] CombineTwoColumnData(string[] columnOne, string[] columnTwo)
        {
            List<string> combindeValues = new List<string>();
            for (int i = 0; i < columnOne.Length; i++)
            {
                // Pairs are joined by position with one space, so ["a","b"] and ["1","2"] give ["a
                // 1","b 2"]. columnTwo needs at least as many entries as columnOne, or indexing
                // throws IndexOutOfRangeException; extra entries in columnTwo are ignored.
                combindeValues.Add(columnOne[i] + " " + columnTwo[i]);
            }
            return combindeValues.ToArray();
        }

        public void AssertUnitTestResult(string unitTestName, TestResult? testResult, int timeout = 60)
        {
            string value = null;
            bool isResultMatched = false;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var unitTest = GetRowByText(unitTestName);
                    // The Result cell is matched by the key "Result_SPLITTER_3", with the first
                    // letter kept as a capital.
                    value = GetDataCell(unitTest, "Result", 3, true).Text;
                    // A null testResult expects an empty cell; otherwise the enum name is
                    // expected.
                    string result = testResult.HasValue ? testResult.ToString() : "";
                    return isResultMatched = result.Equals(value);
                }, TimeSpan.FromSeconds(timeout));
            });

            // A mismatch fails through AssertAlways with the last value read.
            if (!isResultMatched)
                FrameworkUnitTestAssertion.AssertAlways($"{unitTestName} Unit Test result does not matched, expected: {testResult} and getting: {value}");
        }

        public void AssertUnitTestState(string unitTestName, string state)
        {
            string value = null;
            bool isResultMatched = false;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var unitTest = GetRowByText(unitTestName);
                    // The state is read from "TestState_SPLITTER_4", and a null state expects an
                    // empty cell. WaitUntil's default timeout applies.
                    value = GetDataCell(unitTest, "TestState", 4, true).Text;
                    string subValue = state ?? "";
                    return isResultMatched = subValue.Equals(value);
                });
            });
            if (!isResultMatched)
                FrameworkUnitTestAssertion.AssertAlways(unitTestName + " Unit Test state does not matched, expected: " + state + " and getting: " + value);
        }

        private void AssertUnitTestState(IWebElement unitTest, string state)
        {
            string value = null;
            bool isResultMatched = false;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // The same check on a row handle already in hand, so the row is not looked up
                    // by text.
                    value = GetDataCell(unitTest, "TestState", 4, true).Text;
                    string subValue =  state ?? "";
                    return isResultMatched = subValue.Equals(value);
                });
            });

            if (!isResultMatched)
                FrameworkUnitTestAssertion.AssertAlways(unitTest.Text + " Unit Test state does not matched, expected: " + state + " and getting: " + value);
        }

        public void AssertAllUnitTestsState(string state)
        {
            IWebElement[] unitTests = GridViewControl.GetAllRows();
            foreach (var unitTest in unitTests)
            {
                // Each row is scrolled into view before its state is checked.
                unitTest.ScrollTo();
                AssertUnitTestState(unitTest, state);
            }
        }

        public void AssertUnitTestFlowOrRuleName(string unitTestName, string ruleOrFlowName)
        {
            string value = null;
            bool isFlowOrRuleNameMatched = false;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var unitTest = GetRowByText(unitTestName);
                    // The flow or rule name is read from "TargetName_SPLITTER_0" and compared
                    // exactly, within 10 seconds.
                    value = GetDataCell(unitTest, "TargetName", 0, true).Text;
                    return isFlowOrRuleNameMatched = ruleOrFlowName.Equals(value);
                }, TimeSpan.FromSeconds(10));
            });

            Assert(isFlowOrRuleNameMatched, $"{unitTestName} Unit Test result does not matched, expected: {ruleOrFlowName} and getting: {value}");
        }

        #endregion UNIT_TEST

        #region HELPER_METHODS

        protected virtual string ConvertDisplayNameToColumnName(string columnName, int index = 0, bool isFirstLetterCapital = false)
        {
            if (columnName == "No")
            {
                // Row number id is "No").
                return columnName;
            }

            // Spaces become underscores and, unless isFirstLetterCapital is set, the name is
            // lowercased; then the index is appended. "Is Married" at index 0 gives
            // "is_married_SPLITTER_0", or "Is_Married_SPLITTER_0" when capitals are kept. Callers
            // match this key as a substring of col-name or id.
            columnName = columnName.Replace(" ", "_");

            if (!isFirstLetterCapital)
                columnName = columnName.ToLower();

            return columnName + "_SPLITTER_" + index;
        }

        /// <summary>
        /// Gets cell values by column name
        /// </summary>
        public string[] GetCellValuesByColumnName(string columnName, int index = 0, bool isFirstLetterCapital = false)
        {
            // A null or empty name throws ArgumentNullException before any lookup.
            if (string.IsNullOrEmpty(columnName))
                throw new ArgumentNullException(nameof(columnName));

            columnName = ConvertDisplayNameToColumnName(columnName, index, isFirstLetterCapital);

            // The exact runtime type is compared, so only a CommonGridViewControl itself, not a
            // subclass, uses the aria-describedby table-cell selector; other controls use
            // col-name.
            if (GridViewControl.GetType() == typeof(CommonGridViewControl))
                return GridViewControl.GetCellValuesByColumnName("td[aria-describedby*='" + columnName + "']");
            else
                return GridViewControl.GetCellValuesByColumnName("[col-name*='" + columnName + "']");

        }

        private void WaitForCssValue(string colorRbga, string css, IWebElement rowIcon)
        {
            // Polls for 1 second, reading the CSS value through the driver. The caller asserts
            // afterwards.
            WaitUntil(() =>
            {
                var actualCSSValue = _driver.GetCssValue(rowIcon, css);
                return colorRbga == actualCSSValue;
            }, TimeSpan.FromSeconds(1));
        }

        public void CheckIconTypeOfRow(string rowId, RowIconType iconType, string message, string colorRbga, IWebElement rowIcon)
        {
            // A null icon fails at once for any type other than None.
            if (rowIcon == null && !iconType.Equals(RowIconType.None))
                throw new Exception("Fail : Row with rowId : " + rowId + " does not have icon");
            //In Initial loading Icon could not be colored so asserting to wait for BackgroundColor or CSSVaue.
            if (iconType == RowIconType.Circle)
            {
                WaitForCssValue(colorRbga, "background-color", rowIcon);
                AssertCssValue(rowIcon, "background-color", colorRbga, message);
            }
            if (iconType == RowIconType.GhostCircle)
            {
                WaitForCssValue(colorRbga, "border-color", rowIcon);
                AssertCssValue(rowIcon, "border-color", colorRbga, message);
            }
            if (iconType == RowIconType.None)
            {
                // For None, the icon must be absent and the row's text colour must match.
                if (rowIcon != null)
                {
                    throw new Exception("Fail : Row with rowId : " + rowId + " still have icon visible even when Icon Type set to None");
                }
                AssertCssValue(GetRowByID(rowId), "color", colorRbga, message);
            }
            if (iconType == RowIconType.Image)
            {
                // Image looks for its own image class in the row with that ID, does not use the
                // icon passed in, and throws if the image is missing or hidden.
                IWebElement rowImageIcon = GetRowByID(rowId).FindElementSafe(By.ClassName("rvsp-expanded-grid-image"));
                if (rowImageIcon == null)
                    throw new Exception("Fail : Image on row is not found.");
                if (!rowImageIcon.Displayed)
                    throw new Exception("Fail : Image on row is not displayed.");
            }
        }

        public void AssertFolderId(string folderId, int timeout = 10)
        {
            bool result = false;
            string currentFolderId = null;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Reads the folderid attribute of the first ReportViewerPart in the page on
                    // each poll. A mismatch after timeout seconds throws a plain Exception that
                    // shows both values.
                    currentFolderId = _driver.FindElementSafe(By.ClassName("ReportViewerPart")).GetAttribute("folderid");
                    result = currentFolderId == folderId;
                    return result;
                }, TimeSpan.FromSeconds(timeout));
            });
            if (!result)
                throw new Exception("FolderId is not matching, Expected : '" + folderId + "' but Getting : '" + currentFolderId + "'.");
        }

        public string GetFormattedDateTimeValue(DateTimeFormat dateTimeFormat, DateTime dateTimeValue, CultureInfo cultureInfo, string format = null)
        {
            string relevantValue = "";
            //DateTime + Date =13
            if (cultureInfo == null)
                throw new Exception("Invalid Culture Info");
            // In every named case the format argument is overwritten with a culture pattern or a
            // fixed pattern. Only the default branch uses the format passed in, and a null format
            // there gives DateTime's general format.
            switch (dateTimeFormat)
            {
                case DateTimeFormat.ShortTime:
                    format = cultureInfo.DateTimeFormat.ShortTimePattern;
                    // The pattern, names and separators all come from cultureInfo.
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.LongTime:
                    format = cultureInfo.DateTimeFormat.LongTimePattern;
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.ShortDate:
                // ShortDate and Date share the culture's short date pattern.
                case DateTimeFormat.Date:
                    format = cultureInfo.DateTimeFormat.ShortDatePattern;
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.LongDate:
                    format = cultureInfo.DateTimeFormat.LongDatePattern;
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.ShortDateTime:
                    // ShortDateTime joins the short date and short time patterns with one space. In
                    // en-US that gives "M/d/yyyy h:mm tt".
                    format = $"{cultureInfo.DateTimeFormat.ShortDatePattern} {cultureInfo.DateTimeFormat.ShortTimePattern}";
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.LongDateTime:
                    format = $"{cultureInfo.DateTimeFormat.LongDatePattern} {cultureInfo.DateTimeFormat.LongTimePattern}";
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.FullDateTime:
                    format = cultureInfo.DateTimeFormat.FullDateTimePattern;
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.YearMonth:
                    format = cultureInfo.DateTimeFormat.YearMonthPattern;
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.MonthDay:
                    format = cultureInfo.DateTimeFormat.MonthDayPattern;
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.Year:
                    // Year, Month and Day use fixed custom patterns, so Month always gives two
                    // digits, such as "03" for the third month, whatever the culture.
                    format = "yyyy";
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.Month:
                    format = "MM";
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                case DateTimeFormat.Day:
                    format = "dd";
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;

                default:
                    relevantValue = dateTimeValue.ToString(format, cultureInfo);
                    break;
            }
            return relevantValue;
        }

        public string GetFormattedNumber(NumberFormat format, object value, CultureInfo cultureInfo, string customFormat = null)
        {
            // customFormat, when given, replaces the looked-up format. Either one must be a
            // composite format string with placeholder {0}, because value is the only argument:
            // "{0:N2}" with 1234.5 in en-US gives "1,234.50".
            var relevantFormat = customFormat ?? CultureHelper.GetNumberFormatString(format);
            return string.Format(cultureInfo, relevantFormat, value);
        }

        public bool HasSizeNearToExpextedSize(int size, int expectedSize)
        {
            // The range is inclusive: an expected 100 accepts 97 through 103 and rejects 104.
            if (size <= expectedSize + 3 && size >= (expectedSize - 3))
                return true;
            return false;
        }
        #endregion HELPER_METHODS

        #region MULTI_SELECTION
        public void DoMultipleSelectionByShiftKey(int uptoRowID)
        {
            Actions act = new Actions(_driver);
            // Shift-clicks the checkbox of the row with that ID in one performed chain.
            act.KeyDown(Keys.LeftShift).Click(GetMultiSelectIconFromRow(uptoRowID)).KeyUp(Keys.LeftShift).Build().Perform();
        }

        public void MultiSelectRowByIndexingUsingShift(int startIndex, int endIndex)
        {
            Actions act = new Actions(_driver);
            // The row at startIndex is clicked by position, then the checkbox of the row whose ID
            // equals endIndex is Shift-clicked, so endIndex is used as a row ID rather than a
            // position.
            act.Click(GetRowByIndex(startIndex)).KeyDown(Keys.LeftShift).Click(GetMultiSelectIconFromRow(endIndex)).KeyUp(Keys.LeftShift).Build().Perform();
        }

        public void DoMultipleRowsSelectionByNavigationKeys(string key, int times)
        {
            var action = new Actions(_driver);
            // Shift is pressed first. Each arrow is then sent as its own performed action while
            // Shift stays down, and Shift is released at the end. key is compared in lowercase
            // with "down" and "up"; any other key sends no arrow but still presses and releases
            // Shift.
            action.KeyDown(Keys.LeftShift).Perform();
            while (times != 0)
            {
                if (key.ToLower() == "down")
                    action.SendKeys(Keys.ArrowDown).Perform();
                if (key.ToLower() == "up")
                    action.SendKeys(Keys.ArrowUp).Perform();
                times--;
            }
            action.KeyUp(Keys.LeftShift).Perform();
        }

        public void SelectAllRowsByKeys()
        {
            var action = new Actions(_driver);
            // Ctrl and "a" are sent together as one key string.
            action.SendKeys(Keys.LeftControl + "a").Perform();
        }
        #endregion MULTI_SELECTION

        #region STYLE_AND_FORMATING

        /// <summary>
        /// Assert the provided maximum range value is more than or equal to the cell value
        /// </summary>
        /// <param name="maxLimit"> provided maximum range. (numeric value only for now)</param>
        /// <param name="columnName">target column</param>
        /// <param name="index">index. 0 by default</param>
        /// <param name="failMessage">  fail message if unable to pass assertion </param>
        /// <param name="timeOut"> number of seconds </param>
        /// <param name="isFirstLetterCapital">Is letter capital</param>
        public void AssertMaxNumericValueInColumn(int maxLimit, string columnName, int index, string failMessage, int timeOut = 2, bool isFirstLetterCapital = false)
        {
            // Cells are parsed as integers that may carry a decimal point in the current culture:
            // "12.00" gives 12, while "12.5" throws OverflowException, and an empty column makes
            // Max throw InvalidOperationException.
            int[] columnValues = Array.ConvertAll(GetCellValuesByColumnName(columnName, index, isFirstLetterCapital), x => int.Parse(x, System.Globalization.NumberStyles.AllowDecimalPoint));
            // A failure throws FrameworkAssertion showing the largest value found.
            if (System.Linq.Enumerable.Max(columnValues) > maxLimit)
            {
                throw new FrameworkAssertion($"Column: {columnName }, Expected Max Value: Less than or equal to {maxLimit}, Actual Max value: {System.Linq.Enumerable.Max(columnValues)}, {failMessage}");
            }
        }


        /// <summary>
        /// Assert the provided minimum range value is less than or equal to the cell value
        /// </summary>
        /// <param name="minLimit"> provided minimum range. (numeric value only for now)</param>
        /// <param name="columnName">target column</param>
        /// <param name="index">index. 0 by default</param>
        /// <param name="failMessage">  fail message if unable to pass assertion </param>
        /// <param name="timeOut"> number of seconds </param>
        /// <param name="isFirstLetterCapital">Is letter capital</param>
        public void AssertMinNumericValueInColumn(int minLimit, string columnName, int index, string failMessage, int timeOut = 2, bool isFirstLetterCapital = false)
        {
            // The same parsing rules apply here, and the smallest value must not fall below
            // minLimit.
            int[] columnValues = Array.ConvertAll(GetCellValuesByColumnName(columnName, index, isFirstLetterCapital), x => int.Parse(x, System.Globalization.NumberStyles.AllowDecimalPoint));
            if ((System.Linq.Enumerable.Min(columnValues)) < minLimit)
            {
                throw new FrameworkAssertion($"Column: {columnName }, Expected Min Value: More than or equal to  {minLimit}, Actual Min value: {System.Linq.Enumerable.Min(columnValues)}, {failMessage}");
            }
        }
        #endregion
    }
}
