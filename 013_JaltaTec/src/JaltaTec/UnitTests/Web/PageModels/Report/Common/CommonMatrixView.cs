/*
 * Page model for a matrix report view in Selenium UI tests, which finds the matrix's elements,
 * reads their text, attributes and sizes, clicks them, and asserts on counts and sizes. Every
 * lookup is scoped under the parent element given to the constructor. The container whose id
 * contains "rightDiv_" holds the data cells, which are addressed by rowindex/colindex attributes,
 * and it also holds the vertical dimension headers. The container whose id contains "leftDiv_"
 * holds the horizontal headers, addressed by level and dimentionname attributes. Public members
 * build on small private getters, and they either poll with WaitUntil or wrap their reads in
 * DoSafeFromStaling.
 */
using System;

using System.Collections.Generic;


using System.Drawing;

using System.Linq;

using TorveNor.Utilities.FrameworkUnitTests;


using OpenQA.Selenium;

using JaltaTec.UnitTests.Web.Extenders;



namespace JaltaTec.UnitTests.Web.PageModels.Report.Common

{
    public class CommonMatrixView : BasePage

    {

        /// <summary>
        /// Root element for every search in this class; the page-level driver is never queried
        /// directly.
        /// </summary>
        private IWebElement parentElement = null;

 

        public CommonMatrixView(BasePage page, IWebElement parentElement) : base(page)

        {

            this.parentElement = parentElement;

        }



        /// <summary>
        /// Note the argument order, column then row: column "Q1" and row "East" build the selector
        /// [titlee='Q1 x East data'].
        /// </summary>
        public void ClickCellByRowAndColumnName(string column, string row)

        {

            IWebElement cellElement = null;

            // Polls for up to 5 seconds until the cell exists and is displayed; the element found
            // by the last poll is the one clicked.
            WaitUntil(() =>

            {

                cellElement = parentElement.FindElementSafe(By.CssSelector("[titlee='" + column + " x " + row + " data']"));



                return cellElement != null && cellElement.Displayed;

            }, TimeSpan.FromSeconds(5));

            cellElement.Click();

        }



        /// <summary>
        /// Substring test against the whole text of the MatrixContent block, so "12" also matches a
        /// cell showing "123".
        /// </summary>
        public bool IsDataMatching(string dataToMatch)

        {

            return parentElement.FindElementSafe(By.ClassName("MatrixContent")).Text.Contains(dataToMatch);

        }



        public string MatchRowOrColumnSizeMode(string rowOrcolumn, string mode)

        {

            string attributevalue;

            // Any value other than "row" selects the column style class.
            string className = rowOrcolumn == "row" ? "MatrixViewRowsCellStyle" : "MatrixViewcolumnCellStyle";

            // "AutoSize" reads the rendervalue attribute; every other mode reads rendermode. If
            // parentElement is null the method returns null.
            if(mode == "AutoSize")

            {

                attributevalue = parentElement?.FindElement(By.ClassName(className)).GetAttribute("rendervalue");

            } else

            {

                attributevalue = parentElement?.FindElement(By.ClassName(className)).GetAttribute("rendermode");

            }



            return attributevalue;

        }



        #region Intersection



        /// <summary>
        /// All intersection items in the whole matrix, not limited to one cell.
        /// </summary>
        private IList<IWebElement> GetIntersectionItem() => parentElement?.FindElementsSafe(By.ClassName("MatrixInterSectionData"));



        /// <summary>

        /// Determines whether this instance has intersection data showing.

        /// </summary>

        /// <returns><c>true</c> if this instance has intersection data showing; otherwise, <c>false</c>.</returns>

        public bool HasIntersectionDataShowing

        {

            get

            {

                bool result = false;

                WaitUntil(() =>

                {

                    IList<IWebElement> intersectionText = GetIntersectionItem();

                    // The lifted comparison makes a null list give false rather than throw; result
                    // keeps the last polled value, which is what the getter returns after up to 10
                    // seconds.
                    return result = intersectionText?.Count() > 0;

                }, TimeSpan.FromSeconds(10));

                return result;

            }



        }



        /// <summary>

        /// Determines whether this instance has intersection template text matching.

        /// </summary>

        /// <returns><c>true</c> if this instance has intersection template text matching; otherwise, <c>false</c>.</returns>

        public bool HasIntersectionTemplateTextMatching(string text) => GetIntersectionItem().Any(i => i.Text.Contains(text));

        /// <summary>

        /// Gets all intersection text of cell.

        /// </summary>

        /// <returns>The all intersection text of cell.</returns>

        /// <param name="rowId">Row identifier.</param>

        /// <param name="columnId">Column identifier.</param>

