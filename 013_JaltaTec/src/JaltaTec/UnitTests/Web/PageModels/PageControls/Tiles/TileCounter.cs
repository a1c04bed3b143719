/*
 * Reads the counter and content cells of a counter tile. TileCounter finds both cells inside its
 * tile part with selector lookups and wraps them in Counter and Content objects. Both of those
 * inherit from Style and read their text through tileElement. Counter can also wait for an
 * expected text before asserting.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class TileCounter : TileProvider
    {
        private IWebElement CounterElement
        {
            get => TilePart.FindElementSafe(By.CssSelector(".tileCounter td"));
        }

        private IWebElement ContentElement
        {
            get => TilePart.FindElementSafe(By.ClassName("tileContent"));
        }

        private Counter counter = null;
        private Content content = null;

        public TileCounter(IWebElement silverPart, BasePage page, int tileIndex = 0) : base(silverPart, page, tileIndex)
        {
        }

        public Counter Counter
        {
            get
            {
                // The counter is rebuilt when it is missing or when its element has gone stale, so
                // a redrawn counter cell is found again.
                if (counter == null || counter.IsCounterStale) counter = new Counter(CounterElement, this);
                return counter;
            }
        }

        public Content Content
        {
            get
            {
                // Unlike Counter, this is built once and kept, with no staleness check.
                if (content == null) content = new Content(ContentElement, this);
                return content;
            }
        }
    }

    public class Counter : Style
    {
        private IWebElement tileCounter = null;

        public Counter(IWebElement tileCounter, BasePage page) : base(tileCounter, page)
        {
            this.tileCounter = tileCounter;
        }

        public bool IsCounterStale
        {
            get => tileCounter.IsStale();
        }

        public string Text
        {
            get => tileElement.Text;
        }

        public void AssertText(string text, string failMessage, int timeout = 5)
        {
            bool result = false;
            // The lambda stores each comparison in result, so after the wait it holds the last
            // outcome. The failure message reads Text again to show the current value.
            WaitUntil(() => result = text == Text, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage} expected counter text as '{text}' but getting '{Text}'.");
        }
    }

    public class Content : Style
    {
        /// <summary>
        /// Wraps the first td inside the content element, not the element itself.
        /// </summary>
        public Content(IWebElement tileContent, BasePage page) : base(tileContent.FindElementSafe(By.TagName("td")), page) { }

        public string Text
        {
            get => tileElement.Text;
        }
    }
}
