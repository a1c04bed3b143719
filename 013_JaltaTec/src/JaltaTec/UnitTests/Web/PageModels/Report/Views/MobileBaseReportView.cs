/*
 * Base for mobile report view page models. It finds the view's element by a CSS selector inside
 * the mobile viewer's report container and caches it. The element is looked up again whenever it
 * is missing or stale, and a timed wait checks for it to be displayed.
 */
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public abstract class MobileBaseReportView : BaseSubPage
    {
        private MobileReportViewer mobileReportViewer;
        private string selector;
        private IWebElement reportView = null;
        public MobileBaseReportView(MobileReportViewer mobileReportViewer, String selector) : base(mobileReportViewer)
        {
            this.selector = selector;
            this.mobileReportViewer = mobileReportViewer;
        }

        protected IWebElement ReportView
        {
            get
            {
                // A null selector is replaced by an empty string before the search.
                if (reportView == null || reportView.IsStale())
                    reportView = FindElementByCss(mobileReportViewer.reportViewer, selector ?? "", true);
                return reportView;
            }
        }

        public virtual bool IsLoaded(int timeout = 5)
        {
            bool result = false;
            // result keeps the value of the last check made during the wait.
            WaitUntil(() => result = ReportView != null && ReportView.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }
    }
}
