/*
 * Drives a browser-based end-to-end check that four report viewers on one portal page, each bound
 * to a different report key, refresh only when a flow sends a refresh-by-key event that matches
 * their key. The single test opens the page, switches every viewer to grid view and confirms each
 * starts empty. It then starts a series of synchronous flows through FlowEngine and, after each
 * one, asserts the exact data row count of all four viewers. Row counts carry over from step to
 * step, so each step's expectations depend on the flows run before it, and the steps cannot be
 * reordered or run alone.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Marked for NUnit; the fixture is a partial class deriving from BaseUnitTest, so this
        /// file contributes one test to it.
        /// </summary>
        [Test]
        public void ReportUpdateByKeyEvent()
        {
            // All page interaction happens inside the delegate passed to WebTestRunner.RunTest,
            // which supplies the driver used to build every page object below.
            WebTestRunner.RunTest((driver) =>
            {
                // The page object is built from the driver, a fixed page identifier and the mode
                // string "KeyEventOnly". The portal spinner wait of up to 5 seconds comes before
                // any viewer lookup, so components are queried on a page that has finished its own
                // loading.
                HomePage sportsWorldHomePage = new HomePage(driver, "5e51e8ba-1a5c-11ea-9ca5-902b34b3f4ae", "KeyEventOnly");
                sportsWorldHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Each viewer is located by its component ID. The suffixes A to D follow the
                // report keys named in the later comments and messages: a, b, b and c, and d.
                ReportViewerPart viewerWithKeyA = sportsWorldHomePage.GetComponentByID<ReportViewerPart>("3fcefcb7-98d6-40dd-adf7-bc9c386ece23");
                // Grid mode is required because every later check reads GridView. The spinner wait
                // sits between the mode switch and IsViewLoaded, so the load check does not run
                // while the viewer is still busy.
                viewerWithKeyA.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                viewerWithKeyA.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerWithKeyA.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                // Same set-up sequence as viewer A: switch to grid mode, wait for the spinner,
                // then check that the grid loaded.
                ReportViewerPart viewerWithKeyB = sportsWorldHomePage.GetComponentByID<ReportViewerPart>("cb1ae38c-da93-44ff-9c59-35ec078fab32");
                viewerWithKeyB.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                viewerWithKeyB.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerWithKeyB.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                ReportViewerPart viewerWithKeyC = sportsWorldHomePage.GetComponentByID<ReportViewerPart>("8a571903-ba04-417d-95d1-e222079a521c");
                viewerWithKeyC.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                viewerWithKeyC.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerWithKeyC.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                // Every later assertion expects viewer D at 0 rows, so it serves as the control
                // that no flow in this test should refresh.
                ReportViewerPart viewerWithKeyD = sportsWorldHomePage.GetComponentByID<ReportViewerPart>("014b6c6c-6cd0-4a72-a9a4-9e6bcf60bf94");
                viewerWithKeyD.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                viewerWithKeyD.ReportViewer.WaitUntilSpinnerGone();
                // All four viewers are set up before any content check, so the no-data assertions
                // below see every grid in its loaded, empty state.
                FrameworkUnitTestAssertion.Assert(viewerWithKeyD.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                //Checking no data message when no data is present for the report viewer where report key is 'a'
                FrameworkUnitTestAssertion.Assert(viewerWithKeyA.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present where report viewer has Report Key as 'a' only.");

                //Checking no data message when no data is present for the report viewer where report key is 'b'
                FrameworkUnitTestAssertion.Assert(viewerWithKeyB.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present where report viewer has Report Key as 'b' only.");

                //Checking no data message when no data is present for the report viewer where report keys are 'b & c'
                FrameworkUnitTestAssertion.Assert(viewerWithKeyC.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present where report viewer has Report Key as 'b' and 'c' only.");

                //Checking no data message when no data is present for the report viewer where report keys are 'd'
                FrameworkUnitTestAssertion.Assert(viewerWithKeyD.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present where report viewer has Report Key as 'd' only.");

                // The try covers only the flow-driven steps. The flow in the finally block runs
                // even when an assertion throws, so a failure here does not skip it.
                try
                {
                    //Triggering flow with no data refreshReportByKey = 'a'
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");
                    // Only viewer A's spinner is awaited here; the other viewers rely on the
                    // 10-second timeout inside MatchDataRowsCountWithWait. Every viewer is
                    // expected to stay at 0 rows, which shows that this flow on its own fills no
                    // grid.
                    viewerWithKeyA.ReportViewer.WaitUntilSpinnerGone();
                    // In each assertion, C# evaluates the condition argument before building the
                    // interpolated message. GetDataRowsCount therefore runs after
                    // MatchDataRowsCountWithWait has returned, and a failure message reports the
                    // count at the end of the wait.
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyA.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: It is expected that report viewer should not get refresh when report viewer only gets refreshed by ReportKeyUpdate property and RefreshReportByKey event is not triggered. Expected data row count: '0' and Actual: '{viewerWithKeyA.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyB.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: It is expected that report viewer should not get refresh when report viewer only gets refreshed by ReportKeyUpdate property and RefreshReportByKey event is not triggered. Expected data row count: '0' and Actual: '{viewerWithKeyB.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyC.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: It is expected that report viewer should not get refresh when report viewer only gets refreshed by ReportKeyUpdate property and RefreshReportByKey event is not triggered. Expected data row count: '0' and Actual: '{viewerWithKeyC.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyD.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: It is expected that report viewer should not get refresh when report viewer only gets refreshed by ReportKeyUpdate property and RefreshReportByKey event is not triggered. Expected data row count: '0' and Actual: '{viewerWithKeyD.ReportViewer.GridView.GetDataRowsCount()}'.");

                    //Checking report viewer gets refreshed, when 'ReportKeyUpdate' property has key as 'a' and 'SendRefreshReportByKeyEvent' has key as 'a'
                    FlowEngine.StartSyncFlow("741523f0-1a5f-11ea-9ca5-902b34b3f4ae");
                    // After this flow, A is expected to reach 1 row while B, C and D stay at 0.
                    // This shows that an 'a' event reaches only the viewer keyed 'a'.
                    viewerWithKeyA.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyA.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Report viewer does not get refresh via 'ReportKeyUpdate' property, when report viewer and 'SendRefreshReportByKeyEvent' has same key. Expected data row count: '1' and Actual: '{viewerWithKeyA.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyB.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: Report viewer refreshes via 'ReportKeyUpdate' property, even when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '0' and Actual: '{viewerWithKeyB.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyC.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: Report viewer refreshes via 'ReportKeyUpdate' property, even when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '0' and Actual: '{viewerWithKeyC.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyD.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail:  Report viewer refreshes via 'ReportKeyUpdate' property, even when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '0' and Actual: '{viewerWithKeyD.ReportViewer.GridView.GetDataRowsCount()}'.");

                    //Checking report viewer gets refreshed, when 'ReportKeyUpdate' is 'a' and 'SendRefreshReportByKeyEvent' is 'b'
                    FlowEngine.StartSyncFlow("551e31d3-1a5f-11ea-9ca5-902b34b3f4ae");
                    viewerWithKeyA.ReportViewer.WaitUntilSpinnerGone();
                    // A's expected count stays at 1 rather than rising to 2. Counts carry over
                    // between steps, so A keeps the row from the previous step and is not
                    // refreshed by this event.
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyA.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Report viewer refreshes via 'ReportKeyUpdate' property, when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '1' and Actual: '{viewerWithKeyA.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // B and C each get their own spinner wait because they are the viewers
                    // expected to change, both going from 0 to 1. C holds the keys 'b' and 'c', so
                    // a 'b' event is enough to refresh it.
                    viewerWithKeyB.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyB.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Report viewer does not get refresh via 'ReportKeyUpdate' property, when report viewer and 'SendRefreshReportByKeyEvent' has same key as'b'. Expected data row count: '1' and Actual: '{viewerWithKeyB.ReportViewer.GridView.GetDataRowsCount()}'.");

                    viewerWithKeyC.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyC.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Report viewer does not get refresh via 'ReportKeyUpdate' property, when report viewer has report key as 'b & c' and 'SendRefreshReportByKeyEvent' has key as 'b'. Expected data row count: '1' and Actual: '{viewerWithKeyC.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // D stays at 0 because 'd' is not among the keys sent. No spinner wait
                    // precedes this check; an unchanged grid is verified only through the timed
                    // row-count wait.
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyD.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail:  Report viewer refreshes via 'ReportKeyUpdate' property, even when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '0' and Actual: '{viewerWithKeyD.ReportViewer.GridView.GetDataRowsCount()}'.");

                    //Checking report viewer gets refreshed, when 'ReportKeyUpdate' is 'a & b' and 'SendRefreshReportByKeyEvent' is 'b'
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae"); //Resetting both flows to avoid before time loading.
                    // This flow runs right after the reset flow, and the page-wide portal spinner
                    // wait takes the place of a per-viewer wait for A. Expected counts: A
                    // unchanged at 1, B and C each up from 1 to 2, D still 0.
                    FlowEngine.StartSyncFlow("b2621e47-1a5e-11ea-9ca5-902b34b3f4ae");
                    sportsWorldHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyA.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Report viewer refreshes via 'ReportKeyUpdate' property, when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '1' and Actual: '{viewerWithKeyA.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // B and C are again the viewers expected to grow, so each is awaited on its
                    // own before its count is checked.
                    viewerWithKeyB.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyB.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Report viewer does not get refresh via 'ReportKeyUpdate' property, when report viewer has report key as 'b' and 'SendRefreshReportByKeyEvent' has key as 'b & c'. Expected data row count: '2' and Actual: '{viewerWithKeyB.ReportViewer.GridView.GetDataRowsCount()}'.");

                    viewerWithKeyC.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyC.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Report viewer does not get refresh via 'ReportKeyUpdate' property, when report viewer has report key as 'b & c' and 'SendRefreshReportByKeyEvent' has key as 'b & c'. Expected data row count: '2' and Actual: '{viewerWithKeyC.ReportViewer.GridView.GetDataRowsCount()}'.");

                    FrameworkUnitTestAssertion.Assert(viewerWithKeyD.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail:  Report viewer refreshes via 'ReportKeyUpdate' property, even when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '0' and Actual: '{viewerWithKeyD.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // The assertions after this flow expect exactly the counts of the previous
                    // step (1, 2, 2 and 0). They check that none of the four viewers gains or
                    // loses rows because of it.
                    FlowEngine.StartSyncFlow("2ba00ac0-1a5f-11ea-9ca5-902b34b3f4ae");
                    sportsWorldHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyA.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Report viewer refreshes via 'ReportKeyUpdate' property, when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '1' and Actual: '{viewerWithKeyA.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyB.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Report viewer refreshes via 'ReportKeyUpdate' property, when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '2' and Actual: '{viewerWithKeyB.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyC.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Report viewer refreshes via 'ReportKeyUpdate' property, when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '2' and Actual: '{viewerWithKeyC.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(viewerWithKeyD.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail:  Report viewer refreshes via 'ReportKeyUpdate' property, even when report viewer and 'SendRefreshReportByKeyEvent' has different key. Expected data row count: '0' and Actual: '{viewerWithKeyD.ReportViewer.GridView.GetDataRowsCount()}'.");
                }
                finally
                {
                    //Resetting flows to leave it in clean state after test completes
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }

            });
        }
    }
}
