using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for the progress bar. Its elements are set only by the componentId constructor.
    /// </summary>
    public class SilverProgress : BaseDataControl
    {
        private IWebElement progressBarValue;
        private IWebElement cssAppliedDiv;
        public SilverProgress(BasePage page) : base(page)
        {
        }

        public SilverProgress(BasePage page, string componentId) : base(page, componentId)
        {
            progressBarValue = WaitableDriver.GetElementByCssSelector(ControlLayoutElement,".silver-progressbar");
            cssAppliedDiv = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, ".ui-progressbar");
        }

        /// <summary>
        /// returns the value of the progress bar control.
        /// </summary>
        public int Value
        {
            // Read from aria-valuenow, so a missing or non-integer attribute throws on parsing.
            get => int.Parse(progressBarValue.GetAttribute("aria-valuenow"));
        }

        /// <summary>
        /// checks if passed css style is present on progress control.
        /// </summary>
        /// <param name="css">css attribute</param>
        /// <param name="cssValue">attribute value</param>
        /// <param name="message">error message</param>
        public void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(cssAppliedDiv, css, cssValue, message);
        }
    }
}
