/*
 * Page model for a text block control that hands every query and assertion to a TextBlock helper.
 * That helper is built once in the constructor from the page and the layout element.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using Welnotec.Components;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverTextBlock : BaseDataControl
    {
        /// <summary>
        /// This is a public, writable field, so callers can use the helper directly or replace it.
        /// </summary>
        public TextBlock TextBlock;

        public SilverTextBlock(BasePage page, string componentId) : base(page, componentId)
        {
            TextBlock = new TextBlock(page, ControlLayoutElement);
        }
        public string Text
        {
            get => TextBlock.Text;
        }

        public void AssertUntilTextMatch(string expectedValue, string failMessage, int timeout = 5)
        {
            // timeout is passed through unchanged as an int, unlike the TimeSpan waits in the
            // other controls.
            TextBlock.AssertUntilTextMatch(expectedValue, failMessage, timeout);
        }

        public void AssertHorizontalAlignment(LabelAlignment alignment)
        {
            TextBlock.AssertHorizontalAlignment(alignment);
        }

        public void AssertVerticalAlignment(LabelVerticalAlignment alignment)
        {
            TextBlock.AssertVerticalAlignment(alignment);
        }

        public void AssertStyle(string css, string cssValue, string message)
        {
            TextBlock.AssertStyle(css, cssValue, message);
        }

        public bool HasFontFamily(string value) => TextBlock.HasFontFamily(value);
    }
}
