/*
 * Models a table-based grid container for UI tests. Rows are the tr elements that hold a
 * dp-grid__cell, and a single cell is then picked by row and by position among the elements with
 * the base class's cell class. GetCell retries inside WaitUntil until that cell exists, and every
 * click, location, presence and size helper goes through it. Column checks compare sizes computed
 * by the base class with the widths of the first row's cells, and row checks compare them with
 * each row's height, within tolerance. Margin checks read cell padding.
 */
using Decisions.UnitTests.Web.PageModels.Controls.Layouts;
using OpenQA.Selenium;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels;
using System.Drawing;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverGrid : BaseGridContainer
    {
        public SilverGrid(BasePage page, string componentId) : base(page, componentId)
        {
        }

        private IWebElement[] GetAllRows()
        {
            IWebElement[] rows = null;
            DoSafeFromStaling(() => {
                // Only tr elements that contain a dp-grid__cell are kept, so other tr elements do
                // not count toward row indices.
                rows = GridContainer.FindElementsSafe(By.TagName("tr")).Where(s => s.HasChild(By.ClassName("dp-grid__cell"))).ToArray();
            });
            return rows;
        }
        private IWebElement GetRow(int rowIndex)
        {
            // This indexes the freshly filtered rows; an index at or past the row count throws
            // IndexOutOfRangeException.
            return this.GetAllRows()[rowIndex];
        }
        private IWebElement GetCell(int rowIndex, int CellIndex)
        {
            IWebElement cell = null;
            WaitUntil(() =>
            {
                // The rows are re-read on every attempt, so a row re-rendered during the wait is
                // picked up again. ElementAtOrDefault gives null past the last cell, which keeps
                // the wait going.
                cell = GetRow(rowIndex).FindElementsSafe(By.ClassName(this.CellClassName)).ElementAtOrDefault(CellIndex);
                return cell != null;
            });
            return cell;
        }


        public bool HasGridSize(int height, int width)
        {
            var isMatched = false;
            DoSafeFromStaling(() => {
                // Both the height and the width must equal the expected pixels exactly. The wait
                // sits inside DoSafeFromStaling so that a stale element during polling is handled.
                WaitUntil(() => { return isMatched = Size.Height == height && Size.Width == width; });
            });
            return isMatched;
        }

        public bool IsControlPresentInTheCell(string componentId, int rowIndex, int CellIndex)
        {
            // This matches a descendant by data-component-id, whereas
            // IsControlPresentByComponentName matches data-component-name.
            return GetCell(rowIndex, CellIndex).HasChild(By.CssSelector("[data-component-id='" + componentId + "']"));
        }

        public void AssertCellSize(Size cellSize, int rowIndex, int CellIndex)
        {
            // GetCell runs once for each dimension, and each call has its own wait and fresh row
            // lookup. The sizes are whole pixels from Selenium's Size.
            var actualHeight = GetCell(rowIndex, CellIndex).Size.Height;
            var actualWidth = GetCell(rowIndex, CellIndex).Size.Width;

            // Passes only when both the height and the width match exactly.
            var actualCellSize = actualHeight == cellSize.Height && actualWidth == cellSize.Width;

            FrameworkUnitTestAssertion.Assert(actualCellSize, $"Grid cell is not loaded in correct size, expected Height - {cellSize.Height} and width {cellSize.Width}, but getting Height - {actualHeight} and width - {actualWidth}");
        }

        public void AssertControlSize(Size controlSize, int rowIndex, int CellIndex)
        {
            var actualHeight = GetCell(rowIndex, CellIndex).Size.Height;
            var actualWidth = GetCell(rowIndex, CellIndex).Size.Width;

            var result = actualHeight == controlSize.Height || actualWidth == controlSize.Width;

            FrameworkUnitTestAssertion.Assert(result, $"Control is not loaded in correct size, Cell's Size = 'Height - {actualHeight} and width - {actualWidth}, Control's Size = 'Height - {controlSize.Height} and width {controlSize.Width}");
        }

        public override void AssertGridColumns(List<GridCellLayout> cellLayout, int columnSize)
        {
            var computedColumnsSize = GetComputedGridCells(cellLayout, columnSize);
            // Actual column widths come only from the first filtered row, so each column's width
            // is taken from row 0. First throws when there are no rows.
            var actualColumnsSize = GetAllRows().First().FindElementsSafe(By.ClassName("dp-grid__cell")).Select(i => i.Size.Width).ToList();

            if (computedColumnsSize.Count() == actualColumnsSize.Count())
            {
                for (int i = 0; i < computedColumnsSize.Count; i++)
                {
                    // The inner loop runs once, with j equal to i, so each computed size is
                    // compared with the actual size at the same position.
                    for (int j = i; j <= i; j++)
                    {
                        FrameworkUnitTestAssertion.Assert(WebTestsHelper.MatchDoubleValuesWithNegotiableValue(computedColumnsSize[i], actualColumnsSize[j]),
                        $"Fail: Columns of the SilverGrid container are not rendered in given size, Expected : {string.Join(", ", computedColumnsSize)}, Actual : {string.Join(", ", actualColumnsSize)}");
                    }
                }
            }
            else
            {
                throw new Exception($"Fail: Count of columns rendered on the SilverGrid container are not matching, Expected : {computedColumnsSize.Count()}, Actual : {actualColumnsSize.Count()}");
            }
        }

        public override void AssertGridRows(List<GridCellLayout> cellLayout, int columnSize)
        {
            var computedRowsSize = GetComputedGridCells(cellLayout, columnSize);
            // Row heights are the rendered heights of each filtered tr, in document order.
            var actualRowsSize = GetAllRows().Select(i => i.Size.Height).ToList();

            if (computedRowsSize.Count() == actualRowsSize.Count())
            {
                for (int i = 0; i < computedRowsSize.Count; i++)
                {
                    /* Tiny Size will not retained by css rather than it is adjusting with given space. So we are accepting the fraction points of 5
                     For Example :  if user given size is 5.2 then the css will change it into 4.8. So we are ignoring the 0.4 fraction values. */
                    for (int j = i; j <= i; j++)
                    {
                        FrameworkUnitTestAssertion.Assert(WebTestsHelper.MatchDoubleValuesWithNegotiableValue(computedRowsSize[i], actualRowsSize[j]),
                        $"Fail: Rows of the SilverGrid container are not rendered in given size, Expected : {string.Join(", ", computedRowsSize)}, Actual : {string.Join(", ", actualRowsSize)}");
                    }
                }
            }
            else
            {
                throw new Exception($"Fail: Count of rows rendered on the SilverGrid container are not matching, Expected : {computedRowsSize.Count()}, Actual : {actualRowsSize.Count()}");
            }
        }

        public void ClickOnCell(int rowIndex, int CellIndex)
        {
            GetCell(rowIndex, CellIndex).Click();
        }

        public void ContextClickOnCell(int rowIndex, int CellIndex)
        {
            GetCell(rowIndex, CellIndex).ContextClick();
        }

        public void DeleteControlClickOnCell(int rowIndex, int CellIndex)
        {
            GetCell(rowIndex, CellIndex).Click();
            // The cell is clicked before Delete is sent, so the key press follows that click.
            SendKey(Keys.Delete);
        }
        public System.Drawing.Point GetCellCoordinates(int rowIndex, int columnIndex)
        {
            Point location = default;
            DoSafeFromStaling(() =>
            {
                var cell = GetCell(rowIndex, columnIndex);
                FrameworkUnitTestAssertion.Assert(cell != null, $"On grid container cell does not found at the row-index '{rowIndex}' and column-index '{columnIndex}'");
                location = cell.Location;
            });
            return location;
        }
        public bool IsControlPresentByComponentName(string componentId, int rowIndex, int CellIndex, bool condition = true)
        {
            bool actualCondition = false;
            DoSafeFromStaling(() =>
            {
                // This returns true when the control's presence equals condition, so passing false
                // checks that it is absent. For example, condition false with no matching child
                // gives true.
                actualCondition = condition == GetCell(rowIndex, CellIndex).HasChild(By.CssSelector("[data-component-name='" + componentId + "']"));
            });
            return actualCondition;
        }

        public void AssertInnerMargin(int expectedInnerMargin, int FirstCellRowIndex, int FirstCellColIndex, int SecondCellRowIndex, int SecondCellColIndex)
        {
            int actualInnerMargin;
            // A shared row index treats the cells as side by side, so the gap is the first cell's
            // right padding plus the second cell's left padding, for example 4 + 4 = 8. Otherwise
            // the cells are treated as stacked, and bottom plus top padding is used.
            if (FirstCellRowIndex == SecondCellRowIndex)
            {
                // Selected cells are in same row
                var FirstRhsMargin = Convert.ToInt32(GetCell(FirstCellRowIndex, FirstCellColIndex).GetCssValue("padding-right").Replace("px", ""));
                var SecondLhsMargin = Convert.ToInt32(GetCell(SecondCellRowIndex, SecondCellColIndex).GetCssValue("padding-left").Replace("px", ""));
                actualInnerMargin = FirstRhsMargin + SecondLhsMargin;
            }
            else
            {
                // Selected cells are in different row
                var FirstBottomMargin = Convert.ToInt32(GetCell(FirstCellRowIndex, FirstCellColIndex).GetCssValue("padding-bottom").Replace("px", ""));
                var SecondTopMargin = Convert.ToInt32(GetCell(SecondCellRowIndex, SecondCellColIndex).GetCssValue("padding-top").Replace("px", ""));
                actualInnerMargin = FirstBottomMargin + SecondTopMargin;
            }

            FrameworkUnitTestAssertion.Assert(actualInnerMargin == expectedInnerMargin, $"Given Inner margin to grid layout is not matching, expected '{expectedInnerMargin}' actual '{actualInnerMargin}'.");
        }

        public void AssertOuterMargin(int expectedOuterMargin)
        {
            // The padding of cell (0,0) is parsed as one number. This works when it reads back as
            // a single value such as '10px'; a value like '10px 5px' makes Convert.ToInt32 throw.
            var actualOuterMargin = Convert.ToInt32(GetCell(0, 0).GetCssValue("padding").Replace("px", ""));
            FrameworkUnitTestAssertion.Assert(actualOuterMargin == expectedOuterMargin, $"Given Outer margin to grid layout is not matching, expected '{expectedOuterMargin}' actual '{actualOuterMargin}'.");
        }
    }
}
