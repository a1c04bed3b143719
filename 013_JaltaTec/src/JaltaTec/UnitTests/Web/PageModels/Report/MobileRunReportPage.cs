/*
 * Page object for a mobile run-report page. It resolves its root element once, reads the visible
 * header for the title and the close button, and creates its report viewer lazily.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public class MobileRunReportPage : BasePage
    {
        MobileReportViewer reportViewer;
        IWebElement actionPage = null;

        public MobileRunReportPage(BasePage page) : base(page)
        {
            // Tries the action-page element first and falls back to main-page, each with a 5
            // second wait.
            actionPage = _driver.FindElementSafeWithWait(By.Id("action-page"), 5) ?? _driver.FindElementSafeWithWait(By.Id("main-page"), 5);
        }

        IWebElement Header => GetElementByCss("[id='dec-header']:visible");
        public string Title => Header.FindElementSafe(By.ClassName("ui-title")).Text;

        public bool MatchTitle(string title, int timeout = 5)
        {
            bool result = false;
            // Returns whether the title matched on the last check, so the result is false if it
            // never matched within the timeout.
            WaitUntil(() => result = Title == title, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void Close()
        {
            var closeIcon = Header.FindElementSafe(By.Id("dec-cancel-button"));
            closeIcon.Click();
        }

        public MobileReportViewer ReportViewer
        {
            get
            {
                // Searches for the element with up to a 10 second wait on every read, but only the
                // first read uses it to build the viewer.
                var reportViewerEle = actionPage.FindElementSafeWithWait(By.ClassName("mobileReportViewer"), 10);
                if (reportViewer == null)
                    reportViewer = new MobileReportViewer(this, reportViewerEle);
                return reportViewer;
            }
        }
    }
}
