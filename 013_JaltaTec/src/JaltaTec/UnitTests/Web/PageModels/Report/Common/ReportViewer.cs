/*
 * Models a report viewer area for UI tests, rooted at an element found by CSS selector or passed
 * in directly. The header, preview-action and runtime-filter sub-models are created on first
 * access, cached, and search inside ReportViewerElement. Setting ReportViewMode builds a matching
 * view object into CurrentView, and the typed view properties cast it, yielding null on a
 * mismatch. Pagination helpers locate the grid pagination control under the root and click or
 * inspect its buttons. GetValuesByRange and GetValuesByPageIndex compute expected slices of data
 * to compare against a page, the latter depending on RowsPerPage.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class ReportViewer : BaseSubPage
    {
        private ReportViewMode reportViewMode;
        private ReportHeader reportHeader;
        private ReportPreviewActionPanel previewActionPanel;
        private ReportRuntimeFilter runtimeFilter;
        /// <summary>
        /// The preview panel and runtime filter find their containers under this element in their
        /// constructors and are then cached. Replacing it after they were first accessed leaves
        /// them pointing at elements found under the old root.
        /// </summary>
        public IWebElement ReportViewerElement { get; set; }
        /// <summary>
        /// Used only by GetValuesByPageIndex. Left at 0, every page index yields an empty array.
        /// </summary>
        public int RowsPerPage { get; set; }

        public ReportViewer(BasePage basePage, string reportViewerCssSelector) : base(basePage)
        {
            ReportViewerElement = FindElementByCss(reportViewerCssSelector);
        }

        public ReportViewer(BasePage basePage, IWebElement reportViewerElement) : base(basePage)
        {
            ReportViewerElement = reportViewerElement;
        }

        public ReportViewMode ReportViewMode
        {
            get
            {
                return reportViewMode;
            }
            set
            {
                // Every set builds a new view object, even for the same mode. A mode that matches
                // no branch leaves CurrentView as it was before.
                reportViewMode = value;

                if (this.reportViewMode == ReportViewMode.Grid)
                {
                    this.CurrentView = new GridView(this, "gridView");
                }
                else if (this.ReportViewMode == ReportViewMode.Matrix)
                {
                    this.CurrentView = new MatrixView(this);
                }
                else if (this.ReportViewMode == ReportViewMode.Charts)
                {
                    this.CurrentView = new ChartsView(this);
                }
                else if (this.ReportViewMode == ReportViewMode.Calendar)
                {

                    this.CurrentView = new CalendarView(this);
                }
                else if (this.ReportViewMode == ReportViewMode.Cells)
                {
                    this.CurrentView = new CellsView(this);
                }
                else if (this.ReportViewMode == ReportViewMode.Text)
                {
                    this.CurrentView = new TextView(this);
                }
                else if (this.ReportViewMode == ReportViewMode.Tiles)
                {
                    this.CurrentView = new TilesView(this);
                }
                else if (this.ReportViewMode == ReportViewMode.Blurb)
                {
                    this.CurrentView = new BlurbView(this);
                }
                else if (this.ReportViewMode == ReportViewMode.Hierarchical)
                {
                    this.CurrentView = new HierarchicalView(this);
                }
                else if (this.ReportViewMode == ReportViewMode.Columns)
                {
                    this.CurrentView = new ColumnsView(this);
                }
            }
        }

        /// <summary>
        /// Each typed accessor returns null when CurrentView is unset or holds a different view
        /// type, e.g. GridView after setting Matrix mode.
        /// </summary>
        public GridView GridView => this.CurrentView as GridView;

        public MatrixView MatrixView => this.CurrentView as MatrixView;

        public TilesView TilesView => this.CurrentView as TilesView;

        public CalendarView CalendarView => this.CurrentView as CalendarView;

        public ChartsView ChartView => this.CurrentView as ChartsView;

        public TextView TextView => this.CurrentView as TextView;

        public CellsView CellView => this.CurrentView as CellsView;

        public BlurbView BlurbView => this.CurrentView as BlurbView;

        public HierarchicalView HierarchicalView => this.CurrentView as HierarchicalView;

        public ColumnsView ColumnsView => this.CurrentView as ColumnsView;

        public ReportHeader ReportHeader
        {
            get
            {
                // Created once and then reused, so repeated access returns the same instance bound
                // to the current root element.
                if (reportHeader == null)
                    reportHeader = new ReportHeader(this);
                return reportHeader;
            }
        }

        public ReportPreviewActionPanel ReportPreviewActionPanel
        {
            get
            {
                if (previewActionPanel == null)
                    previewActionPanel = new ReportPreviewActionPanel(this);
                return previewActionPanel;
            }
        }

        public ReportRuntimeFilter RuntimeFilter
        {
            get
            {
                if (runtimeFilter == null)
                    runtimeFilter = new ReportRuntimeFilter(this);
                return runtimeFilter;
            }
        }

        public BaseReportView CurrentView { get; set; }

        public bool IsReportViewerPartLoaded()
        {
            return ReportViewerElement != null;
        }

        public bool IsDataLoaded(int timeout = 5)
        {
            var dataElement = false;
            WaitUntil(() =>
            {
                // Success means only that an element with class reportViewerData exists. The
                // captured flag is the last polled value, and that value is returned.
                dataElement = ReportViewerElement.FindElementSafe(By.ClassName("reportViewerData")) != null;
                return dataElement;
            }, TimeSpan.FromSeconds(timeout));
            return dataElement;
        }

        public IWebElement GetElementOnPage(string cssClass, int? timeoutInSeconds = null)
        {
            return FindElementByCss(cssClass, true, timeoutInSeconds);
        }

        public string ReportContextID
        {
            get
            {
                IWebElement reportViewerData = null;
                string reportContextID = null;
                // The lookup and the attribute read are retried together, so a stale element is
                // fetched again before the attribute is read. The result is null when the
                // attribute is absent.
                DoSafeFromStaling(() =>
                {
                    reportViewerData = ReportViewerElement.FindElementSafe(By.ClassName("reportViewerData"));
                    reportContextID = reportViewerData.GetAttribute("data-reportcontexid");
                });

                return reportContextID;
            }
        }

        // some pagination controls
        private IWebElement GetReportPaginationControl()
        {
            return ReportViewerElement.FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination"));
        }

        private IWebElement[] GetAllPages()
        {
            // Yields null when there is no pagination control, thanks to the null-conditional
            // operator.
            var pagesControl = GetReportPaginationControl()?.FindElementsSafe(By.ClassName("dp-report-grid-viewer__pagination-button"))
                .ToArray();


            // filter out arrow buttons that represent a Previous and Next icons
            return pagesControl?.Where(i => i.FindElementSafe(By.ClassName("dpc-icon")) == null)
                .ToArray();
        }

        public bool HasExpectedNumbersOfPages(int numbersOfPages)
        {
            var result = false;
            // Counts only numbered page buttons. The result holds the last polled comparison.
            WaitUntil(() => result = GetAllPages().Count() == numbersOfPages, TimeSpan.FromSeconds(10));
            return result;
        }

        public void NavigateGridPage(GridNavigation navigation)
        {
            // Each branch throws if its button is missing. A navigation value that matches no
            // branch does nothing.
            if (navigation == GridNavigation.Next)
            {
                var nextButton = GetReportPaginationControl()
                    .FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-icons-button-next"));

                if (nextButton == null)
                    throw new Exception("Next button not found");

                nextButton.Click();
            }
            else if (navigation == GridNavigation.Previous)
            {
                var previousButton = GetReportPaginationControl()
                    .FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-icons-button-previous"));

                if (previousButton == null)
                    throw new Exception("Previous button not found");

                previousButton.Click();
            }
            else if (navigation == GridNavigation.FirstPage)
            {
                var firstButton = GetReportPaginationControl()
                    .FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-icons-button-first"));

                if (firstButton == null)
                    throw new Exception("First Page button not found");

                firstButton.Click();
            }
            else if (navigation == GridNavigation.LastPage)
            {
                var lastButton = GetReportPaginationControl()
                    .FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-icons-button-last"));

                if (lastButton == null)
                    throw new Exception("Last Page button not found");

                lastButton.Click();
            }
        }

        public bool IsNavigationButtonLoaded(NavigationButton navigation)
        {
            // Any value other than Next, Previous or First falls through to the Last button check
            // at the end.
            if (navigation == NavigationButton.Next)
            {
                var nextButton = GetReportPaginationControl()
                    .FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-icons-button-next"));
                return nextButton != null && nextButton.Displayed;
            }

            if (navigation == NavigationButton.Previous)
            {
                var previousButton = GetReportPaginationControl()
                    .FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-icons-button-previous"));
                return previousButton != null && previousButton.Displayed;
            }

            if (navigation == NavigationButton.First)
            {
                var firstButton = GetReportPaginationControl()
                    .FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-icons-button-first"));
                return firstButton != null && firstButton.Displayed;
            }

            //navigation == NavigationButton.Last
            var lastButton = GetReportPaginationControl()
                .FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-icons-button-last"));
            return lastButton != null && lastButton.Displayed;
        }

        public bool HasPagingControlsDisplayed(int timeoutInSeconds = 2)
        {
            var isVisible = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Requires both presence and visibility. The stale-safe wrapper retries the
                    // whole wait if the control is replaced mid-poll.
                    isVisible = GetReportPaginationControl() != null && GetReportPaginationControl().Displayed;
                    return isVisible;
                }, TimeSpan.FromSeconds(timeoutInSeconds));
            });
            return isVisible;
        }

        private IWebElement GetPage(int pageNumber)
        {
            // Matches on the button text equalling the number's string form, e.g. 3 matches "3".
            // It returns null when no button matches.
            return GetAllPages()?.FirstOrDefault(i => i.Text == pageNumber.ToString());
        }

        public void NavigateToGridPageNumber(int pageNumber)
        {
            var pageElement = GetPage(pageNumber);
            if (pageElement == null)
                throw new Exception($"Page number {pageNumber} is not found");
            pageElement.Click();
        }

        public bool HasPageActive(int pageNumber, int timeout = 5)
        {
            IWebElement pageLink = null;
            // Polls until the page button appears, retrying on stale elements. It throws if the
            // button is still missing afterwards, and reads the active state from the active CSS
            // class.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    pageLink = GetPage(pageNumber);
                    return pageLink != null;
                }, TimeSpan.FromSeconds(timeout));
            });

            if (pageLink == null)
                throw new Exception($"Page number {pageNumber} is not found");
            return pageLink.HasClass("dp-report-grid-viewer__pagination-button--active");
        }

        public bool HasPageActive(GridPage page)
        {
            //last page
            if (page == GridPage.LastPage)
            {
                // Reads the last numbered button's text and looks it up again by that number, e.g.
                // buttons 1–7 give "7" and then GetPage(7). That text must parse as an integer, or
                // Convert.ToInt32 throws.
                var lastPage = GetPage(Convert.ToInt32(GetAllPages().Last().Text));
                if (lastPage == null)
                    throw new Exception($"Page number {lastPage} is not found");
                return lastPage.HasClass("dp-report-grid-viewer__pagination-button--active");
            }

            //first page
            var firstPage = GetPage(1);
            if (firstPage == null)
                throw new Exception($"Page number First Page is not found");
            return firstPage.HasClass("dp-report-grid-viewer__pagination-button--active");
        }

        public string[] GetValuesByRange(string[] values, int start, int end)
        {
            var displaedValues = new List<string>();

            // Only end is clamped, and the range is inclusive. For example, 5 values with start 2
            // and end 10 give indexes 2, 3 and 4. A start above end returns an empty array.
            if (end > values.Length - 1)
                end = values.Length - 1;

            for (int i = start; i <= end; i++)
            {
                displaedValues.Add(values[i]);
            }
            return displaedValues.ToArray();
        }

        public string[] GetValuesByPageIndex(int pageIndex, string[] values)
        {
            var displaedValues = new List<string>();
            // pageIndex is 1-based and end is exclusive. With RowsPerPage 10 and 25 values, page 3
            // gives start 20 and end 25, so 5 items. Page 0 gives 0..0 (empty), and page 4 gives
            // start 30 past end 25, also empty.
            var start = Math.Max((pageIndex - 1) * RowsPerPage, 0);
            var end = Math.Min(pageIndex * RowsPerPage, values.Count());

            for(int i = start; i < end; i++)
            {
                displaedValues.Add(values[i]);
            }
            return displaedValues.ToArray();
        }


        public void AssertPagingText(string text, string failMessage)
        {
            var elem = GetReportPaginationControl().FindElementSafe(By.ClassName("dp-report-grid-viewer__pagination-info"));
            var actualText = elem.Text;
            // Exact, case-sensitive comparison. On mismatch it throws a FrameworkAssertion
            // carrying both the expected and the actual text.
            if (text != actualText)
                throw new TorveNor.Utilities.FrameworkUnitTests.FrameworkAssertion(
                    failMessage + " Expected :'" + text + "', Getting : '" + actualText + "'");
        }

        public bool IsErrorReportDisplayed()
        {   
           var errorElement = ReportViewerElement.FindElementSafe(By.ClassName("reportViewerErrorDetails"));
           bool isErrorDisplayed = (errorElement != null);

           // An error element whose text differs from this exact message is reported as no error.
           if (isErrorDisplayed)
           {
            string errorText = errorElement.Text;
            isErrorDisplayed = (errorText.Equals("There was an error while loading the report. Please check the logs for more details."));
           }
            
            return isErrorDisplayed;
        }


 
    }
}
