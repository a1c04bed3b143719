/*
 * Test page part that lazily wraps its layout element in a TileControl, created once with tile
 * index 0 and the part's driver, and forwards tile-type changes to it.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class TilePart : BaseSilverPart
    {
        /// <summary>
        /// This Property provides access to Tile Control
        /// </summary>
        private TileControl tileControl = null;
        public TileControl TileControl
        {
            get
            {
                if (this.tileControl == null)
                    this.tileControl = new TileControl(this.SilverPartLayoutElement, this._driver, 0);
                return this.tileControl;
            }
        }

        public TilePart(BasePage page, string componentId):base(page, componentId) {}

        public TilePart SetTileType(TileType tileType)
        {
            TileControl.SetTileType(tileType);
            // Returns this part so that calls can be chained.
            return this;
        }
    }
}
