/*
 * Lets a Selenium test read the rendered size of a form tile by locating its grid container within
 * the tile's layout element.
 */
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using SeleniumExtras.PageObjects;


namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class FormTilePart: BaseSilverPart
    {
        public FormTilePart(BasePage page, string componentId) : base(page, componentId) {
        }

        /// <summary>
        /// Returns the grid container's width and height, not the size of the whole tile.
        /// </summary>
        public Size GetFormSize() {
            return this.SilverPartLayoutElement.FindElementSafe(By.ClassName("dp-container-grid")).Size;
        }
    }
}
