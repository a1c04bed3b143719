/*
 * Page-model for a component whose control is matched by the input tag, reading and writing its
 * value attribute and asserting that it reaches an expected value.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class JSBasedFormDataComponent : JSBasedComponent
    {
        public JSBasedFormDataComponent(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public override By Selector { get => By.TagName("input"); }

        public string Text { get {
            
            return JSControl.GetAttribute("value");} 
            // Clearing first makes the new value replace any existing input instead of being
            // appended to it.
            set{
                JSControl.Clear();
                JSControl.SendKeys(value);
            }
        }

        public void AssertUntilTextMatch(string expectedValue, string errorMessage, TimeSpan? wait = null)
        {
            WaitUntil(()=>Text==expectedValue, wait);
            // The value is read again after the wait, so a wait that ends without a match throws
            // with both the expected and the actual text.
            if(Text != expectedValue)
                throw new FrameworkAssertion("Error: "+errorMessage + " Expected: " + expectedValue + " and actual:"+Text);
        }

    }
}
