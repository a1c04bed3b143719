/*
 * Base for tile page models. It finds the tile element as the tileIndex-th element with
 * ContainerClass under the part element, querying again on every read, and offers load checking,
 * clicking, a background color assertion, and cached Title and Image wrappers. Style reads font
 * and alignment CSS from one element and reports staleness, Title binds that to the title's td,
 * and Image reads an img's size, source and flex alignment along with its parent's background.
 */
using System;
using System.Drawing;
using System.Linq;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public abstract class TileProvider : BasePage
    {
        #region Fields
        /// <summary>
        /// Subclasses override this to target another container class; TilePageControl uses holder
        /// elements.
        /// </summary>
        protected virtual string ContainerClass => "tile-part";

        /// <summary>
        /// The lookup runs on each access. ElementAt throws when tileIndex is at or past the number
        /// of matching elements.
        /// </summary>
        protected IWebElement TilePart => silverPart.FindElementsSafe(By.ClassName(ContainerClass))?.ElementAt(tileIndex);

        public System.Drawing.Size TileSize => this.TilePart.Size;

        private Title title = null;

        private Image image = null;

        private IWebElement silverPart = null;

        private int tileIndex = 0;

        #endregion

        public TileProvider(IWebElement silverPart, BasePage page, int tileIndex = 0) : base(page)
        {
            this.silverPart = silverPart;
            this.tileIndex = tileIndex;
        }

        #region Methods

        public bool IsLoaded()
        {
            var result = false;
            // Each poll first waits for the spinner, then stores whether the tile exists and is
            // displayed. result therefore holds the latest poll's outcome.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    WaitUntilSpinnerGone();
                    return result = TilePart != null && TilePart.Displayed;
                });
            });
            return result;
        }

        public Title TileTitle
        {
            get
            {
                // Title and Image are built on first use and kept afterwards, unlike
                // TileLabel.Style, which is rebuilt when stale.
                if (title == null)
                    title = new Title(TilePart.FindElementSafe(By.ClassName("tileTitle")), this);
                return title;
            }
        }

        public Image Image
        {
            get
            {
                if (image == null)
                    image = new Image(TilePart);
                return image;
            }
        }

        public void AssertBackgroundColor(string color)
        {
            AssertCssValue(this.TilePart, "background-color", color, "Tile background color does not matched");
        }

        /// <summary>
        /// This Method provides clickable functionality for the tile control
        /// </summary>
        public void Click()
        {
            TilePart.Click();
        }
        #endregion
    }

    public class Title : Style
    {
        public Style Style { get; private set; }

        public Title(IWebElement title, BasePage page) : base(title.FindElementSafe(By.TagName("td")), page)
        { }

        public string Text => tileElement.Text;
    }

    public class Style : BasePage
    {
        protected IWebElement tileElement = null;

        public Style(IWebElement element, BasePage page):base(page)
        {
            tileElement = element;
        }

        public bool IsStale => tileElement.IsStale();

        public string FontSize => tileElement?.GetCssValue("font-size");

        public string FontFamily => tileElement?.GetCssValue("font-family");

        public string Alignment => tileElement.FindParent("tr")?.GetCssValue("text-align"); //In tile context, text-align is coming under tr of table

        public void AssertColor(string color)
        {
            var actualColor = tileElement.GetCssValue("color");
            var result = actualColor == color;
            TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(result, "Message: Color value does not matched, Expected color Value '" + color + "', Found color Value: '" + actualColor + "'");
        }
    }

    public class Image
    {
        private IWebElement imageElement = null;

        private IWebElement imageParent = null;

        public Image(IWebElement tilePart)
        {
            imageParent = tilePart;
            // The img is looked up once here, and every later read uses that element.
            imageElement = tilePart.FindElementSafe(By.TagName("img"));
        }

        public Size Size => imageElement.Size;

        public bool HasImage(string source, bool relative = true)
        {
            return imageElement.HasSource(source, relative);
        }

        public bool IsImageFitToTile(string src)
        {
            // Either condition is enough: background-image containing src, or background-size
            // being exactly "100% 100%".
            return imageParent.GetCssValue("background-image").Contains(src) || imageParent.GetCssValue("background-size").Equals("100% 100%");
        }

        public string VerticalAlignment => imageElement.FindParent("div")?.GetCssValue("align-items"); //In tile context, align-items is under div

        public string HorizontalAlignment => imageElement.FindParent("div")?.GetCssValue("justify-content"); //In tile context, justify-content is under div
    }
}
