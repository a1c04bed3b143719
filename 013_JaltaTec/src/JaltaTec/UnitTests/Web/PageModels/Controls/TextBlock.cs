/*
 * Models a text block inside a given parent element. The constructor finds the
 * ".silver-text-block-container" under the parent and the text element inside it. Later checks
 * read text, alignment and styles from these two elements, and alignment is judged by where the
 * text element sits within its container.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System;


namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class TextBlock: BaseSubPage
    {
        private IWebElement textBlockContainer;
        private IWebElement textBlock;
        public TextBlock(BasePage page, IWebElement parentElement):base(page)
        {
            textBlockContainer = FindElementByCss(parentElement, ".silver-text-block-container");
            textBlock = textBlockContainer.FindElementSafe(By.ClassName("silver-text-block"));
        }

        public string Text => textBlock.Text;

        /// <summary>
        /// timeout is given in seconds.
        /// </summary>
        public void AssertUntilTextMatch(string expectedValue, string failMessage, int timeout = 5)
        {
            var result = false;

            // The lambda stores each comparison in result, so after the wait it holds the latest
            // outcome. The comparison is ordinal and case-sensitive.
            WaitUntil(() => result = Text.Equals(expectedValue), TimeSpan.FromSeconds(timeout));
            if (!result) throw new FrameworkAssertion(failMessage + " Expected: " + expectedValue + " and actual:" + Text);
        }
        public void AssertHorizontalAlignment(TorveNor.Design.Properties.LabelAlignment alignment)
        {
            // Compares the text element's position within its container against the requested
            // horizontal alignment.
            bool isMatch = WebTestsHelper.IsHorizontallyAligned(textBlockContainer, textBlock, alignment);

            if (!isMatch)
                throw new FrameworkAssertion("Horizontal alignment is not working on SilverTextBlock. Expected alignment '" + alignment.ToString() + "'");

        }
        public void AssertVerticalAlignment(TorveNor.Design.Properties.LabelVerticalAlignment alignment)
        {

            // Does the same check as the horizontal one, but on the vertical axis.
            bool isMatch = WebTestsHelper.IsVerticallyAligned(textBlockContainer, textBlock, alignment);

            if (!isMatch)
                throw new FrameworkAssertion("Vertical alignment is not working on SilverTextBlock. Expected alignment '" + alignment.ToString() + "'");

        }

        public void AssertStyle(string css, string cssValue, string message)
        {
            AssertCssValue(textBlock, css, cssValue, message);
        }

        public bool HasFontFamily(string value)
        {
            return HasFontFamily(textBlock, value);
        }
    }
}
