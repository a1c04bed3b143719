/*
 * Wraps a text block control. The constructor builds one TextBlock over the control's layout
 * element, and every assertion and font check is passed to it unchanged. The control counts as
 * enabled when that layout element lacks the disabled-overlay class.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using Welnotec.Components;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Design.Properties;
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class SilverTextBlock : BasePageControl
    {
        /// <summary>
        /// Built once in the constructor, so it is bound to the layout element obtained at
        /// construction.
        /// </summary>
        public TextBlock TextBlock;
        public SilverTextBlock(BasePage page, string componentId) : base(page, componentId)
        {
            this.TextBlock = new TextBlock(page, this.SilverPartLayoutElement);
        }
        public void AssertUntilTextMatch(string expectedValue, string failMessage, int timeout = 5)
        {
            this.TextBlock.AssertUntilTextMatch(expectedValue, failMessage, timeout);
        }
        public void AssertHorizontalAlignment(LabelAlignment alignment)
        {
            this.TextBlock.AssertHorizontalAlignment(alignment);
        }
        public void AssertVerticalAlignment(LabelVerticalAlignment alignment)
        {
            this.TextBlock.AssertVerticalAlignment(alignment);
        }
        public void AssertStyle(string css, string cssValue, string message)
        {
            this.TextBlock.AssertStyle(css, cssValue, message);
        }
        /// <summary>
        /// Declared with new, so this TextBlock check runs only when the call goes through a
        /// SilverTextBlock reference, not through a base-typed one.
        /// </summary>
        public new bool HasFontFamily(string value)
        {
            return TextBlock.HasFontFamily(value);
        }
        public override bool IsEnable => !this.SilverPartLayoutElement.HasClass("disabled-overlay");
    }
}
