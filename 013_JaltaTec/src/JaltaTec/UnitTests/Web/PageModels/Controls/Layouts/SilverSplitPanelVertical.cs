/*
 * Page-object for a vertical split panel in UI tests. It caches the container and the splitter bar
 * and reads the cell list again each time, mapping the top cell to the first cell found and the
 * bottom cell to the last. AssertPanelSize takes the container height, subtracts the splitter,
 * splits the rest by a percentage and compares the result with the rendered cells. The other
 * members check which cell holds a component and whether a cell has an exact size.
 */
using System;
using System.Drawing;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverSplitPanelVertical : BaseLayout
    {
        private readonly IWebElement verticalSplitPanelContainer;
        private readonly IWebElement verticalSplitter;
        public SilverSplitPanelVertical(BasePage page, string componentId) : base(page, componentId)
        {
            verticalSplitPanelContainer = FindElementByCss(ControlLayoutElement, ".dp-split-vertical", true);
            verticalSplitter = FindElementByCss(verticalSplitPanelContainer, ".dp-split-vertical__splitter", true);
        }

        private IWebElement[] GetCells() 
        {
            return verticalSplitPanelContainer.FindElementsSafe(By.ClassName("dp-split-vertical__cell")).ToArray();
        }
        private IWebElement GetCell(VerticalCell cellPosition) 
        {
            // Any value other than Top picks the last cell, so with a single cell both positions
            // refer to it; with no cells, First throws InvalidOperationException.
            return cellPosition == VerticalCell.Top ? GetCells().First() : GetCells().Last();
        }

        public bool IsControlLoadedInCorrectCell(VerticalCell cellPosition, string componentId)
        {
            return GetCell(cellPosition).HasChild(By.CssSelector($"[data-component-id='{componentId}']"));
        }
        public void AssertControlSize(VerticalCell cellPosition, Size controlSize) 
        {
            // Both height and width must match exactly; this check has no pixel tolerance.
            if (GetCell(cellPosition).Size.Height != controlSize.Height || GetCell(cellPosition).Size.Width != controlSize.Width)
                throw new System.Exception($"Control is not loaded in correct size, {cellPosition} Cell's Size = " +
                    $"'Height - {GetCell(cellPosition).Size.Height} and width - {GetCell(cellPosition).Size.Width}, " +
                    $"Control's Size = 'Height - {controlSize.Height} and width {controlSize.Width}");
        }

        #region  Assertion Methods
        public void AssertPanelSize(int firstCellPercentage)
        {
            var containerHeight = verticalSplitPanelContainer.Size.Height;
            var splitterHeight = verticalSplitter.Size.Height;
            var totalAvailableHeight = containerHeight - splitterHeight;
            // Example: a container 600 high with a splitter 8 high leaves 592; at 25 percent the
            // top cell expects 148 and the bottom 444. At 33 percent, 195.36 rounds to 195,
            // leaving 397.
            var firstCellExpectedHeight = (int)Math.Round((double)(totalAvailableHeight * firstCellPercentage) / 100, MidpointRounding.AwayFromZero);
            var secondCellExpectedHeight = totalAvailableHeight - firstCellExpectedHeight;
            var firstCellActualHeight = GetCells().First().Size.Height;
            var secondCellActualHeight = GetCells().Last().Size.Height;

            var firstCellHeightDiff = firstCellExpectedHeight - firstCellActualHeight;
            var secondCellHeightDiff = secondCellExpectedHeight - secondCellActualHeight;
            
            // Each difference must lie strictly between -2 and 2, so a cell passes only when it is
            // at most 1 pixel off in either direction.
            bool isPanelSizeMatched = firstCellHeightDiff < 2 && firstCellHeightDiff > -2 && secondCellHeightDiff < 2 && secondCellHeightDiff > -2;
            if (!isPanelSizeMatched)
                throw new System.Exception($"Fail: Panels are not loaded in expected size when given first cell percentage as '{firstCellPercentage}." +
                                            $" First Panel's height - Expected ({firstCellExpectedHeight}) and Getting ({firstCellActualHeight}), " +
                                            $"Second Panel's height - Expected ({secondCellExpectedHeight}) and Getting ({secondCellActualHeight}).");
        }
        #endregion
    }
}
