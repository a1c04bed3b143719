/*
 * Test page part that lazily builds a TilePageControl for the first tile holder inside its layout
 * element and reuses it on later reads.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    class TilePagePart:BaseSilverPart
    {
        /// <summary>
        /// This Property provides access to Tile Page Control
        /// </summary>
        private TilePageControl tileControl = null;
        public TilePageControl TilePageControl
        {
            get
            {
                // Created once with tile index 0, passing this part as the control's page.
                if (this.tileControl == null)
                    this.tileControl = new TilePageControl(this.SilverPartLayoutElement, this, 0);
                return this.tileControl;
            }
        }

        public TilePagePart(BasePage page, string componentId) : base(page, componentId) { }
    }
}
