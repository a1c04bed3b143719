/*
 * Wraps a mobile report viewer element for UI tests. A wait checks that report data has rendered.
 * Setting the view mode builds the matching view object, which the typed view properties then
 * expose. The entity preview panel is created on first use and reused afterwards.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    using JaltaTec.UnitTests.Web.Extenders;
    using JaltaTec.UnitTests.Web.PageModels.Report.Views;
    using OpenQA.Selenium;
    using System;
    using JaltaTec.UnitTests.Web.PageModels.Mobile;

    public class MobileReportViewer : BaseSubPage
    {
        public IWebElement reportViewer;
        private MobileReportViewMode reportViewMode;
        MobileBaseReportView CurrentView { get; set; }
        EntityPreviewPanel previewPanel = null;

        public MobileReportViewer(BasePage basePage, IWebElement reportViewerElement) : base(basePage)
        {
            reportViewer = reportViewerElement;
        }

        public virtual bool IsDataLoaded(int timeout = 5)
        {
            bool result = false;
            // Polls for a descendant with class reportViewerData until it appears or the timeout
            // passes; result holds the outcome of the last poll, and that is what the method
            // returns.
            WaitUntil(() =>
            {
                result = reportViewer.FindElementSafe(By.ClassName("reportViewerData")) != null;
                return result;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Set or Get the enum type of Report View Mode
        /// </summary>
        public MobileReportViewMode ReportViewMode
        {
            get { return reportViewMode; }
            set
            {
                reportViewMode = value;
                // Only Text and Calendar replace CurrentView; any other mode keeps the previous
                // view object, so TextView or CalendarView may still return it.
                if (reportViewMode == MobileReportViewMode.Text)
                    CurrentView = new MobileTextView(this);
                if (reportViewMode == MobileReportViewMode.Calendar)
                    CurrentView = new MobileCalendarView(this);
            }
        }

        /// <summary>
        /// Return the Report Text View instance
        /// </summary>
        public MobileTextView TextView => CurrentView as MobileTextView;

        /// <summary>
        /// Return the Report Calendar View instance
        /// </summary>
        public MobileCalendarView CalendarView => CurrentView as MobileCalendarView;

        /// <summary>
        /// Return the EntityPreviewPanel instance
        /// </summary>
        public EntityPreviewPanel EntityPreviewPanel
        {
            get
            {
                // Created lazily on first access; later calls return the same instance.
                if (previewPanel == null)
                    previewPanel = new EntityPreviewPanel(this);

                return previewPanel;
            }
        }
    }
}
