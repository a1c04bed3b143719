/*
 * Models a text area found by the textarea.textArea selector through the base text input control,
 * and adds newline appending and a disabled check.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverTextArea : BaseTextInputControl
    {
        public SilverTextArea(BasePage page) : base(page)
        {
        }

        public SilverTextArea(BasePage page, string componentId) : base(page, componentId)
        {
        }

        public override string CssSelector => "textarea.textArea";

        public SilverTextArea AppendTextWithNewLine(string text)
        {
            TxtBox.SendKeys(text);
            // Environment.NewLine is sent as keystrokes, so on Windows both a carriage return and
            // a line feed are typed.
            TxtBox.SendKeys(Environment.NewLine);
            return this;
        }

        public override bool IsDisabled() => ControlLayoutElement.FindElementSafe(By.CssSelector("[disabled='disabled']")) !=
                                             null;
    }
}
