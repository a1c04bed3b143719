/*
 * Drives the truth-table filter panel: text search over a chosen column, sort lines, and the apply
 * and reset buttons. The panel element is found once at construction and every later lookup is
 * scoped to it. Each combobox choice goes through SelectItemFromCombobox, which skips opening the
 * list when the value is already shown. Search, Apply and Reset wait for the page spinner to clear
 * before returning.
 */
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System.Linq;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    public class TruthTableFilterLayer
    {
        readonly IWebElement container;
        readonly RemoteWebDriver driver;
        private readonly BasePage basePage;

        public TruthTableFilterLayer(BasePage basePage)
        {
            this.basePage = basePage;
            driver = basePage.GetDriver();
            // Waits with a limit of 15 for the panel; the element is kept for the object's
            // lifetime, so a rebuilt panel needs a new instance.
            container = driver.GetWaitableDriver(15).GetElementByCssSelector(".tt-filter", false);
        }

        public void Search(string SearchText, string ColumnName = "All Columns")
        {
            var search = new SearchBox(driver, container);
            // Clears any earlier text first so the new text is not appended to it.
            search.Remove();
            search.Text = SearchText;

            var column = container.FindElementSafe(By.ClassName("tt-filter__search-combo"));
            SelectItemFromCombobox(column, ColumnName);
            basePage.WaitUntilSpinnerGone();
        }

        public void SortBy(string ColumnName, Order order = Order.Ascending, int line = 0)
        {
            // line picks the nth sort line; ElementAt throws when fewer lines exist.
            var sortLine = container.FindElementsSafe(By.ClassName("tt-filter__line--sort")).ElementAt(line);
            // The direction combobox lists its items as ASC and DESC.
            var orderValue = order == Order.Ascending ? "ASC" : "DESC";
            
            var colCombobox = sortLine.FindElementSafe(By.ClassName("tt-filter__input"));
            SelectItemFromCombobox(colCombobox, ColumnName);
            
            // Choosing a column can re-render the sort line, so it is found again by the same
            // index before the direction combobox is used.
            if(sortLine.IsStale())
                sortLine = container.FindElementsSafe(By.ClassName("tt-filter__line--sort")).ElementAt(line);
                
            var directionCombobox = sortLine.FindElementSafe(By.ClassName("tt-filter__sort-combo"));
            SelectItemFromCombobox(directionCombobox, orderValue);
        }

        public void Apply()
        {
            GetFilterButton("APPLY").Click();
            basePage.WaitUntilSpinnerGone();
        }

        public void Reset()
        {
            GetFilterButton("RESET").Click();
            basePage.WaitUntilSpinnerGone();
        }

        private IWebElement GetFilterButton(string buttonText)
        {
            // The button text must match exactly; otherwise the result is null.
            return container.FindElementsSafe(By.ClassName("tt-filter__button"))
                .FirstOrDefault(s => s.Text.Equals(buttonText));
        }
        
        void SelectItemFromCombobox(IWebElement container, string value)
        {
            var comboBox = new ComboBoxPageElement(basePage, container);
            // Returns without clicking when the combobox already shows the value, so an unchanged
            // choice does not open the list.
            if (comboBox.Text == value) return;

            comboBox.ClickOnArrowButton();
            comboBox.SelectItemFromOpenedList(value);
        }        
    }
}
