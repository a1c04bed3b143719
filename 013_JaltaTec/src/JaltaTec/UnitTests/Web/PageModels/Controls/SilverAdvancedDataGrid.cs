using System;
using System.Globalization;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.Utils;
using TorveNor.Utilities.Data;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using SeleniumExtras.WaitHelpers;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    /// <summary>
    /// Page model for an inline-editable report grid. Row and column lookups go through
    /// AdvancedGridView, and pagination goes through ReportViewer, which is scoped to the expanded
    /// grid layout inside this component.
    /// </summary>
    public class SilverAdvancedDataGrid : BaseDataControl {

        /// <summary>
        /// Defines the data grid mode.
        /// </summary>
        private AdvancedDataGridMode dataGridMode;

        /// <summary>
        /// Culture used to format values.
        /// </summary>
        private CultureInfo CultureInfo;

        /// <summary>
        /// Defines advanced grid view object.
        /// </summary>
        public AdvancedGridView AdvancedGridView { get; private set; }

        /// <summary>
        /// Defines report viewer object.
        /// </summary>
        public ReportViewer ReportViewer { get; private set; }

        /// <summary>
        /// Value should be 'true' when current control can overflow outside of allocated space on page.
        /// </summary>
        protected override bool CanOverflow => true;

        public SilverAdvancedDataGrid(BasePage page, string componentId) : base(page, componentId) {
            AdvancedGridView  = new AdvancedGridView(page, componentId);
            // The selector limits the report viewer to the grid of this component, so other grids
            // on the same page are not matched.
            ReportViewer = new ReportViewer(page, "[data-component-id='" + componentId + "'] .rvsp-expanded-grid-layout");
        }

        /// <summary>
        /// Set data grid mode (ex- inline edit) before performing any action.
        /// </summary>
        /// <param name="mode">data grid mode.</param>
        /// <returns>current data grid object.</returns>
        public SilverAdvancedDataGrid SetDataGridMode(AdvancedDataGridMode mode)
        {
            // The mode must be set to InlineEdit before calling EditCellSetValue,
            // GetValueFromEditableCellOnInlineEditGridMode or HasValidationAppliedOnCell, or those
            // methods throw.
            dataGridMode = mode;
            return this;
        }

        /// <summary>
        /// CultureInfo is only assigned by the Culture setter, so it stays null until Culture is
        /// set, even though this field defaults to "en-US".
        /// </summary>
        private string culture = "en-US";

        /// <summary>
        /// Gets or sets culture.
        /// </summary>
        public string Culture {
            get
            {
                return culture;
            }
            set
            {
                culture = value;
                // Throws CultureNotFoundException for an unknown culture name, and the old culture
                // string has already been overwritten when that happens.
                CultureInfo = new CultureInfo(culture);
            }
        }


        /// <summary>
        /// Puts the cell into edit mode and focuses its input if there is one; a cell without an
        /// input is left in edit mode without focus.
        /// </summary>
        public void EditCell(string rowId, string columnName, int index = 0, bool isFirstLetterCapital = true)
        {
            var cell = GetEditableCell(rowId, columnName, index, isFirstLetterCapital);
            cell.FindElementSafe(By.TagName("input"))?.Focus();
        }

        /// <summary>
        /// Gets cell to perform edit operation.
        /// </summary>
        /// <param name="rowIdOrIndex">row id or index.</param>
        /// <param name="columnName">column name.</param>
        /// <param name="isFirstLetterCapital">If first letter of column name needs to be capital or not.</param>
        /// <param name="asserEditable">If perform assertion about edit mode.</param>
        /// <returns>editable cell for given information.</returns>
        /// <exception cref="Exception">Will be thrown if cell is not found.</exception>
        private IWebElement GetEditableCell(dynamic rowIdOrIndex, string columnName, int index, bool isFirstLetterCapital = true, bool asserEditable = true) {
            // The dynamic argument picks the int (row index) overload or the string (row id)
            // overload at run time.
            IWebElement cell = rowIdOrIndex is int ? AdvancedGridView.GetSpecificColumnOfRow(Convert.ToInt32(rowIdOrIndex), columnName, index, isFirstLetterCapital) : AdvancedGridView.GetSpecificColumnOfRow(rowIdOrIndex.ToString(), columnName, index, isFirstLetterCapital);
            if (cell == null)
                throw new Exception($"Inline Edit Mode:- cell not found on data grid with rowId {rowIdOrIndex} and columnName {columnName}");

            // The first click only highlights the cell, so this loop clicks until the highlight
            // class appears. A timeout here does not throw; the editing check below decides.
            WaitUntil(() => {
                if (!cell.HasClass("dp-report-grid-viewer__cell-highlighted"))
                {
                    cell.Click();
                }
                return cell.HasClass("dp-report-grid-viewer__cell-highlighted");
            }, TimeSpan.FromSeconds(5));
            
            // A second click on a highlighted cell opens the editor; skip it if the editor is
            // already open, because another click could toggle state.
            if (cell.FindElementSafe(By.ClassName("dp-report-grid-viewer__editing-cell")) == null)
            {
                cell.Click();
            }

            WaitUntil(() => {
                return cell.FindElementSafe(By.ClassName("dp-report-grid-viewer__editing-cell")) != null;
            }, TimeSpan.FromSeconds(5));

            // When asserEditable is false, the cell is returned even if it never became editable,
            // so callers can assert non-editability.
            if (asserEditable) {
                FrameworkUnitTestAssertion.Assert((cell.FindElementSafe(By.ClassName("dp-report-grid-viewer__editing-cell")) != null), "Fail: Cell does not become editable after dobble clicking on it");
            }
            
            return cell;
        }

        /// <summary>
        /// Asserts that a editable cell should or shouldn't be editable.
        /// </summary>
        /// <param name="rowId">row id.</param>
        /// <param name="columnName">column name.</param>
        /// <param name="shouldBeEdtiable">value that specifies if cell should be editable or not.</param>
        /// <param name="isFirstLetterCapital">is first letter of column name is capital.</param>
        public void AssertCellCanBeEditable(string rowId, string columnName, int index = 0, bool shouldBeEdtiable = true, bool isFirstLetterCapital = true)
        {
            // This attempts to open the editor without asserting, so a non-editable cell does not
            // fail here and the real check comes next.
            GetEditableCell(rowId, columnName, index, isFirstLetterCapital, false);
            FrameworkUnitTestAssertion.Assert(IsCellEditable(rowId, columnName, index) == shouldBeEdtiable, "Fail: Column '" + columnName + "' are expected to be $" + (shouldBeEdtiable ? "Editable" : "Non Editable"));
        }

        /// <summary>
        /// Gets editable element based on editable element's data display type.
        /// </summary>
        /// <param name="dataCell">either data cell of a common data grid or editable cell of a inline edit data grid</param>
        /// <param name="type">DateType of element</param>
        /// <returns></returns>
        private IWebElement GetEditableForInlineEditDataGrid(IWebElement dataCell, Type type)
        {
            IWebElement inputElement = null;
            // Checkbox cells render a plain input, and other types render the dpc-text-input
            // element. Returns null if neither appears within 3 seconds.
            WaitUntil(() => {
                if (type == typeof(bool) || type == typeof(bool?))
                {
                    inputElement = dataCell.FindElementSafe(By.TagName("input"));
                }
                else
                {
                    inputElement = dataCell.FindElementSafe(By.ClassName("dpc-text-input"));
                }
                return inputElement != null;
            }, TimeSpan.FromSeconds(3));
            return inputElement;
        }

        /// <summary>
        /// Sets cell value for any given type (string, int, double, datetime).
        /// This also works for boolean if we specify bool or bool? as a Type <typeparamref name="type"/> for <typeparamref name="value"/>.
        /// If type is Boolean, then value should be type boolean.
        /// If Type is Nullable Boolean than value should be Boolean? or null.
        /// </summary>
        /// <param name="rowIndex">current row index.</param>
        /// <param name="columnName">colmn name.</param>
        /// <param name="index">when duplicate columns with same exist than this param should be used to get specific column.</param>
        /// <param name="value">Value needs to be set.</param>
        /// <param name="type">data type.</param>
        /// <param name="autoTab"> Should tab happen after setting value, or the editable cell auto-tabs itself when setting a value (default is true.)</param>
        public void EditCellSetValue<T>(int rowIndex, string columnName, T value, int index = 0, bool autoTab = true)
        {
            // Dispatch on T is exact, so a boxed bool passed as object falls into the text branch
            // and is typed via ToString.
            Type type = typeof(T);
            IWebElement editableCell = null;
            IWebElement inputElement = null;
            if (dataGridMode == AdvancedDataGridMode.InlineEdit) {

                dynamic _rowIndex = rowIndex;

                WaitUntil(() => {
                    editableCell = GetEditableCell(_rowIndex, columnName, index);
                    inputElement = GetEditableForInlineEditDataGrid(editableCell, type);
                    return inputElement != null;
                }, TimeSpan.FromSeconds(5));

                if (typeof(bool).Equals(type)) {
                    if (inputElement.Selected != Convert.ToBoolean(value))
                    {
                        inputElement.Click();
                    }

                    TabAfterSettingValue();
                }

                else if (typeof(bool?).Equals(type)) {
                    // A nullable checkbox cycles through three states (checked, unchecked,
                    // indeterminate), so it is clicked until the target state is reached. If the
                    // target state never comes up, this loop never ends.
                    while (GetCheckBoxValue(inputElement) != (value != null ? Convert.ToBoolean(value) : (bool?) null))
                    {
                        inputElement.Click();
                    }
                    TabAfterSettingValue();
                }

                else if (typeof(DateTime).Equals(type)) {
                                            
                    HandelDateTimeEditableCell(value, editableCell, inputElement);
                    TabAfterSettingValue();
                }
                else if (typeof(SetDateTimeInstructions).Equals(type))
                {
                    // ClearExisitingValue defaults to false, so the picker result is applied on
                    // top of the current text unless the caller asks to clear it.
                    var setDateTimeInstructions = value as SetDateTimeInstructions;

                    if (setDateTimeInstructions.ClearExisitingValue)
                    {
                        inputElement.ClearValue();
                    }

                    HandelDateTimeEditableCell(setDateTimeInstructions.DateTime, editableCell, inputElement, setDateTimeInstructions.CloseLayerByIcon, setDateTimeInstructions.SetTimeBySlider);

                    // Without the icon, the layer is closed by clicking the sibling cell holder.
                    // This branch never calls TabAfterSettingValue, so autoTab is ignored.
                    if (!setDateTimeInstructions.CloseLayerByIcon)
                    {
                        editableCell.FindSibling(".dp-report-grid-viewer__cell-holder").Click();
                    }

                }
                else {

                    // Clearing can re-render the editor, which leaves the old input handle stale,
                    // so the cell and input are fetched again before typing.
                    inputElement.ClearValue();

                    if (inputElement.IsStale())
                    {
                        WaitUntil(() => {
                            editableCell = GetEditableCell(_rowIndex, columnName, index);
                            inputElement = GetEditableForInlineEditDataGrid(editableCell, type);
                            return inputElement != null;
                        }, TimeSpan.FromSeconds(5));
                    }

                    // Typing before the clear has taken effect would append to the old text.
                    WaitUntil(() => {
                        return inputElement.GetAttribute("value") == string.Empty;
                    }, TimeSpan.FromSeconds(5));

                    inputElement.SendKeys(value.ToString());

                    // Typing can also re-render the editor, so the handle is refreshed again
                    // before the value is read back.
                    if (inputElement.IsStale())
                    {
                        WaitUntil(() => {
                            editableCell = GetEditableCell(_rowIndex, columnName, index);
                            inputElement = GetEditableForInlineEditDataGrid(editableCell, type);
                            return inputElement != null;
                        }, TimeSpan.FromSeconds(5));
                    }

                    var result = false;
                    WaitUntil(() => {
                       // The comparison is an exact string match against value.ToString(), so
                       // input masks or formatting that change the text make this assertion fail.
                       return result = inputElement.GetAttribute("value") == value.ToString();
                    }, TimeSpan.FromSeconds(10));
                    FrameworkUnitTestAssertion.Assert(result, "Fail: Editable cell does not has enter value '" + value.ToString() + "', getting '" + inputElement.GetAttribute("value") + "'.");

                    TabAfterSettingValue();
                }
            }
            else
            {
                throw new Exception($"EditCellAndSetValueOnInlineEditGridMode method can not be performed for {dataGridMode} mode");
            }
          

            // Local Helper Function
            void TabAfterSettingValue()
            {
                // After Tab, waits up to 2 seconds for the editor input to disappear; a timeout is
                // ignored.
                if (autoTab)
                {
                    // Since we're active here, use the final (possibly updated) handle to tab away
                    inputElement.Focus();
                    inputElement.SendKeys(Keys.Tab);

                    // Wait until the editable cell disappears (the grid cells should ideally be in a non-highlighted/non-editable state after setting value)
                    WaitUntil(() => {
                        return GetEditableForInlineEditDataGrid(editableCell, type) == null;
                    }, TimeSpan.FromSeconds(2));
                }
            }
        }

        /// <summary>
        /// Sets the date through the calendar, sets the time through the time control, then checks
        /// the input shows the localized short date and short time. value must unbox to DateTime.
        /// Seconds are passed to the time control, but the expected text uses the short time
        /// format.
        /// </summary>
        private void HandelDateTimeEditableCell(dynamic value, IWebElement editableCell, IWebElement inputElement, bool autoClose = true, bool settimeBySlider = false)
        {
            DateTime datetime = (DateTime) value;
            var dateTimeContainer = editableCell.FindElementSafe(By.ClassName("dpc-datetime-picker"));
            DateControl dateControl = IntializeDateControlForEditableField(inputElement, dateTimeContainer);
            dateControl.OpenCalendarAndSelectDate(datetime, true);
            IWebElement calendarContainer = dateControl.OpenAndFetchCalendar();
         
            var timeControl = (new TimeControl(_driver, calendarContainer));
            TimeSpan timeSpan = new TimeSpan(datetime.Hour, datetime.Minute, datetime.Second);

            if(settimeBySlider)
                timeControl.SetTimeBySlider(timeSpan);
            else
                timeControl.SetTime(timeSpan);
            if (autoClose)
            {
                dateControl.CloseCalendar();
            }

            var textMatched = false;
            // Uses the CultureInfo field, which is null unless Culture was assigned.
            var expectedValueOnInput = AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDateTime, datetime, CultureInfo);
            WaitUntil(() => {
                return textMatched = inputElement.GetAttribute("value") == expectedValueOnInput;
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(textMatched, "Fail: After setting value from date-time picker, value does not match on input field, Expected: " + expectedValueOnInput + ", Actual: " + inputElement.GetAttribute("value") + "");
        }

        /// <summary>
        /// Configures the shared DateControl with the class names used by the grid's inline editor.
        /// </summary>
        private DateControl IntializeDateControlForEditableField(IWebElement inputElement, IWebElement dateTimeContainer)
        {
            return new DateControl(basePage, inputElement, dateTimeContainer)
            {
                calendarClassSelector = "dpc-drop-down",
                datePickerIconClassSelector = "dpc-datetime-picker__date-time-icon",
                datePickerButtonSelector = "dpc-text-button",
                editor = true,
            };
        }

        /// <summary>
        /// Check if the datetime editable field has the invalid date format suggetion tooltip and selects the suggestion
        /// </summary>
        /// <param name="rowId"></param>
        /// <param name="columnName"></param>
        /// <param name="index"></param>
        /// <returns>true if a suggestion is available, false otherwise</returns>
        public bool CheckDateTimeEditableFieldHasInvalidDateFormatSuggetion(string rowId, string columnName, int index = 0)
        {
            IWebElement editableCell = GetEditableCell(rowId, columnName, index);
            IWebElement inputElement = GetEditableForInlineEditDataGrid(editableCell, typeof(DateTime));
            var dateTimeContainer = editableCell.FindElementSafe(By.ClassName("dpc-datetime-picker"));
            DateControl dateControl = IntializeDateControlForEditableField(inputElement, dateTimeContainer);

            var res = dateControl.ToolTipHasInvalidDateFormatSuggestion();

            // The suggestion is selected even when none was reported; the return value only
            // reflects the check made before selecting.
            dateControl.SuggestionTooltip.SelectToolTipSuggestion();

            return res;
        }

        /// <summary>
        /// Returns a value based in a caller's provided type.
        /// If Type is Boolean, Value should be type Boolean
        /// If Type is Nullable Boolean, Value can be Boolean? or null.
        /// and if for other containing element, a value of object type
        /// </summary>
        /// <param name="rowId">rowId/indexOrId of current row</param>
        /// <param name="columnName">column name</param>
        /// <param name="index">when duplicate columns with same exist than this param should be used to get specific column.</param>
        /// <param name="type">type of Value needs to be returned.</param>
        /// <returns>object value</returns>
        public object GetValueFromEditableCellOnInlineEditGridMode(string rowId, string columnName, Type type, int index = 0) {
            object returnValue;
            if (dataGridMode == AdvancedDataGridMode.InlineEdit) {
                IWebElement editableCell = GetEditableCell(rowId, columnName, index);
                IWebElement dataElement = GetEditableForInlineEditDataGrid(editableCell, type);
                // bool and bool? read the checkbox state; bool? reports the indeterminate state
                // as null.
                if (type == typeof(bool) || type == typeof(bool?)) {
                    returnValue = GetCheckBoxValue(dataElement);
                }
                else {
                    returnValue = dataElement.GetAttribute("value");
                }
            }
            else {
                throw new Exception($"GetValueFromEditableCellOnInlineEditGridMode method can not be performed for {dataGridMode} mode");
            }
            return returnValue;
        }

        /// <summary>
        /// Gets value of CheckBox Element
        /// </summary>
        /// <param name="cbElement">Checkbox IWebElement</param>
        /// <returns>true/false/null if indeterminate (using our checkbox dev control)</returns>
        private bool? GetCheckBoxValue(IWebElement cbElement)
        {
            // Indeterminate is a DOM property, not an attribute, so jQuery is used to read it. The
            // page must have jQuery loaded, or the cast fails.
            var indeterminateState = (bool)_driver.ExecuteScript("return $(arguments[0]).prop('indeterminate')", cbElement);

            if (indeterminateState)
            {
                return null;
            }
            else
            {
                return cbElement.Selected;
            }
             
        }

        /// <summary>
        /// Check whether specific column of row is editable or non-editable.
        /// </summary>
        /// <param name="rowId">row id for which column is to edit.</param>
        /// <param name="columnName">column name.</param>
        /// <param name="index">column index.</param>
        /// <param name="timeout">amount of time to wait for condition evaluation.</param>
        /// <param name="expectedCondition">Expected condition either editable or non-editable.</param>
        public bool IsCellEditable(string rowId, string columnName, int index, TimeSpan? timeout = null, bool expectedCondition = true) {

            return AdvancedGridView.IsCellEditable(rowId, columnName, index, timeout, true, expectedCondition);
        }

        /// <summary>
        /// Returns true if data view grid is in editable mode and cell is editable (i.e. has visible date time picker as icon)
        /// </summary>
        /// <param name="rowId">id of a row</param>
        /// <param name="columnName">name of a column</param>
        /// <param name="index">can contain duplicate columns</param>
        /// <param name="isFirstLetterCapital">true if first letter of a column name is capital</param>
        /// <param name="timeout">amount of time to wait for condition evaluation.</param>
        public bool IsDateTimePickerIconDisplayedOnEditableColumn(string rowId, string columnName, int index = 0, bool isFirstLetterCapital = true, int timeout = 5) {

            // Throws instead of returning false when the cell is not editable, so callers can tell
            // a non-editable cell apart from a missing icon.
            if (!IsCellEditable(rowId, columnName, index,TimeSpan.FromSeconds(timeout))) throw new Exception($"{columnName} on row id {rowId} is not editable.");

            var cell = AdvancedGridView.GetSpecificColumnOfRow(rowId, columnName, index, isFirstLetterCapital);
            return cell.FindElementSafe(By.ClassName("dpc-datetime-picker__date-time-icon")) != null;
         }

        protected override string GetValidationToolTipId()
        {
            var actions = new Actions(_driver);
            // Moving to body first, then to the container, makes the tooltip re-open, so
            // aria-describedby points at a fresh tooltip.
            actions.MoveToElement(_driver.FindElement(By.TagName("body"))).Build().Perform(); // clearing the tooltip from previous loop if any

            IWebElement container = ControlLayoutElement.FindElementSafe(By.ClassName("validation-Holder"));
            // Falls back to the layout element when there is no validation holder.
            if (container == null) container = ControlLayoutElement;

            actions.MoveToElement(container).Build().Perform(); // will cause it to re-animate
            return container.GetAttribute("aria-describedby");
        }

        /// <summary>
        /// Check the validation state of a cell.
        /// </summary>
        /// <param name="rowId">rowId</param>
        /// <param name="columnName">columnName</param>
        /// <param name="index">index</param>
        /// <param name="timeOut">timeOut</param>
        /// <returns>true if validation applied on cell</returns>
        public bool HasValidationAppliedOnCell(string rowId, string columnName, int index, TimeSpan timeOut)
        {
            bool isValidationPresent = false;
            if (dataGridMode == AdvancedDataGridMode.InlineEdit)
            {
                var cell = AdvancedGridView.GetSpecificColumnOfRow(rowId, columnName, index);

                WaitUntil(() =>
                {
                    var validationContainer = cell.FindElementSafe(By.ClassName("dpc-validation-outline--error"));

                    // Returns false if the error outline does not appear within timeOut.
                    return isValidationPresent = validationContainer != null;

                }, timeOut);
            }
            else
            {
                throw new Exception($"HasValidationAppliedOnCell method can not be performed for {dataGridMode} mode");
            }

            return isValidationPresent;
        }

        /// <summary>
        /// Asserts that no other cell can be editable other than the cell with specified <paramref name="rowId"/>, <paramref name="columnName"/> and <paramref name="index"/>. 
        /// Pressing TAB key to focus on next cell and assert next cell is not editable.
        /// </summary>
        /// <param name="rowId">row id</param>
        /// <param name="columnName">column name</param>
        /// <param name="index">column index</param>
        public bool IsCellEditableAfterTab(string rowId, string columnName, int index, TimeSpan? timeout = null)
        {
            // The key goes to whatever has focus, so a cell must already be in edit mode for Tab
            // to move to the next cell.
            WebTestsHelper.PressKey(_driver, Keys.Tab);

            return IsCellEditable(rowId, columnName, index, timeout);
        }

        /// <summary>
        /// check Cell is selected or not.
        /// </summary>
        /// <param name="rowId">row id.</param>
        /// <param name="columnName">column name.</param>
        /// <param name="index">column index for duplicate cell find.</param>
        /// <param name="timeout">time to wait for checking the highlight class on cell.</param>
        /// <returns>true if cell has highligted color</returns>
        public bool IsCellHighlighted(string rowId, string columnName, int index, TimeSpan? timeout = null) {
            var cellHighlightedWithColor = false;
            WaitUntil(() => {
                var specificCell = AdvancedGridView.GetSpecificColumnOfRow(rowId, columnName, index);
                return cellHighlightedWithColor = specificCell != null && specificCell.HasClass("dp-report-grid-viewer__cell-highlighted");
            }, timeout ?? TimeSpan.FromSeconds(5));
            return cellHighlightedWithColor;
        }

        /// <summary>
        /// Asserts data grid(specific column) css property.
        /// </summary>
        /// <param name="rowId">Id of row.</param>
        /// <param name="columnName">column name.</param>
        /// <param name="index">column index.</param>
        /// <param name="css">css property .</param>
        /// <param name="expectedValue">value of css.</param>
        /// <param name="message">assert message.</param>
        public void AssertCellCssValue(string rowId, string columnName, int index, string css, string expectedValue, string message) {
            var cssValue = CssHelper.GetCssValue(_driver, AdvancedGridView.GetSpecificColumnOfRow(rowId, columnName, index), css);

            // This is an ordinal, exact comparison, so the browser's computed form (such as rgb()
            // colors) must be passed as expectedValue.
            if (!string.Equals(cssValue, expectedValue))
            {
                throw new FrameworkAssertion($"Message:{message}, Expected Css Value '{expectedValue}', Found Css Value: '{cssValue}'");
            }
        }

        /// <summary>
        /// Asserts CSS validation style of the control.
        /// </summary>
        /// <param name="css">css property .</param>
        /// <param name="value">value of css.</param>
        /// <param name="message">assert message.</param>
        public void AssertValidationStyle(string css, string value, string message) {
            AssertCssValue(ControlLayoutElement, css, value, message);
        }

        /// <summary>
        /// Waits for grid to get load and give true when grid loaded.
        /// </summary>
        /// <param name="timeOut">amount of time to wait for grid to get load.</param>
        public bool IsDataVisibleWithWait(TimeSpan timeOut) {

            var gridElement = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, ".dp-report-grid-viewer__rows", false);
            // Returns false on timeout, but throws if the rows element itself is never found.
            WaitUntil(() => gridElement.Displayed, timeOut);

            return gridElement.Displayed;
        }

        /// <summary>
        /// A new pagination object is built on every access.
        /// </summary>
        public GridViewPaginationBar Pagination => new GridViewPaginationBar(this, ReportViewer.ReportViewerElement, ".dp-report-grid-viewer__pagination");

    }

    /// <summary>
    /// Class that gathers details to set value in a Date Time Editable Cell
    /// </summary>
    public class SetDateTimeInstructions
    {
        /// <summary>
        /// The value to set
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Optional: Wether to use slider or input to set time. Uses input by default - which will jump forward/backward an hour and if not an even hour will stay at the new time on both sides of 12am/noon (ie. => 1:21PM/11:21PM and 1:21AM/11:21AM respectively)
        /// </summary>
        public bool SetTimeBySlider { get; set; }

        /// <summary>
        /// Optional: true = Close via the icon, false = Close by clicking outside the edit (the default value is false)
        /// </summary>
        public bool CloseLayerByIcon { get; set; }

        /// <summary>
        /// Optional: Should existing value be cleared first (the default value is false, so the existing value is kept unless this is set to true).
        /// </summary>
        public bool ClearExisitingValue { get; set; }

    }
}
