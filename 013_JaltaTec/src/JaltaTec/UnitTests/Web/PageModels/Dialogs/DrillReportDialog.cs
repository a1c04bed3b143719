/*
 * Specialises ReportDialog for drill-down reports. It adds a check that polls for up to 5 seconds
 * until no ".ui-dialog.drill-down-report" element can be found.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class DrillReportDialog : ReportDialog
    {
        public DrillReportDialog(BasePage page, string dialogTitle) : base(page, dialogTitle,
            ".ui-dialog-content")
        {
        }

        public DrillReportDialog(BasePage page) : base(page)
        {
        }

        public bool IsDrillReportDialogClosed()
        {
            var isdrillReportDialogClosed = false;

            // The result is true only once the lookup returns null within the 5-second wait.
            // Otherwise it stays false.
            WaitUntil(() => isdrillReportDialogClosed = FindElementByCss(".ui-dialog.drill-down-report", false, 5) == null, TimeSpan.FromSeconds(5));

            return isdrillReportDialogClosed;
        }
    }
}
