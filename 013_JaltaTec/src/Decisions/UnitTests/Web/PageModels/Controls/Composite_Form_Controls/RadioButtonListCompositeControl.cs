/*
 * Page object for a radio-button list that tells the base list logic how to find items and
 * selection. Items are the label wrappers in the layout, and an item counts as selected when it
 * contains a checked element. Focus and active checks use the items container, while the
 * horizontal check reads a class on the outer list element.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Linq;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class RadioButtonListCompositeControl : BaseListCompositeControl
    {
        public RadioButtonListCompositeControl(BasePage page, string id) : base(page, id)
        { }

        /// <summary>
        /// Reads the current items on each access, so the array reflects the list at the moment it
        /// is used.
        /// </summary>
        protected override IWebElement[] AllItems =>
            ControlLayoutElement.FindElements(By.ClassName("MuiFormControlLabel-root")).ToArray();

        /// <summary>
        /// Relies on FindElementSafe returning null when nothing matches, so an item with no
        /// checked descendant counts as unselected.
        /// </summary>
        protected override bool IsItemSelected(IWebElement element) => 
            element.FindElementSafe(By.ClassName("Mui-checked")) != null;
        
        /// <summary>
        /// Uses the waiting lookup, so the check below can succeed once the list has rendered.
        /// </summary>
        private IWebElement RadioButtonList => ControlLayoutElement.FindElementSafeWithWait(
            By.ClassName("dp-radionbutton-list"));

        protected override IWebElement ActionElement =>
            ControlLayoutElement.FindElementSafe(By.CssSelector("input[type='radio']"));

        private IWebElement RadioButtonListCon => ControlLayoutElement.FindElementSafeWithWait(
            By.ClassName("dp-radio-list__items"));

        public void Focus()
        {
            RadioButtonListCon.Focus();
        }

        public void EnsureListDisplayedAsHorizontal()
        {
            FrameworkUnitTestAssertion.Assert(RadioButtonList.HasClass("dp-radionbutton-list--horizontal"), "List items does not displayed as horizontal even after Is Horizontal property set as true");
        }

        /// <summary>
        /// Activity is judged on the items container, not on a single radio input.
        /// </summary>
        public override bool IsActive()
        {
            return IsElementActive(RadioButtonListCon);
        }

    }
}
