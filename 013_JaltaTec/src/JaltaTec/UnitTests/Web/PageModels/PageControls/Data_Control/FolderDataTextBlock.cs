/*
 * Models a text block part. The constructor caches the scroll container and the text block inside
 * it, and every check reads these two elements. Scroll-bar checks compare the container's inline
 * style and its size against the text block's. Alignment assertions hand both elements to
 * WebTestsHelper and throw FrameworkAssertion on a mismatch.
 */
using OpenQA.Selenium;
using Welnotec.Components;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control
{
    public class FolderDataTextBlock : BasePageControl
    {
        private IWebElement dataTextContainer;
        private IWebElement dataTextBlock;
        public FolderDataTextBlock(BasePage page, string componentId) : base(page, componentId)
        {
            this.dataTextContainer = this.SilverPartLayoutElement.FindElementSafe(By.ClassName("folderDataTextBlockHolderContainer"));
            this.dataTextBlock = this.dataTextContainer.FindElementSafe(By.ClassName("FolderDataTextBlock"));

        }
        public string Text => this.dataTextBlock.Text;

        public override bool IsEnable => !this.SilverPartLayoutElement.HasClass("disabled-overlay");
        /// <summary>
        /// Maps "On" to overflow: scroll and "Off" to overflow: hidden; any other setting expects
        /// overflow: auto. The whole style attribute must match exactly, so a style that holds any
        /// further declaration fails every case.
        /// </summary>
        public bool IsScrollBarSettingMatched(string setting)
        {
            var containerStyle = dataTextContainer.GetAttribute("style");
            switch (setting)
            {
                case "On":
                    return containerStyle == "overflow: scroll;";
                case "Off":
                    return containerStyle == "overflow: hidden;";
                default:
                    return containerStyle == "overflow: auto;";
            }
        }
        /// <summary>
        /// Treats the bar as shown when the text block is at least as wide as its container, unless
        /// scrolling is set Off. For example, 300 px of text in a 300 px container counts as shown,
        /// while 299 px does not.
        /// </summary>
        public bool IsHorizontalScrollBarDisplayed()
        {
            return this.dataTextContainer.Size.Width <= dataTextBlock.Size.Width && !IsScrollBarSettingMatched("Off");
        }
        /// <summary>
        /// Mirrors the width check, comparing heights instead.
        /// </summary>
        public bool IsVerticalScrollBarDisplayed()
        {
            return this.dataTextContainer.Size.Height <= dataTextBlock.Size.Height && !IsScrollBarSettingMatched("Off");
        }
        public void AssertHorizontalAlignmet(LabelAlignment alignment)
        {
            // The message is built up front but only thrown when WebTestsHelper reports the text
            // block misaligned within the layout element.
            string failedMessage = " FolderDataTextBlock is not horizontally alligned in given alingment. Expected horizontal alignment as '"+ alignment.ToString() + "'";
            bool result = WebTestsHelper.IsHorizontallyAligned(SilverPartLayoutElement, dataTextBlock, alignment);
            if (!result)
                throw new FrameworkAssertion(failedMessage);
        }
        public void AssertVerticalAlignmet(LabelVerticalAlignment alignment)
        {
            string failedMessage = " FolderDataTextBlock is not Verticallly alligned in given alingment. Expected vertical alignment as'"+ alignment.ToString() + "'";
            bool result = WebTestsHelper.IsVerticallyAligned(SilverPartLayoutElement,dataTextBlock,alignment);
            if (!result)
                throw new FrameworkAssertion(failedMessage);
        }
        public override void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(dataTextBlock, css, cssValue, message,isRgb:true);
        }
        public override bool HasFontFamily(string cssValue)
        {
            return HasFontFamily(dataTextBlock, cssValue);

        }
    }
}
