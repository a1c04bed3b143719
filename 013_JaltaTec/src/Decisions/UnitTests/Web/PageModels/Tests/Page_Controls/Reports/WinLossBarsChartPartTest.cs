/*
 * Tests two win/loss bar charts on a test page. One has a threshold line and custom win and loss
 * labels; the other is used for drill-in and drill-report actions. The whole test is wrapped in a
 * synchronous flow run: the flow is started with 'Run Type' set to 'TestSetUp' before the page is
 * opened, and with 'TestTearDown' in a finally block. Between them the steps assert rendering,
 * click a bar tracker, pick an action from the context menu, and verify either the drilled-in
 * chart or the drill report dialog.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Page_Controls.Reports
{
    [FrameworkUnitTestCategory("Page Controls", "Charts")]
    [TestFixture]
    internal class WinLossBarsChartPartTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The same flow ID is used for setup and teardown, and only the 'Run Type' data
                // pair differs between the two calls.
                string stepsFlowID = "0c31edc3-9de4-11eb-97b5-0015834f336c";

                try
                {
                    // Setup is called inside the try block, so the finally block runs teardown
                    // even if setup itself throws.
                    FlowEngine.StartSyncFlow(stepsFlowID, new DataPair("Run Type", "TestSetUp"));

                    HomePage homePage = new HomePage(driver, "f95141f3-6c5a-11eb-9708-1c1b0d5450bd", "BasicTestPage");
                    homePage.WaitForPortalSpinner();
                    WinLossBarsChartPart winLossChart = homePage.GetComponentByID<WinLossBarsChartPart>("dca7d06f-8971-41a7-9bbd-338fcdbb5349");
                    // Both charts are on the same page. The threshold assertions apply to this
                    // second chart, while the drill actions below use the first.
                    WinLossBarsChartPart winLossChartWithThreshold = homePage.GetComponentByID<WinLossBarsChartPart>("b2edba0c-68e0-4194-95b1-30b1f0cae7ab");

                    // Intersection Tests
                    winLossChart.WaitUntilSpinnerGone();
                    // Thresholdvalue is assigned on the first chart's model before any of its
                    // checks run.
                    winLossChart.WinLossChart.Thresholdvalue = 0.5;

                    FrameworkUnitTestAssertion.Assert(winLossChart.WinLossChart.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");

                    // The condition argument gives the expected side of the threshold line: true
                    // means above, used for '3.7k' and '1.5k', and false means below, used for
                    // '-2.8k'.
                    FrameworkUnitTestAssertion.Assert(winLossChartWithThreshold.WinLossChart.IsColumnAboveThresholdLine("3.7k", condition: true),
                        "Fail: '3.7k' column is having value more than Threshold value so expected to render above Threshold line");

                    FrameworkUnitTestAssertion.Assert(winLossChartWithThreshold.WinLossChart.IsColumnAboveThresholdLine("-2.8k", condition: false),
                        "Fail: '-2.8k' column is having value lower than Threshold value so expected to render below Threshold line");

                    FrameworkUnitTestAssertion.Assert(winLossChartWithThreshold.WinLossChart.IsColumnAboveThresholdLine("1.5k", condition: true),
                        "Fail: '1.5k' column is having value more than Threshold value so expected to render above Threshold line");

                    // The threshold chart is expected to show 'Profit' and 'Losses', and the first
                    // chart 'Win' and 'Loss'.
                    winLossChartWithThreshold.WinLossChart.AssertWinLossLabels("Profit", "Losses");
                    winLossChart.WinLossChart.AssertWinLossLabels("Win", "Loss");

                    // The bar is found by its label text '3', with a second argument of 0. A new
                    // ContextMenu model is built after the click to read the menu that click
                    // opens.
                    winLossChart.WinLossChart.ClickOnBarTrackerViaLabelText("3", 0);
                    ContextMenu actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To False", 5), "Fail: 'Go To False' action is not present on action menu when clicked on column tracker");
                    actionMenu.ClickOnAction("Go To False");

                    // Waiting for the menu's spinner lets the drill-in finish before the Go Back
                    // button and the path are checked.
                    actionMenu.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(winLossChart.GoBackButtonDisplayed, "Fail: Breadcrumb is not displayed on columns chart view after clicking on 'Go To Morgan' action.");
                    winLossChart.AssertGoneToPath("False");

                    // In the False drill-in, each of the three bars is expected to be labelled
                    // '1'.
                    winLossChart.WinLossChart.AssertBarLabels(new string[] { "1", "1", "1" }, "Fail: Not getting correct bar tracker labels");

                    // Returning to the top level and waiting for its spinner must come before the
                    // bar labelled '2' can be clicked.
                    winLossChart.GoBack();
                    winLossChart.WaitUntilSpinnerGone();

                    // Primary action In Row Tests
                    winLossChart.WinLossChart.ClickOnBarTrackerViaLabelText("2", 0);
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker");
                    actionMenu.ClickOnAction("Browse True");

                    // 'Browse True' opens a drill report dialog rather than drilling into the
                    // chart, and its viewer is switched to grid mode before the grid is checked.
                    DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);

                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse 30' action.");
                    // Three group headers are expected in this order: the 'True' marital group
                    // followed by two first-name groups.
                    drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "True [Is Married]", "Jordan [First Name]", "Morgan [First Name]" },
                        "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse True' action.");
                    
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new string[] { "30", "30" },
                        "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on 'Browse True' action.");

                    // Closing the dialog inside the try block does it before the teardown flow in
                    // the finally block runs.
                    drillReportDialog.Close();
                }
                finally
                {
                    // This runs whether the steps above pass or throw. An exception thrown by this
                    // call would replace any exception thrown in the try block.
                    FlowEngine.StartSyncFlow(stepsFlowID, new DataPair("Run Type", "TestTearDown"));
                }
            });
        }
    }
}
