/*
 * Report viewer part for a report shown in a new window. It finds .ReportViewerPart inside
 * #handlerHolder and builds the ReportViewer with itself as the page.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    class ReportViewerInNewWindow : ReportViewerPart
    {
        public ReportViewerInNewWindow(BasePage page) : base(page)
        {
            var RepoartViewerPartEle = FindElementByCss("#handlerHolder");
            ReportViewerPartElement = FindElementByCss(RepoartViewerPartEle, ".ReportViewerPart");
            ReportViewer = new ReportViewer((BasePage)this, ReportViewerPartElement);
        }
    }
}
