/*
 * Models a text box inside a control's layout element for Selenium UI tests, found through a CSS
 * selector that subclasses supply. Every member goes through TxtBox, which caches the element and
 * looks it up again when it is missing or stale. Reads, typing, focus, styling and assertions all
 * act on that element. The waiting members poll with WaitUntil, some inside DoSafeFromStaling.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using SeleniumExtras.PageObjects;
using System.Security.Cryptography;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class BaseTextInputControl : BaseDataControl
    {
        /// <summary>
        /// Cached element reference that TxtBox fills in and refreshes, so subclasses should read
        /// TxtBox rather than this field.
        /// </summary>
        protected IWebElement txtBox;

        public BaseTextInputControl(BasePage page) : base(page) { }
        public BaseTextInputControl(BasePage page, string componentId) : base(page, componentId) { }

        /// <summary>
        /// TxtBox needs this selector, so a subclass that does not override it throws on its first
        /// element access.
        /// </summary>
        public virtual string CssSelector
        {
            get { throw new NotImplementedException(); }
        }

        public IWebElement TxtBox
        {
            get
            {
                // A lookup runs only on first use or after the DOM has replaced the element;
                // otherwise the cached reference is reused.
                if (txtBox == null ||txtBox.IsStale())
                {
                    DoSafeFromStaling(() =>
                    {
                        txtBox = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, CssSelector, false);
                        var a = txtBox.Displayed; //Check for element reference to refresh, NOP
                    });
                }
                return txtBox;
            }
        }

        public string Text 
        {
            get
            {
                return TxtBox.GetAttribute("value");
            }
            set
            {
                // Typing adds to whatever is in the box, so existing text is cleared first. For
                // example, setting "x" over "abc" clears it and leaves "x".
                if (!string.IsNullOrEmpty(TxtBox.GetAttribute("value")))
                    Clear();
                TxtBox.SendKeys(value);
            }
        }       

        public override bool IsLoaded 
        { 
            get 
            {
                bool isLoaded = false;
                DoSafeFromStaling(() =>
                {
                    // Polls for up to ten seconds, reading TxtBox again on each attempt so a
                    // re-rendered element is picked up.
                    WaitUntil(() =>
                    {
                        IWebElement element = TxtBox;
                        return isLoaded = element != null && element.Displayed;
                    }, TimeSpan.FromSeconds(10));
                });

                return isLoaded;
            } 
        }

        public virtual void Clear()
        {
            TxtBox.Clear();            
        }

        public BaseTextInputControl AppendText(string text)
        {
            TxtBox.SendKeys(text);
            return this;
        }

        public override void Tabout()
        {
            TxtBox.SendKeys(Keys.Tab);            
        }

        public override bool IsActive()
        {
            return IsElementActive(TxtBox);
        }

        public override bool IsActiveWithWait(TimeSpan? timeout =null)
        {
            WaitUntil(()=>IsElementActive(TxtBox),timeout);
            // Returns a fresh check after the wait, not the wait's own outcome.
            return IsElementActive(TxtBox);
        }

        public void AssertUntilTextMatch(string expectedValue,string errorMessage, TimeSpan? wait=null)
        {
            DoSafeFromStaling(() =>
            {
                bool result = false;
                string actualText = null;
                WaitUntil(() =>
                {
                    // actualText keeps the last value read, so a failure message shows what the
                    // box held when the wait ended.
                    actualText = Text;
                    return result = actualText==expectedValue;
                }, wait);
                FrameworkUnitTestAssertion.Assert(result, $"Error: {errorMessage} Expected: {expectedValue} and actual:{actualText}");
            });
        }

        public void AssertUntilTextMatch(string expectedValue, int timeoutSeconds, string errorMessage)
        {
            // Converts the whole-second timeout into the TimeSpan overload; for example, 5 becomes
            // five seconds.
            AssertUntilTextMatch(expectedValue, errorMessage, TimeSpan.FromSeconds(timeoutSeconds));
        }

        public void AssertTextInputStyle(string css, string cssValue, string message)
        {
            AssertCssValue(TxtBox, css, cssValue, message, 2, true);
        }

        public string GetTextInputCSSValue(string selector)
        {
            return TxtBox.GetCssValue(selector);
        }

        public string GetTextInputAttribute(string selector)
        {
            return TxtBox.GetAttribute(selector);
        }

        public string Watermark
        {
            get {return TxtBox.GetAttribute("placeholder"); }

        }
        
        public bool HasFontFamily(string value)
        {
            return HasFontFamily(TxtBox, value);
        }    
        
        public virtual BaseTextInputControl SetFocus() 
        {
            TxtBox.Focus();
            return this;
        }

        public virtual bool IsReadOnly 
        { 
            // Returns true only when the attribute reads exactly "true"; any other value, or no
            // attribute, gives false.
            get { return TxtBox.GetAttribute("readonly") == "true"; } 
        }
    }
}
