/*
 * Drives a bullet chart on a test page through two click paths and then checks its title and
 * legends. After the page and chart spinners clear, clicking a bullet measure opens a context menu
 * whose 'Go To False' action drills into a sub chart. That is verified by the Go Back button, the
 * path and the new labels, and GoBack returns to the top level. Clicking the other measure and
 * choosing 'Browse True' opens a drill report dialog instead, whose grid view is checked before
 * the dialog is closed. Each step relies on the state left by the one before it.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Page_Controls.Reports
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    internal class BulletsChartPartTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "7ed830a9-3ece-11eb-9676-1c1b0d5450bd", "BasicTestPage");
                homePage.WaitForPortalSpinner();
                BulletsChartPart bulletsChart = homePage.GetComponentByID<BulletsChartPart>("4f84415e-afdf-41b2-8485-2585bb1ea974");

                // Intersection Tests
                bulletsChart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(bulletsChart.BulletChart.IsViewLoaded(), "Fail: Bullets chart not loaded");
                // Each label pairs a category with a count, and the first entry, 'False 3', is the
                // one followed by the click at index 0 and the 'Go To False' action.
                bulletsChart.BulletChart.AssertBulletLabels(new string[] { "False 3", "True 2" });

                bulletsChart.BulletChart.ClickOnBulletMeasurs(0);
                // The menu model is created after the click, and again after the second click, so
                // each instance refers to the menu opened by the latest click.
                ContextMenu actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To False", 5), "Fail: 'Go To False' action is not present on action menu when clicked on bullet tracker");
                actionMenu.ClickOnAction("Go To False");

                actionMenu.WaitUntilSpinnerGone();
                // After an action is chosen the menu is expected to close, which is checked with a
                // shorter wait of 3.
                FrameworkUnitTestAssertion.Assert(!actionMenu.IsVisibleWithWait(3), "Fail: Actions should get invisible after clicking");

                FrameworkUnitTestAssertion.Assert(bulletsChart.GoBackButtonDisplayed, "Fail: Go Back button is not displayed on when drill in to sub chart");
                bulletsChart.AssertGoneToPath("False");

                // Inside the False sub chart the labels change to these three entries.
                bulletsChart.BulletChart.AssertBulletLabels(new string[] { "22 1", "25 1", "27 1" });

                // Going back and waiting for the spinner must come before the next click, so that
                // index 1 refers to the top-level chart again.
                bulletsChart.GoBack();
                bulletsChart.WaitUntilSpinnerGone();

                // Primary action In Row Tests
                bulletsChart.BulletChart.ClickOnBulletMeasurs(1);
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker");
                actionMenu.ClickOnAction("Browse True");

                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);
                // The dialog's report viewer is switched to grid mode before its grid view is
                // checked.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse True' action.");
                
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "True [Is Married]", "30 [Age]" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse True' action.");

                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new string[] { "30", "30" },
                    "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on 'Browse True' action.");

                // Close dialog
                drillReportDialog.Close();

                // Chart type Test
                string chartType = "Bullet";
                // Title and legends are checked after the dialog is closed, on the top-level
                // chart.
                FrameworkUnitTestAssertion.Assert(bulletsChart.BulletChart.Title == chartType, $"Fail: Chart title not matched: Expected: {chartType}, Actaul: {bulletsChart.BulletChart.Title}");
                bulletsChart.BulletChart.AssertChartLegends(new string[] { "Poor", "Satisfactory", "Good", "Target" });
            });
        }
    }
}
