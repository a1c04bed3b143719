/*
 * Models an HTML display control with three display modes for Selenium tests. SetDisplayMode has
 * to be called first: it records the mode and finds the element that the later methods read, which
 * is a link for Dialog, an iframe for Inline and a class-marked element otherwise. Content checks
 * branch on the stored mode. In Inline mode they search inside the iframe through a frame switcher
 * held in a using block. In InlineEmbed mode they search the element directly, and in other modes
 * the result keeps its starting value.
 */
using System;
using JaltaTec.UnitTests.Web.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverHtmlDisplay : BaseDataControl
    {
        /// <summary>
        /// Set only by SetDisplayMode; it is null until then, or when the lookup for the chosen
        /// mode finds nothing, and Click skips its work in that case.
        /// </summary>
        IWebElement htmlDisplayElement;

        /// <summary>
        /// Recorded by SetDisplayMode and used to pick the branch in the content checks; it is not
        /// read back from the page.
        /// </summary>
        HtmlDisplayMode htmlDisplayMode;

        protected SilverHtmlDisplay(BasePage page) : base(page) { }

        public SilverHtmlDisplay(BasePage page, string componentId) : base(page, componentId) { }

        /// <summary>
        /// Returns this so a test can chain calls, e.g.
        /// SetDisplayMode(HtmlDisplayMode.Inline).AssertRelativeUrl(...).
        /// </summary>
        public SilverHtmlDisplay SetDisplayMode(HtmlDisplayMode htmlDisplayMode)
        {
            this.htmlDisplayMode = htmlDisplayMode;
            switch (htmlDisplayMode)
            {
                case HtmlDisplayMode.Dialog:
                    htmlDisplayElement = this.ControlLayoutElement.FindElementSafe(By.TagName("a"));
                    break;
                case HtmlDisplayMode.Inline:
                    htmlDisplayElement = this.ControlLayoutElement.FindElementSafe(By.TagName("iframe"));
                    break;
                // Every mode other than Dialog and Inline, InlineEmbed included, looks up the
                // embed class.
                default:
                    htmlDisplayElement = this.ControlLayoutElement.FindElementSafe(By.ClassName("display-html-inline-embed"));
                    break;
            }
            return this;
        }

        public Boolean IsDialogMode()
        {
            // The mode checks read the tag of the element actually found, so they confirm what the
            // page rendered for the mode that was set.
            return htmlDisplayElement.TagName == "a";
        }

        public Boolean IsInlineMode()
        {
            return htmlDisplayElement.TagName == "iframe";
        }

        public Boolean IsInlineEmbedMode()
        {
            // The class alone is not enough; the element must also be a div, so a link or iframe
            // carrying that class fails.
            return htmlDisplayElement.HasClass("display-html-inline-embed") && htmlDisplayElement.TagName == "div";
        }

        public void Click(TimeSpan? timeValue = null)
        {
            if (htmlDisplayElement != null)
            {
                // Waits for data-url to be filled in before clicking; timeValue is handed to
                // WaitUntil as is.
                WaitUntil(
                    () => !String.IsNullOrEmpty(htmlDisplayElement.GetAttribute("data-url")), timeValue);
                htmlDisplayElement.Click();
            }
        }

        public Size GetWindowSize(Size expectedSize)
        {
            return _driver.Manage().Window.Size;
        }

        public void AssertAbsoluteUrl(string urlPath, string assertMessage)
        {
            // Waits for an exact src match first, then asserts through HasSource, with a message
            // that shows the src actually found.
            WaitUntil(() => htmlDisplayElement.GetAttribute("src").Equals(urlPath));
            FrameworkUnitTestAssertion.Assert(htmlDisplayElement.HasSource(urlPath),
                "Fail: " + assertMessage + ". Expected url - '" + urlPath + "' and actual - '" + htmlDisplayElement.GetAttribute("src") + "'");

        }

        public void AssertRelativeUrl(string urlPath, string assertMessage, TimeSpan? timespan = null)
        {
            WaitUntil(() => htmlDisplayElement.GetAttribute("src").Contains(urlPath), timespan);
            var srcvalue = htmlDisplayElement.GetAttribute("src");
            FrameworkUnitTestAssertion.Assert(srcvalue.IndexOf(urlPath, StringComparison.OrdinalIgnoreCase) > -1,
                "Fail: " + assertMessage + ". Expected url - '" + urlPath + "' and actual - '" + srcvalue + "'");

        }

        public Boolean HasCorrectImage(String source)
        {
            Boolean hasSource = default;
            // Only Inline and InlineEmbed are searched; in Dialog mode the result stays false.
            if (htmlDisplayMode == HtmlDisplayMode.Inline)
            {
                // The using block disposes the frame switcher when the block ends, even if the
                // lookup throws.
                using (SwitchToInlineMode())
                {
                    IWebElement activeElement = _driver.SwitchTo().ActiveElement();
                    hasSource = activeElement.FindElementSafe(By.TagName("img")).HasSource(source);
                }
            }
            else if (htmlDisplayMode == HtmlDisplayMode.InlineEmbed)
            {
                hasSource = htmlDisplayElement.FindElementSafe(By.TagName("img")).HasSource(source);
            }
            return hasSource;
        }

        public void AssertUntilTextMatch(string expectedValue, string errorMessage)
        {
            // Stays empty in Dialog mode, so there the assertion passes only for an empty
            // expectedValue.
            string actualValue = "";
            if (htmlDisplayMode == HtmlDisplayMode.Inline)
            {
                using (SwitchToInlineMode())
                {
                    // Waits until some element in the frame contains expectedValue, then compares
                    // the whole text of the active element, so any extra surrounding text makes
                    // the exact comparison fail.
                    WaitUntil(() =>
                    _driver.FindElementSafe(By.XPath("//*[contains(text(),'" + expectedValue + "')]")) != null);
                    IWebElement activeElement = _driver.SwitchTo().ActiveElement();
                    actualValue = activeElement.Text;
                }
            }
            else if (htmlDisplayMode == HtmlDisplayMode.InlineEmbed)
            {
                // InlineEmbed waits only for non-empty text, not for the expected text, before
                // comparing.
                WaitUntil(()=> !String.IsNullOrEmpty(htmlDisplayElement.Text));
                actualValue = htmlDisplayElement.Text;
            }
            FrameworkUnitTestAssertion.Assert(actualValue == expectedValue, "Error: " + errorMessage + " Expected: " + expectedValue + " and actual:" + actualValue);
        }

        /// <summary>
        /// Callers must dispose the returned switcher, as each caller here does with using.
        /// </summary>
        private IDisposable SwitchToInlineMode()
        {
            return new BaseFrameSwitcher(_driver, htmlDisplayElement);
        }

        public void VerifyRichTextDataStyle(string textValue, string css, string expectedCssValue)
        {
            string exceptionMessage = css + " of html display does not matched.";
            Boolean isDataPresent = default;
            if (htmlDisplayMode == HtmlDisplayMode.Inline)
            {
                using (SwitchToInlineMode())
                {
                    // Needs an element whose style contains css:value with no space, under a p
                    // that holds an element whose text equals textValue exactly; e.g. css color
                    // and value red require color:red in a style attribute.
                    isDataPresent = _driver.FindElementSafe(By.XPath(".//*[text()='" + textValue + "']/ancestor::p//*[contains(@style,'" + css + ":" + expectedCssValue + "')]")) != null;
                }
            }
            else if (htmlDisplayMode == HtmlDisplayMode.InlineEmbed)
            {
                isDataPresent = htmlDisplayElement.FindElementSafe(By.XPath(".//*[text()='" + textValue + "']/ancestor::p//*[contains(@style,'" + css + ":" + expectedCssValue + "')]")) != null;
            }
            FrameworkUnitTestAssertion.Assert(isDataPresent, exceptionMessage);
        }

        public void AssertLink(string linkUrl)
        {
            IWebElement hyperlinkElement = null;
            if (htmlDisplayMode == HtmlDisplayMode.Inline)
            {
                using (SwitchToInlineMode())
                {
                    // Matches only an href equal to linkUrl exactly; in Dialog mode no search runs
                    // and the null result fails the assertion.
                    hyperlinkElement = _driver.FindElementSafe(By.XPath(".//*[@href='" + linkUrl + "']"));
                }
            }
            else if (htmlDisplayMode == HtmlDisplayMode.InlineEmbed)
            {
                hyperlinkElement = htmlDisplayElement.FindElementSafe(By.XPath(".//*[@href='" + linkUrl + "']"));
            }
            FrameworkUnitTestAssertion.AssertNotNull(hyperlinkElement, "Error: '" + linkUrl + " link does not found on the html display control.'");
        }

        public void AssertHtmlDisplayStyle(string css, string cssValue, string message)
        {
            AssertCssValue(htmlDisplayElement, css, cssValue, message);
        }

        public void AssertCssDocumentBorderStyle(string css, string cssValue, string message)
        {
            // The border is checked on the ancestor that FindParent returns for the .MyHTMLDisplay
            // selector, not on the display element itself.
            var htmlpage = this.htmlDisplayElement.FindParent(".MyHTMLDisplay");
            AssertCssValue(htmlpage, css, cssValue, message);
        }

        public Boolean HasFontFamily(String value)
        {
            return HasFontFamily(htmlDisplayElement, value);
        }

        public Int32 GetSpaceCount()
        {
            String text = ControlLayoutElement.FindElementSafe(By.ClassName("display-html-inline-embed")).Text;
            // Counts each whitespace character, not runs of them, e.g. text "a  b\nc" gives 3; it
            // looks the element up again and ignores the stored mode.
            return text.Where(Char.IsWhiteSpace).Count();
        }

        public void Tabout()
        {
            SendKey(Keys.Tab);
        }
        public override Boolean IsActive()
        {
            return IsElementActive(htmlDisplayElement);
        }
    }
}
