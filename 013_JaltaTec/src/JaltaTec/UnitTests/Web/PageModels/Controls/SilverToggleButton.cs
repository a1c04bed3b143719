/*
 * Drives a slider-style toggle button whose state is encoded as a true, false or none class on its
 * sub container. The constructor looks up the slider, the sub container, the text element and the
 * outer container once. The value is read from the sub container's classes but changed by clicking
 * the text element. When IsThreeState is set, SetToggleButtonValue treats the states as a cycle
 * and clicks once or twice to reach the target.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverToggleButton : BaseActionControl
    {
        private IWebElement toggleButtonSubDiv;
        private IWebElement toggleButtonTextDiv;
        private IWebElement toggleButtonMainDivForCSS;
        /// <summary>
        /// The caller must set this to match the control, because SetToggleButtonValue uses it to
        /// choose between the two-state and three-state click logic.
        /// </summary>
        public bool IsThreeState { get; set; }

        protected SilverToggleButton(BasePage page) : base(page)
        {
           
        }

        public SilverToggleButton(BasePage page, string componentId) : base(page, componentId)
        {
            ActionableElement = ControlLayoutElement.FindElement(By.ClassName("dp-togglebutton-slider"));
            toggleButtonSubDiv = ControlLayoutElement.FindElement(By.ClassName("dp-togglebutton-sub-container"));
            toggleButtonTextDiv = ControlLayoutElement.FindElement(By.ClassName("dp-togglebutton-text"));
            toggleButtonMainDivForCSS = ControlLayoutElement.FindElement(By.ClassName("silver-togglebutton"));
        }
        public void AssertUntilValueMatch(string expectedValue, string errorMessage, TimeSpan? wait = null)
        {
            // The text is read again after the wait, so the assertion judges the final value even
            // if the wait ended without a match.
            WaitUntil(() => ToggleButtonText == expectedValue, wait);
            if (ToggleButtonText != expectedValue)
                throw new FrameworkAssertion("Error: "+ errorMessage +" Expected value: "+expectedValue+" and actual value:"+ ToggleButtonText);
        }
        public void SetFocusOnToggleButton()
        {
            toggleButtonSubDiv.Focus();
        }
        public void PerformSendKeys(string key)
        {
            toggleButtonSubDiv.SendKeys(key);
        }
        public void AssertValidationStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message);
        }
        public void AssertToggleSubDivStyle(string css, string value, string message)
        {
            AssertCssValue(toggleButtonSubDiv, css, value, message);
        }
        public string ToggleButtonText => toggleButtonTextDiv.Text;

        public bool? GetToggleButtonValue()
        {
            // Starts as false, so a sub container with none of the three classes reads as false.
            bool? value = false;
            if (toggleButtonSubDiv.HasClass("dp-togglebutton-true"))
                value = true;
            else if (toggleButtonSubDiv.HasClass("dp-togglebutton-false"))
                value = false;
            else if (toggleButtonSubDiv.HasClass("dp-togglebutton-none"))
                value = null;

            return value;
        }

        public void SetToggleButtonValue(bool? value)
        {
            bool? actualValue = GetToggleButtonValue();
            if (actualValue != value)
            {
                if (IsThreeState)
                {
                    // The click count assumes one click moves true to false, false to null and
                    // null to true. These three pairs are two steps apart; for example, null to
                    // false goes null, then true, then false.
                    if (((actualValue == null && value == false) || (actualValue == false && value == true) || (actualValue == true && value == null)))
                    {
                        toggleButtonTextDiv.Click();
                        toggleButtonTextDiv.Click();
                    }
                    else
                        toggleButtonTextDiv.Click();
                }
                else
                {
                    // In two-state mode, any difference is one click away.
                    toggleButtonTextDiv.Click();
                }
            }
        }

        public bool IsToggleButtonValueMatchedWithWait(bool? expectedValue, TimeSpan? timeOut)
        {
            var isMatch = false;
            WaitUntil(() =>
            {
                // The assignment inside the lambda keeps the result of the latest check, and that
                // result is returned once the wait ends.
                return isMatch = (GetToggleButtonValue() == expectedValue);
            }, timeOut);
            return isMatch;
        }

        public void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(toggleButtonMainDivForCSS, css, cssValue, message);
        }

        public override bool IsActive()
        {
            // Active means the browser's focused element is the sub container, which is the same
            // element SetFocusOnToggleButton focuses.
            return _driver.SwitchTo().ActiveElement().Equals(toggleButtonSubDiv);
        }

        public override void Tabout()
        {
            // Tab is sent to whichever element has focus, which need not be this control.
            _driver.SwitchTo().ActiveElement().SendKeys(Keys.Tab);
        }
    }
}
