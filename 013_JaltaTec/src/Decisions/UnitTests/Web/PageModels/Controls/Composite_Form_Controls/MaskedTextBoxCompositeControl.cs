/*
 * Page object for a masked text box that adds nothing beyond the base input composite control.
 */
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class MaskedTextBoxCompositeControl : BaseInputCompositeControl
    {
        public MaskedTextBoxCompositeControl(BasePage page, string id) : base(page, id)
        { }
    }
}
