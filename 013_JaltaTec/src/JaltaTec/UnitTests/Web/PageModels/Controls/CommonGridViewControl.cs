/*
 * Reads and drives a jqGrid-style grid rooted at one element that the owning page passes in.
 * Header and body containers are found under that root by virtual CSS selectors. Most reads poll
 * inside WaitUntil and run inside DoSafeFromStaling, so they see the grid after it renders.
 * GetRowByID and GetRowByText are the row lookups that the click, selection and cell helpers build
 * on, and IsCommonGrid decides which element counts as a row. The assertions compare trimmed texts
 * in order and report both the expected and the actual lists.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using JaltaTec.UnitTests.Web.Extenders;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class CommonGridViewControl : BaseSubPage
    {
        /// <summary>
        /// Root of the grid, set only in the constructor; every header, body and row lookup is
        /// scoped to it, and IsStale reports on this element alone.
        /// </summary>
        IWebElement gridViewElement;
        public CommonGridViewControl(BasePage basePage, IWebElement gridViewElement) : base(basePage)
        {
            this.gridViewElement = gridViewElement;
        }

        /// <summary>
        /// These selectors and RowClass are virtual so that a grid with other markup can override
        /// them; the defaults are jqGrid's header table, body div and data-row class.
        /// </summary>
        protected virtual string HeaderContainerSelector => ".ui-jqgrid-htable";
        protected virtual string BodyContainerSelector => ".ui-jqgrid-bdiv";
        protected virtual string RowClass => "jqgrow";

        /// <summary>
        /// When true, GetRowByID and GetRowByText match rows by the
        /// dp-report-grid-viewer__row-holder class instead of tr elements; it is false here.
        /// </summary>
        protected virtual bool IsCommonGrid => false;

        /// <summary>
        /// CommonGridViewControl.IsStale
        /// Indicates whether the grid view is stale.
        /// </summary>
        public bool IsStale()
        {
            return WebElementExtender.IsStale(gridViewElement);
        }

        public IWebElement GetColumnHeaderContainer()
        {
            return WebDriverExtender.GetElementByCssSelector(WaitableDriver, gridViewElement, HeaderContainerSelector);

        }

        public IWebElement GetDataContainer()
        {
            return WebDriverExtender.GetElementByCssSelector(WaitableDriver, gridViewElement, BodyContainerSelector);

        }

        /// <summary>
        /// Spaces become underscores and the text is then lowercased, so "Due Date" becomes
        /// "due_date"; other characters are left unchanged.
        /// </summary>
        public string ConvertDisplayNameToColumnNameWithoutSpiltter(string columnName)
        {
            columnName = columnName.Replace(" ", "_");
            columnName = columnName.ToLower();
            return columnName;
        }


        /// <summary>
        /// CommonGridViewControl.GetAllColumnsName
        /// Returns all visible columns names.
        /// </summary>
        /// <returns>Columns names.</returns>
        public string[] GetAllColumnsName(string columnSelector, int timeout = 5)
        {
            IWebElement[] columnHeaders = null;
            // Each poll fetches the header container again, so a header that renders late is still
            // found; only displayed headers count, and the wait is for at least one of them within
            // timeout seconds.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var headerContainer = GetColumnHeaderContainer();
                    columnHeaders = headerContainer?.FindElementsSafe(By.CssSelector(columnSelector))?.Where(i => i.Displayed)?.ToArray();
                    return columnHeaders?.Count() > 0;
                }, TimeSpan.FromSeconds(timeout));
            });

            List<string> columnsNameList = new List<string>();

            // If no header was ever found, columnHeaders is still null and an empty array is
            // returned instead of an exception.
            if (columnHeaders != null)
            {
                foreach (var header in columnHeaders)
                    columnsNameList.Add(header.Text.Trim());
            }

            return columnsNameList.ToArray();
        }

        /// <summary>
        /// CommonGridViewControl.AssertColumnsName
        /// Asserts columns names.
        /// </summary>
        /// <param name="ColumnsName">Expected columns names.</param>
        /// <param name="failMessage">Fail message in case of assertion fail.</param>

        public void AssertColumnsName(string columnSelector, string[] ColumnsName, string failMessage, int timeout = 5)
        {
            var result = false;
            // No timeout is passed to this wait, while each GetAllColumnsName call inside it waits
            // up to timeout seconds; result keeps the last comparison, and that value is what gets
            // asserted.
            WaitUntil(() =>
            {
                return result = GetAllColumnsName(columnSelector, timeout).SequenceEqual(ColumnsName);
            });
            // The actual list in the message comes from a new read with the default 5-second wait,
            // so it can differ from the list that was compared.
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", Expected : " + string.Join(", ", ColumnsName) + ", Actual : " + string.Join(", ", GetAllColumnsName(columnSelector)));
        }

        public IWebElement[] GetAllColumnCells(string columnSelector)
        {
            // Waits up to 5 seconds for a first matching cell, then reads the body container again
            // and returns every match; if nothing matches by then, FindElements gives an empty
            // array.
            WaitUntil(() => GetDataContainer().FindElementSafe(By.CssSelector(columnSelector)) != null, TimeSpan.FromSeconds(5));
            return GetDataContainer().FindElements(By.CssSelector(columnSelector)).ToArray();
        }

        /// <summary>
        /// CommonGridViewControl.GetCellValuesByColumnName
        /// Returns column cell values.
        /// </summary>
        /// <param name="columnSelector">Cell values matched by this selector will be returned.</param>
        /// <returns></returns>
        public string[] GetCellValuesByColumnName(string columnSelector)
        {
            List<string> cellsValue = new List<string>();
            DoSafeFromStaling(() =>
            {
                // Cleared at the start of the action so that, if the action runs more than once,
                // values from an earlier run do not pile up.
                cellsValue.Clear();
                var columnCells = GetAllColumnCells(columnSelector);
                foreach (var columnCell in columnCells)
                {
                    cellsValue.Add(columnCell.Text.Trim());
                }
            });
            return cellsValue.ToArray();
        }

        protected virtual string GenenateColumnSelector(string columnSelector)
        {
            // The selector matches by substring on aria-describedby, so "name" yields
            // td[aria-describedby*='name'] and also matches "grid_name" or "name_first".
            return "td[aria-describedby*='" + columnSelector + "']";
        }

        /// <summary>
        /// CommonGridViewControl.AssertColumnValues
        /// Asserts values of specific column.
        /// </summary>
        /// <param name="columnSelector">Selector of the column cells containing values to assert.</param>
        /// <param name="expectedValues">Asserting values.</param>
        /// <param name="failMessage">Fail message in case of assertion fail.</param>
        public void AssertColumnValues(string columnSelector, string[] expectedValues, string failMessage, int timeOut = 2)
        {
            DoSafeFromStaling(() =>
            {
                // Polls for up to timeOut seconds (2 by default) until the trimmed cell texts
                // equal expectedValues in the same order, then compares once more and throws
                // FrameworkAssertion with both lists if they still differ.
                WaitUntil(() =>
                {
                    return GetCellValuesByColumnName(columnSelector).SequenceEqual(expectedValues);
                }, TimeSpan.FromSeconds(timeOut));

                if (!GetCellValuesByColumnName(columnSelector).SequenceEqual(expectedValues))
                    throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", expectedValues) + ", Actual : " + string.Join(", ", GetCellValuesByColumnName(columnSelector)));
            });
        }

        public IWebElement GetRowByID(int rowID)
        {
            // Row id 5 gives the selector tr[id='5'], or
            // .dp-report-grid-viewer__row-holder[id='5'] when IsCommonGrid is true; a missing row
            // throws at once, with no waiting.
            var row = gridViewElement.FindElementSafe(By.CssSelector(string.Format("{0}[id='{1}']", IsCommonGrid ? ".dp-report-grid-viewer__row-holder" : "tr", rowID)));
            if (row == null)
                throw new Exception(string.Format("Row with rowId: {0} is not found", rowID));
            return row;
        }

        public IWebElement GetRowByText(string text)
        {
            IWebElement row = null;
            // Rows are matched by Contains on their whole text, so the first row that includes the
            // string is taken; "Tax" also matches a row reading "Taxes".
            var selector = IsCommonGrid ? By.ClassName("dp-report-grid-viewer__row-holder") : By.TagName("tr");
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Waits up to 10 seconds; if the wait ends without a match, row is still null
                    // and is returned as null.
                    row = GetDataContainer().FindElements(selector).FirstOrDefault(s => s.Text.Contains(text));
                    return row != null;
                }, TimeSpan.FromSeconds(10));
            });
            return row;
        }

        public IWebElement[] GetAllRows()
        {
            // Only elements with RowClass inside the body container are counted, so header rows
            // and other tr elements are left out of GetDataRowsCount.
            return GetDataContainer().FindElementsSafe(By.ClassName(RowClass)).ToArray();

        }

        public int GetDataRowsCount()
        {
            return GetAllRows().Length;
        }

        public bool MatchDataRowsCountWithWait(int expecetdRowCount, TimeSpan timeOut)
        {
            var result = false;
            DoSafeFromStaling(() =>
            {
                // result holds the outcome of the last comparison, and that outcome is what the
                // method returns.
                WaitUntil(() => { return result = (GetDataRowsCount() == expecetdRowCount); }, timeOut);
            });
            return result;
        }

        /// <summary>
        /// CommonGridViewControl.ClickOnRowByText
        /// Click on row containing specific text.
        /// </summary>
        /// <param name="text">Row text.</param>
        public void ClickOnRowByText(string text)
        {
            DoSafeFromStaling(() =>
            {
                // The row is looked up inside the action, so each run of it hovers over and clicks
                // a newly found element.
                GetRowByText(text).Hover().Click();
            });
        }

        /// <summary>
        /// CommonGridViewControl.ClickOnRowById
        /// Click on row of specific id.
        /// </summary>
        /// <param name="rowID">Row id.</param>
        public void ClickOnRowById(int rowID)
        {
            DoSafeFromStaling(() =>
            {
                GetRowByID(rowID).Hover().Click();
            });
        }

        public bool HasRowSelectedWithWait(int rowId, string SelectedRowClassName, TimeSpan timeOut)
        {
            var isRowSelected = false;
            // GetRowByID throws when the row is absent, so a missing row surfaces from inside the
            // wait; unlike the text overload, this one is not wrapped in DoSafeFromStaling.
            WaitUntil(() => { return isRowSelected = this.GetRowByID(rowId).HasClass(SelectedRowClassName); }, timeOut);
            return isRowSelected;
        }

        /// <summary>
        /// CommonGridViewControl.GetSelectedRowsCount
        /// Returns number of selected rows.
        /// </summary>
        public int GetSelectedRowsCount(string SelectedRowClassName)
        {
            // Counts every element with the given class in the body container, not just the
            // elements that have RowClass.
            return GetDataContainer().FindElementsSafe(By.ClassName(SelectedRowClassName)).Count();
        }

        public bool HasRowSelectedWithWait(string rowText, string SelectedRowClassName, TimeSpan timeOut)
        {
            var isRowSelected = false;
            DoSafeFromStaling(() =>
            {
                // Each poll finds the row by its text again, so a row that gains the class after a
                // re-render is still seen.
                WaitUntil(() => { return isRowSelected = this.GetRowByText(rowText).HasClass(SelectedRowClassName); }, timeOut);

            });
            return isRowSelected;
        }

        public IWebElement GetDataCell(int rowId, int columnIndex)
        {
            // Hidden td cells are filtered out before indexing, so columnIndex counts visible
            // cells from zero: rowId 3 with index 2 is the third visible cell of row 3, and an
            // index past the end gives null, which becomes a FrameworkAssertion.
            var element = GetRowByID(rowId).FindElementsSafe(By.TagName("td")).Where(i => i.Displayed).ElementAtOrDefault(columnIndex);

            if (element == null)
                throw new FrameworkAssertion($"Data cell having rowId as '{rowId}' and column index as '{columnIndex}' is not present.");
            else
                return element;
        }
    }
}
