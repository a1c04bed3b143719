/*
 * Page object for a plain text box with no behaviour beyond the base input control.
 */
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class TextBoxCompositeControl : BaseInputCompositeControl
    {
        public TextBoxCompositeControl(BasePage page, string id) : base(page, id)
        { }
    }
}
