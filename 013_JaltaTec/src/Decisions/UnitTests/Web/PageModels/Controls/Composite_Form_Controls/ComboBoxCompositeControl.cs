using System.Linq;
using JaltaTec.UnitTests.Web;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    /// <summary>
    /// A combo box of a composite form: its box shows the selected items; its options are those of
    /// the menu list it opens.
    /// </summary>
    public class ComboBoxCompositeControl : BaseListCompositeControl
    {
        public ComboBoxCompositeControl(BasePage page, string id) : base(page, id)
        { }

        protected IWebElement ComboBox => ControlLayoutElement.FindElement(By.ClassName("MuiInputBase-root"));

        private IWebElement[] Options => _driver.FindElements(By.CssSelector("li[role='option']")).Where(o => o.Displayed).ToArray();

        protected override IWebElement[] AllItems
        {
            get
            {
                if (Options.Length == 0)
                    ComboBox.Click();
                return Options;
            }
        }

        protected override bool IsItemSelected(IWebElement element) => element.GetAttribute("aria-selected") == "true";

        protected override IWebElement ActionElement => ComboBox;

        /// <summary>
        /// Closes the menu list when it is open.
        /// </summary>
        protected void CloseMenuList()
        {
            if (Options.Length > 0)
                _driver.SwitchTo().ActiveElement().SendKeys(Keys.Escape);
        }
    }
}
