/*
 * Tests the win/loss bars chart on a report viewer. It loads a page, sets the part to chart mode
 * and the chart type to WinLossBars, then clicks bar trackers by their label text. The first click
 * opens a context menu whose "Go To False" action drills into a group; the test checks the path
 * and bar labels there, then returns with GoBack. The second click's "Browse True" action opens a
 * DrillReportDialog, whose grid is checked for group headers and Age values before the dialog is
 * closed.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// The fixture is listed under three test categories at once.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class WinLossBarsViewTest : BaseUnitTest
    {
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver,"8690cdbe-3e13-11eb-9674-1c1b0d5450bd","BasicTestPage");
                homePage.WaitForPortalSpinner();
                // SetMode returns the part, so lookup and mode change are chained in one
                // statement.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("09206e4a-12a5-4b2d-bf0b-fb6bc4b4cb36").SetMode(ReportViewMode.Charts);
                // The chart type is set after chart mode, and the spinner is awaited before the
                // view checks.
                reportViewerPart.ReportViewer.ChartView.Type = ChartTypes.WinLossBars;
                reportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.WinLossBars.IsTypeViewLoaded(), "Fail: Bars Chart view is not loaded as default view on report viewer when no other charts type is present on report..");
                // Bars are found by their visible label text, so this relies on the report's data
                // producing a bar labelled "3".
                reportViewerPart.ReportViewer.ChartView.WinLossBars.ClickOnBarTrackerViaLabelText("3");
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),"Fail: Action menu is not displayed when clicked on intersection marker");
                // The menu must list "Go To False" before it is clicked.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To False",5), "Fail: 'Go To False' action is not present on action menu when clicked on column tracker");
                contextMenu.ClickOnAction("Go To False");
                contextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.WinLossBars.IsTypeViewLoaded(), "Fail: Columns Chart view is not loaded after clicking on 'Go To Morgan' action.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.WinLossBars.GoBackButtonDisplayed, "Fail: Breadcrumb is not displayed on columns chart view after clicking on 'Go To Morgan' action.");
                // After drilling in, the view must show a go-back control and the path "False".
                reportViewerPart.ReportViewer.ChartView.WinLossBars.AssertGoneToPath("False");
                // The drilled-in view is expected to show three bars, each labelled "1".
                reportViewerPart.ReportViewer.ChartView.WinLossBars.AssertBarLabels(new string[]{"1","1","1"},"Fail: Not getting correct bar tracker labels");
                // Going back restores the top-level bars so the bar labelled "2" can be clicked.
                reportViewerPart.ReportViewer.ChartView.WinLossBars.GoBack();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ChartView.WinLossBars.ClickOnBarTrackerViaLabelText("2");
                // A new ContextMenu model is built for the menu opened by this second click.
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker");
                contextMenu.ClickOnAction("Browse True");
                // "Browse True" opens a drill-down dialog instead of drilling in place; its part
                // is switched to grid for the checks.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse 30' action.");
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "True [Is Married]", "Avery [First Name]", "Morgan [First Name]" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse True' action.");
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new[] { "30", "30" }, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on 'Browse True' action.");
                // The dialog is closed at the end of the test.
                drillReportDialog.Close();
            });
        }
    }
}
