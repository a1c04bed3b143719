/*
 * Drives a grid built from ui-jqgrid markup for browser UI tests: it finds the header table and
 * body div inside the control's layout element, then selects, edits, reads, groups, sorts and
 * checks the styles of rows and cells through Selenium. Row numbers passed in by callers are
 * 1-based positions that are turned into DOM row ids through the cached dataRowsId map, which
 * GetRowById rebuilds when a lookup fails. Methods that check the mode throw unless
 * SetDataGridMode was called with the matching DataGridMode first. The Culture setter must run
 * before GetFormattedDateTimeValues, which throws while CultureInfo is null; GetFormattedNumber
 * instead falls back to the current culture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.Extensions;
using WebElementExtender = JaltaTec.UnitTests.Web.Extenders.WebElementExtender;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverDynamicDataGrid : BaseDataControl
    {
        #region Global Variables  

        /// <summary>
        /// Holds whatever SetDataGridMode last stored; until then it is the enum's default value,
        /// and every mode-checked method compares against it and throws on a mismatch.
        /// </summary>
        private DataGridMode dataGridMode;
        /// <summary>
        /// Maps 1-based row position (in DOM order) to the row's id attribute. It is filled lazily
        /// and rebuilt only when a lookup misses, so after rows change, an index that still exists
        /// keeps resolving to the id it had before.
        /// </summary>
        private Dictionary<int, string> dataRowsId = new Dictionary<int, string>();
        private const string MULTI_SELECT_CB_CLASS = "cbox";
        /// <summary>
        /// Stays null until the Culture setter runs, because the "en-US" default below is only a
        /// string and no CultureInfo is built from it.
        /// </summary>
        private CultureInfo CultureInfo;
        private string culture = "en-US";
        /// <summary>
        /// Nothing in this class assigns this field, so in EditCellOnInlineEditDataGrid the second
        /// click depends only on the cell's class.
        /// </summary>
        private bool editOnClick = false;
        #endregion

        #region Constructor
        public SilverDynamicDataGrid(BasePage page, string componentId) : base(page, componentId)
        {
        }

        #endregion

        #region Data Grid Mode Methods

        /// <summary>
        /// Returns the same instance so a mode can be set in the same expression that goes on to
        /// call a grid action.
        /// </summary>
        public SilverDynamicDataGrid SetDataGridMode(DataGridMode mode)
        {
            dataGridMode = mode;
            return this;
        }
        #endregion

        #region Helpers
        protected override bool CanOverflow
        {
            get { return true; }
        }
        /// <summary>
        /// Being expression-bodied, the header table is searched again on every access, so no
        /// reference found in one call is kept for the next.
        /// </summary>
        protected virtual IWebElement header => ControlLayoutElement.FindElementSafeWithWait(By.ClassName("ui-jqgrid-htable"));
        /// <summary>
        /// Body container of the data rows; like header it is looked up afresh each time it is
        /// read.
        /// </summary>
        IWebElement data => ControlLayoutElement.FindElementSafeWithWait(By.ClassName("ui-jqgrid-bdiv"));

        public string Culture
        {
            get
            {
                return culture;
            }
            set
            {
                // Keeps the string and the CultureInfo in step; an unknown culture name makes the
                // CultureInfo constructor throw, after the string field has already changed.
                culture = value;
                CultureInfo = new CultureInfo(culture);
            }
        }
        #endregion

        #region WebElement Methods

        /// <summary>
        /// Resolves a row in two tries: fill the cache if empty and look up, and if that returns
        /// null, rebuild the cache once and look up again. It can still return null (index beyond
        /// the row count, or no rows), and callers that call FindElement or Click on the result
        /// then throw a NullReferenceException.
        /// </summary>
        private IWebElement GetRowById(int index)
        {
            if (dataRowsId.Count() == 0)
                dataRowsId = GetDataRowsId();

            var foundRow = FindRowById(index);

            if (foundRow == null)
            {
                dataRowsId = GetDataRowsId();
                foundRow = FindRowById(index);
            }

            return foundRow;
        }

        /// <summary>
        /// A missing key throws KeyNotFoundException, which is caught here along with any failure
        /// of the DOM lookup, so every failure surfaces as null and lets GetRowById retry after a
        /// rebuild.
        /// </summary>
        protected virtual IWebElement FindRowById(int index)
        {
            try
            {
                var rowId = dataRowsId[index];

                // The id is matched exactly with an attribute selector inside the body div.
                return data.FindElementSafe(By.CssSelector(string.Format("tr[id='{0}']", rowId)));
            }
            catch (Exception)
            {
                return null;
            }
        }



        /// <summary>
        /// Numbers the tr.jqgrow rows from 1 in document order; for three rows with ids r7, r9, r4
        /// the result is {1:r7, 2:r9, 3:r4}. The field is cleared first, so even when no rows are
        /// found the cache ends up empty and the next GetRowById rebuilds again.
        /// </summary>
        private Dictionary<int, string> GetDataRowsId()
        {
            var rows = new Dictionary<int, string>();
            dataRowsId.Clear();

            var dataRows = data?.FindElements(By.CssSelector("tr.jqgrow")).ToArray();
            // A missing body div (data is null) and an empty grid both return the empty map.
            if (dataRows == null || dataRows.Length == 0)
                return rows;

            var currentRowIndex = 1;

            foreach (var dataRow in dataRows)
            {
                rows[currentRowIndex] = dataRow.GetAttribute("id");
                currentRowIndex++;
            }

            return rows;
        }

        /// <summary>
        /// aria-describedby is matched as a substring, so a row can yield several cells: with
        /// columns Name and FirstName, asking for "Name" returns both in DOM order, which is why
        /// callers take an index into the array.
        /// </summary>
        private IWebElement[] GetCellsByColumnName(int rowId, string columnName)
        {
            IWebElement[] cells = null;
            // The row lookup and the cell search run inside one DoSafeFromStaling delegate, so
            // both are repeated together if that helper runs the delegate again.
            DoSafeFromStaling(delegate
            {
                cells = GetRowById(rowId).FindElements(By.CssSelector("[aria-describedby*='" + columnName + "']")).ToArray();
            });


            return cells;
        }

        /// <summary>
        /// Same substring match as GetCellsByColumnName but across the whole body, so the array
        /// holds the matching cells of every row, row after row.
        /// </summary>
        private IWebElement[] GetAllColumnCellsByColumnName(string columnName)
        {
            IWebElement[] cells = data.FindElements(By.CssSelector("[aria-describedby*='" + columnName + "']")).ToArray();

            return cells;
        }

        /// <summary>
        /// Selection is read from the ui-state-highlight class on rows, not from the checkboxes.
        /// </summary>
        private IWebElement[] GetSelectedRows()
        {
            return data.FindElements(By.CssSelector("tr.ui-state-highlight")).ToArray();
        }

        protected virtual IWebElement[] GetAllRows()
        {
            return data.FindElements(By.CssSelector("tr.jqgrow")).ToArray();
        }

        /// <summary>
        /// Header cells are matched by an id containing "_" plus the column name; Selenium's
        /// FindElement throws NoSuchElementException when none matches.
        /// </summary>
        private IWebElement GetHeaderCellByColumnName(string columnName)
        {
            return header.FindElement(By.CssSelector("th[id*= '_" + columnName + "']"));
        }

        public string GetColumnHeaderValue(string actualColumnName)
        {
            var header = GetHeaderCellByColumnName(actualColumnName);
            var headerLabel = header.FindElement(By.ClassName("ui-th-div"));
            return headerLabel.Text;
        }

        public int GetColumnHeaderWidth(string columnName)
        {
            var header = GetHeaderCellByColumnName(columnName);
            var width = header.Size.Width;

            return width;
        }

        /// <summary>
        /// Each checkbox's current state is checked before it is clicked, and a mismatch throws at
        /// once; rows earlier in rowIds that were already toggled stay toggled.
        /// </summary>
        private void SelectOrDeselectMultipleRows(bool selectRows, params int[] rowIds)
        {
            foreach (var rowId in rowIds)
            {
                var cb = GetRowById(rowId).FindElement(By.ClassName(MULTI_SELECT_CB_CLASS));
                if (selectRows)
                {
                    if (cb.Selected)
                        throw new Exception("Unable to select row, given row is already selected");
                }
                else
                {
                    if (!cb.Selected)
                        throw new Exception("Unable to deselect row, given row is already deselected");
                }
                cb.Click();
            }
        }

        /// <summary>
        /// Any exception from the lookup is turned into null, so HasRow reads a failed search as an
        /// absent row.
        /// </summary>
        private IWebElement GetRowByText(string textOnRow)
        {
            IWebElement row;
            try
            {
                row = WebTestsHelper.GetWaitableDriver(_driver).GetElementByCssSelector(data, "tr:contains('" + textOnRow + "')", false);
            }
            catch
            {
                row = null;
            }
            return row;
        }
        #endregion

        #region Multiple Select
        /// <summary>
        ///  Note: This method only work in Multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        /// </summary>
        public void SelectMultipleRows(params int[] rowIds)
        {
            if (dataGridMode != DataGridMode.MultipleSelect)
                throw new Exception(string.Format("SelectMultipleRows method can not be performed for {0} mode", dataGridMode));

            // rowIds are 1-based positions resolved through GetRowById, not DOM ids.
            SelectOrDeselectMultipleRows(true, rowIds);
        }

        ///  Note: This method only work in Multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        public void DeselectMultipleRows(params int[] rowIds)
        {
            if (dataGridMode != DataGridMode.MultipleSelect)
                throw new Exception(string.Format("DeselectMultipleRows method can not be performed for {0} mode", dataGridMode));

            SelectOrDeselectMultipleRows(false, rowIds);
        }
        ///  Note: This method only work in Multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        public void DeselectAllRows()
        {
            if (dataGridMode != DataGridMode.MultipleSelect)
                throw new Exception(string.Format("DeselectAllRows method can not be performed for {0} mode", dataGridMode));

            // The header checkbox toggles all rows, so it must be checked now for a deselect-all
            // to make sense; otherwise this throws without clicking.
            var cb = header.FindElement(By.ClassName(MULTI_SELECT_CB_CLASS));
            if (!cb.Selected)
                throw new Exception("Unable to deselect all rows");
            cb.Click();
        }
        ///  Note: This method only work in Multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        public void SelectAllRows()
        {
            if (dataGridMode != DataGridMode.MultipleSelect)
                throw new Exception(string.Format("SelectAllRows method can not be performed for {0} mode", dataGridMode));

            // Mirror of DeselectAllRows: the header checkbox must be unchecked, or this throws
            // without clicking.
            var cb = header.FindElement(By.ClassName(MULTI_SELECT_CB_CLASS));
            if (cb.Selected)
                throw new Exception("Unable to select all rows");
            cb.Click();
        }

        /// <summary>
        /// No mode check is made here. Each row gets its own action chain that presses Shift,
        /// clicks the row's checkbox and releases Shift, so Shift is never left held between rows.
        /// </summary>
        public void SelectRowsUsingShiftKey(params int[] rowIds)
        {
            var actions = new Actions(_driver);

            foreach (var rowId in rowIds)
            {
                var row = GetRowById(rowId).FindElement(By.ClassName(MULTI_SELECT_CB_CLASS));
                actions.KeyDown(Keys.Shift).Click(row).KeyUp(Keys.Shift).Build().Perform();
            }
        }

        /// <summary>
        /// Compares highlighted row ids with the ids of the requested positions in order, using
        /// SequenceEqual, so the count must match and rowIndexes must be given in the grid's DOM
        /// order. With rows 1 and 3 selected, (1, 3) gives true and (3, 1) gives false.
        /// </summary>
        public bool HasMultipleRowsSelected(params int[] rowIndexes)
        {
            if (dataGridMode != DataGridMode.MultipleSelect)
                throw new Exception(string.Format("HasMultipleRowsSelected method can not be performed for {0} mode", dataGridMode));

            var hasRowsSelected = false;
            var expectedSelectedRowIds = new List<string>();

            foreach (var rowIndex in rowIndexes)
            {
                if (dataRowsId.Count() == 0)
                    dataRowsId = GetDataRowsId();

                // A position with no row makes GetRowById return null, and this call then throws.
                expectedSelectedRowIds.Add(GetRowById(rowIndex).GetAttribute("id") ?? string.Empty);
            }

            var selectedRowIds = new List<string>();
            var selectedRows = GetSelectedRows();

            if (selectedRows != null)
            {
                // When the number of highlighted rows differs from the number requested, the
                // result stays false without comparing ids.
                if (selectedRows.Length == rowIndexes.Length)
                {
                    foreach (var row in selectedRows)
                    {
                        selectedRowIds.Add(row.GetAttribute("id"));
                    }

                    hasRowsSelected = selectedRowIds.SequenceEqual(expectedSelectedRowIds);
                }
            }


            return hasRowsSelected;
        }

        #endregion

        #region Inline Edit Mode
        /// <summary>
        ///  Note: This method only work in Inline Edit mode, To to set inline edit mode please call "SetDataGridMode" method
        /// </summary>
        public void EditCellOnInlineEditDataGrid(int rowId, string columnName, int index = 0)
        {
            var cell = GetCellsByColumnName(rowId, columnName)[index];
            EditCellOnSingleClickOnInlineEditDataGrid(rowId, columnName, index);
            if (!editOnClick && cell.GetAttribute("class").Contains("gridCellColumnStyle"))
                cell.Click();
        }

        /// <summary>
        /// The cell is fetched again here rather than reused from the caller, and the click waits
        /// up to 5 seconds for the cell to be displayed.
        /// </summary>
        public void EditCellOnSingleClickOnInlineEditDataGrid(int rowId, string columnName, int index = 0)
        {
            IWebElement editableCell = GetCellsByColumnName(rowId, columnName)[index];

            if (editableCell == null)
                throw new Exception(string.Format("Inline Edit Mode:- cell not found on data grid with rowId {0} and columnName {1}", rowId, columnName));

            WaitUntil(() => editableCell.Displayed, TimeSpan.FromSeconds(5));
            editableCell.Click();
        }

        /// <summary>
        ///  Note: This method only work in Inline Edit mode, To to set inline edit mode please call "SetDataGridMode" method
        /// </summary>
        public void SendKeyOnEditableCellOfInlineEditDataGrid(string key, int rowId, string columnName, int index = 0)
        {
            IWebElement editableCell = GetCellsByColumnName(rowId, columnName)[index];
            // Types into the first input inside the cell without clearing it, so the keys are
            // added to whatever text the input already holds.
            editableCell.FindElementSafe(By.TagName("input")).SendKeys(key);
        }

        /// <summary>
        /// Picks the editor by type: bool and bool? use the first input in the cell, DateTime uses
        /// the datepicker input, and every other type, DateTime? included, uses the text input. In
        /// the condition, &amp;&amp; binds tighter than ||, so it reads bool OR (nullable AND
        /// underlying bool).
        /// </summary>
        private IWebElement GetEditableForInlineEditDataGrid(int rowId, string columnName, Type type, int index = 0)
        {
            IWebElement editableCell = GetCellsByColumnName(rowId, columnName)[index];

            IWebElement inputElement;
            if (type == typeof(bool) || type.IsNullable() && Nullable.GetUnderlyingType(type) == typeof(bool))
            {
                inputElement = editableCell.FindElement(By.TagName("input"));
            }
            else if (type == typeof(DateTime))
            {
                inputElement = FindElementByCss(editableCell, "input.datepicker-input");
            }
            else
            {
                inputElement = FindElementByCss(editableCell, "input[type='text']");
            }
            return inputElement;
        }

        /// <summary>
        ///  Note: This method only work in Inline Edit mode, To to set inline edit mode please call "SetDataGridMode" method
        /// </summary>
        /// <param name="type">
        /// Values Used :
        /// typeof(bool) - Dropdown, typeof(bool) and nullalbe,               
        /// typeof(string) and DateTime
        /// </param>
        public void EditCellAndSetValueOnInlineEditGridMode(int rowId, string columnName, Type type, object value, int index = 0)
        {

            // The mode check, the click into the cell and the editor lookup all happen in this
            // call, before any value is set.
            IWebElement inputElement = EditCellAndGetEditableForInlineEditorDataGrid(rowId, columnName, type, index);

            // A nullable checkbox has three states: null (indeterminate), false and true. One
            // click is made unless the value already matches. A second click is added beforehand when moving from null to
            // false, from true to null, or from false to true. The rule assumes those targets need
            // two clicks and the other transitions need one.
            if (type.IsNullable() && Nullable.GetUnderlyingType(type) == typeof(bool))
            {
                // Trace for actual true and expected false: the first test is false (no
                // pre-click), and the second sees true != false, so exactly one click is made.
                // From null to false both tests pass, giving two clicks.
                bool? expectedValue = null;
                bool? actualValue = null;
                if (value != null)
                    expectedValue = (bool)value;

                // GetCheckBoxValue returns bool?, boxed as object, so an indeterminate box stays
                // null and leaves actualValue null.
                object selectedValue = GetCheckBoxValue(inputElement);
                if (selectedValue != null)
                {
                    actualValue = (bool)selectedValue;
                }

                if ((!actualValue.HasValue && expectedValue == false) || (actualValue == true && !expectedValue.HasValue)
                    || (actualValue == false && expectedValue == true))
                {
                    inputElement.Click();
                }
                if (actualValue != expectedValue)
                    inputElement.Click();

            }
            else if (type == typeof(bool))
            {
                // A plain bool cell is toggled with one click and value is not read, so the result
                // depends on the checkbox's state before the call.
                inputElement.Click();
            }
            else if (type == typeof(DateTime))
            {
                // Unboxing the value to DateTime throws when value is null or is not a DateTime.
                var componntAsDateTime = (DateTime)value;
                // Searched from the driver root, so the first grid-datepicker element on the page
                // is used, not one limited to this cell.
                var datePickerIcon = _driver.FindElement(By.ClassName("grid-datepicker"));
                var dateControl = new DateControl(basePage, inputElement, datePickerIcon);
                dateControl.calendarClassSelector = "datetime-picker-container";
                // The date is picked first, then the calendar is reopened so TimeControl can set
                // hour and minute from the same DateTime; seconds are not set.
                dateControl.OpenCalendarAndSelectDate(componntAsDateTime, true, false);
                var calendaricon = dateControl.OpenAndFetchCalendar();
                var timeControl = new TimeControl(_driver, calendaricon);
                timeControl.Hour = componntAsDateTime.Hour;
                timeControl.Minute = componntAsDateTime.Minute;
                dateControl.CloseCalendar();
            }
            else
            {
                // Clears before typing so the new text replaces the old, then waits up to 5
                // seconds for the input's value attribute to equal value.ToString().
                inputElement.Clear();
                inputElement.SendKeys(value.ToString());
                WaitUntil(() => inputElement.GetAttribute("value") == value.ToString(), TimeSpan.FromSeconds(5));
            }
            // Every branch ends here: the editor is focused and Tab is sent, which moves focus out
            // of the cell.
            inputElement.Focus();
            inputElement.SendKeys(Keys.Tab);
        }

        /// <summary>
        ///  Note: This method only work in Inline Edit mode, To to set inline edit mode please call "SetDataGridMode" method
        /// </summary>
        private IWebElement EditCellAndGetEditableForInlineEditorDataGrid(int rowId, string columnName, Type type, int index)
        {
            // The guard sits in this shared helper, so both
            // EditCellAndSetValueOnInlineEditGridMode and EditCellAndClearValue throw before
            // touching the grid when the mode is not InlineEdit.
            if (dataGridMode != DataGridMode.InlineEdit)
                throw new Exception(string.Format(" Inline edit can not be performed performed for {0} mode", dataGridMode));

            EditCellOnInlineEditDataGrid(rowId, columnName, index);
            return GetEditableForInlineEditDataGrid(rowId, columnName, type, index);
        }

        /// <summary>
        ///  Note: This method only work in Inline Edit mode, To to set inline edit mode please call "SetDataGridMode" method
        /// </summary>
        public void EditCellAndClearValue(int rowId, string columnName, Type type, int index = 0)
        {
            IWebElement inputElement = EditCellAndGetEditableForInlineEditorDataGrid(rowId, columnName, type, index);

            // Clear empties the editor; then, as in EditCellAndSetValueOnInlineEditGridMode, focus
            // and Tab move out of the cell.
            inputElement.Clear();
            inputElement.Focus();
            inputElement.SendKeys(Keys.Tab);
        }

        private bool? GetCheckBoxValue(IWebElement cbElement)
        {
            // The indeterminate flag is read through the page's $ function, because Selected only
            // reports checked or unchecked. The result is cast straight to bool, so the script
            // must return a boolean.
            var indeterminateValue = _driver.ExecuteScript("return $(arguments[0]).prop('indeterminate')", cbElement);

            if ((bool)indeterminateValue)
            {
                return null;
            }
            else return cbElement.Selected;
        }
        /// <summary>
        ///  Note: This method only work in Inline Edit mode, To to set inline edit mode please call "SetDataGridMode" method
        /// </summary>
        public bool HasValidationAppliedOnCell(int rowId, string columnName, int order, TimeSpan timeOut)
        {
            // The cell is fetched once, outside the wait; only the search for a vi-bl-error child
            // repeats, and the value from the last poll is returned.
            if (dataGridMode != DataGridMode.InlineEdit)
                throw new Exception(string.Format("HasValidationAppliedOnCell method can not be performed for {0} mode", dataGridMode));

            var cell = GetCellsByColumnName(rowId, columnName)[order];
            var hasValidationAppliedOnCell = false;
            WaitUntil(() =>
            {
                var error = cell.FindElementSafe(By.ClassName("vi-bl-error"));
                return hasValidationAppliedOnCell = error != null;
            }
            , timeOut);
            return hasValidationAppliedOnCell;
        }
        #endregion

        #region Select multiple cell by pressing shift and click
        public void SelectDataGridCell(int rowId, string columnName)
        {
            // Unlike GetCellsByColumnName, this takes the first td whose aria-describedby contains
            // the column name.
            var cell = GetDataGridCell(rowId, columnName);
            if (cell == null)
                throw new Exception(string.Format("Fail: Datagrid cell (rowId = {0} and columnName = {1}) does not found.", rowId, columnName));

            cell.Click();
        }
        #endregion
        #region both Inline Editor or Multiple Select
        /// <summary>
        /// Note: This method work in Inline Edit or Multiple Select mode, To to set defferent data grid mode please call "SetDataGridMode" method
        /// </summary>
        public bool IsCellEditable(int rowId, string columnName, int index = 0, TimeSpan? timeout = null)
        {
            var IsCellEditable = true;
            timeout = timeout ?? TimeSpan.FromSeconds(5);

            WaitUntil(() =>
            {
                var cell = GetCellsByColumnName(rowId, columnName)[index];
                var editor = cell.FindElementSafe(By.TagName("input"));
                return IsCellEditable = cell != null && cell.GetAttribute("class").Contains("edit-cell") && editor != null;
            }, timeout);

            return IsCellEditable;
        }

        public bool IsCellEditableAfterTab(int rowId, string columnName)
        {
            // Tab is sent to the driver, which acts on the focused element, and the editability of
            // the given cell is checked only after that key press.
            WebTestsHelper.PressKey(_driver, Keys.Tab);
            return IsCellEditable(rowId, columnName);
        }


        public bool IsDateTimePickerIconDisplayedOnEditableCell(int rowId, string columnName, int index = 0, int timeout = 5)
        {
            // Non-editability is an error here, not a false result; the picker check runs only on
            // a cell already known to be editable.
            if (!IsCellEditable(rowId, columnName, index, TimeSpan.FromSeconds(timeout)))
                throw new Exception(string.Format("{0} on row id {1} is not editable.", columnName, rowId));

            var cell = GetCellsByColumnName(rowId, columnName)[index];

            return cell.FindElementSafe(By.ClassName("datetime-picker-holder")) != null;
        }

        /// <summary>
        /// Note: This method work in Inline Edit or Multiple Select mode, To to set defferent data grid mode please call "SetDataGridMode" method
        /// </summary>
        public void SelectRow(int rowId)
        {
            // Clicks the whole row element, not its checkbox, so no mode is checked.
            GetRowById(rowId).Click();
        }


        public void SelectRow(string textOnRow)
        {
            // The row is found once, outside the stale-safe block; only the click runs inside it.
            var dataGridRow = GetRowByText(textOnRow);
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, delegate
            {
                dataGridRow.Click();
            });
        }


        public bool HasRow(string text)
        {
            return GetRowByText(text) != null;
        }

        public void DoubleClickOnRow(int rowId)
        {
            Actions actions = new Actions(_driver);

            // The row is resolved by 1-based position and then double-clicked in one action chain.
            actions.DoubleClick(GetRowById(rowId)).Build().Perform();
        }

        /// <summary>
        ///   Note: This method work in Inline Edit or Multiple Select mode, To to set defferent data grid mode please call "SetDataGridMode" method
        /// </summary>
        public int GetSelectedRowsCount()
        {
            // Counts highlighted rows in the body div, so zero means nothing is selected.
            IWebElement[] selectedRows = GetSelectedRows();
            return selectedRows.Length;
        }

        public bool MatchSelectedRowsCountWithWait(int expecetdRowCount, TimeSpan? timeOut = null)
        {
            // timeOut may be null and is handed to WaitUntil as is. The count is read again after
            // the wait, so the return value shows the state once the wait ends, whatever WaitUntil
            // did.
            WaitUntil(() => GetSelectedRowsCount() == expecetdRowCount, timeOut);
            return GetSelectedRowsCount() == expecetdRowCount;
        }
        /// <summary>
        ///   Note: This method work in Inline Edit or Multiple Select mode, To to set defferent data grid mode please call "SetDataGridMode" method
        /// </summary>
        public int TotalRowCount()
        {
            IWebElement[] allRows = GetAllRows();
            return allRows.Length;
        }

        public bool TotalRowCountWithWait(int expecetdRowCount, TimeSpan timeOut)
        {
            // Same pattern as MatchSelectedRowsCountWithWait: wait, then count the tr.jqgrow rows
            // once more for the result.
            WaitUntil(() => TotalRowCount() == expecetdRowCount, timeOut);
            return TotalRowCount() == expecetdRowCount;
        }
        /// <summary>
        ///  Note: This method work in Inline Edit or Multiple Select mode, To to set defferent data grid mode please call "SetDataGridMode" method
        /// </summary>
        public bool IsCellValueMatched(int rowId, string columnName, params string[] values)
        {
            // Compares the text of every matching cell in the row with values, in order and with
            // equal counts. If a row's cells for "Name" read "A","B", then ("A","B") matches,
            // while ("B","A") or ("A") does not.
            bool isCellValueMatched = false;

            DoSafeFromStaling(delegate
            {
                var cells = GetCellsByColumnName(rowId, columnName);
                var cellValues = cells.Select(s => s.Text);

                isCellValueMatched = cellValues.SequenceEqual(values);
            });

            return isCellValueMatched;
        }

        public bool IsCellValueMatchedWithWait(int rowId, string columnName, params string[] values)
        {
            bool isCellValueMatched = false;
            // Polls IsCellValueMatched for a fixed 10 seconds and returns the last poll's result.
            WaitUntil(() =>
            {
                isCellValueMatched = IsCellValueMatched(rowId, columnName, values);
                return isCellValueMatched;
            }, TimeSpan.FromSeconds(10));
            return isCellValueMatched;
        }
        #endregion

        #region Read Mode
        /// <summary>
        /// True only when exactly one row is highlighted and it is the requested one. With rows 2
        /// and 5 highlighted, HasRowSelected(2) is false.
        /// </summary>
        public bool HasRowSelected(int rowIndex)
        {
            var hasRowSelected = false;
            var selectedRows = GetSelectedRows();
            var expectedRowId = GetRowById(rowIndex).GetAttribute("id");

            if (selectedRows != null)
            {
                if (selectedRows.Length == 1)
                {
                    if (selectedRows[0].GetAttribute("id") == expectedRowId)
                        hasRowSelected = true;
                }
            }

            return hasRowSelected;
        }

        public bool HasRowSelectedWithWait(int rowIndex)
        {
            var result = false;
            // Polls for a fixed 10 seconds and returns the last poll's result.
            WaitUntil(() =>
            {
                result = HasRowSelected(rowIndex);
                return result;
            }, TimeSpan.FromSeconds(10));
            return result;
        }

        /// <returns> string value of all cell values of data grid for passed column name </returns>
        public string[] GetCellValuesFromAllrowsByColumnName(string columnName)
        {
            List<string> values = new List<string>();

            IWebElement[] allRows = GetAllColumnCellsByColumnName(columnName);
            foreach (var cell in allRows)
            {
                // Each cell's text is read in its own stale-safe block, so the cell list itself is
                // found only once.
                DoSafeFromStaling(delegate
                {
                    values.Add(cell.Text);
                });
            }
            return values.ToArray();
        }


        public bool HasCellsValueMatchedByColumnName(string columnName, params string[] expectedCellsValue)
        {

            var cellValuesFromAllRows = GetCellValuesFromAllrowsByColumnName(columnName);
            // SequenceEqual requires the same count and order, so expectedCellsValue must list
            // every row's value from top to bottom.
            bool isValueofColumnMatched = cellValuesFromAllRows.SequenceEqual(expectedCellsValue);
            return isValueofColumnMatched;
        }

        public bool HasCellsValueMatchedByColumnNameWithWait(string columnName, string[] expectedCellsValue, int timeout = 10)
        {
            var result = false;
            WaitUntil(() =>
            {
                var cellValuesFromAllRows = GetCellValuesFromAllrowsByColumnName(columnName);
                return result = cellValuesFromAllRows.SequenceEqual(expectedCellsValue);
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        #endregion

        #region In Review Mode

        public void AssertColumnValues(string columnName, string[] expectedValues, string failMessage, int timeout = 10)
        {
            string[] actualValue = null;
            var result = false;
            // Polls until the column equals expectedValues or the timeout ends, then asserts on
            // the last result. The failure message shows both arrays as comma-joined text.
            WaitUntil(() =>
            {
                actualValue = GetCellValuesFromAllrowsByColumnName(columnName);
                return result = actualValue.SequenceEqual(expectedValues);
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected: " + String.Join(",", expectedValues) + ", but getting: " + String.Join(",", actualValue));
        }

        /// <summary>
        /// Only displayed header labels count, so hidden columns are not part of what
        /// AssertColumnNames compares.
        /// </summary>
        private IWebElement[] AllColumns => header.FindElementsSafe(By.ClassName("ui-th-div")).Where(i => i.Displayed).ToArray();
        public void AssertColumnNames(string[] expectedColumns, string failMessage, int timeout = 10)
        {
            string[] actuaColumns = null;
            var result = false;
            WaitUntil(() =>
            {                               
                // Header label texts are read fresh each poll and compared in left-to-right DOM
                // order.
                actuaColumns = AllColumns.Select(i => i.Text).ToArray();
                return result = actuaColumns.SequenceEqual(expectedColumns);
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected: " + String.Join(",", expectedColumns) + ", but getting: " + String.Join(",", actuaColumns));
        }

        /// <summary>
        ///  Note: This method  work in read mode or multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        /// </summary>
        public void RightClickOnRowToOpenedRowActions(int rowId)
        {
            var row = GetRowById(rowId);
            Actions actions = new Actions(_driver);
            // Opens the row's context menu with a right click; no mode is checked.
            actions.ContextClick(row).Build().Perform();
        }

        private IWebElement SelectedRow()
        {
            // Searches the whole layout element for the first ui-state-highlight element, not just
            // the body rows.
            return ControlLayoutElement.FindElementSafe(By.ClassName("ui-state-highlight"));
        }

        /// <summary>
        ///  Note: This method  work in read mode or multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        /// </summary>
        public bool IsRowLinkPresentInGivenColumn(int rowId, string columnName, int order)
        {
            IWebElement rowLink = null;
            try
            {
                // FindElement throws when the cell has no DatagridShowRowLink, and an index past
                // the matching cells also throws; both are caught, giving false.
                rowLink = GetCellsByColumnName(rowId, columnName)[order].FindElement(By.ClassName("DatagridShowRowLink"));
            }
            catch (Exception) { }

            return rowLink != null;
        }

        /// <summary>
        ///  Note: This method  work in read mode or multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        /// </summary>
        public bool ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(int rowId, string columnName, int order, string url)
        {
            bool isURLMatched = false;
            // Here a missing link or cell makes FindElement or the indexer throw, and that
            // exception reaches the caller.
            var rowLink = GetCellsByColumnName(rowId, columnName)[order].FindElement(By.ClassName("DatagridShowRowLink"));
            if (rowLink != null)
            {
                rowLink.Click();
                // The URL is checked after SwitchToNextWindow and before Close and SwitchBack, so
                // it is read from the window that the link click opened.
                var newWindowPage = SwitchToNextWindow();
                isURLMatched = IsURLContains(url);
                Close();
                SwitchBack();
            }

            return isURLMatched;
        }

        /// <summary>
        ///  Note: This method  work in read mode or multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        /// </summary>
        private IWebElement GetDataGridCell(int rowId, string columnName)
        {
            // Takes the first td whose aria-describedby contains the column name; when several
            // columns match, the leftmost one wins.
            return GetRowById(rowId).FindElement(By.CssSelector("td[aria-describedby*='" + columnName + "']"));
        }


        /// <summary>
        ///  Note: This method  work in read mode or multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        /// </summary>
        private IWebElement GetHeaderLabel(string columnName)
        {
            // Looks inside the header cell for a descendant whose id also contains "_" plus the
            // column name.
            return GetHeaderCellByColumnName(columnName).FindElement(By.CssSelector("[id*= '_" + columnName + "']"));
        }

        /// <summary>
        ///  Note: This method  work in read mode or multi select mode, To to set multi-select mode please call "SetDataGridMode" method
        /// </summary>
        private IWebElement GetCellLabel(string columnName, int rowId)
        {
            // This selector needs "_" before the column name, unlike GetCellsByColumnName, so
            // "Name" does not match a cell described by a "...FirstName" column.
            return GetRowById(rowId).FindElement(By.CssSelector("[aria-describedby*= '_" + columnName + "']"));
        }

        public bool IsHeaderCheckBoxIsChecked()
        {
            return header.FindElementSafe(By.ClassName(MULTI_SELECT_CB_CLASS)).Selected;
        }

        public void ExecuteClickOnElementInCell(string elementSelector, int rowId, string columnName, int index)
        {
            var cell = GetCellsByColumnName(rowId, columnName)[index];
            var element = cell.FindElement(By.CssSelector(elementSelector));

            // FindElement has already thrown when nothing matches, so this assertion only adds a
            // message for a null result.
            FrameworkUnitTestAssertion.AssertNotNull(element, "Fail: Element for selector '" + elementSelector + "' not found inside cell");
            element.Click();
        }

        public void AssertCellValue(string value, int rowId, string columnName, int index)
        {
            var cell = GetCellsByColumnName(rowId, columnName)[index];
            // Compares trimmed text without regard to case, so an expected "open" passes against a
            // cell reading " Open ".
            FrameworkUnitTestAssertion.Assert(cell.Text.Trim().Equals(value, StringComparison.OrdinalIgnoreCase), "Fail: Cell data not matched, Expected: '" + value + "', Actual: '" + cell.Text.Trim() + "'.");
        }

        #endregion


        #region Grouping And Sorting

        private IWebElement GetGroupingIcon(string columnName)
        {
            // Returns null when the header cell has no span#grouping, which IsGroupingEnable reads
            // as grouping being off.
            return GetHeaderCellByColumnName(columnName).FindElementSafe(By.CssSelector("span#grouping"));
        }

        public void AddGroupingOnColumn(string columnName)
        {
            Actions actions = new Actions(_driver);
            // The pointer moves onto the header cell and the icon is clicked in the same action
            // chain.
            actions.MoveToElement(GetHeaderCellByColumnName(columnName)).Click(GetGroupingIcon(columnName)).Perform();
        }

        public bool IsGroupingEnable(string columnName)
        {
            return GetGroupingIcon(columnName) != null;
        }

        public bool IsGroupedIconVisibleWithWait(string columnName, TimeSpan timeOut)
        {
            // The icon is found once before the wait, and the wait re-reads only its Displayed
            // state and the grid-ui-on-grouping class; the state is checked again for the return
            // value.
            var groupingElement = GetGroupingIcon(columnName);
            WaitUntil(() => groupingElement.Displayed && groupingElement.HasClass("grid-ui-on-grouping"), timeOut);
            return groupingElement.Displayed && groupingElement.HasClass("grid-ui-on-grouping");
        }

        public int NumberOfVisibleGroupHeaders
        {
            get
            {
                // Only displayed group headers are counted, so groups inside collapsed parents are
                // not included.
                return ControlLayoutElement.FindElements(By.ClassName("group-header-container")).Where(i => i.Displayed).Count();
            }
        }

        public string[] GetGroupingRowsTextByLevel(int level)
        {
            // Level 2 builds tr[id*=_2_].jqgroup, so any grouping row whose id contains "_2_" is
            // included.
            var rows = ControlLayoutElement.FindElementsSafe(By.CssSelector(string.Format("tr[id*=_{0}_].jqgroup", level)));
            List<string> names = new List<string>();

            foreach (var row in rows)
            {
                // Line breaks inside a group row's text are removed, so a row that renders on two
                // lines gives one joined string.
                names.Add(row.Text.Trim().Replace(Environment.NewLine, string.Empty));
            }

            return names.ToArray();
        }

        public bool HasGroupingRowsPresentByLevelByWait(int level, string[] expectedNames, TimeSpan? timeout)
        {
            // Waits for the texts at that level to equal expectedNames in order, then compares
            // again for the result.
            WaitUntil(() => GetGroupingRowsTextByLevel(level).SequenceEqual(expectedNames), timeout);

            return GetGroupingRowsTextByLevel(level).SequenceEqual(expectedNames);
        }

        public bool IsRowVisible(int rowId, bool isExpanded)
        {
            // Passing true expects the row to be shown and false expects it hidden; the row is
            // resolved again on every poll.
            WaitUntil(() => isExpanded == GetRowById(rowId).Displayed, TimeSpan.FromSeconds(5));
            return isExpanded == GetRowById(rowId).Displayed;
        }

        private IWebElement GetGroupingRowById(int gropuingRowid, int gropuingRowLevel = 0)
        {
            // Level 0 and id 3 give tr[id*=_0_3].jqgroup. Being a substring match, it also accepts
            // an id containing "_0_31", and the first match in DOM order is used.
            var groupingRow = data.FindElementSafe(By.CssSelector(string.Format("tr[id*=_{0}_{1}].jqgroup", gropuingRowLevel, gropuingRowid)));

            if (groupingRow == null)
                throw new Exception(string.Format("Grouping Row With Id:{0} not found", gropuingRowid));
            return groupingRow;
        }

        public void ClickOnGropingRow(int gropuingRowid, int gropuingRowLevel = 0)
        {
            GetGroupingRowById(gropuingRowid, gropuingRowLevel).Click();
        }


        /// <summary>
        /// Returns whether the minus icon's presence agrees with hasExpandedIcon: a minus icon with
        /// true, or no minus icon with false, both give true.
        /// </summary>
        public bool HasExpandedIconOnGroupingRow(int gropuingRowid, bool hasExpandedIcon, int gropuingRowLevel = 0)
        {
            IWebElement icon = null;
            DoSafeFromStaling(delegate
            {
                // Throwing inside the delegate means a missing icon can never reach the HasClass
                // call below.
                icon = GetGroupingRowById(gropuingRowid, gropuingRowLevel).FindElementSafe(By.ClassName("ui-icon"));

                if (icon == null)
                    throw new Exception(string.Format("Expand/Collapse icon on grouping Row With Id:{0} not found", gropuingRowid));
            });

            return hasExpandedIcon == icon.HasClass("ui-icon-circlesmall-minus");
        }

        private IWebElement GetSortingIcon(string columnName)
        {
            return GetHeaderCellByColumnName(columnName).FindElementSafe(By.CssSelector("span#sorting"));
        }

        public bool IsSortingEnable(string columnName)
        {
            // Returns true when no span#sorting is found, the reverse of IsGroupingEnable's test.
            return GetSortingIcon(columnName) == null;
        }

        public void AddSortingOnColumn(string columnName)
        {
            // The table's comma-separated sortingfields attribute is read before the click, so the
            // decision below reflects the sorts in place before this column was clicked; an absent
            // attribute gives an empty array.
            var sortingFields = data.FindElement(By.ClassName("ui-jqgrid-btable")).GetAttribute("sortingfields")?.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
            Actions actions = new Actions(_driver);
            actions.MoveToElement(GetHeaderCellByColumnName(columnName)).Click(GetSortingIcon(columnName)).Build().Perform();
            // A sub-sort is added only when at least one sort exists and no field contains the
            // column name. With fields "Name,Date", "Status" adds a sub-sort; "Name" matches by
            // substring, and so would "FirstName".
            if (sortingFields.Length >= 1 && sortingFields.Where(t => t.Contains(columnName)).Count() == 0)
                AddSubSortOnColumn();
        }


        public SortingOrder GetSortingOrder(string columnName)
        {
            var sortingIcon = GetSortingIcon(columnName);
            // The result follows the icon's class: ui-icon-asc gives Ascending, ui-icon-desc gives
            // Descending, and any other class gives None.
            if (sortingIcon.HasClass("ui-icon-asc"))
                return SortingOrder.Ascending;
            else if (sortingIcon.HasClass("ui-icon-desc"))
                return SortingOrder.Descending;
            else
                return SortingOrder.None;
        }

        public void AddSubSortOnColumn()
        {
            // When the menu container is not displayed, nothing happens and no error is raised.
            var subSortOptionDialog = FindElementByCss(".menu-container", true, 1);
            if (subSortOptionDialog.Displayed)
            {
                IWebElement button = null;
                DoSafeFromStaling(delegate
                {
                    // The first li of the menu is taken as the sub-sort action, so the action's
                    // position in the menu matters, not its text.
                    button = subSortOptionDialog.FindElements(By.TagName("li")).FirstOrDefault();
                });
                
                if (button == null)
                    throw new Exception("'Add this as sub sort' action not found.");

                button.Click();
            }
        }

        public bool IsSortingIconGetVisibleWithWait(string columnName, TimeSpan timeOut)
        {
            // The icon is found once; the wait only re-reads its Displayed state, which is checked
            // again for the result.
            var sortingElement = GetSortingIcon(columnName);
            WaitUntil(() => sortingElement.Displayed, timeOut);
            return sortingElement.Displayed;
        }


        public bool IsSortingRemovedWithWait(string columnName, TimeSpan timeOut)
        {
            var sortingElement = GetSortingIcon(columnName);
            // Sorting counts as removed when the icon has the ui-icon-sort-none class; the class
            // is checked again after the wait for the result.
            WaitUntil(() => sortingElement.HasClass("ui-icon-sort-none"), timeOut);
            return sortingElement.HasClass("ui-icon-sort-none");
        }
        #endregion

        #region Preview Panel

        public bool IsPreviewPanelOpenedWithWait(TimeSpan timeOut)
        {
            IWebElement previewPanel = null;
            bool result = false;
            // The whole wait runs inside the stale-safe block, and the panel is looked up again on
            // each poll, so it must be found and displayed for the result to be true.
            DoSafeFromStaling(delegate
            {
                WaitUntil(() =>
                {
                    previewPanel = ControlLayoutElement.FindElementSafe(By.ClassName("reportDescriptionPreview"));
                    return result = previewPanel != null && previewPanel.Displayed;
                }, timeOut);
            });
            return result;
        }

        private IWebElement GetPreviewPanel()
        {
            // Reads the reportDescriptionPreviewSub element, which AssertPreviewPanelData takes
            // its text from, not the outer reportDescriptionPreview.
            return ControlLayoutElement.FindElementSafe(By.ClassName("reportDescriptionPreviewSub"));
        }

        public void AssertPreviewPanelData(string expectedData, string previewPanelType)
        {
            // This is a substring test, so expectedData only has to appear somewhere in the panel
            // text. The panel text is read again to build the failure message.
            int index = GetPreviewPanel().Text.IndexOf(expectedData);
            if (index < 0)
                throw new Exception("Fail: Data inside " + previewPanelType + " preview panel of selected row is not matching. expected data is -'" + expectedData + "', but getting '" + GetPreviewPanel().Text + "'");
        }

        public bool ShowActionsInPreviewPanel()
        {
            var showActions = ControlLayoutElement.FindElement(By.ClassName("DataGridPreviewActions"));

            // FindElement throws when the actions element is absent, so false means it exists but
            // is hidden.
            return showActions.Displayed;
        }

        public bool PreviewPanelPositionMatched(Preview mode)
        {
            // The outer panel is found with FindElement before the switch, so this throws when it
            // is absent, even for the Inline case.
            IWebElement previewPanel = ControlLayoutElement.FindElement(By.ClassName("reportDescriptionPreview"));
            bool isPositionMatched = false;
            switch (mode)
            {
                case Preview.None:
                    // For the attribute-based modes, the panel's displayviewtype must equal the
                    // enum member's name.
                    isPositionMatched = previewPanel.GetAttribute("displayviewtype") == Preview.None.ToString();
                    break;
                case Preview.Outside:
                    isPositionMatched = previewPanel.GetAttribute("displayviewtype") == Preview.Outside.ToString();
                    break;
                case Preview.RightSide:
                    isPositionMatched = previewPanel.GetAttribute("displayviewtype") == Preview.RightSide.ToString();
                    break;
                case Preview.Inline:
                    // Inline mode is checked structurally instead: the row right after the
                    // selected row must contain both an inlinePreviewMode element and the preview
                    // panel.
                    var locatedRow = SelectedRow().FindElementSafe(By.XPath("following-sibling::tr"));
                    var inlinePanel = locatedRow.FindElementSafe(By.ClassName("inlinePreviewMode"));
                    isPositionMatched = inlinePanel != null && locatedRow.FindElementSafe(By.ClassName("reportDescriptionPreview")) != null;
                    break;
                case Preview.Tooltip:
                    isPositionMatched = previewPanel.GetAttribute("displayviewtype") == Preview.Tooltip.ToString();
                    break;
            }
            // A Preview value that no case handles leaves the result false.
            return isPositionMatched;
        }

        #endregion

        #region Assert Css

        /// <summary>
        /// Keys are formats, so each format can appear only once and gives one string; the output
        /// follows the dictionary's enumeration order.
        /// </summary>
        public string[] GetFormattedNumbers(Dictionary<NumberFormat, double> columnValues)
        {
            List<string> formattedNumbers = new List<string>();
            foreach (var entry in columnValues)
            {
                formattedNumbers.Add(GetFormattedNumber(entry.Key, entry.Value));
            }
            return formattedNumbers.ToArray();
        }

        /// <summary>
        /// Examples for 1234.5 in en-US: Currency gives "$1,234.50", FixedPoint gives "1234.50", Number
        /// gives "1,234.50", and General gives "1234.5".
        /// </summary>
        public string GetFormattedNumber(NumberFormat numberFormat, double value)
        {
            switch (numberFormat)
            {

                case NumberFormat.Currency:
                    // While Culture has not been set, CultureInfo is null and each of these calls
                    // formats with the current thread culture.
                    return value.ToString("c", CultureInfo);
                case NumberFormat.FixedPoint:
                    return value.ToString("f", CultureInfo);

                case NumberFormat.General:
                    return value.ToString(CultureInfo);

                case NumberFormat.Number:
                    return value.ToString("n", CultureInfo);

                case NumberFormat.Percent:
                    // "p" multiplies by 100 and the ordinary spaces are removed, so 0.125 in en-US
                    // gives 12.50% whether or not the runtime puts a space before the sign.
                    return value.ToString("p", CultureInfo).Replace(" ", string.Empty);

                default:
                    // Any NumberFormat without its own case formats like General.
                    return value.ToString(CultureInfo);
            }

        }

        public string[] GetFormattedDateTimeValues(Dictionary<DateTimeFormat, DateTime> dateTimeValues, string customFormat = null)
        {
            List<string> formattedValues = new List<string>();
            string expectedDateTimeFormat = string.Empty;

            // Unlike GetFormattedNumber, this needs Culture set first, because the patterns are
            // read from CultureInfo.
            if (CultureInfo == null)
                throw new Exception("Invalid Culture Info");

            foreach (KeyValuePair<DateTimeFormat, DateTime> keyValue in dateTimeValues)
            {
                switch (keyValue.Key)
                {
                    case DateTimeFormat.ShortTime:
                        // Only the pattern string comes from CultureInfo. ToString(format) without
                        // a provider fills in separators and month or day names from the thread's
                        // current culture.
                        expectedDateTimeFormat = CultureInfo.DateTimeFormat.ShortTimePattern;
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.LongTime:
                        expectedDateTimeFormat = CultureInfo.DateTimeFormat.LongTimePattern;
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.Date:
                    // Date and ShortDate share the short date pattern.
                    case DateTimeFormat.ShortDate:
                        expectedDateTimeFormat = CultureInfo.DateTimeFormat.ShortDatePattern;
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.LongDate:
                        expectedDateTimeFormat = CultureInfo.DateTimeFormat.LongDatePattern;
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.ShortDateTime:
                        // The combined formats join the date and time patterns with one space, so
                        // in en-US ShortDateTime becomes the short date pattern, a space, then the
                        // short time pattern.
                        expectedDateTimeFormat = string.Format("{0} {1}", CultureInfo.DateTimeFormat.ShortDatePattern, CultureInfo.DateTimeFormat.ShortTimePattern);
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.LongDateTime:
                        expectedDateTimeFormat = string.Format("{0} {1}", CultureInfo.DateTimeFormat.LongDatePattern, CultureInfo.DateTimeFormat.LongTimePattern);
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.FullDateTime:
                        expectedDateTimeFormat = CultureInfo.DateTimeFormat.FullDateTimePattern;
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.YearMonth:
                        expectedDateTimeFormat = CultureInfo.DateTimeFormat.YearMonthPattern;
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.MonthDay:
                        expectedDateTimeFormat = CultureInfo.DateTimeFormat.MonthDayPattern;
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.Year:
                        // Year, Month and Day use fixed zero-padded patterns that do not depend on
                        // the culture.
                        expectedDateTimeFormat = "yyyy";
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.Month:
                        expectedDateTimeFormat = "MM";
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    case DateTimeFormat.Day:
                        expectedDateTimeFormat = "dd";
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                    default:
                        // Any other key uses customFormat; when it is null, ToString(null) falls
                        // back to the general "G" format.
                        expectedDateTimeFormat = customFormat;
                        formattedValues.Add(keyValue.Value.ToString(expectedDateTimeFormat));
                        break;
                }

            }
            return formattedValues.ToArray();
        }

        public void AssertDataGridContainerStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement.FindElement(By.ClassName("reportViewerData")), css, value, message);
        }

        public void AssertValidationStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message);
        }

        public void AssertDataCellStyle(int rowId, string columnName, string css, string value, string message)
        {
            AssertCssValue(GetDataGridCell(rowId, columnName), css, value, message);
        }

        public void AssertEditedDataCellStyle(int rowId, string columnName, string css, string value, string message)
        {
            // Reads the style of the text input in the cell at index 0 (typeof(string) selects it)
            // without clicking into the cell, so the cell must already be in edit mode.
            AssertCssValue(GetEditableForInlineEditDataGrid(rowId, columnName, typeof(string)), css, value, message);
        }

        public void AssertHeaderCellStyle(string columnName, string css, string value, string message)
        {
            // Uses the same header-cell selector as GetHeaderCellByColumnName, so it targets the
            // same th.
            AssertCssValue(header.FindElement(By.CssSelector("th[id*= '_" + columnName + "']")), css, value, message);

        }

        public void AssertRowStyle(int rowId, string css, string value, string message)
        {
            AssertCssValue(GetRowById(rowId), css, value, message);
        }

        public void AssertPointerColumnStyle(int rowId, string css, string value, string message)
        {
            // Checks the element with class CSVPointerColumn inside the row found by position.
            AssertCssValue(GetRowById(rowId).FindElement(By.ClassName("CSVPointerColumn")), css, value, message);
        }

        public void AssertHeaderLabelStyle(string columnName, string css, string expectedValue, string message)
        {
            var headerLabel = GetHeaderLabel(columnName);
            AssertCssValue(headerLabel, css, expectedValue, message);
        }

        public bool AssertHeaderLabelFontFamily(string columnName, string expectedValue)
        {
            var headerLabel = GetHeaderLabel(columnName);
            // Returns the check's result instead of asserting, so the caller decides what a false
            // means.
            return HasFontFamily(headerLabel, expectedValue);
        }

        public void AssertCellLabelStyles(string columnName, int rowId, string css, string expectedValue, string message)
        {
            var cellLabel = GetCellLabel(columnName, rowId);
            AssertCssValue(cellLabel, css, expectedValue, message);
        }

        public bool AssertCellLabelFontFamily(string columnName, int rowId, string expectedValue)
        {
            var cellLabel = GetCellLabel(columnName, rowId);
            // Like AssertHeaderLabelFontFamily, this returns a bool instead of asserting; the cell
            // is found with GetCellLabel's "_"-prefixed match.
            return HasFontFamily(cellLabel, expectedValue);
        }

        public void AssertTableStyle(string css, string expectedValue, string message)
        {
            // Checks the first table element inside the body div.
            AssertCssValue(data.FindElementSafe(By.TagName("table")), css, expectedValue, message);
        }

        #endregion
    }
}
