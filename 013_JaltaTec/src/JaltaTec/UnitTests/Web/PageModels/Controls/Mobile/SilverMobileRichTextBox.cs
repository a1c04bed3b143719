/*
 * Models a mobile rich text box for UI tests, as a textarea with class silver-richtextbox, and
 * adds a chainable append that types text followed by a line break.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Mobile
{
    public class SilverMobileRichTextBox : BaseTextInputControl
    {
        private IWebElement richTextBoxContainer = null;
        public SilverMobileRichTextBox(BasePage page, string componentId) : base(page, componentId)
        {
            richTextBoxContainer = FindElementByCss(ControlLayoutElement, ".silver-richtextbox-container");
        }

        public override string CssSelector => "textarea.silver-richtextbox";

        /// <summary>
        /// The text is typed as keystrokes rather than set, and the method returns this so calls
        /// can be chained.
        /// </summary>
        public SilverMobileRichTextBox AppendTextWithNewLine(string text)
        {
            TxtBox.SendKeys(text);
            TxtBox.SendKeys(Environment.NewLine);

            return this;
        }
    }
}
