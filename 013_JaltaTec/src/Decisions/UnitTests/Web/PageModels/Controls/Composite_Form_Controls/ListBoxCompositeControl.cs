/*
 * Page object for a list box that reuses the base list logic and only changes the element actions
 * target: the first list item in the layout.
 */
using OpenQA.Selenium;

using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class ListBoxCompositeControl : BaseListCompositeControl
    {
        public ListBoxCompositeControl(BasePage page, string id) : base(page, id)
        { }

        protected override IWebElement ActionElement =>
            ControlLayoutElement.FindElementSafe(By.ClassName("MuiListItem-root"));
    }
}