        public string[] GetAllIntersectionTextOfCell(int rowId, int columnId) => GetDataCell(rowId, columnId).FindElementsSafe(By.ClassName("MatrixInterSectionData")).Select(i => i.ScrollTo().Text).ToArray();



        /// <summary>

        /// Asserts the intersection text count of cell.

        /// </summary>

        /// <param name="rowId">Row identifier.</param>

        /// <param name="columnId">Column identifier.</param>

        /// <param name="expectedCount">Expected count.</param>

        /// <param name="failMessage">Fail message.</param>

        public void AssertIntersectionTextCountOfCell(int rowId, int columnId, int expectedCount, string failMessage)

        {

            bool result = false;

            int actualCount = 0;

            // Re-reads the cell on each poll with WaitUntil's default timeout; actualCount keeps
            // the last count seen so the failure message can report it.
            WaitUntil(() => result = (actualCount = GetAllIntersectionTextOfCell(rowId, columnId).Count()) == expectedCount);

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count as '{expectedCount}' but getting '{actualCount}'");

        }





        /// <summary>

        /// Matchs the cell intersection text values.

        /// </summary>

        /// <returns><c>true</c>, if cell intersection text values was matched, <c>false</c> otherwise.</returns>

        /// <param name="rowId">Row identifier.</param>

        /// <param name="columnId">Column identifier.</param>

        /// <param name="intersectionValue">Intersection value.</param>

        public bool MatchCellIntersectionTextValues(int rowId, int columnId, String[] intersectionValue)

        {

            // Starts false, so an empty intersectionValue array returns false.
            Boolean result = false;

            foreach (var item in intersectionValue)

            {

                // Every expected value must appear as an exact whole-string entry; the cell is
                // re-read for each value, and the loop stops at the first miss.
                result = GetAllIntersectionTextOfCell(rowId, columnId).Contains(item);

                if (result is false)

                {

                    break;

                }

            }

            return result;

        }



        /// <summary>

        /// Determines whether this instance has intersection template summary showing.

        /// </summary>

        /// <returns><c>true</c> if this instance has intersection template text matching; otherwise, <c>false</c>.</returns>

        public bool HasIntersectionTemplateSummaryMatching(string text) => GetIntersectionItem().Any(i => i.Text.Contains(text));

        /// <summary>
        /// Counts only displayed intersection items, so hidden ones in collapsed areas are
        /// excluded.
        /// </summary>
        public int GetIntersectingColumnsCount() => GetIntersectionItem().Where(i => i.Displayed).Count();



        #endregion





        #region Dimention



        /// <summary>
        /// Matches by substring of the id because the suffix after "rightDiv_" varies; data cells
        /// are also searched under this element.
        /// </summary>
        private IWebElement GetVerticalDimension() => parentElement?.FindElementSafe(By.CssSelector("div[id*='rightDiv_']"));



        private IWebElement GetHorizontalDimension() => FindElementByCss(parentElement, "div[id*='leftDiv_']", true);


        public void AssertTotalCountOfDataCells(int count, string failMessage, int timeout = 5)

