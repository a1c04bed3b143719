/*
 * Drives a numeric text input, typing values formatted with a chosen culture and parsing the field
 * back into a long or a decimal. The numeric properties format and parse with the CultureInfo
 * built by the Culture setter. Until Culture is set, that field is null and .NET falls back to the
 * current culture.
 */
using System;
using System.Globalization;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    internal class DigitsEditor : BaseEditor
    {
        private IWebElement digitsEditor;
        private CultureInfo cultureInfo { get; set; }
        private string culture = "en-US";

        public DigitsEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            digitsEditor = FieldContainer.FindElementSafeWithWait(By.CssSelector("input[type='text']"), 10);
        }

        public string Culture
        {
            get
            {
                return culture;
            }
            set
            {
                // Setting, for example, "de-DE" builds a CultureInfo in which 1.5m is written as
                // "1,5". An unknown culture name throws from the CultureInfo constructor.
                culture = value;
                cultureInfo = new CultureInfo(culture);
            }
        }

        public string Text
        {
            get { return digitsEditor.GetAttribute("value"); }
            set
            {
                // SendKeys types at the cursor without clearing the field, and the wait compares
                // the whole field against value. Call Clear first to replace an existing value.
                digitsEditor.SendKeys(value);
                WaitUntil(() =>
                {
                    return Text == value;
                }, TimeSpan.FromSeconds(2));
            }
        }

        public bool MatchTextWithWait(string text, int timeout = 10)
        {
            bool result = false;
            this.WaitUntil(delegate
            {
                return result = this.Text == text;
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }


        public long ValueAsInt
        {
            get { return long.Parse(Text, cultureInfo); }
            set
            {
                // The number is typed first and Enter is sent as a second keystroke; for example,
                // 1234 under en-US types "1234" and then commits it.
                Text = value.ToString(cultureInfo);
                Text = Keys.Enter;
            }
        }

        public decimal ValueAsDecimal
        {
            get { return decimal.Parse(Text, cultureInfo); }
            set
            {
                Text = value.ToString(cultureInfo);
                Text = Keys.Enter;
            }
        }

        public void Clear()
        {
            // Waits at most one second for the field to read empty before returning.
            digitsEditor.ClearValue();
            WaitUntil(() =>
            {
                return string.IsNullOrEmpty(Text);
            }, TimeSpan.FromSeconds(1));
        }

        public bool IsActiveWithWait(TimeSpan? timeout = null)
        {
            bool result = false;
            // timeout is passed through as given, so a null timeout leaves the choice to
            // WaitUntil.
            this.WaitUntil(() =>
            {
                return result = this.IsElementActive(this.digitsEditor);
            }, timeout);
            return result;
        }
    }
}
