/*
 * Models a user-defined composite control whose inner components are looked up by their original
 * id. It also marks the control as able to overflow and reports read-only state from a class name.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.UserControls
{
    public class UserDefined : BaseDataControl
    {
        private BasePage page;

        public UserDefined(BasePage page) : base(page)
        {
        }

        public UserDefined(BasePage page, string componentId) : base(page, componentId) => this.page = page;

        /// <summary>
        /// Maps an originalcomponentid attribute to that element's real id before the base lookup:
        /// originalcomponentid 'x' with id 'y' becomes a lookup of "y". FindElement throws when no
        /// element carries that attribute.
        /// </summary>
        public override T GetComponentByID<T>(string originalComponentId)
        {
            IWebElement element = ControlLayoutElement.FindElement(By.CssSelector("[originalcomponentid='" + originalComponentId + "']"));
            string id = element.GetAttribute("id");
            return base.GetComponentByID<T>(id);
        }

        public bool IsReadOnly()
        {
            // Returns true when any element under the layout has the class isReadOnly.
            return ControlLayoutElement.FindElementSafe(By.ClassName("isReadOnly")) != null;
        }

        protected override bool CanOverflow => true;
    }
}
