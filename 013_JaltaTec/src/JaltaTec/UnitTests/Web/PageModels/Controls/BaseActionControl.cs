using System;
using System.Linq;

using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public abstract class BaseActionControl : BaseControl
    {
        protected BaseActionControl(BasePage page) : base(page) { }

        protected BaseActionControl(BasePage page, string componentId) : base(page, componentId) { }

        /// <summary>
        /// Derived controls point this at the element that receives clicks, keys and checks. When
        /// it is null, Click and ScrollAndClick return false instead of acting.
        /// </summary>
        protected virtual IWebElement ActionableElement { get; set; }

        public bool Click()
        {
            if (ActionableElement != null)
            {
                // The click runs inside the staleness guard in case the element was re-rendered.
                DoSafeFromStaling(() =>
                {
                    ActionableElement.Click();
                });
                return true;
            }
            return false;
        }

        public void Hover()
        {
            ActionableElement.Hover();
        }

        public bool ScrollAndClick()
        {
            if (ActionableElement != null)
            {
                // Scrolling first brings the element into view before the click.
                ActionableElement.ScrollTo().Click();
                return true;
            }
            return false;
        }


        public override bool IsActive()
        {
            // True only when the browser's focused element is this control's actionable element.
            return _driver.SwitchTo().ActiveElement().Equals(ActionableElement);
        }


        public virtual string Text
        {
            get
            {
                return ActionableElement.Text;
            }
        }

        /// <summary>
        /// Can use to wait until get expected value from Text method
        /// </summary>
        /// <param name="expectedValue">Expected value</param>
        /// <param name="errorMessage">Error message to display in the base class if validations fails</param>
        /// <param name="wait">Wait for while getting expected value, default wait is 10 seconds</param>
        /// <exception cref="FrameworkAssertion">Throw framework assertion if unable to match text with expected value</exception>
        public void AssertUntilTextMatch(string expectedValue,string errorMessage, TimeSpan? wait = null) 
        {
            WaitUntil(() => Text == expectedValue, wait);
            // The text is checked once more after waiting, and a mismatch throws with the latest
            // value read.
            if (Text != expectedValue) 
                throw new FrameworkAssertion("Error: " + errorMessage + " Expected: " + expectedValue + " and actual:" + Text);
        }

        public override void SendKey(string key)
        {
            ActionableElement.SendKeys(key);
        }


        internal void AssertButtonStyle(string css, string value, string message)
        {
            AssertCssValue(ActionableElement, css, value, message, 2, true);
        }


        internal string GetButtonStyle(string css)
        {
            return ActionableElement.GetCssValue(css);
        }

        public bool HasFontFamily(string value)
        {
            return HasFontFamily(ActionableElement, value);
        }

        public virtual BaseActionControl SetFocus()
        {
             ActionableElement.Focus();
            // Returns this so calls can be chained.
            return this;
        }

        /// <summary>
        /// Tab out from control
        /// </summary>
        public override void Tabout()
        {
            ActionableElement.SendKeys(Keys.Tab);
        }

        /// <summary>
        /// Check if the Actionable element is Displayed
        /// </summary>
        /// <returns>Return whether the element is displayed or not</returns>
        public virtual bool IsDisplayed
        {
            get
            {
                return ActionableElement.Displayed;
            }
        }

        /// <summary>
        /// Check if the Actionable element is Displayed with wait time
        /// </summary>
        /// <param name="timeout">Wait time</param>
        /// <returns>Return whether the element is displayed within wait time or not</returns>
        public bool IsDisplayedWithWait(int timeout = 10)
        {
            // timeout is in whole seconds. Visibility is read again after the wait, so the result
            // reflects the state at return.
            WaitUntil(() => IsDisplayed, TimeSpan.FromSeconds(timeout));
            return IsDisplayed;
        }

        /// <summary>
        /// Check if the Actionable element is Enabled
        /// </summary>
        /// <returns>Return whether the element is enabled or not</returns>
        public virtual bool IsEnabled
        {
            get
            {
                return ActionableElement.Enabled;
            }
        }

        public override bool IsActiveWithWait(TimeSpan? timeout = null)
        {
            WaitUntil(() => IsElementActive(ActionableElement), timeout);
            return IsElementActive(ActionableElement);
        }

        public bool IsReadonly
        {
            // Read-only is detected by any element with class isReadOnly inside the layout
            // element, not by an attribute of the actionable element.
            get => ControlLayoutElement.FindElementSafe(By.ClassName("isReadOnly")) != null ;
        }

        /// <summary>
        /// This method is to validate source of Image
        /// </summary>
        /// <param name="source">Source of Image which needs to be validated</param>
        /// <param name="relative">Set false if the Source is absolute path(includes host)</param>
        public virtual bool HasImage(string source, bool relative = true)
        {
            bool hasSourceMatched=false;
            // hasSourceMatched keeps the last polled result, which is what gets returned. The wait
            // is fixed at five seconds whatever the caller needs.
            WaitUntil(() =>
            {
                hasSourceMatched = ActionableElement.HasSource(source, relative);
                return hasSourceMatched;
            }, TimeSpan.FromSeconds(5));

            return hasSourceMatched;
        }

        public void AssertImageAlignedToCenter(int negotiableValue = 2)
        {
            WebTestsHelper.AssertImageAlignedToCenter(ControlLayoutElement, ActionableElement, negotiableValue);
        }
    }
}
