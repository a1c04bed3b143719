/*
 * Page model for a grid of cells inside a layout holder found under a given parent element. The
 * cells table is looked up again on every access. GetCell walks the table by zero-based row and
 * column to reach a cell view. The click and text methods then search that cell view for action
 * buttons, added cells or text. The count and text checks poll, and their failure messages report
 * the last value observed.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Designer;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
    public class CellsTableLayout : BaseSubPage
    {
        private readonly IWebElement layoutHolder = null;
        public CellsTableLayout(BasePage page, IWebElement parentElement) : base(page)
        {
            layoutHolder = FindElementByCss(parentElement, ".table-layout-holder", true);
        }

        private IWebElement CellsConfigTable
        {
            // Re-queried on each access instead of being cached, so a table the page has
            // re-rendered is found anew.
            get => layoutHolder.FindElementSafe(By.Id("cells_config"));
        }

        public bool IsCellsViewTabelLayoutDisplayed()
        {
            bool result = false;
            WaitUntil(() => result = CellsConfigTable != null && CellsConfigTable.Displayed);
            return result;
        }

        private IWebElement GetCell(int rowIndex, int colIndex)
        {
            IWebElement cell = null;
            DoSafeFromStaling(() =>
            {
                // Indexes are zero-based: GetCell(1, 2) takes the second tr and then its third td.
                IWebElement rowElement = CellsConfigTable.FindElementsSafe(By.TagName("tr")).ElementAtOrDefault(rowIndex);
                IWebElement colElement = rowElement.FindElementsSafe(By.TagName("td")).ElementAtOrDefault(colIndex);
                cell = colElement.FindElementSafe(By.ClassName("cellview"));
                bool isVisible = cell.Displayed;
            });

            return cell;
        }

        public void AssertCountOfCells(int count, string failMessage)
        {
            bool result = false;
            int actualCount = 0;
            WaitUntil(() =>
            {
                // Counts cell views across the whole table rather than one row; for example, a 2
                // by 3 grid with one cell view per td gives 6.
                actualCount = CellsConfigTable.FindElementsSafe(By.ClassName("cellview")).Count();
                return result = actualCount == count;
            });
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count of cells as '{count}', but getting '{actualCount}'");
        }

        public void ClickOnCellAction(int rowIndex, int colIndex)
        {
            DoSafeFromStaling(() =>
            {
                IWebElement cellElement = GetCell(rowIndex, colIndex);
                IWebElement actionButton = cellElement.FindElementSafe(By.ClassName("cellaction"));
                actionButton.Click();
            });
        }

        public void AssertCellTextContainsValue(int rowIndex, int colIndex, string expectedCellText, string failMessage = null)
        {
            string actualText = null;
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // The cell is scrolled into view before its text is read.
                    IWebElement cellElement = GetCell(rowIndex, colIndex).ScrollTo();
                    actualText = cellElement.Text;
                    // This is a substring match, so an expected text of "Total" passes for a cell
                    // reading "Total: 5".
                    return result = actualText.Contains(expectedCellText);
                });
            });
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage} Not getting expected text on layout based view's cell having rowIndex as '{rowIndex}' & colIndex as '{colIndex}', expected text as '{expectedCellText}', but getting '{actualText}'");
        }

        public void ClickOnEditAction(RowOrColumn rowOrColumn, int index)
        {
            // Row controls and column controls are indexed separately, and any value other than
            // Row takes the column branch.
            if(rowOrColumn == RowOrColumn.Row)
                CellsConfigTable.FindElementsSafe(By.CssSelector(".control.row")).ElementAtOrDefault(index).Click();
            else
                CellsConfigTable.FindElementsSafe(By.CssSelector(".control.column")).ElementAtOrDefault(index).Click();
        }

        public void ClickOnAddedCell(string cellText, int rowIndex, int colIndex)
        {
            DoSafeFromStaling(() =>
            {
                IWebElement cell = GetCell(rowIndex, colIndex);
                // Picks the first added cell inside the target cell whose text equals cellText
                // exactly.
                IWebElement addedCell = cell.FindElementsSafe(By.ClassName("cell")).FirstOrDefault(i => i.Text == cellText);
                addedCell.Click();
            });
        }

    }
}
