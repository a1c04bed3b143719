/*
 * Page-object for a horizontal stack layout in UI tests. It finds the stack container once in the
 * constructor, then reads the cell elements from it again on every call, so sizes and CSS come
 * from the live page. Width totals drive both the scrollbar check and the remaining-space
 * assertion. Cell paddings parsed from computed CSS give the inner and outer margins. Assertion
 * methods throw a plain Exception that carries the expected and actual values.
 */
using OpenQA.Selenium;
using System.Drawing;
using System.Linq;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverHorizontalStack : BaseLayout
    {
        private readonly IWebElement horizontalStackContainer;
        public SilverHorizontalStack(BasePage page, string componentId) : base(page, componentId)
        {
            horizontalStackContainer = FindElementByCss(ControlLayoutElement, ".dp-stack-horizontal", true);
        }

        private Size ContainerSize => horizontalStackContainer.Size;
        private IWebElement[] GetAllCell()
        {
            return horizontalStackContainer.FindElementsSafe(By.ClassName("dp-stack-horizontal__cell")).ToArray();
        }
        /// <summary>
        /// Queries the whole cell list again on each call; an index outside the current cell count
        /// throws IndexOutOfRangeException.
        /// </summary>
        private IWebElement GetCellByIndex(int index) => GetAllCell()[index];

        #region Helpers
        public Size GetCellSize(int index) => GetCellByIndex(index).Size;
        /// <summary>
        /// Sums the rendered widths of all cells: cells of 120 and 200 give 320, and no cells give
        /// 0.
        /// </summary>
        public int GetTotalCellWidth()
        {
            int totalWidth = 0;
            for (int i = 0; i < GetAllCell().Length; i++)
            {
                totalWidth = totalWidth + GetCellByIndex(i).Size.Width;
            }
            return totalWidth;
        }
        public bool HasHorizontalScrollBar()
        {
            // All three must hold: vertical overflow hidden, horizontal overflow auto, and a total
            // cell width greater than the container width.
            if (horizontalStackContainer.GetCssValue("overflow-y") == "hidden" && horizontalStackContainer.GetCssValue("overflow-x") == "auto" && GetTotalCellWidth() > ContainerSize.Width)
                return true;
            return false;
        }
        #endregion

        #region Assertaion Methods
        public void AssertRemainingSpaces(int expectedRemainingSpaces, string failMessage)
        {
            // Container width minus total cell width, e.g. 500 - 450 = 50.
            int actualRemainingSpace = ContainerSize.Width - GetTotalCellWidth();
            // Only a positive remaining space is checked; when the cells fill or exceed the
            // container (0 or negative), nothing is thrown whatever was expected.
            if (actualRemainingSpace != expectedRemainingSpaces && actualRemainingSpace > 0)
                throw new System.Exception($"{failMessage}, Expected Remaining Spaces '{expectedRemainingSpaces}', and Getting '{actualRemainingSpace}' ");
        }
        public void AssertCellsWidth(int[] expectedCellsWidth, string failMessage)
        {
            // Allows ±2 pixels per cell; expectedCellsWidth needs at least one entry per cell, and
            // extra entries are ignored.
            for (int i = 0; i < GetAllCell().Length; i++)
            {
                int diff = GetCellByIndex(i).Size.Width - expectedCellsWidth[i];
                if (diff > 2 || diff < -2)
                    throw new System.Exception($"{failMessage}, Expected Cell's Width For Index '{i}' is '{expectedCellsWidth[i]}', and Getting Cell's Width'{GetCellByIndex(i).Size.Width}' ");
            }
        }

        /// <summary>
        /// Computed values such as "8px" become 8 once "px" is stripped; a fractional value such as
        /// "7.5px" makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public void AssertInnerMargin(int expectedInnerMargin, int rightCellIndex, int leftCellIndex)
        {
            //inner margin is equal to right padding of right block + left padding of left block
            int rightCellRightPadding = System.Convert.ToInt32(GetCellByIndex(rightCellIndex).GetCssValue("padding-right").Replace("px", ""));
            int leftCellLeftPadding = System.Convert.ToInt32(GetCellByIndex(leftCellIndex).GetCssValue("padding-left").Replace("px", ""));
            var actualInnerMargin = rightCellRightPadding + leftCellLeftPadding;
            if (actualInnerMargin != expectedInnerMargin)
                throw new System.Exception($"Given Inner margin to horizontal stack layout is not matching, expected '{expectedInnerMargin}' actual '{actualInnerMargin}'.");
        }

        /// <summary>
        /// The inner margin between the cell at the index and the cell to its right.
        /// </summary>
        public void AssertInnerMargin(int expectedInnerMargin, int cellIndex)
        {
            // For the last cell, cellIndex + 1 is past the end, and the cell lookup throws.
            AssertInnerMargin(expectedInnerMargin, cellIndex, cellIndex + 1);
        }

        /// <summary>
        /// Reads only the first cell's padding and parses it the same way as the inner margin.
        /// </summary>
        public void AssertOuterMargin(int expectedOuterMargin)
        {
            //outer margin is equal to padding of stack cell
            int actualOuterMargin = System.Convert.ToInt32(GetAllCell().First().GetCssValue("padding").Replace("px", ""));
            if (actualOuterMargin != expectedOuterMargin)
                throw new System.Exception($"Given Outer margin to horizontal stack layout is not matching, expected '{expectedOuterMargin}' actual '{actualOuterMargin}'.");
        }
        #endregion
    }
}
