/*
 * Number input wrapper that reads and writes the value as int, decimal or double through a
 * CultureInfo kept in step with Culture. The Is...Matched methods poll a parsed value against an
 * expected one. The remaining helpers inspect the raw Text for digits, separators and the selected
 * text.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using System;
using System.Globalization;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class NumberBoxCompositeControl : BaseInputCompositeControl
    {
        /// <summary>
        /// Built from the default culture in the constructor and rebuilt whenever Culture is set.
        /// </summary>
        protected CultureInfo cultureInfo { get; set; }
        /// <summary>
        /// The default culture; the constructor builds cultureInfo from it.
        /// </summary>
        private string culture = "en-US"; // default culture
        public NumberBoxCompositeControl(BasePage page, string id) : base(page, id)
        {
            cultureInfo = new CultureInfo(culture);
        }
        public string GroupSeparator
        {
            get { return cultureInfo.NumberFormat.NumberGroupSeparator; }
            // Edits the current cultureInfo in place, so setting Culture afterwards rebuilds it
            // and drops the custom separator; set Culture first.
            set { cultureInfo.NumberFormat.NumberGroupSeparator = value; }
        }
        public string Culture
        {
            get { return culture; }
            set
            {
                culture = value;
                cultureInfo = new CultureInfo(culture);
            }
        }

        public int ValueAsInt
        {
            get
            {
                // Only a leading sign and group separators are allowed. Under en-US, "-1,234"
                // gives -1234, while "1.5" or surrounding spaces throw FormatException.
                return Int32.Parse(Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, cultureInfo);
            }
            set
            {
                // Integer formatting adds no group separators, so 1234 is written as "1234".
                Text = value.ToString(cultureInfo);
            }
        }

        public decimal ValueAsDecimal
        {
            get
            {
                // Default decimal parsing allows group and decimal separators, so under en-US
                // "1,234.5" gives 1234.5.
                return decimal.Parse(Text, cultureInfo);
            }
            set
            {
                Text = value.ToString(cultureInfo);
            }
        }

        public double ValueAsDouble
        {
            get
            {
                return double.Parse(Text, cultureInfo);
            }
            set
            {
                Text = value.ToString(cultureInfo);
            }
        }

        public bool IsWholeNumber()
        {
            // Returns true for empty text. Returns false for "-5" or "1,234", because signs and
            // separators are not digits.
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
            // Returns the last polled comparison. A null timevalue is passed to WaitUntil
            // unchanged.
            WaitUntil(() => isValueMatched = ValueAsInt == intValue, timevalue);
            return isValueMatched;
        }

        public bool IsDecimalValueMatched(decimal decimalValue, TimeSpan? timevalue = null)
        {
            bool isValueMatched = false;
            WaitUntil(() => isValueMatched = ValueAsDecimal == decimalValue, timevalue);
            return isValueMatched;
        }

        public bool IsDoubleValueMatched(double doubleValue, TimeSpan? timevalue = null)
        {
            bool isValueMatched = false;
            // Uses exact equality, so the text must parse to the very same double.
            WaitUntil(() => isValueMatched = ValueAsDouble == doubleValue, timevalue);
            return isValueMatched;
        }
        public double GetSelectedNumber()
        {
            string selectedNumber = WebElementHelper.GetSelectedString(_driver);
            // An empty or null selection gives NaN instead of a parse error.
            return (string.IsNullOrEmpty(selectedNumber)) ? double.NaN : double.Parse(selectedNumber, cultureInfo);
        }
        public bool HasGroupSeparator()
        {
            return Text.Contains(cultureInfo.NumberFormat.NumberGroupSeparator);
        }
        public int DigitsAfterDecimal
        {
            get
            {
                // With no decimal separator there are no digits after it, e.g. "123" gives 0.
                string text = Text;
                // Uses the first separator found. Under en-US, "12.345" puts the separator at
                // index 2 and leaves 3 digits after it.
                int index = text.IndexOf(cultureInfo.NumberFormat.NumberDecimalSeparator);
                return index < 0 ? 0 : text.Substring(index + 1).Length;
            }
        }
    }
}
