/*
 * Adapts PaginationBar to the report grid viewer's markup by overriding the class names and
 * selectors the base class uses. The pagination control itself serves as the navigation bar, with
 * no nested '.pagination' lookup. Page buttons are matched by their visible text rather than by a
 * data-index attribute.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
    public class GridViewPaginationBar : PaginationBar
    {
        public GridViewPaginationBar(BasePage page, IWebElement parentElement, string cssSelector = ".dp-report-grid-viewer__pagination") : base(page, parentElement, cssSelector) { }

        protected override string ActivePageClass => "dp-report-grid-viewer__pagination-button--active";
        protected override string PaginationTextCssSelector => ".dp-report-grid-viewer__pagination-info";

        /// <summary>
        /// Re-queried on every access, so a re-rendered grid yields fresh button elements.
        /// </summary>
        private IWebElement[] Pages => PageNavigationBar.FindElementsSafe(By.ClassName("dp-report-grid-viewer__pagination-button")).ToArray();
        protected override string FirstPageClass => "dp-report-grid-viewer__pagination-icons-button-first";
        protected override string PreviousPageClass => "dp-report-grid-viewer__pagination-icons-button-previous";
        protected override string NextPageClass => "dp-report-grid-viewer__pagination-icons-button-next";
        protected override string LastPageClass => "dp-report-grid-viewer__pagination-icons-button-last";
        protected override IWebElement PageNavigationBar => PaginationBarControl;

        protected override IWebElement GetPage(int pageNumber)
        {
            IWebElement page = null;
            // Picks the first button whose text equals the number, e.g. 3 matches a button reading
            // "3"; page stays null when none matches.
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () => { page = Pages.FirstOrDefault(x => x.Text.Equals(pageNumber.ToString())); });
            return page;
        }
    }

}
