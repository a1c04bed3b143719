/*
 * Page model for a read-only rich text display control in Selenium UI tests. It finds the element
 * with class SilverRichTextDisplay inside the control's layout element and answers questions about
 * the HTML rendered there. Text checks poll with WaitUntil and then assert. Formatting, image and
 * link checks run XPath searches relative to that element, and treat a null result from
 * FindElementSafe as "not present".
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverRichTextDisplay : BaseDataControl
    {
        /// <summary>
        /// Set only by the constructor that takes componentId. Every member below except
        /// HasScrollBar reads this field.
        /// </summary>
        IWebElement richTextDisplay;
        public SilverRichTextDisplay(BasePage page) : base(page) { }
        public SilverRichTextDisplay(BasePage page, string componentId) : base(page, componentId) {
            richTextDisplay = ControlLayoutElement.FindElement(By.ClassName("SilverRichTextDisplay"));
        }
        protected override bool CanOverflow
        {
            get => true;
        }

        public string Text
        {
            get => richTextDisplay.Text;
        }

        /// <summary>
        /// Returns true only when the computed overflow-y is exactly "auto", so "scroll" or
        /// "hidden" return false. The element is looked up again here rather than taken from the
        /// field.
        /// </summary>
        public bool HasScrollBar()
        {
            return ControlLayoutElement.FindElementSafe(By.ClassName("SilverRichTextDisplay")).GetCssValue("overflow-y") == "auto";
        }

        /// <summary>
        /// Polls until Text equals expectedValue exactly, then asserts once more. Text is read
        /// again for the failure message, so the message shows the value at the end of the wait.
        /// </summary>
        public void AssertUntilTextMatch(string expectedValue, string errorMessage, TimeSpan? wait = null)
        {
            WaitUntil(() => Text == expectedValue ? true :  false, wait);
            FrameworkUnitTestAssertion.Assert(Text == expectedValue, "Error: " + errorMessage + " Expected: " + expectedValue + " and actual:" + Text);
        }
        public void AssertImage(string imagePath)
        {
            IWebElement image = richTextDisplay.FindElementSafe(By.XPath($".//*[@src='{imagePath}']"));
            FrameworkUnitTestAssertion.AssertNotNull(image, $"Error: '{imagePath}' image does not found on rich text display control.");

        }
        private IWebElement GetAnchorTagByUrl(string linkUrl)
        {
            return richTextDisplay.FindElementSafe(By.XPath($".//*[@href='{linkUrl}']"));
        }
        public void AssertLink(string linkUrl)
        {
            FrameworkUnitTestAssertion.AssertNotNull(GetAnchorTagByUrl(linkUrl), $"Error: '{linkUrl} link does not found on the rich text display control.'");
        }
        public void ClickOnLink(string linkUrl)
        {
            GetAnchorTagByUrl(linkUrl).Click();
        }
        /// <summary>
        /// Each check passes when textValue sits inside a strong, u or em ancestor, or is the
        /// direct text of such an element. The text must match the whole text node exactly.
        /// </summary>
        public bool HasBold(string textValue) => richTextDisplay.FindElementSafe(By.XPath($".//*[text()='{textValue}']/ancestor::strong| //strong[text()='{textValue}']")) != null;
        public bool HasUnderline(string textValue) => richTextDisplay.FindElementSafe(By.XPath($".//*[text()='{textValue}']/ancestor::u| //u[text()='{textValue}']")) != null;
        public bool HasItalic(string textValue) => richTextDisplay.FindElementSafe(By.XPath($".//*[text()='{textValue}']/ancestor::em| //em[text()='{textValue}']")) != null;
        public void VerifyStyle(string css, string textValue, string expectedValue = null)
        {
            var failMessage = $"{css} of rich text display does not matched.";
            // Looks for any descendant of the paragraph holding textValue whose inline style
            // contains css:value with no space. For example, css "color" with value "red" searches
            // for "color:red".
            var condition = richTextDisplay.FindElementSafe(By.XPath($".//*[text()='{textValue}']/ancestor::p//*[contains(@style,'{css}:{expectedValue}')]")) != null;
            FrameworkUnitTestAssertion.Assert(condition, failMessage);
        }

        public void AssertCssDocumentStyle(string expectedValue, string css, string failMessage = null)
        {
            failMessage = failMessage ?? $"{css} of rich text display does not matched.";
            // Compares the computed CSS value of the whole display element, allowing the tolerable
            // margin that AssertCssValue applies.
            AssertCssValue(richTextDisplay, css, expectedValue, failMessage, includeTolorableMargin: true);
        }
    }
}
