/*
 * Page object for a report's columns view, bound through the base constructor to the columnsView
 * selector. Each query and action is passed on to a single CommonColumnsView, created on first
 * access with this view and its ReportView element, so both work from the same root element.
 * Counting, waiting, asserting, scrolling and clicking all happen inside that helper; this class
 * gives tests a typed entry point and adds no logic of its own.
 */
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class ColumnsView: BaseReportView
    {
        private ReportViewer reportViewer;
        private CommonColumnsView commonColumnsView = null;

        /// <summary>
        /// "columnsView" is passed to the base constructor as this view's selector.
        /// </summary>
        public ColumnsView(ReportViewer reportViewer) : base(reportViewer, "columnsView")
        {
            this.reportViewer = reportViewer;
        }

        public CommonColumnsView CommonColumnsView
        {
            get
            {
                // Created once and reused; the ReportView element read at this first access is the
                // one the helper keeps.
                if (commonColumnsView == null)
                    commonColumnsView = new CommonColumnsView(this, ReportView);
                return commonColumnsView;
            }
        }
        /// <summary>
        /// Read through the helper on each access; the count is not cached here.
        /// </summary>
        public int TotalColumns => CommonColumnsView.TotalColumns;
        public bool MatchTotalColumnsWithWait(int totalColumns)
        {
            return CommonColumnsView.MatchTotalColumnsWithWait(totalColumns);
        }
        public void AssertAllColumnTitles(string[] columnTitles, string failMessage)
        {
            CommonColumnsView.AssertAllColumnTitles(columnTitles, failMessage);
        }

        public int GetTotalItemsInColumn(string columnTitle)
        {
            return CommonColumnsView.GetTotalItemsInColumn(columnTitle);
        }
        public bool MatchTotalItemsInColumn(string columnTitle, int Expectedcount)
        {
            return CommonColumnsView.MatchTotalItemsInColumn(columnTitle, Expectedcount);
        }

        public void AssertAllItemHeadingOfColumn(string columnTitle, string[] itemHeadings, string failMessage)
        {
            CommonColumnsView.AssertAllItemHeadingOfColumn(columnTitle, itemHeadings, failMessage);
        }

        public string GetSubHeading(string columnTitle, string itemHeading)
        {
            return CommonColumnsView.GetSubHeading(columnTitle, itemHeading);
        }

        public void ClickOnColumnItemHeading(string columnTitle, string itemHeading)
        {
            CommonColumnsView.ClickOnColumnItemHeading(columnTitle, itemHeading);
        }

        public void ScrollToColumnItem(string columnTitle, string itemHeading)
        {
            CommonColumnsView.ScrollToColumnItem(columnTitle, itemHeading);
        }

        public void ClickOnActionIconOfItem(string columnTitle, string itemHeading)
        {
            CommonColumnsView.ClickOnActionIconOfItem(columnTitle, itemHeading);
        }

        public bool HasColumnStack()
        {
            return CommonColumnsView.HasColumnStack();
        }

        /// <summary>
        /// Returns nothing; any check on the stacked columns takes place inside
        /// CommonColumnsView.AreColumnStacked.
        /// </summary>
        public void AreColumnStacked(string [] columnTitle)
        {
            CommonColumnsView.AreColumnStacked(columnTitle);
        }
    }
}
