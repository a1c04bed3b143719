/*
 * Page model for a rich text editor control whose editing surface is an iframe with class
 * cke_wysiwyg_frame. Reading and writing text go through a RichTextControl helper, which is
 * created on first use and then reused. Each style assertion targets one inner element of the
 * layout, chosen by class name.
 */
using System;
using System.Data;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverRichTextbox : BaseDataControl
    {
        RichTextControl richTextControl = null;
        public SilverRichTextbox(BasePage page) : base(page) { }
        public SilverRichTextbox(BasePage page, string componentId) : base(page, componentId) { }
        public RichTextControl RichTextControl
        {
            get
            {
                // Created lazily from the driver and layout element, then kept for the life of
                // this object.
                if (richTextControl == null)
                    richTextControl = new RichTextControl(_driver, ControlLayoutElement);
                return richTextControl;
            }
        }

        public override bool IsActive()
        {
            // Activity is judged on the editor frame, not on the outer layout element.
            return IsElementActive(ControlLayoutElement.FindElementSafe(By.ClassName("cke_wysiwyg_frame")));
        }

        /// <summary>
        /// This property events get and set value.
        /// </summary>
        public string Text
        {
            get => RichTextControl.GetValue();
            set => RichTextControl.SetValue(value);
        }

        public void AssertUntilTextMatch(string expectedValue, string errorMessage, TimeSpan? wait = null)
        {
            bool isMatched = false;
            // The wait runs inside DoSafeFromStaling. isMatched keeps the outcome of the last
            // poll, so the assertion below reflects it.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // This is a substring match: expected "abc" passes when the editor holds
                    // "xabcx". While the control is not loaded, the poll reports false.
                    isMatched = IsLoaded ? Text.Contains(expectedValue) : false;
                    return isMatched;
                }, wait);
            });
           
            FrameworkUnitTestAssertion.Assert(isMatched, "Error: " + errorMessage + " Expected: " + expectedValue + " and actual:" + Text);
        }

        public override void Tabout()
        {
            // Sending Tab moves focus out of the editor.
            SendKey(Keys.Tab);
        }

        public void AssertCustomValidationStyle(string css, string cssValue, string message)
        {
            var t = ControlLayoutElement.FindElementSafe(By.ClassName("validation-issues-container"));
            AssertCssValue(t, css, cssValue, message, includeTolorableMargin: true);
        }

        public void AssertTextAreaStyle(string css, string cssValue, string message)
        {
            var t = ControlLayoutElement.FindElementSafe(By.ClassName("silver-richtextbox"));
            AssertCssValue(t, css, cssValue, message, includeTolorableMargin: true);
        }

        public void AssertContainerStyle(string css, string cssValue, string message)
        {
            var t = ControlLayoutElement.FindElementSafe(By.ClassName("htmlEditor"));
            AssertCssValue(t, css, cssValue, message, includeTolorableMargin: true);
        }
    }
}
