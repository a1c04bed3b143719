/*
 * Finds the .mobileReportViewer element inside the part layout and wraps it in a
 * MobileReportViewer, which is exposed through ReportViewer.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public class MobileReportViewerPart : BasePageControl
    {
        IWebElement reportViewerPart;
        public MobileReportViewer ReportViewer { get; set; }
        public MobileReportViewerPart(BasePage page, string componentId) : base(page, componentId)
        {
            reportViewerPart = FindElementByCss(SilverPartLayoutElement, ".mobileReportViewer");
            ReportViewer = new MobileReportViewer(page, reportViewerPart);
        }
    }
}
