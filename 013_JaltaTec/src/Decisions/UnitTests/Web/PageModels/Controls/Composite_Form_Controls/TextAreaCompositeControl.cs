/*
 * Page object for a multi-line text area that adds chained appending of text lines to the base
 * input control.
 */
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class TextAreaCompositeControl : BaseInputCompositeControl
    {
        public TextAreaCompositeControl(BasePage page, string id) : base(page, id)
        { }

        public TextAreaCompositeControl AppendTextWithNewLine(string text)
        {
            TxtBox.SendKeys(text);
            // Sends the platform newline after the text, so each call ends its own line; returns
            // this to allow chaining.
            TxtBox.SendKeys(System.Environment.NewLine);
            return this;
        }
    }
}
