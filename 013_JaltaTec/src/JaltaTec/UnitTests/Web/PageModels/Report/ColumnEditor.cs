/*
 * Page objects for a report grid's column editor and its add-column layer in browser tests.
 * ColumnEditor finds the editor container once, when it is constructed, and searches for every
 * row, link and icon inside that container. Rows are addressed by their visible name through one
 * waiting lookup that asserts the name exists. Most actions return the editor itself so calls can
 * be chained. ClickOnAddColumn waits for the spinner to go and then hands over an AddColumnLayer,
 * which finds its own layer element and selects, checks and confirms columns by their exact text.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public class ColumnEditor : BaseSubPage
    {
        /// <summary>
        /// Found once in the constructor with a 5 second wait. The row, link and icon properties
        /// all search beneath this element rather than the whole page.
        /// </summary>
        IWebElement editorContainer;
        const string DELETE_COLUMN_ICON_CLASS = "dp-report-grid-viewer__filterlayer-columns-editor-column-icons-cross";
        const string EDIT_COLUMN_ICON_CLASS = "dp-report-grid-viewer__filterlayer-columns-editor-column-icons-edit";

        public ColumnEditor(RemoteWebDriver driver) : base(driver)
        {
            editorContainer = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(".dp-report-grid-viewer__filterlayer-columns-editor-content-holder", false);
        }

        /// <summary>
        /// Re-queried on every access, so each read reflects the rows currently on screen rather
        /// than an earlier snapshot.
        /// </summary>
        IWebElement[] ColumnsRows => editorContainer.FindElementsSafe(By.ClassName("dp-report-grid-viewer__filterlayer-columns-editor-column")).ToArray();

        IWebElement AddColumnLink => editorContainer.FindElementSafe(By.ClassName("dp-link"));

        public bool HasAddColumnLink()
        {
            // Returns false rather than failing when the link is absent. The property is evaluated
            // twice, so the link is looked up twice.
            return AddColumnLink != null && AddColumnLink.Displayed;
        }


        /// <summary>
        /// Compares the whole trimmed row text exactly and case-sensitively, so a row reading "
        /// Region " matches "Region" but "region" or "Region 2" does not. A matching row also has
        /// to be displayed. The result variable keeps the outcome of the last evaluation, and it
        /// stays false if no evaluation succeeded within the 10 seconds, which makes the assertion
        /// name the missing column.
        /// </summary>
        IWebElement GetColumnRowByName(string columnName)
        {
            IWebElement columnRow = null;
            bool result = false;
            WaitUntil(() =>
            {
                columnRow = ColumnsRows.FirstOrDefault(x => x.Text.Trim() == columnName);
                return result = columnRow != null && columnRow.Displayed;
            }, TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(result, $"Fail: '{columnName}' column not found on column editor on grid filter layer");
            return columnRow;
        }

        /// <summary>
        /// Checks presence only, one name at a time, and each name gets its own wait of up to 10
        /// seconds. Order and any extra columns are not checked.
        /// </summary>
        public void AssertHasColumns(params string[] columnNames)
        {
            foreach(string s in columnNames)
                GetColumnRowByName(s);
        }

        /// <summary>
        /// Compares both order and count, so expected {"A","B"} fails against a shown {"B","A"} or
        /// {"A","B","C"}. A row without a name element contributes null. The list is cleared on
        /// each evaluation so repeated checks do not pile up, and the failure message reports the
        /// list from the last read.
        /// </summary>
        public void AssertColumns(string[] columns, int timeout = 5)
        {
            var actualColumns = new List<string>();
            bool result = false;
            WaitUntil(() =>
            {
                actualColumns.Clear();
                actualColumns.AddRange(from i in ColumnsRows select i.FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-columns-editor-column-name"))?.Text);
                return result = actualColumns.SequenceEqual(columns);
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"Fail: Not getting expected columns on filter layer, expected : {string.Join(", ", columns)}, Actual : {string.Join(", ", actualColumns)}");
        }

        /// <summary>
        /// Looks the row up again before every click, so each click acts on the row as it stands
        /// after the previous move. A times value of 0 or less clicks nothing. This method uses the
        /// arrow-up icon.
        /// </summary>
        public ColumnEditor MoveColumnLeft(string columnName, int times)
        {
            for (int i = 0; i < times; i++)
            {
                var leftArrow = GetColumnRowByName(columnName).FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-columns-editor-column-icons-arrowup"));
                FrameworkUnitTestAssertion.AssertNotNull(leftArrow, $"Fail: '{columnName}' column does not have move right icon");
                leftArrow.Click();
            }
            return this;
        }

        /// <summary>
        /// Mirrors MoveColumnLeft but uses the arrow-down icon. For example, times 2 does two
        /// separate row lookups and two clicks.
        /// </summary>
        public ColumnEditor MoveColumnRight(string columnName, int times)
        {
            for (int i = 0; i < times; i++)
            {
                var rightArrow = GetColumnRowByName(columnName).FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-columns-editor-column-icons-arrowdown"));
                FrameworkUnitTestAssertion.AssertNotNull(rightArrow, $"Fail: '{columnName}' column does not have move left icon");
                rightArrow.Click();
            }
            return this;
        }

        /// <summary>
        /// Empties the width box before typing, so 150 replaces the old value instead of being
        /// appended to it.
        /// </summary>
        public ColumnEditor ResizeColumn(string columnName, int sizeInPx)
        {
            var ele = GetColumnSizeInputBox(columnName);
            FrameworkUnitTestAssertion.AssertNotNull(ele, $"Fail: '{columnName}' column does not have box to set size");
            ele.ClearValue();
            ele.SendKeys(sizeInPx.ToString());
            return this;
        }

        private IWebElement GetColumnSizeInputBox(string columnName)
        {
            return GetColumnRowByName(columnName).FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-columns-editor-column-width"));
        }

        /// <summary>
        /// Compares the box's value attribute with the text form of sizeInPx: 200 formats as "200"
        /// and matches only a value of exactly "200", not "200.0" or "200px". A missing box yields
        /// null, which fails the check.
        /// </summary>
        public ColumnEditor AssertColumnCurrentSetSize(string columnName, double sizeInPx)
        {
            string actualWidth = GetColumnSizeInputBox(columnName)?.GetAttribute("value");
            FrameworkUnitTestAssertion.Assert(sizeInPx.ToString().Equals(actualWidth), $"Fail: '{columnName}' column size input box does not have expected value, Expected: {sizeInPx.ToString()}, Actual: {actualWidth}");
            return this;
        }

        /// <summary>
        /// The link must exist. After the click the method waits for the spinner to go before
        /// building the layer, whose constructor then searches for the layer element.
        /// </summary>
        public AddColumnLayer ClickOnAddColumn()
        {
            FrameworkUnitTestAssertion.AssertNotNull(AddColumnLink, "Fail: Add Column Link not found");
            AddColumnLink.Click();
            WaitUntilSpinnerGone();
            return new AddColumnLayer(_driver);
        }

        /// <summary>
        /// Searches the whole page rather than the editor container, and asserts that the icon is
        /// displayed before clicking it.
        /// </summary>
        public ColumnEditor ToggleColumnEditor()
        {
            var toggleView = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(".dp-header-panel__action", false);
            FrameworkUnitTestAssertion.Assert(toggleView != null && toggleView.Displayed, $"Icon to expand or collapse column editor is not found");
            toggleView.Click();
            return this;
        }

        /// <summary>
        /// Passing true expects the columns holder to be hidden, and passing false expects it to be
        /// visible. The check passes when Displayed differs from the flag.
        /// </summary>
        public ColumnEditor AssertColumnEditorCollapsed(bool expectedCondition)
        {
            var columnEditorHolder = editorContainer.FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-columns-editor-columns-holder"));

            FrameworkUnitTestAssertion.Assert(columnEditorHolder.Displayed != expectedCondition, $"Column editor is expected to be {(expectedCondition ? "collapsed" : "expanded")}.");

            return this;
        }

        /// <summary>
        /// Percentage maps to the input whose value is "%", and any other unit maps to "PX". The
        /// method clicks only when that toggle lacks the active class, so repeated calls leave the
        /// chosen unit active instead of flipping it. The check afterwards confirms that the click
        /// took effect.
        /// </summary>
        public ColumnEditor EnableRsizeWidthUnit(SizeUnit sizeUnit)
        {
            var unit = sizeUnit == SizeUnit.Percentage ? "%" : "PX";
            var sizeUnitsHolder = editorContainer.FindElementSafe(By.ClassName("dp-report-grid-viewer__filterlayer-columns-width-unit-holder"));
            var sizeUnitToggles = sizeUnitsHolder.FindElementsSafe(By.TagName("input")).FirstOrDefault(x => x.GetAttribute("value") == unit);

            if (!sizeUnitToggles.HasClass("dp-report-grid-viewer__toggle-button--active"))
            {
                sizeUnitToggles.Click();
            }

            FrameworkUnitTestAssertion.Assert(sizeUnitToggles.HasClass("dp-report-grid-viewer__toggle-button--active"), $"{sizeUnit} is not activated");

            return this;
        }

        /// <summary>
        /// Actions other than edit and delete return false without touching the row. For edit and
        /// delete, the row lookup asserts that the column exists, so false means the row is there
        /// but its icon is missing or hidden.
        /// </summary>
        public bool HasColumnActionIconPresent(string column, GridViewAction gridViewAction)
        {
            IWebElement columnActionIcon;
            if (gridViewAction == GridViewAction.editColumn)
            {
                columnActionIcon = GetColumnRowByName(column).FindElementSafe(By.ClassName(EDIT_COLUMN_ICON_CLASS));
            }
            else if (gridViewAction == GridViewAction.deleteColumn)
            {
                columnActionIcon = GetColumnRowByName(column).FindElementSafe(By.ClassName(DELETE_COLUMN_ICON_CLASS));
            }
            else
            {
                return false;
            }

            return columnActionIcon != null && columnActionIcon.Displayed;
        }

        public void EditColumn(string column)
        {
            GetColumnRowByName(column).FindElementSafe(By.ClassName(EDIT_COLUMN_ICON_CLASS)).Click();
        }

        public ColumnEditor RemoveColumn(string column)
        {
            GetColumnRowByName(column).FindElementSafe(By.ClassName(DELETE_COLUMN_ICON_CLASS)).Click();
            return this;
        }

        public bool ColumnHasEditIcon(string column)
        {
            var editIcon = GetColumnRowByName(column).FindElementSafe(By.ClassName(EDIT_COLUMN_ICON_CLASS));
            return editIcon != null && editIcon.Displayed;
        }
    }

    /// <summary>
    /// Built by ClickOnAddColumn. The constructor finds the layer with a 5 second wait, and all
    /// button and column lookups search inside that layer.
    /// </summary>
    public class AddColumnLayer : BaseSubPage
    {
        private IWebElement layer;

        public AddColumnLayer(RemoteWebDriver driver) : base(driver)
        {
            layer = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(".dp-report-grid-viewer__filterlayer-add-columns-layer", false);
        }

        IWebElement[] Buttons => layer.FindElementsSafe(By.ClassName("dp-button")).ToArray();

        public void Add()
        {
            // Buttons are matched by exact, untrimmed text, so the label must read "ADD" in that
            // case.
            var button = Buttons.FirstOrDefault(i => i.Text == "ADD");
            button.Click();
        }

        public void Cancel()
        {
            var addColumnButton = Buttons.FirstOrDefault(i => i.Text == "CANCEL");
            addColumnButton.Click();
        }

        IWebElement[] Columns => layer.FindElementsSafe(By.ClassName("dp-report-grid-viewer__filterlayer-add-column")).ToArray();

        /// <summary>
        /// Matches the full text exactly and without trimming, unlike the row lookup in
        /// ColumnEditor.
        /// </summary>
        IWebElement GetColumn(string column)
        {
            return Columns.FirstOrDefault(x => x.Text == column);
        }

        /// <summary>
        /// True only when the column is found and clickable before the timeout runs out. Otherwise
        /// it returns false rather than failing.
        /// </summary>
        public bool HasColumn(string column, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                var ele = GetColumn(column);
                return result = ele != null && ele.IsClickable();
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        public AddColumnLayer ToggleColumnSelection(string column)
        {
            // The element is fetched after HasColumn waits, so a column that appears later is
            // still found.
            FrameworkUnitTestAssertion.Assert(HasColumn(column), $"Fail: '{column}' column is not found.");
            var ele = GetColumn(column);
            ele.Click();
            return this;
        }

        /// <summary>
        /// Counts a column as selected when it carries either the checkbox or the radio selected
        /// class, so the same check covers both kinds of list. It returns false after the timeout.
        /// </summary>
        public bool IsColumnSelected(string column, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                var ele = GetColumn(column);
                return result = ele.HasClass("dpc-checkbox--selected") || ele.HasClass("dpc-radio--selected");
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Each column gets its own wait, so up to 5 seconds can be spent on each column that is
        /// not selected.
        /// </summary>
        public void AssertSelectedColumns(params string[] columns)
        {
            foreach (string column in columns)
                FrameworkUnitTestAssertion.Assert(IsColumnSelected(column), $"Fail: {column} column is not selected.");
        }
    }
}
