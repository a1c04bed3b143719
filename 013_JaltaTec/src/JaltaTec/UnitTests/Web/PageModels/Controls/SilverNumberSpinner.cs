using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for the number spinner. The arrow elements are found once in the constructor and
    /// are not looked up again, so they can go stale after a re-render.
    /// </summary>
    public class SilverNumberSpinner : SilverNumberBox
    {
        private IWebElement upArrowButton;
        private IWebElement downArrowButton;
        /// <summary>
        /// This constructor does not look up the arrows, so the arrow methods need the componentId
        /// constructor.
        /// </summary>
        protected SilverNumberSpinner(BasePage page) : base(page)
        {
        }
        public SilverNumberSpinner(BasePage page, string componentId) : base(page, componentId)
        {
            upArrowButton = ControlLayoutElement.FindElement(By.CssSelector(".ui-spinner-up .ui-icon-triangle-1-n"));
            downArrowButton = ControlLayoutElement.FindElement(By.CssSelector(".ui-spinner-down .ui-icon-triangle-1-s"));
        }

        public override string CssSelector
        {
            get { return "input.ui-spinner-input"; }
        }

        public void ClickOnUpArrow()
        {
            upArrowButton.Click();
        }

        public void ClickOnDownArrow()
        {
            downArrowButton.Click();
        }

        /// <summary>
        /// checks if the css style is present on displayed down-arrow
        /// </summary>
        /// <param name="css">attribute name</param>
        /// <param name="cssValue">attribute value</param>
        /// <param name="message">error message for the assertion</param>
        public void AssertDownArrowStyle(string css, string cssValue, string message)
        {
            AssertCssValue(downArrowButton, css, cssValue, message);
        }

        /// <summary>
        /// checks if the css style is present on displayed up-arrow
        /// </summary>
        /// <param name="css">attribute name</param>
        /// <param name="cssValue">attribute value</param>
        /// <param name="message">error message for the assertion</param>
        public void AssertUpArrowStyle(string css, string cssValue, string message)
        {
            AssertCssValue(upArrowButton, css, cssValue, message);
        }

        /// <summary>
        /// checks if the css style passed is there on control in visual and customized validations
        /// </summary>
        /// <param name="css">attribute name</param>
        /// <param name="cssValue">attribute value</param>
        /// <param name="message">error message for the assertion</param>
        public void AssertCustomValidationStyle(string css, string cssValue, string message)
        {
            AssertCssValue(ControlLayoutElement, css, cssValue, message);
        }

        /// <summary>
        /// calculates and returns total number of decimals in control's value
        /// </summary>
        /// <returns>number of decimals</returns>
        public int DecimalCount
        {
            get
            {
                // Element 3 of GetBits holds the flags, and its byte 2 is the decimal scale. For
                // example, 12.340m has scale 3, so trailing zeros count.
                return BitConverter.GetBytes(decimal.GetBits(ValueAsDecimal)[3])[2];
            }
        }
    }
}
