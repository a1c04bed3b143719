/*
 * List container user control whose child items are found by the dp-udcl-child-item class and
 * which is allowed to overflow.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.UserControls
{
    public class UserControlListContainer : AbstractUserControl
    {
        public UserControlListContainer(BasePage page) : base(page)
        {
        }
        public UserControlListContainer(BasePage page, string componentId) : base(page, componentId)
        {
        }

        public override string ItemHolderClass
        {
            get => "dp-udcl-child-item";
        }

        protected override bool CanOverflow { get => true; }
    }
}
