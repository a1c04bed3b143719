/*
 * Page object for a single checkbox control in Selenium UI tests, with every element looked up
 * inside the control's layout element. Reading Value asks the page, through jQuery, whether the
 * input is indeterminate, and maps that state to null; otherwise it returns the input's checked
 * state. Setting Value clicks the label and refuses a request for the state already shown.
 * Three-state boxes get one or two clicks, depending on how far the target state lies along the
 * click cycle. Other members check the label's or container's CSS and send keys or focus to the
 * checkbox input.
 */
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverCheckBox : BaseDataControl
    {
        protected SilverCheckBox(BasePage page) : base(page) { }
        public SilverCheckBox(BasePage page, string componentId) : base(page, componentId) { }

        /// <summary>
        /// Looked up again on every access, so a re-rendered label is never held stale.
        /// </summary>
        protected IWebElement checkBox
        {
            get
            {
                return ControlLayoutElement.FindElement(By.CssSelector("label"));
            }
            set
            {
            }
        }

        public bool IsThreeState { get; set; }

        public bool? Value
        {
            get
            {
                return GetCheckBoxValue();
            }
            set
            {
                SetCheckBoxValue(value);
            }
        }

        public string Text
        {
            get
            {
                return checkBox.Text;
            }
        }

        public bool? GetCheckBoxValue()
        {
            var input = ControlLayoutElement.FindElement(By.CssSelector("input[type='checkbox']"));
            var indeterminate = _driver.ExecuteScript(
                "return $(arguments[0]).prop('indeterminate')", input);

            // The script result is unboxed directly, so the script has to return a boolean.
            if ((bool)indeterminate == true)
            {
                return null;
            }
            else
            {
                return input.Selected;
            }
        }

        public void SetCheckBoxValue(bool? value)
        {
            bool? previousValue = GetCheckBoxValue();
            // Callers must compare the current state first, because asking for the state already
            // shown throws.
            if (previousValue == value)
                throw new Exception("Check box already has in the same state");
            if (IsThreeState)
            {
                // One click moves a three-state box false → null → true → false. These three
                // targets sit two steps ahead. For example, going from false to true passes
                // through null, so it takes two clicks.
                if ((previousValue == null && value == false)
                    || (previousValue == false && value == true)
                    || (previousValue == true && value == null))
                {
                    checkBox.Click();
                    checkBox.Click();
                }
                else
                    checkBox.Click();
            }
            else
            {
                checkBox.Click();
            }
        }

        public void AssertLabelStyle(string css, string value, string message)
        {
            AssertCssValue(checkBox, css, value, message, 2);
        }

        public void AssertItalicElementStyle(string css, string value, string message)
        {
            AssertCssValue(checkBox, css, value, message, 2);
        }

        public void AssertCheckBoxContainerStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement.FindElement(By.ClassName("validation-Holder")), css, value, message, 2);
        }
        public bool HasFontFamily(string value)
        {
            return HasFontFamily(checkBox, value);
        }

        /// <summary>
        /// Value is read again after the wait, so the result reflects the state at the moment the
        /// wait ends.
        /// </summary>
        public bool IsCheckBoxValueMatchedWithWait(bool? expectedValue,TimeSpan? timeOut=null)
        {
            WaitUntil(()=>Value==expectedValue, timeOut ?? TimeSpan.FromSeconds(10));
              return Value == expectedValue;
        }

        /// <summary>
        /// This is the input itself, not the label, because keyboard, focus and tab actions go to
        /// it.
        /// </summary>
        IWebElement firstCheckBox => ControlLayoutElement.FindElement(By.CssSelector("input[type='checkbox']"));

        public SilverCheckBox SendKeys(string value)
        {
            firstCheckBox.SendKeys(value);
            return this;
        }

        public override void Tabout()
        {
            firstCheckBox.SendKeys(Keys.Tab);
        }

        public override bool IsActive()
        {
            return IsElementActive(firstCheckBox);
        }

        public void Focus()
        {
            firstCheckBox.Focus();
        }
    }
}
