using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using OpenQA.Selenium.Support.UI;
using System;
using System.Globalization;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for the number box. Parsing and formatting use cultureInfo, which is created only
    /// when Culture or GroupSeparator is set.
    /// </summary>
    public class SilverNumberBox : BaseTextInputControl
    {
        protected CultureInfo cultureInfo { get; set; }
        private string culture = "en-US";

        protected SilverNumberBox(BasePage page) : base(page)
        {
        }
        public SilverNumberBox(BasePage page, string componentId)
            : base(page, componentId)
        {
        }
        public override string CssSelector
        {
            get { return "input.Silvernumberbox"; }
        }
        public string GroupSeparator
        {
            get => (cultureInfo ?? new CultureInfo(culture)).NumberFormat.NumberGroupSeparator;
            // This changes the NumberFormat of the current cultureInfo, so set Culture first;
            // setting Culture again discards the changed separator.
            set => (cultureInfo ?? (cultureInfo = new CultureInfo(culture))).NumberFormat.NumberGroupSeparator = value;
        }

        public string Culture
        {
            get => culture;
            set
            {
                culture = value;
                cultureInfo = new CultureInfo(culture);
            }
        }

        /// <summary>
        /// Converts numeric string value to Int.<br/>
        /// Note: This will not return decimal values it will always return Math.Floored final value.
        /// </summary>
        /// <returns>Int value of NumberBox</returns>
        public int ValueAsInt
        {
            // No decimal point is allowed, so a value such as "1.5" throws instead of being
            // rounded down. Group separators and a leading sign are accepted.
            get => int.Parse(
                Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, cultureInfo);
            set => Text = value.ToString(cultureInfo);
        }

        /// <summary>
        /// Converts numeric string value to Decimal.
        /// </summary>
        /// <returns>Decimal value of NumberBox</returns>
        public decimal ValueAsDecimal
        {
            get => decimal.Parse(Text, cultureInfo);
            set => Text = value.ToString(cultureInfo);
        }

        /// <summary>
        /// Converts numeric string value to Double.
        /// </summary>
        /// <returns>Double value of NumberBox</returns>
        public double ValueAsDouble
        {
            get => double.Parse(Text, cultureInfo);
            set => Text = value.ToString(cultureInfo);
        }

        public bool IsWholeNumber()
        {
            // An empty text counts as a whole number, and a leading minus sign or a group
            // separator does not.
            return Text.All(char.IsDigit);
        }
        public void KeyUp()
        {
            AppendText(Keys.Up);
        }
        public void KeyDown()
        {
            AppendText(Keys.Down);
        }
        public bool IsIntValueMatched(int intValue, TimeSpan? timevalue = null)
        {
            bool isValueMatched = false;
            WaitUntil(() => isValueMatched = this.ValueAsInt == intValue, timevalue);
            return isValueMatched;
        }
        public bool IsDecimalValueMatched(decimal decimalValue, TimeSpan? timevalue = null)
        {
            bool isValueMatched = false;
            WaitUntil(() => isValueMatched = this.ValueAsDecimal == decimalValue, timevalue);
            return isValueMatched;
        }
        public bool IsDoubleValueMatched(double doubleValue, TimeSpan? timevalue = null)
        {
            bool isValueMatched = false;
            WaitUntil(() => isValueMatched = this.ValueAsDouble == doubleValue, timevalue);
            return isValueMatched;
        }

        /// <summary>
        /// gets the selected number from the dropdown
        /// </summary>
        public double GetSelectedNumber()
        {
            // Reads the selected string from the page, not from this control; with no selection
            // the result is NaN instead of an exception.
            string ans = WebElementHelper.GetSelectedString(_driver);
            if (!string.IsNullOrEmpty(ans)) return double.Parse(ans, cultureInfo);
            return Double.NaN;
        }
    }
}
