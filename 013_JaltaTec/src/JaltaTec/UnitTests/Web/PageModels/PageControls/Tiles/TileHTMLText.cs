/*
 * Reads text and inline formatting from an HTML text tile, treating the whole tile part as the
 * HTML element. AssertText waits for the text to match before asserting. The Has methods run XPath
 * queries against span style attributes to find formatting applied to an exact text.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class TileHTMLText : TileProvider
    {
        private IWebElement HtmlElement
        {
            get => this.TilePart;
        }

        public TileHTMLText(IWebElement silverPart, BasePage page, int tileIndex = 0) : base(silverPart, page, tileIndex)
        {
        }

        public string Text
        {
            get => HtmlElement.Text;
        }

        public void AssertText(string text, string failMessage, int timeout = 5)
        {
            bool result = false;
            // The wait is wrapped in DoSafeFromStaling; result still holds the last comparison
            // made during it.
            DoSafeFromStaling(() => WaitUntil(() => result = text == Text, TimeSpan.FromSeconds(timeout)));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage} expected counter text as '{text}' but getting '{Text}'.");
        }

        /// <summary>
        /// Matches either an element with this text inside a bold span, or a bold span holding the
        /// text itself. Both branches search only within this tile.
        /// </summary>
        public bool HasBold(string textValue)
        {
            return HtmlElement.FindElementSafe(By.XPath(".//*[text()='" + textValue + "']/ancestor::span[contains(@style,'font-weight:bold')]" +
                "| .//span[contains(@style,'font-weight:bold')][text()='" + textValue + "']")) != null;
        }

        /// <summary>
        /// Uses the same two-branch query as HasBold with the underline fragment. contains() is a
        /// plain substring test, so the style must hold 'text-decoration:underline' exactly, with
        /// no space after the colon.
        /// </summary>
        public bool HasUnderline(string textValue)
        {
            return HtmlElement.FindElementSafe(By.XPath(".//*[text()='" + textValue + "']/ancestor::span[contains(@style,'text-decoration:underline')]" +
               "| .//span[contains(@style,'text-decoration:underline')][text()='" + textValue + "']")) != null;
        }

        public bool HasItalic(string textValue)
        {
            return HtmlElement.FindElementSafe(By.XPath(".//*[text()='" + textValue + "']/ancestor::span[contains(@style,'font-style:italic')]" +
                "| .//span[contains(@style,'font-style:italic')][text()='" + textValue + "']")) != null;
        }

        public bool HasColor(string textValue, string colorValue)
        {
            // colorValue is inserted straight into the style fragment, so it must be written the
            // way the style attribute writes it. For example, 'red' matches a style containing
            // 'color:red'.
            return HtmlElement.FindElementSafe(By.XPath(".//*[text()='" + textValue + "']/ancestor::span[contains(@style,'color:" + colorValue + "')]" +
                "| .//span[contains(@style,'color:" + colorValue + "')][text()='" + textValue + "']")) != null;
        }

    }
}
