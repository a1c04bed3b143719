/*
 * Page model for a diagram tile part: the constructor locates the ".diagram-tile-part" canvas
 * holder inside the control's layout, and Tile wraps it in a DiagramTileControl.
 */
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels.PageControls.Tiles;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class DiagramTileViewPart : BaseControl
    {
        public DiagramTileViewPart(BasePage page, string componentId) : base(page, componentId)
        {
            // Looked up once with a five-second wait; Tile reuses this element.
            canvasHolder = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(ControlLayoutElement, ".diagram-tile-part", false);
        }

        DiagramTileControl tileControl = null;

        private IWebElement canvasHolder = null;

        public DiagramTileControl Tile
        {
            get
            {
                // Created on first access and cached, so all callers share one tile wrapper.
                if (tileControl == null)
                {
                    tileControl = new DiagramTileControl(this, canvasHolder);
                }
                return tileControl;
            }
        }
    }
}
