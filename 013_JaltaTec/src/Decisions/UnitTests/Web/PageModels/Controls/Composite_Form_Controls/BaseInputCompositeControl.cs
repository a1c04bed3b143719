/*
 * Page model for a composite form control whose value is typed into an input or text area, driven
 * through Selenium. The element is found by CssSelector inside the control's layout element and
 * cached in txtBox. It is looked up again only when it is missing or stale. Every member reaches
 * the element through TxtBox, and the waits and assertions poll through the base class's WaitUntil
 * and DoSafeFromStaling before reporting with FrameworkUnitTestAssertion.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    /// <summary>
    /// A composite form control that takes typed text: its input (or text area) inside the control.
    /// </summary>
    public abstract class BaseInputCompositeControl : BaseCompositeControl
    {
        /// <summary>
        /// Cache behind TxtBox. It stays null until the first read and is replaced only when the
        /// cached element has gone stale.
        /// </summary>
        protected IWebElement txtBox;

        public BaseInputCompositeControl(BasePage page, string id) : base(page, id)
        {
        }

        /// <summary>
        /// Selector of the element that takes the text, inside the control.
        /// </summary>
        public virtual string CssSelector => "input:visible, textarea:visible";

        public IWebElement TxtBox
        {
            get
            {
                // A live cached element is returned without touching the page. A different visible
                // input that appears later is therefore not picked up until this one goes stale.
                if (txtBox == null || txtBox.IsStale())
                {
                    DoSafeFromStaling(() =>
                    {
                        // The search is scoped to ControlLayoutElement, so the selector can only
                        // match inside this control. A miss can leave txtBox null, as the
                        // null-conditional below allows, and TxtBox then returns null.
                        txtBox = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, CssSelector, false);
                        var displayed = txtBox?.Displayed;
                    });
                }
                return txtBox;
            }
        }

        public virtual string Text
        {
            get { return TxtBox.GetAttribute("value"); }
            set
            {
                // Reading Text first fetches the current value, and the field is cleared only when
                // it holds something. The setter therefore replaces the value, while AppendText
                // adds to it. Example: with "ab" present, setting "c" gives "c", whereas
                // AppendText("c") gives "abc".
                if (!string.IsNullOrEmpty(Text))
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
                    // The lambda assigns isLoaded on every poll, so the value returned is the last
                    // poll's result. It is true as soon as the box is found and displayed, and
                    // false if ten seconds pass first.
                    WaitUntil(() => isLoaded = TxtBox != null && TxtBox.Displayed, TimeSpan.FromSeconds(10));
                });
                return isLoaded;
            }
        }

        public virtual void Clear()
        {
            TxtBox.Clear();
        }

        public BaseInputCompositeControl AppendText(string text)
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

        public override bool IsActiveWithWait(TimeSpan? timeout = null)
        {
            // IsActive is read again after the wait instead of trusting the wait's outcome, so the
            // result reflects the state at return and is false if the timeout ran out.
            WaitUntil(() => IsActive(), timeout);
            return IsActive();
        }

        public virtual BaseInputCompositeControl SetFocus()
        {
            TxtBox.Focus();
            return this;
        }

        public void AssertUntilTextMatch(string expectedValue, string errorMessage = null, TimeSpan? wait = null)
        {
            DoSafeFromStaling(() =>
            {
                bool result = false;
                string actualText = null;
                // actualText keeps the value read on the last poll, so the failure message shows
                // what the field held when the wait ended.
                WaitUntil(() => result = (actualText = Text) == expectedValue, wait);
                FrameworkUnitTestAssertion.Assert(result, $"Error: {errorMessage} Expected: {expectedValue} and actual:{actualText}");
            });
        }

        public void AssertUntilTextMatch(string expectedValue, int timeoutSeconds, string errorMessage = null)
        {
            // Converts whole seconds to a TimeSpan and passes the message in the other overload's
            // order.
            AssertUntilTextMatch(expectedValue, errorMessage, TimeSpan.FromSeconds(timeoutSeconds));
        }

        /// <summary>
        /// A control whose Is Editable property is off renders its input read-only.
        /// </summary>
        public void AssertAsNonEditable(string errorMessage)
        {
            bool isReadOnly = false;
            DoSafeFromStaling(() =>
            {
                // Selenium returns "true" for a present readonly attribute, which is why a string
                // comparison is enough. Polling stops once it holds; otherwise, after five
                // seconds, isReadOnly keeps the last poll's value.
                WaitUntil(() => isReadOnly = TxtBox.GetAttribute("readonly") == "true", TimeSpan.FromSeconds(5));
            });
            FrameworkUnitTestAssertion.Assert(isReadOnly, errorMessage);
        }

        public string GetTextInputAttribute(string attribute)
        {
            return TxtBox.GetAttribute(attribute);
        }

        public void AssertWatermark(string expectedWatermark)
        {
            // Read once with no wait. An input with no placeholder yields null, which matches only
            // a null expected value.
            string watermark = TxtBox.GetAttribute("placeholder");
            FrameworkUnitTestAssertion.Assert(watermark == expectedWatermark, $"Fail: Watermark does not match. Expected '{expectedWatermark}' and actual is '{watermark}'.");
        }
    }
}
