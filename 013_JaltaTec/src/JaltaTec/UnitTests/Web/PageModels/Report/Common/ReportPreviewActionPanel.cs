using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System.Web;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    /// <summary>
    /// Page model for the preview actions strip inside a report viewer; the strip is looked up
    /// once, when this object is built.
    /// </summary>
    public class ReportPreviewActionPanel : BaseSubPage
    {
        private readonly IWebElement previewPanelContainer;

        public ReportPreviewActionPanel(ReportViewer reportViewer) : base(reportViewer)
        {
            previewPanelContainer = reportViewer.ReportViewerElement.FindElementSafe(By.ClassName("reportPreviewActions"));
        }

        public bool IsLoaded()
        {
            bool isLoaded = false;
            //shorter time seemed to have opportunity to fail sometimes, also seemed to be perceptible. So I upped this to 5 seconds
            WaitUntil(() => isLoaded = previewPanelContainer != null && previewPanelContainer.Displayed, TimeSpan.FromSeconds(5));
            return isLoaded;
        }

        /// <summary>
        /// The action name is URL path encoded before matching, so pass it unencoded; for example a
        /// name with a space is matched as "%20".
        /// </summary>
        public bool IsActionPresent(string action)
        {
            //default for GetActionFromPreviewPanelWithWait is 10 seconds
            var element = GetActionFromPreviewPanelWithWait(HttpUtility.UrlPathEncode(action));
            return element != null && element.Displayed;
        }

        //I set up default to 10 because opening a menu happens at 3 seconds.
        //When action depend on this, It decreases speed of the tests.

        //Ex. ReportsViewerView.ReportPreviewActionPanel.IsActionPresent("ChangeView")
        private IWebElement GetActionFromPreviewPanelWithWait(string action, int timeout = 10)
        {
            IWebElement element = null;
            this.WaitUntil(() =>
            {
                // The *= selector matches any action whose name contains the text, so a short name
                // can hit a longer action that appears first.
                element = previewPanelContainer.FindElementSafe(By.CssSelector($"span[data-action-name*='{action}']"));
                return element != null && element.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            return element;
        }

        /// <summary>
        /// Waits up to 10 seconds for the action; if it never shows, the element is null and Click
        /// throws inside the staling guard.
        /// </summary>
        public void RunAction(string action)
        {
            //wait until resolved. For the case when the links is clicked with staling
            DoSafeFromStaling(() => GetActionFromPreviewPanelWithWait(HttpUtility.UrlPathEncode(action)).Click());
        }
    }
}
