using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    /// <summary>
    /// Page model for the CSV editor control: the file's lines in a grid (the header table holds
    /// the column names) and a bar of action buttons. Rows are 1-based positions among the grid's
    /// data rows, as in the data grid's page model; columns are 0-based.
    /// </summary>
    public class SilverCSVEditor : BaseDataControl
    {
        public SilverCSVEditor(BasePage page, string componentId) : base(page, componentId)
        {
        }

        private IWebElement Header => ControlLayoutElement.FindElementSafeWithWait(By.ClassName("ui-jqgrid-htable"));

        private IWebElement[] Rows => ControlLayoutElement.FindElementsSafe(By.CssSelector(".ui-jqgrid-bdiv tr.jqgrow")).ToArray();

        private IWebElement GetCell(int rowNumber, int columnIndex)
        {
            IWebElement[] rows = Rows;
            if (rowNumber < 1 || rowNumber > rows.Length)
                return null;
            return rows[rowNumber - 1].FindElementsSafe(By.TagName("td")).ElementAtOrDefault(columnIndex);
        }

        public int GetRowsCount()
        {
            int count = 0;
            DoSafeFromStaling(() => count = Rows.Length);
            return count;
        }

        public void ClickOnCell(int rowNumber, int columnIndex)
        {
            DoSafeFromStaling(() =>
            {
                IWebElement cell = GetCell(rowNumber, columnIndex);
                FrameworkUnitTestAssertion.AssertNotNull(cell, $"Fail: CSV editor has no cell at row {rowNumber}, column {columnIndex}.");
                cell.Click();
            });
        }

        /// <summary>
        /// Clicks the cell, which opens its editor, and types the value into it (a key such as Tab is
        /// sent as it is).
        /// </summary>
        public void SetCellValue(int rowNumber, int columnIndex, string value)
        {
            DoSafeFromStaling(() =>
            {
                IWebElement cell = GetCell(rowNumber, columnIndex);
                FrameworkUnitTestAssertion.AssertNotNull(cell, $"Fail: CSV editor has no cell at row {rowNumber}, column {columnIndex}.");
                IWebElement input = cell.FindElementSafe(By.TagName("input"));
                if (input == null)
                {
                    cell.Click();
                    input = cell.FindElementSafeWithWait(By.TagName("input"), 5);
                }
                if (value != Keys.Tab)
                    input.Clear();
                input.SendKeys(value);
            });
        }

        public string GetCellValue(int rowNumber, int columnIndex)
        {
            string value = null;
            DoSafeFromStaling(() =>
            {
                IWebElement cell = GetCell(rowNumber, columnIndex);
                IWebElement input = cell?.FindElementSafe(By.TagName("input"));
                value = input != null ? input.GetAttribute("value") : cell?.Text.Trim();
            });
            return value;
        }

        /// <summary>
        /// Clicks the action button of the bar, found by its title (e.g. "Insert Above" for
        /// InsertAbove).
        /// </summary>
        public void ClickOnActionButton(CSVEditorButtons button)
        {
            string title = string.Concat(button.ToString().Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString()));
            DoSafeFromStaling(() =>
            {
                IWebElement actionButton = ControlLayoutElement.FindElementsSafe(By.CssSelector("[title]"))
                    .FirstOrDefault(e => string.Equals(e.GetAttribute("title"), title, StringComparison.OrdinalIgnoreCase));
                FrameworkUnitTestAssertion.AssertNotNull(actionButton, $"Fail: CSV editor has no '{title}' button.");
                actionButton.Click();
            });
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Asserts, within a few seconds, that the column of the header name holds the values, in
        /// order, from the first data row down.
        /// </summary>
        public void AssertColumnValues(string columnName, string[] expectedValues, string failMessage, int timeout = 5)
        {
            string[] actualValues = new string[0];
            bool isMatched = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var headers = Header.FindElementsSafe(By.TagName("th")).Select(th => th.Text.Trim()).ToList();
                    int columnIndex = headers.IndexOf(columnName);
                    if (columnIndex < 0)
                        return false;
                    actualValues = Enumerable.Range(1, Rows.Length).Select(row => GetCellValue(row, columnIndex)).ToArray();
                    return isMatched = actualValues.SequenceEqual(expectedValues);
                }, TimeSpan.FromSeconds(timeout));
            });
            FrameworkUnitTestAssertion.Assert(isMatched, $"{failMessage} Expected: '{string.Join(", ", expectedValues)}' and actual: '{string.Join(", ", actualValues)}'.");
        }
    }
}