        {

            bool result = false;

            int actualCount = 0;

            // Counts MatrixViewDataCellStyle cells under the vertical container, polling until the
            // count equals the expected value or the timeout in seconds ends.
            WaitUntil(() => result = (actualCount = (GetVerticalDimension().FindElementsSafe(By.ClassName("MatrixViewDataCellStyle"))).ToArray().Count()) == count, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count as '{count}' but getting '{actualCount}.'");

        }


        public bool HasHorizontalDimensionValuesMatched(string[] dimensionName, int level = 0)

        {

            // Stays empty when no cells are found, so an empty expected array then counts as a
            // match.
            List<string> horizontalDimensionName = new List<string>();

            DoSafeFromStaling(() =>

            {

                var cells = GetCellsFromHorizontalDimension(level);

                if (cells.Length != 0)

                {

                    // Reassigned rather than appended, so a repeat run of the callback replaces
                    // earlier results; order follows document order and SequenceEqual is
                    // order-sensitive.
                    horizontalDimensionName = cells.Select(t => t.GetAttribute("dimentionname")).ToList();

                }

            });

            return horizontalDimensionName.SequenceEqual(dimensionName);

        }



        public bool HasVerticalDimensionValuesMatched(string[] dimensionName, int level = 0)

        {

            List<string> verticalDimensionName = new List<string>();

            DoSafeFromStaling(() =>

            {

                var cells = GetValueCellsFromVerticalDimension(level);

                if (cells.Length != 0)

                {

                    // Same pattern as the horizontal check, reading dimentionname in document
                    // order from the vertical container.
                    verticalDimensionName = cells.Select(t => t.GetAttribute("dimentionname")).ToList();

                }

            });

            return verticalDimensionName.SequenceEqual(dimensionName);

        }





        /// <summary>
        /// Level 0 gives td[level='0']; null propagates if the vertical container is not found.
        /// </summary>
        private IWebElement[] GetValueCellsFromVerticalDimension(int level) => GetVerticalDimension()?.FindElements(By.CssSelector($"td[level='{level}']"))?.ToArray();



        /// <summary>
        /// Exact match on the dimentionname attribute; returns null when no cell at that level has
        /// the value.
        /// </summary>
        private IWebElement GetValueCellFromVerticalDimension(int level, string value) => GetValueCellsFromVerticalDimension(level)

                                                                                    ?.FirstOrDefault(i => i.GetAttribute("dimentionname") == value);



        private IWebElement[] GetCellsFromHorizontalDimension(int level) => GetHorizontalDimension()?.FindElements(By.CssSelector($"td[level='{level}']"))?.ToArray();



        private IWebElement GetCellFromHorizontalDimension(int level, string value) => GetCellsFromHorizontalDimension(level)

                                                                                    ?.FirstOrDefault(i => i.GetAttribute("dimentionname") == value);



        /// <summary>
        /// The CSS "+" combinator picks the element right after the matched header cell; with level
        /// 0, value "East" and tagName "td td" the selector is td[level='0'][dimentionname='East']
        /// + td td, meaning td cells inside the following sibling td.
        /// </summary>
        private IWebElement[] GetHorizontalDimensionCellSiblings(int level, string value, string tagName = "td") => GetHorizontalDimension()

                                                                                                               ?.FindElements(By.CssSelector($"td[level='{level}'][dimentionname='{value}'] + {tagName}"))

                                                                                                               ?.ToArray();



        /// <summary>
        /// Searches for the child header only inside the parent header cell, so the same value
        /// under two different parents is told apart.
        /// </summary>
        private IWebElement GetValueCellByParentFromVerticalDimension(int parentLevel, string parentValue, string value, string level) => GetValueCellFromVerticalDimension(parentLevel, parentValue)

                                                                                    ?.FindElement(By.CssSelector($"td[level='{level}'][dimentionname='{value}']"));



        /// <summary>
        /// Child headers of a horizontal parent sit in the sibling cell next to it, which is why
        /// the "td td" suffix is used before filtering on level and dimentionname.
        /// </summary>
        private IWebElement GetCellByParentFromHorizontalDimension(int parentLevel, string parentValue, string value, string level) => GetHorizontalDimensionCellSiblings(parentLevel, parentValue, "td td")

                                                                                    ?.FirstOrDefault(i => i.GetAttribute("level") == level && i.GetAttribute("dimentionname") == value);



        private IWebElement GetCellSwitchIconFromHorizontalDimension(int parentLevel, string parentValue, string leftCellValue = null)

        {

            // Without a left cell, the switch icon is sought in divs of the sibling after the
            // parent header.
            if (leftCellValue == null)

            {

                // First, unlike FirstOrDefault, throws when no element passes the predicate.
                return GetHorizontalDimensionCellSiblings(parentLevel, parentValue, "td div")

                       ?.First(i => i.FindElement(By.ClassName("MatrixView_Switch_DimentionDataView")) != null);

            }

            // With a left cell value, narrows to divs in the td right after that named child cell,
            // for example ... + td td[dimentionname='L'] +td div.
            return GetHorizontalDimensionCellSiblings(parentLevel, parentValue, $"td td[dimentionname='{leftCellValue}'] +td div")

                        ?.First(i => i.FindElement(By.ClassName("MatrixView_Switch_DimentionDataView")) != null);

        }



        /// <summary>
        /// The null-conditional skips the click when the sibling list itself is null.
        /// </summary>
        public void ClickOnCellSwitchIconFromHorizontalDimension(int parentLevel, string parentValue, string leftCellValue = null) =>

            GetCellSwitchIconFromHorizontalDimension(parentLevel, parentValue, leftCellValue)?.Click();



        /// <summary>
        /// Expand/collapse icon inside the vertical header cell with the given level and value.
        /// </summary>
        private IWebElement GetExpandCollapseIconFromVerticalCell(int level, string value) => GetValueCellFromVerticalDimension(level, value)

                                                                                            ?.FindElement(By.ClassName("MatrixViewExpandColumnStyle"));



        public void ClickOnExpandCollapseIconFromVerticalCell(int level, string value) => GetExpandCollapseIconFromVerticalCell(level, value)?.Click();





        /// <summary>
        /// Same lookup as the vertical icon, but on the horizontal header cell.
        /// </summary>
        private IWebElement GetExpandCollapseIconFromHorizontalCell(int level, string value) => GetCellFromHorizontalDimension(level, value)

                                                                                            ?.FindElement(By.ClassName("MatrixViewExpandColumnStyle"));



        public void ClickOnExpandCollapseIconFromHorizontalCell(int level, string value) => GetExpandCollapseIconFromHorizontalCell(level, value)?.Click();





        #endregion



        #region DataCell



        /// <summary>
        /// Row 2, column 3 builds td[rowindex='2'][colindex='3'] inside the vertical container; the
        /// result is assigned inside the callback so the value from its last run is returned.
        /// </summary>
        private IWebElement GetDataCell(int rowindex, int coloumnindex)

        {

            IWebElement dataCell = null;

            DoSafeFromStaling(() => dataCell = GetVerticalDimension()?.FindElement(By.CssSelector($"td[rowindex='{rowindex}'][colindex='{coloumnindex}']")));

            return dataCell;

        }



        public string GetCellValue(int rowId, int columnId)

        {

            string textValue = null;

            // Scrolls the cell's cell-data-cal child into view before reading Text.
            DoSafeFromStaling(() => textValue = GetDataCell(rowId, columnId).FindElementSafe(By.ClassName("cell-data-cal")).ScrollTo().Text);

            return textValue;

        }



        public bool MatchCellValueWithWait(int rowId, int columnId, string CellValue, int timeout = 10)

        {

            bool result = false;

            // Exact string equality, re-read on each poll; returns the last outcome after up to
            // timeout seconds.
            WaitUntil(() => result = GetCellValue(rowId, columnId) == CellValue, TimeSpan.FromSeconds(timeout));

            return result;

        }



        public void ClickOnDataCell(int rowindex, int coloumnindex)

        {

            WaitUntil(() =>

            {



                // Waits up to 5 seconds for the cell to be displayed.
                return GetDataCell(rowindex, coloumnindex).Displayed;

            }, TimeSpan.FromSeconds(5));

            // Fetches the cell again instead of reusing the polled element, so the click goes to a
            // fresh lookup.
            GetDataCell(rowindex, coloumnindex)?.Click();



        }



        #endregion



        /// <summary>
        /// Visibility of a child header located through its parent's sibling cell.
        /// </summary>
        public bool HasSiblingOfHorizontalDimensionVisible(int parentLevel, string parentValue, string value, string level) => GetCellByParentFromHorizontalDimension(parentLevel, parentValue, value, level).Displayed;



        /// <summary>
        /// Visibility of a child header located inside its parent vertical header cell.
        /// </summary>
        public bool HasChildOfVerticalDimensionVisible(int parentLevel, string parentValue, string value, string level) => GetValueCellByParentFromVerticalDimension(parentLevel, parentValue, value, level).Displayed;



        /// <summary>
        /// Rendered pixel size of a vertical header cell, found by level and value.
        /// </summary>
        public Size GetSizeOfVerticalValueCell(int level, string value) => GetValueCellFromVerticalDimension(level, value).Size;



        public Size GetSizeOfHorizontalValueCell(int level, string value) => GetCellFromHorizontalDimension(level, value).Size;



        public Size GetSizeOfDataCell(int rowIndex, int coloumnIndex) => GetDataCell(rowIndex, coloumnIndex).Size;

        public void AssertCellSize(int rowIndex, int coloumnIndex, int expectedHeight, int expectedWidth)

        {

            // Allowed pixel difference: an expected height of 40 passes at 38 to 42 and fails at
            // 43.
            int toleranceValue = 2;

            // Height and width come from two separate lookups of the same cell.
            int actualHeight = GetSizeOfDataCell(rowIndex, coloumnIndex).Height;

            bool resultHeight = Math.Abs(actualHeight - expectedHeight) <= toleranceValue && !(Math.Abs(actualHeight - expectedHeight) < (-toleranceValue));

            if (!resultHeight)

                FrameworkUnitTestAssertion.AssertAlways($"Cell with rowIndex {rowIndex} height does not matched. Expected: {expectedHeight} and Actual: {actualHeight}");



            int actualWidth = GetSizeOfDataCell(rowIndex, coloumnIndex).Width;

            bool resultWidth = Math.Abs(actualWidth - expectedWidth) <= toleranceValue && !(Math.Abs(actualWidth - expectedWidth) < (-toleranceValue));

            if (!resultWidth)

                FrameworkUnitTestAssertion.AssertAlways($"Cell with column index {coloumnIndex} width does not matched. Expected: {expectedWidth} and Actual: {actualWidth}");



        }



    }

}
