/*
 * Page-object for a vertical stack layout in UI tests. The container is cached, but the
 * VerticalStackContainer property finds it again when it is missing or stale, and cell lookups go
 * through that property on each call. Height totals drive the scrollbar check and the
 * remaining-space assertion. Paddings parsed from computed CSS give the margins. PerformDrop
 * releases a drag at an offset inside the container. Assertion methods throw a plain Exception
 * that carries the expected and actual values.
 */
using System.Drawing;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverVerticalStack : BaseLayout
    {
        private IWebElement verticalStackContainer;
        public SilverVerticalStack(BasePage page, string componentId) : base(page, componentId)
        {
            verticalStackContainer = FindElementByCss(ControlLayoutElement, ".dp-stack-vertical", true);
        }
        private IWebElement VerticalStackContainer
        {
            get
            {
                if (verticalStackContainer == null || verticalStackContainer.IsStale())
                    verticalStackContainer = FindElementByCss(ControlLayoutElement, ".dp-stack-vertical", true);
                return verticalStackContainer;
            }
        }

        /// <summary>
        /// Reads the cached field directly, so it reflects a new element only after
        /// VerticalStackContainer has replaced it.
        /// </summary>
        private Size ContainerSize => verticalStackContainer.Size;
        private IWebElement[] GetAllCell()
        {
            return VerticalStackContainer.FindElementsSafe(By.ClassName("dp-stack-vertical__cell")).ToArray();
        }
        /// <summary>
        /// Queries the whole cell list again on each call; an index outside the current cell count
        /// throws IndexOutOfRangeException.
        /// </summary>
        private IWebElement GetCellByIndex(int index) => GetAllCell()[index];

        #region Helpers
        public Size GetCellSize(int index) => GetCellByIndex(index).Size;
        /// <summary>
        /// Example: cells of 40, 60 and 80 give 180, and no cells give 0.
        /// </summary>
        public int GetTotalCellHeight()
        {
            int totalHeight = 0;
            for (int i = 0; i < GetAllCell().Length; i++)
            {
                totalHeight = totalHeight + GetCellByIndex(i).Size.Height;
            }
            return totalHeight;
        }
        public bool HasVerticalScrollBar()
        {
            bool hasScrollBar = false;
            // Polls for up to 10 seconds; once the flag turns true it stays true, and the method
            // returns whatever it holds when the wait ends.
            WaitUntil(() => 
            {
                DoSafeFromStaling(() =>
                {
                    // Mirrors the horizontal check: vertical overflow auto, horizontal overflow
                    // hidden, and a total cell height greater than the container height.
                    if (VerticalStackContainer.GetCssValue("overflow-y") == "auto" && 
                        VerticalStackContainer.GetCssValue("overflow-x") == "hidden" && 
                        GetTotalCellHeight() > ContainerSize.Height)
                        hasScrollBar = true;
                });
                return hasScrollBar;
            }, System.TimeSpan.FromSeconds(10));
            return hasScrollBar;
        }
        #endregion

        #region Assertaion Methods
        public void AssertRemainingSpaces(int expectedRemainingSpaces, string failMessage)
        {
            // Example: a container 400 high with 350 of cells leaves 50.
            int actualRemainingSpace = ContainerSize.Height - GetTotalCellHeight();
            // Zero or negative remaining space is never reported, whatever was expected.
            if (actualRemainingSpace != expectedRemainingSpaces && actualRemainingSpace > 0)
                throw new System.Exception($"{failMessage}, Expected Remaining Spaces '{expectedRemainingSpaces}', and Getting '{actualRemainingSpace}' ");
        }
        public void AssertCellsHeight(int[] expectedCellsHeight, string failMessage)
        {
            // Allows ±2 pixels per cell; expectedCellsHeight needs at least one entry per cell,
            // and extra entries are ignored.
            for (int i = 0; i < GetAllCell().Length; i++)
            {
                int diff = GetCellByIndex(i).Size.Height - expectedCellsHeight[i];
                if (diff > 2 || diff < -2)
                    throw new System.Exception($"{failMessage}, Expected Cell's Height For Index '{i}' is '{expectedCellsHeight[i]}', and Getting Cell's Height'{GetCellByIndex(i).Size.Height}' ");
            }
        }

        /// <summary>
        /// Values such as "12px" become 12 once "px" is stripped; a fractional value makes
        /// Convert.ToInt32 throw FormatException. An index past the last cell throws on lookup.
        /// </summary>
        public void AssertInnerMargin(int expectedInnerMargin, int topCellIndex, int bottomCellIndex)
        {
            //inner margin is equal to bottom padding of top block + top padding of bottom block
            int topCellBottomPadding = System.Convert.ToInt32(GetCellByIndex(topCellIndex).GetCssValue("padding-bottom").Replace("px", ""));
            int bottomCellTopPadding = System.Convert.ToInt32(GetCellByIndex(bottomCellIndex).GetCssValue("padding-top").Replace("px", ""));
            var actualInnerMargin = topCellBottomPadding + bottomCellTopPadding;
            if (actualInnerMargin != expectedInnerMargin)
                throw new System.Exception($"Given Inner margin to vertical stack layout is not matching, expected '{expectedInnerMargin}' actual '{actualInnerMargin}'.");
        }

        /// <summary>
        /// Reads only the first cell's padding and parses it the same way as the inner margin.
        /// </summary>
        public void AssertOuterMargin(int expectedOuterMargin)
        {
            //outer margin is equal to padding of stack cell
            int actualOuterMargin = System.Convert.ToInt32(GetAllCell().First().GetCssValue("padding").Replace("px", ""));
            if (actualOuterMargin != expectedOuterMargin)
                throw new System.Exception($"Given Outer margin to vertical stack layout is not matching, expected '{expectedOuterMargin}' actual '{actualOuterMargin}'.");
        }
        #endregion

        public override void PerformDrop(Actions action, Point coordinates)
        {
            // The release point is given as an offset relative to the container element, which the
            // property finds again if it has gone stale.
            action.MoveToElement(VerticalStackContainer, coordinates.X, coordinates.Y)
                .Release().Build().Perform();

            // Reads Displayed through the property, which finds the container again if the drop
            // left the old reference stale.
            DoSafeFromStaling(() => 
            {
                bool displayed = VerticalStackContainer.Displayed;
            });
        }
    }
}
