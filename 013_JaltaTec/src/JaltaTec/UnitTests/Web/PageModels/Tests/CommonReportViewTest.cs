using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.PageModels.Tests
{
    /// <summary>
    /// Steps the report viewer tests share.
    /// </summary>
    public static class CommonReportViewTest
    {
        /// <summary>
        /// Switches the report viewer to the view mode through its header's view buttons and reads
        /// it in that mode from then on.
        /// </summary>
        public static void SwitchViewMode(ReportViewMode viewMode, global::JaltaTec.UnitTests.Web.PageModels.Report.Common.ReportViewer reportViewer)
        {
            reportViewer.ReportHeader.LoadView(viewMode);
            reportViewer.ReportViewMode = viewMode;
        }

        public static void SwitchViewMode(ReportViewMode viewMode, ReportViewerPart reportViewerPart)
        {
            SwitchViewMode(viewMode, reportViewerPart.ReportViewer);
        }

        /// <summary>
        /// Clears the filters set on the report through the reset of its header's filter layer.
        /// </summary>
        public static void ResetReport(global::JaltaTec.UnitTests.Web.PageModels.Report.Common.ReportViewer reportViewer)
        {
            reportViewer.ReportHeader.ResetReport();
        }

        public static void ResetReport(ReportViewerPart reportViewerPart)
        {
            ResetReport(reportViewerPart.ReportViewer);
        }
    }
}
