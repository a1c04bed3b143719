/*
 * Reads a tile's label span: its text, its CSS style, and the flex alignment set on its parent
 * div, with a text assertion that polls through WaitUntil.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    using System;
    using TorveNor.Utilities.FrameworkUnitTests;
    using OpenQA.Selenium;
    using JaltaTec.UnitTests.Web.Extenders;

    public class TileLabel : TileProvider
    {
        private IWebElement Label => TilePart.FindElementSafe(By.TagName("span"));

        private Style style = null;

        public TileLabel(IWebElement silverPart, BasePage page, int tileIndex = 0) : base(silverPart, page, tileIndex)
        {

        }

        public Style Style
        {
            get
            {
                // The Style wrapper is rebuilt once its element has gone stale, so callers always
                // get one bound to the span currently on the page after a re-render.
                if(style == null || style.IsStale)
                    style = new Style(Label, this);
                return style;
            }
        }

        public string Text => Label.Text;

        public bool TextWithWait(string expecetdText, TimeSpan? wait = null)
        {
            bool result = false;
            // The lambda stores each poll's comparison in result, so the return value is the
            // outcome of the latest poll.
            WaitUntil(() => result = Text == expecetdText, wait);
            return result;
        }

        public void AssertText(string text, string failMessage, int timeout = 5)
        {
            FrameworkUnitTestAssertion.Assert(TextWithWait(text, TimeSpan.FromSeconds(timeout)), failMessage + " expected label text as '" + text + "' but getting '" + Text + "'.");
        }

        public string VerticalAlignment => this.Label.FindParent("div")?.GetCssValue("align-items");

        public string HorizontalAlignment => this.Label.FindParent("div")?.GetCssValue("justify-content");
    }
}
