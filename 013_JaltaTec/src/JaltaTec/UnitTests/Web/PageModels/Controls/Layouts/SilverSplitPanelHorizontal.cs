/*
 * Page-object for a horizontal split panel in UI tests. It caches the container and the splitter
 * bar and reads the cell list again each time, mapping the left cell to the first cell found and
 * the right cell to the last. AssertPanelSize takes the container width, subtracts the splitter,
 * splits the rest by a percentage and compares the result with the rendered cells. The other
 * members check which cell holds a component and whether a cell has an exact size.
 */
using System;
using System.Drawing;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;
using OpenQA.Selenium.Interactions;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverSplitPanelHorizontal : BaseLayout
    {
        private readonly IWebElement horizontalSplitPanelContainer;
        private readonly IWebElement horizontalSplitter;

        public SilverSplitPanelHorizontal(BasePage page, string componentId) : base(page, componentId)
        {
            horizontalSplitPanelContainer = FindElementByCss(ControlLayoutElement, ".dp-split-horizontal", true);
            horizontalSplitter = FindElementByCss(horizontalSplitPanelContainer, ".dp-split-horizontal__splitter", true);
        }

        private IWebElement[] GetCells()
        {
            return horizontalSplitPanelContainer.FindElementsSafe(By.ClassName("dp-split-horizontal__cell")).ToArray();
        }
        private IWebElement GetCell(HorizontalCell cellPosition)
        {
            // Any value other than Left picks the last cell, so with a single cell both positions
            // refer to it; with no cells, First throws InvalidOperationException.
            return cellPosition == HorizontalCell.Left ? GetCells().First() : GetCells().Last();
        }

        public bool IsControlLoadedInCorrectCell(HorizontalCell cellPosition, string componentId)
        {
            return GetCell(cellPosition).HasChild(By.CssSelector($"[data-component-id='{componentId}']"));
        }
        public void AssertControlSize(HorizontalCell cellPosition, Size controlSize)
        {
            // Both dimensions must match exactly; this check has no pixel tolerance.
            if (GetCell(cellPosition).Size.Height != controlSize.Height || GetCell(cellPosition).Size.Width != controlSize.Width)
                throw new System.Exception($"Control is not loaded in correct size, {cellPosition} Cell's Size = " +
                    $"'Height - {GetCell(cellPosition).Size.Height} and width - {GetCell(cellPosition).Size.Width}, " +
                    $"Control's Size = 'Height - {controlSize.Height} and width {controlSize.Width}");
        }

        #region  Assertion Methods
        public void AssertPanelSize(int firstCellPercentage)
        {
            var containerWidth = horizontalSplitPanelContainer.Size.Width;
            var splitterWidth = horizontalSplitter.Size.Width;
            var totalAvailableWidth = containerWidth - splitterWidth;
            // Example: a container 1000 wide with a splitter 10 wide leaves 990; at 30 percent the
            // first cell expects 297 and the second 693. Halves round away from zero, so 50
            // percent of 5 gives 3.
            var firstCellExpectedWidth = (int)Math.Round((double)(totalAvailableWidth * firstCellPercentage) / 100, MidpointRounding.AwayFromZero);
            var secondCellExpectedWidth = totalAvailableWidth - firstCellExpectedWidth;
            var firstCellActualWidth = GetCells().First().Size.Width;
            var secondCellActualWidth = GetCells().Last().Size.Width;

            var firstCellWidthDiff = firstCellExpectedWidth - firstCellActualWidth;
            var secondCellWidthDiff = secondCellExpectedWidth - secondCellActualWidth;
            
            // Each difference must lie strictly between -2 and 2, so a cell passes only when it is
            // at most 1 pixel off in either direction.
            bool isPanelSizeMatched = firstCellWidthDiff < 2 && firstCellWidthDiff > -2 && secondCellWidthDiff < 2 && secondCellWidthDiff > -2;
            if (!isPanelSizeMatched)
                throw new System.Exception($"Fail: Panels are not loaded in expected size when given first cell percentage as '{firstCellPercentage}." +
                                            $" First Panel's width - Expected ({firstCellExpectedWidth}) and Getting ({firstCellActualWidth}), " +
                                            $"Second Panel's width - Expected ({secondCellExpectedWidth}) and Getting ({secondCellActualWidth}).");
        }
        #endregion
    }
}
