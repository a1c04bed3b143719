/*
 * Adds only a constructor that passes its arguments unchanged to TileProvider.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class NormalTile : TileProvider
    {
        public NormalTile(IWebElement silverPart, BasePage page, int tileIndex = 0) : base(silverPart, page, tileIndex)
        {
        }
    }
}
