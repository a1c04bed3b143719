using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    /// <summary>
    /// A button of a composite form: its button element inside the control.
    /// </summary>
    public class ButtonCompositeControl : BaseActionSimpleControl
    {
        public ButtonCompositeControl(BasePage page, string id) : base(page, id)
        { }

        public override string CssSelector => "button";
    }
}
