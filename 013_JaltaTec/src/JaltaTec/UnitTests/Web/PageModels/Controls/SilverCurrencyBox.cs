using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    /// <summary>
    /// Currency variant of the number box. Its text is read from the ".currency-box-input" element.
    /// </summary>
    class SilverCurrencyBox : SilverNumberBox {
        /// <summary>
        /// Constructor is not publicly available.
        /// </summary>
        protected SilverCurrencyBox(BasePage page) : base(page) { }

        /// <summary>
        /// demonstrates constructor injection of PageObjectModel
        /// </summary>
        public SilverCurrencyBox(BasePage page, string componentId) : base(page, componentId) {

        }

        /// <summary>
        /// the currency input
        /// </summary>
        public override string CssSelector => ".currency-box-input";
        /// <summary>
        /// returns true if value contains separator like ','
        /// </summary>
        public bool HasGroupSeparator(string Separator) {
            // Checks for the group separator of cultureInfo, for example "," in "1,234".
            return Text.Contains(cultureInfo.NumberFormat.NumberGroupSeparator);
        }
        /// <summary>
        /// gets the digit after decimal
        /// </summary>
        public int DigitsAfterDecimal {
            get {
                // For "1,234.50", the decimal separator sits at index 5, leaving "50", so the
                // result is 2. With no separator there are no digits after it, so "1234" gives 0.
                string text = Text;
                int index = text.IndexOf(cultureInfo.NumberFormat.NumberDecimalSeparator);
                return index < 0 ? 0 : text.Substring(index + 1).Length;
            }
        }
        /// <summary>
        /// Returns true if the currency symbol matches
        /// </summary>
        public bool IsCurrencySymbolMatches(string currencySymbol) {
            // The symbol element's text must equal the argument exactly.
            return ControlLayoutElement.FindElementSafe(By.ClassName("currency-symbol")).Text == currencySymbol;
        }
        /// <summary>
        /// Verifies the border style of the control
        /// </summary>
        /// <param name="css">css passed in the scenario</param>
        /// <param name="cssValue">css value</param>
        /// <param name="message">Assertion Message</param>
        public void AssertBorderStyle(string css, string cssValue, string message) {
            var borderElement = ControlLayoutElement.FindElementSafe(By.ClassName("borderedDiv"));
            AssertCssValue(borderElement, css, cssValue, message);
        }
    }
}
