/*
 * Models a CSS grid layout control for UI tests, using the layout root as the grid container and
 * its preview cells as drop targets. Column and row checks compare sizes computed by the base
 * class from a cell layout list with the track sizes parsed from computed grid-template CSS. A
 * count mismatch fails first, and then each track is compared within tolerance. Gaps and paddings
 * are parsed as whole pixels. Placement checks rely on item classes that encode 1-based start and
 * end rows and columns, which are built here from 0-based indices or read back from a cell's
 * grid-area.
 */
using Decisions.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels;
using System;
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class GridLayout : BaseGridContainer
    {
        public GridLayout(BasePage page, string componentId) : base(page, componentId)
        {
        }

        protected override IWebElement GridContainer => ControlLayoutElement;

        /// <summary>
        /// Cells with this class are the ones that GetCellCoordinates and AssertControlPosition
        /// search.
        /// </summary>
        protected override string CellClassName => "dp-grid-layout__preview-cell";

        /// <summary>
        /// The cells are queried fresh on every access and come back in document order, so an index
        /// refers to the current DOM.
        /// </summary>
        private IWebElement[] GetAllCell => GridContainer.FindElements(By.ClassName(CellClassName)).ToArray();
        public System.Drawing.Point GetCellCoordinates(int cellIndex)
        {
            System.Drawing.Point location = default;
            DoSafeFromStaling(() => {
                // ElementAtOrDefault gives null for an index past the last cell. The lookup and
                // hover run inside DoSafeFromStaling because cells can be re-rendered.
                var cell = GetAllCell.ElementAtOrDefault(cellIndex).Hover();

                FrameworkUnitTestAssertion.Assert( cell != null, $"On grid layout container cell does not found at the index {cellIndex}");
                location = cell.Location;
            });
            return location;
        }
        private double[] GridColumns()
        {
            // Computed grid-template-columns is a space-separated pixel list, so '120px 80.5px'
            // becomes '120 80.5' and then [120, 80.5]. Double.Parse uses the current culture.
            string columnAttr = GridContainer.GetCssValue("grid-template-columns").Replace("px", "").Trim();
            return Array.ConvertAll(columnAttr.Split(" "), new Converter<string, double>(delegate (string i) { return Double.Parse(i); }));
        }

        private double[] GridRows()
        {
            string rowAttr = GridContainer.GetCssValue("grid-template-rows").Replace("px", "").Trim();
            return Array.ConvertAll(rowAttr.Split(" "), new Converter<string, double>(delegate (string i) { return Double.Parse(i); }));
        }

        public override void AssertGridColumns(List<GridCellLayout> cellLayout, int columnSize)
        {
            int[] computedColumnsSize = GetComputedGridCells(cellLayout, columnSize).ToArray();
            double[] actualColumnsSize = GridColumns();

            // A count mismatch throws a plain Exception instead of an assertion, so the per-track
            // comparison runs only on lists of equal length.
            if (computedColumnsSize.Count() == actualColumnsSize.Count())
            {
                for (int i = 0; i < computedColumnsSize.Count(); i++)
                {
                    // The inner loop runs once, with j equal to i, pairing each expected track
                    // with the actual track at the same position.
                    for (int j = i; j <= i; j++)
                    {
                        FrameworkUnitTestAssertion.Assert(WebTestsHelper.MatchDoubleValuesWithNegotiableValue(computedColumnsSize[i], actualColumnsSize[j]),
                        $"Fail: Columns of the grid layout are not rendered in given size, Expected : {string.Join(", ", computedColumnsSize)}, Actual : {string.Join(", ", actualColumnsSize)}");
                    }
                }
            }
            else
            {
                throw new Exception($"Fail: Count of columns rendered on the grid layout are not matching, Expected : {computedColumnsSize.Count()}, Actual : {actualColumnsSize.Count()}");
            }
        }

        public override void AssertGridRows(List<GridCellLayout> cellLayout, int columnSize)
        {
            int[] computedRowsSize = GetComputedGridCells(cellLayout, columnSize).ToArray();
            double[] actualRowsSize = GridRows();

            // Rows are handled the same way as columns: the counts must match before each height
            // is compared within tolerance.
            if (computedRowsSize.Count() == actualRowsSize.Count())
            {
                for (int i = 0; i < computedRowsSize.Count(); i++)
                {
                    /* Tiny Size will not retained by css rather than it is adjusting with given space. So we are accepting the fraction points of 5
                     For Example :  if user given size is 5.2 then the css will change it into 4.8. So we are ignoring the 0.4 fraction values. */
                    for (int j = i; j <= i; j++)
                    {
                        FrameworkUnitTestAssertion.Assert(WebTestsHelper.MatchDoubleValuesWithNegotiableValue(computedRowsSize[i], actualRowsSize[j]),
                        $"Fail: Rows of the grid layout are not rendered in given size, Expected : {string.Join(", ", computedRowsSize)}, Actual : {string.Join(", ", actualRowsSize)}");
                    }
                }
            }
            else
            {
                throw new Exception($"Fail: Count of rows rendered on the grid layout are not matching, Expected : {computedRowsSize.Count()}, Actual : {actualRowsSize.Count()}");
            }
        }

        /// <summary>
        /// A computed value such as '8px' becomes 8. Int32.Parse throws on a fractional value such
        /// as '7.5px'.
        /// </summary>
        public int RowGap => Int32.Parse(GridContainer.GetCssValue("row-gap").Replace("px", ""));

        public int ColumnGap => Int32.Parse(GridContainer.GetCssValue("column-gap").Replace("px", ""));

        /// <summary>
        /// Each margin property reads one side of the grid container's computed padding.
        /// </summary>
        public int LeftMargins => Int32.Parse(GridContainer.GetCssValue("padding-left").Replace("px", ""));
        public int RightMargins => Int32.Parse(GridContainer.GetCssValue("padding-right").Replace("px", ""));
        public int TopMargins => Int32.Parse(GridContainer.GetCssValue("padding-top").Replace("px", ""));
        public int BottomMargins => Int32.Parse(GridContainer.GetCssValue("padding-bottom").Replace("px", ""));

        public bool IsControlPresentInTheCell(string component_ID, int startRowIndex, int startColumnIndex, int endRowIndex, int endColumnIndex)
        {
            // This converts 0-based indices into the 1-based class suffix. For example, start row
            // 0, column 1, end row 2, column 3 gives dp-grid-layout__item__1-2-3-4. The control is
            // then looked up by its data-component-id.
            string indexes = $"dp-grid-layout__item__{startRowIndex + 1}-{startColumnIndex + 1}-{endRowIndex + 1}-{endColumnIndex + 1}";
            var element = GetElementByCss("[data-component-id='" + component_ID + "']");
            return element.HasClass(indexes);
        }

        public override void AssertControlPosition(string controlName, Point coordinates)
        {
            // The cell is chosen by an exact match of its rendered Location against the given
            // point, so the point should come from GetCellCoordinates. A point that is not a
            // cell's top-left corner finds no cell.
            var parentCell = GetAllCell.FirstOrDefault(s => s.Location == coordinates);

            string gridArea = parentCell.GetCssValue("grid-area");
            // Computed grid-area is read as 'row-start / column-start / row-end / column-end', so
            // '1 / 2 / 3 / 4' gives 1, 2, 3, 4. Convert.ToInt32 accepts the spaces around each
            // part.
            var startRow = Convert.ToInt32(gridArea.Split("/")[0]);
            var startColumn = Convert.ToInt32(gridArea.Split("/")[1]);
            var endRow = Convert.ToInt32(gridArea.Split("/")[2]);
            var endColumn = Convert.ToInt32(gridArea.Split("/")[3]);

            // These numbers are already 1-based, so they go into the class name unchanged. The
            // lookup passes a wait of 20 to the helper.
            var controlLayout = GridContainer.FindElementSafeWithWait(By.ClassName($"dp-grid-layout__item__{startRow}-{startColumn}-{endRow}-{endColumn}"), 20);
            FrameworkUnitTestAssertion.Assert(controlLayout != null, $"Control '{controlName}' does not drag to the mentioned coordinates (X - {coordinates.X} and Y - {coordinates.Y}) position.");
        }

        public void AssertControlSize(Size controlSize, int startRowIndex, int startColumnIndex, int endRowIndex, int endColumnIndex)
        {
            double cellHeight = 0;
            // End indices are exclusive, so tracks from startRowIndex up to endRowIndex - 1 are
            // summed; tracks [100, 50, 80] with start 0 and end 2 give 150. GridRows is re-read on
            // every iteration, and the column loop below works the same way.
            for (int i = startRowIndex; i < endRowIndex; i++)
                cellHeight += GridRows()[i];

            double cellWidth = 0;
            for (int i = startColumnIndex; i < endColumnIndex; i++)
                cellWidth += GridColumns()[i];

            // Passes when both the summed height and the summed width match within tolerance.
            var result = WebTestsHelper.MatchDoubleValuesWithNegotiableValue(cellHeight, controlSize.Height) && WebTestsHelper.MatchDoubleValuesWithNegotiableValue(cellWidth, controlSize.Width);

            FrameworkUnitTestAssertion.Assert(result, $"Control is not loaded in correct size, Cell's Size = 'Height - {cellHeight} and width - {cellWidth}, Control's Size = 'Height - {controlSize.Height} and width {controlSize.Width}");
        }
    }
}
