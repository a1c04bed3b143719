/*
 * Runs a browser test of the bullets chart view in a report viewer placed on a portal page. It
 * switches the viewer to charts with the bullets type and checks the bullet labels. Clicking the
 * first bullet opens an action menu, whose "Go To False" action drills into a sub chart that the
 * test checks and then leaves with Go Back. Clicking the second bullet and choosing "Browse True"
 * opens a drill dialog shown as a grid, where grouping and column values are checked. After the
 * dialog closes, the test checks the chart's axis labels and legend.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Report.Views
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    class BulletsChartViewTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The home page is opened by a page id and a page name, and the report component
                // is later found by its own id on that page.
                HomePage homePage = new HomePage(driver, "7957b293-3ee4-11eb-9676-1c1b0d5450bd", "BasicTestPage");

                // The test waits for the portal spinner before it looks up components, so the
                // report viewer has been rendered.
                homePage.WaitForPortalSpinner();

                //Grab the report viewer component
                var preport = homePage.GetComponentByID<ReportViewerPart>("32dfa7ac-3def-44c8-bb16-16827cdaa4f7");
                // The view mode is set to Charts before the chart type is chosen, because
                // ChartView belongs to the chart mode of the viewer.
                preport.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                //  Using Bullets Chart
                preport.ReportViewer.ChartView.Type = ChartTypes.Bullets;

                FrameworkUnitTestAssertion.Assert(preport.ReportViewer.ChartView.IsViewLoaded(), $"Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");
                FrameworkUnitTestAssertion.Assert(preport.ReportViewer.ChartView.Bullets.IsTypeViewLoaded(), $"Fail: Bars Chart view is not loaded as default view on report viewer when no other charts type is present on report..");

                preport.ReportViewer.ChartView.Bullets.BulletChart.AssertBulletLabels(new string[] { "False 3", "True 2" });

                // Index 0 selects the first bullet measure, the one expected to offer the "Go To
                // False" action.
                preport.ReportViewer.ChartView.Bullets.BulletChart.ClickOnBulletMeasurs(0);

                // The context menu model is built after the click, once the menu has been opened.
                var contextMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed when clicked on intersection marker");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To False", 5), $"Fail: 'Go To False' action is not present on action menu when clicked on bullet tracker");

                contextMenu.ClickOnAction("Go To False");
                // The test waits for the spinner to clear before checking the menu, because the
                // action reloads the chart.
                contextMenu.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(3), $"Fail: Actions should get invisible after clicking");
                FrameworkUnitTestAssertion.Assert(preport.ReportViewer.ChartView.Bullets.IsTypeViewLoaded(), $"Fail: chart view is not displayed on when drill in to sub chart");
                FrameworkUnitTestAssertion.Assert(preport.ReportViewer.ChartView.Bullets.GoBackButtonDisplayed, $"Fail: Go Back button is not displayed on when drill in to sub chart");
                preport.ReportViewer.ChartView.Bullets.AssertGoneToPath("False");

                // After the drill-in, the sub chart is expected to show only the labels for the
                // "False" group.
                preport.ReportViewer.ChartView.Bullets.BulletChart.AssertBulletLabels(new string[] { "22 1", "25 1", "27 1" });

                preport.ReportViewer.ChartView.Bullets.GoBack();
                // The report part must finish reloading after Go Back before the second bullet can
                // be clicked.
                preport.WaitUntilSpinnerGone();

                preport.ReportViewer.ChartView.Bullets.BulletChart.ClickOnBulletMeasurs(1);

                // A fresh menu model is built for the menu opened by the second click.
                contextMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed when clicked on intersection marker");

                // "Browse True" opens a drill dialog instead of drilling into the chart in place.
                contextMenu.ClickOnAction("Browse True");

                var drillDialog = new DrillReportDialog(homePage);

                // The dialog's viewer is switched to grid mode so its rows and column values can
                // be checked.
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse True' action.");

                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "True [Is Married]", "30 [Age]" }, $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse True' action.");
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new string[] { "30", "30" }, $"Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on 'Browse True' action.");

                // Closing the dialog brings the test back to the main chart for the axis and
                // legend checks.
                drillDialog.Close();

                FrameworkUnitTestAssertion.Assert(preport.ReportViewer.ChartView.Bullets.BulletChart.HasAxisLabel("9", 10), $"Fail: Chart expected to have axis label 9");
                FrameworkUnitTestAssertion.Assert(preport.ReportViewer.ChartView.Bullets.BulletChart.HasAxisLabel("10", 10), $"Fail: Chart expected to have axis label 10");
                // The axis is expected to stop at 10, so label 11 must be absent.
                FrameworkUnitTestAssertion.Assert(!preport.ReportViewer.ChartView.Bullets.BulletChart.HasAxisLabel("11", 2), $"Fail: Chart not expected to have axis label 11, as Maximum set to 10");

                //Check Legend values
                preport.ReportViewer.ChartView.Bullets.BulletChart.AssertChartLegends(new[] { "Poor", "Satisfactory", "Good", "Target" });
            });
        }
    }
}
