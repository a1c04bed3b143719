using OpenQA.Selenium;
using System.Collections.Generic;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class TilesPagePart : BaseSilverPart
    {
        #region Properties

        /// <summary>
        /// This Property provides access to Separator
        /// </summary>
        private readonly IWebElement separator;

        /// <summary>
        /// This Property provides the container of tiles
        /// </summary>
        private readonly IWebElement tilesContainer;

        /// <summary>
        /// This Property provides list of Tile controls
        /// </summary>
        public List<TilePageControl> TileControls { get; private set; }
        #endregion

        /// <summary>
        /// Initialize new object of Tile Page Part
        /// </summary>
        /// <param name="page">Page</param>
        /// <param name="componentId">Component Id</param>
        public TilesPagePart(BasePage page, string componentId) : base(page, componentId)
        {
            // Separator and container are looked up once in the constructor, so a re-rendered part
            // leaves these references stale.
            separator = WaitableDriver.GetElementByCssSelector(SilverPartLayoutElement, ".dp-simple-tiles__separator", assertNotNull: true);
            tilesContainer = WaitableDriver.GetElementByCssSelector(SilverPartLayoutElement, ".dp-simple-tiles", assertNotNull: true);
        }


        #region Actions

        /// <summary>
        /// This Property provides separator width
        /// </summary>
        public int SeparatorWidth => IsHorizontal ? separator.Size.Width : separator.Size.Height;

        /// <summary>
        /// This Property check hosts either horizontal or vertical
        /// </summary>
        public bool IsHorizontal => tilesContainer.HasClass("horizontal-align");

        /// <summary>
        /// This Property check whether tiles have loaded on the page or not
        /// </summary>
        public bool HasTilesLoaded => SilverPartLayoutElement.FindElementsSafe(By.ClassName("dp-tile-part__holder")).Count > 0;

        /// <summary>
        /// This Method asserts tile size
        /// </summary>
        /// <param name="sizes">Expected Sizes</param>
        public void AssertTilesSize(System.Drawing.Size[] sizes)
        {
            // Sizes are matched to tiles by index, so BuildTiles must have created at least
            // sizes.Length tiles.
            for (int i = 0; i < sizes.Length; i++)
            {
                var actual = TileControls[i].TileSize;
                // A difference of up to one pixel is accepted to absorb sub-pixel rounding.
                var HeighOk = Math.Abs(actual.Height - sizes[i].Height) <= 1;
                var WidthOk = Math.Abs(actual.Width - sizes[i].Width) <= 1;

                FrameworkUnitTestAssertion.Assert(HeighOk, string.Format("Fail: Tile at index: {0} does not have expected height, Expected:{1}, Actual: {2}", i, sizes[i].Height, actual.Height));
                FrameworkUnitTestAssertion.Assert(WidthOk, string.Format("Fail: Tile at index: {0} does not have expected height, Expected:{1}, Actual: {2}", i, sizes[i].Width, actual.Width));
            }
        }

        /// <summary>
        /// This Method asserts separator color
        /// </summary>
        /// <param name="expectedColor">Expected color</param>
        public void AssertSeparatorColor(string expectedColor)
        {
            AssertCssValue(separator, "background-color", expectedColor, "Fail: Separator color does not match");
        }

        /// <summary>
        /// This Method Asserts separator custom style
        /// </summary>
        /// <param name="CustomsStyles"></param>
        public void AssertSeparatorStyle(List<(string, string)> CustomsStyles)
        {
            foreach (var style in CustomsStyles)
            {
                var styleName = style.Item1;
                var color = style.Item2;
                AssertCssValue(separator, styleName, color, "Fail: Style '" + styleName + "' does not match");
            }
        }

        /// <summary>
        /// This method assert container custom styles
        /// </summary>
        /// <param name="CustomsStyles">List styles of containers</param>
        public void AssertContainerCustomStyle(List<(string, string)> CustomsStyles)
        {
            foreach (var style in CustomsStyles)
            {
                var styleName = style.Item1;
                var color = style.Item2;
                AssertCssValue(tilesContainer, styleName, color, "Fail: Style '" + styleName + "' does not match");
            }
        }

        /// <summary>
        /// This method build the tiles
        /// </summary>
        /// <param name="numberOfTiles">Number Of Tiles</param>
        public TilesPagePart BuildTiles(int numberOfTiles)
        {
            // Waits up to 5 seconds for any tile holder, but does not check that numberOfTiles of
            // them exist.
            WaitUntil(() => HasTilesLoaded, TimeSpan.FromSeconds(5));
            TileControls = new List<TilePageControl>();
            for (int i = 0; i < numberOfTiles; i++)
            {
                // Each control resolves its tile lazily by index, so building more controls than
                // tiles fails only when one is used.
                TilePageControl tile = new TilePageControl(SilverPartLayoutElement, this, i);
                TileControls.Add(tile);
            }
            return this;
        }
        #endregion
    }
}
