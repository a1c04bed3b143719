/*
 * Page object for a rich-text editor inside a composite form. It targets the editable editor area
 * instead of a plain input. Setting the text replaces any existing content, and the control is
 * active while a focused editor element is present.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    internal class RichTextBoxCompositeControl : BaseInputCompositeControl
    {
        public RichTextBoxCompositeControl(BasePage page, string id) : base(page, id)
        { }

        public override string CssSelector => ".ck-editor__editable";

        protected override string LabelClassSelector => "dp-form-composite-control__label";

        public override string Text {
            get => TxtBox.Text;

            set
            {
                // Clear is skipped when the editor is already empty, so setting text on an empty
                // editor only types the new value.
                if (!string.IsNullOrEmpty(TxtBox.Text))
                    Clear();
                TxtBox.SendKeys(value);
            }
        }

        public RichTextBoxCompositeControl AppendTextWithNewLine(string text)
        {
            TxtBox.SendKeys(text);
            TxtBox.SendKeys(System.Environment.NewLine);
            return this;
        }

        public override bool IsActive()
        {
            // Returns the activity of the focused-class element; when the editor is not focused
            // that lookup finds nothing.
            return IsElementActive(ControlLayoutElement.FindElementSafe(By.ClassName("ck-focused")));
        }
    }
}
