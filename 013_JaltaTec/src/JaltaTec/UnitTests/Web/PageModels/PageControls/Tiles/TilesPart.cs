/*
 * Page model for a tiles part. It finds the visible tile holder and the separator once, when
 * constructed. Tests then set a type on each tile by position, check tile sizes, orientation and
 * separator styling, and click a tile by its data-bus-value attribute. SetTileTypes fills the
 * TileControls list that AssertTilesSize walks, so sizes are checked only for tiles typed
 * beforehand.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class TilesPart : BaseSilverPart
    {
        /// <summary>
        /// Filled only by SetTileTypes; an empty list makes AssertTilesSize pass with no checks.
        /// </summary>
        public List<TileControl> TileControls = new List<TileControl>();
        IWebElement tilesHolder = null;
        IWebElement tileSeparator = null;

        public TilesPart(BasePage page, string componentId) : base(page, componentId) 
        {
            // Both lookups run once here, and later reads use these stored elements rather than
            // searching again.
            tilesHolder = this.WaitableDriver.GetElementByCssSelector(this.SilverPartLayoutElement, ".tiles-holder .tile-part:visible");
            tileSeparator = this.SilverPartLayoutElement.FindElementSafe(By.ClassName("tp-sep"));
        }

        /// <summary>
        /// Null when no separator was found, through the null-conditional.
        /// </summary>
        public string SeparatorWidth {  get => tileSeparator?.GetCssValue("width"); }
        public bool IsHorizontal { get => tilesHolder.FindParent(".tiles-holder").HasClass("horizontal-tiles-holder"); }

        public void SetTileTypes(params TileType[] tileTypes)
        {
            // Tile i gets tileTypes[i], counting from 0. The list is never cleared, so a second
            // call appends those positions again.
            for (int i = 0; i < tileTypes.Length; i++)
            {
                TileControl actualCtrlTile = GetTileByIndex(i);
                actualCtrlTile.SetTileType(tileTypes[i]);
                TileControls.Add(actualCtrlTile);
            }
        }

        public void AssertTilesSize(Size size)
        {
            foreach (var ctrlTile in TileControls)
            {
                var tileSize = ctrlTile.TileSize;
                // Up to 1 pixel of difference passes. Expected 100x50 against actual 101x49
                // passes, while an actual height of 102 fails.
                bool actual_height = Math.Abs(tileSize.Height - size.Height) <= 1;
                bool actual_width = Math.Abs(tileSize.Width - size.Width) <= 1;

                FrameworkUnitTestAssertion.Assert(actual_height, string.Format("Fail: Tile does not have expected height, Expected:{0}, Actual: {1}", size.Height, tileSize.Height));
                FrameworkUnitTestAssertion.Assert(actual_width, string.Format("Fail: Tile does not have expected width, Expected:{0}, Actual: {1}", size.Width, tileSize.Width));
            }
        }
        #region Actions

        IWebElement GetTileByDataBusValue(string dataBusValue)
        {
            // Takes the first element whose data-bus-value equals the given text; no match ends
            // the test with FrameworkAssertion.
            var busValueElement = this.SilverPartLayoutElement.FindElementSafe(By.CssSelector("[data-bus-value='" + dataBusValue + "']"));
            if (busValueElement == null)
                throw new FrameworkAssertion("Specified Tile is not found");
            return busValueElement;
        }

        public void ClickOnTile(string dataBusValue)
        {
            var dataBusValElement = GetTileByDataBusValue(dataBusValue);
            dataBusValElement.SafeClick();
        }
        #endregion

        private TileControl GetTileByIndex(int tileIndex)
        {
            // Each call makes a new TileControl, so two calls for one index give separate objects.
            return new TileControl(this.SilverPartLayoutElement, _driver, tileIndex);
        }

        public void AssertSepratorColor(string color)
        {
            AssertCssValue(tileSeparator, "background-color", color, "Separator color does not matched.");
        }
    }
}
