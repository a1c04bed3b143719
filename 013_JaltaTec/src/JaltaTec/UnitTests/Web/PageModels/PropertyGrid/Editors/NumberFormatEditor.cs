/*
 * Wraps a number-format editor in the property grid, giving access to its format and
 * decimal-places combo boxes and its append text input. Both combo boxes are built on first access
 * and then reused, so they stay bound to the containers found at that moment. The append input is
 * looked up again on every read and write. The decimal and append fields are located by label: the
 * first label whose text contains the phrase, then that label's sibling control.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class NumberFormatEditor : BaseEditor
    {
        private CommonComboBox format = null;
        private CommonComboBox decimalPlaces = null;
        public NumberFormatEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {

        }
        private IWebElement FormatContainer
        {
            get => FieldContainer.FindElementSafe(By.ClassName("dpc-number-format-editor__first-field"));
        }

        public CommonComboBox Format
        {
            get
            {
                if (format == null)
                    format = new(this, FormatContainer);
                return format;
            }
        }

        private IWebElement DecimalContainer
        {
            get
            {
                var label = FieldContainer.FindElementsSafe(By.ClassName("dpc-field-label__text-wrapper"))
                    .FirstOrDefault(s => s.Text.Contains("Decimal Places"));
                return label.FindSibling(".dpc-combo-box");
            }
        }

        public CommonComboBox Decimal
        {
            get
            {
                if (decimalPlaces == null)
                    decimalPlaces = new(this, DecimalContainer);
                return decimalPlaces;
            }
        }

        private IWebElement AppendInput
        {
            get
            {
                var label = FieldContainer.FindElementsSafe(By.ClassName("dpc-field-label__text-wrapper"))
                    .FirstOrDefault(s => s.Text.Contains("Append"));
                return label.FindSibling(".dpc-text-input");
            }
        }

        public string Append
        {
            get => AppendInput.GetAttribute("value");
            // Setting sends keystrokes that add to any text already there, so call ClearAppendText
            // first to replace the value.
            set => AppendInput.SendKeys(value);
        }

        public void ClearAppendText()
        {
            AppendInput.Clear();
        }
    }
}
