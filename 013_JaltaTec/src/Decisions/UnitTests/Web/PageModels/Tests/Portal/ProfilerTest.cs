/*
 * Drives a browser through the portal's profiler folder. It checks the primary action bar and the
 * menus opened by three of its actions, then visits each page of the profile view and checks the
 * report viewer shown there. All steps run inside one delegate passed to WebTestRunner.RunTest,
 * which supplies the RemoteWebDriver. Every step shares the single HomePage object `page`. Each
 * report page follows the same order: navigate, wait for the portal spinner, look up the viewer by
 * id and set its mode, wait for the viewer's spinner, then assert on columns and, except on the
 * last page, on row count.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using JaltaTec.UnitTests;
using ContextMenu = JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu;

namespace Decisions.UnitTests.Web.PageModels.Tests.Portal
{
    [FrameworkUnitTestCategory("Profiler", "System Tools")]
    [TestFixture]
    public class ProfilerTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // The trailing null and false passed after this delegate are options of RunTest;
            // everything the test checks happens inside the delegate, in the order written.
            WebTestRunner.RunTest(delegate(OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // The page model is built from the driver, a folder identifier and the page name
                // "Profile View". Every later navigation and component lookup goes through this
                // same object.
                HomePage page = new HomePage(driver, "PROFILER_FOLDER_ID", "Profile View");
                // Waiting here, before the action bar is built, keeps the first assertions from
                // running against a portal that is still loading.
                page.WaitForPortalSpinner();

                PortalActionsBar actionBar = new PortalActionsBar(page);
                // FrameworkUnitTestAssertion.Assert fails the test with the given message when its
                // condition is false, so the remaining checks are skipped if the bar never
                // appears.
                FrameworkUnitTestAssertion.Assert(actionBar.IsDisplayed(5), "Fail: Portal Action bar not displayed for profiler folder");

                // These labels are upper case while the clicks below use mixed case ("Load
                // Session"), so a renamed action has to be updated in both places.
                string[] expectedActions = { "LOAD SESSION", "START NEW PROFILE SESSION", "STOP PROFILING", "DOWNLOAD" };
                // Only the Primary category is compared here; the same category is then used to
                // click each action whose menu is checked.
                actionBar.ActionBar.AssertActionsByCategory(ActionCategory.Primary, expectedActions, "Fail: Primary Actions of Profiler folder are not matching with expected actions", 5);

                // click on load session actions to verify that all the actions are available
                actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Load Session");
                // A fresh ContextMenu is created after every click rather than reused, so each
                // assertion reads the menu opened by the most recent click.
                ContextMenu actionsmenu = new ContextMenu(driver);
                string[] expectedActionsforloadSession = { "Clear Loaded Session", "Stored Session", "From File" };
                // The listed entries must match what the menu shows, and the message identifies
                // which group failed when several menus are checked in a row.
                actionsmenu.AssertExpectedActions(expectedActionsforloadSession, "Fail: Actions under 'Load Session' group are not matching", 2);

                // click on Stop Profiling to verify that all the actions are available
                actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Stop Profiling");
                // Rebuilt for the Stop Profiling menu for the same reason as after Load Session.
                actionsmenu = new ContextMenu(driver);
                string[] expectedActionsunderStopProfile = { "Save Profile Data First", "Without Saving" };
                actionsmenu.AssertExpectedActions(expectedActionsunderStopProfile, "Fail: Actions under 'Stop Profiling' group are not matching", 2);

                // click on Download to verify that all the actions are available
                actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Download");
                // Rebuilt once more for the Download menu, which holds two entries.
                actionsmenu = new ContextMenu(driver);
                string[] expectedActionsUnderDownload = { "Profile data", "Text View" };
                actionsmenu.AssertExpectedActions(expectedActionsUnderDownload, "Fail: Actions under 'Download' group are not matching", 2);

                // now click on Pages of Profile view and verify the report viewers on each page
                // Profile Data
                ReportViewerPart reportViewer = page.GetComponentByID<ReportViewerPart>("d5721e32-7cf5-4239-8047-ec7c3ce7aec7").SetMode(ReportViewMode.Hierarchical);
                // The mode was set just before this wait, so the header and columns are read only
                // after the viewer has reloaded in hierarchical form.
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                // The title is compared with ==, an exact, case-sensitive string match.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.ReportHeader.ReportHeaderTitle == "Profile Data", "Fail: Title of report viewer on 'Profile View' does not match");
                string[] expectedColumnForProfileData = { "Type", "ProfileName", "Count", "With Children (ms)", "Without Children (ms)", "Objects Created", "Objects Created w/Children" };
                // HierarchicalView is used here because this viewer was switched to Hierarchical
                // mode; the later pages use GridView to match their Grid mode.
                reportViewer.ReportViewer.HierarchicalView.AssertExpectedColumnNames(expectedColumnForProfileData, "Fail: 'Profile Data' report viewer does not have expected columns", 5);
                // A row count above zero is required, so the test depends on profiling data
                // already being present.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HierarchicalView.GetDataRowsCount() > 0, "Fail: 'Profile Data' report viewer does not have any data");

                // Pages are reached by their visible name in the top navigation bar, followed by a
                // wait for the portal spinner before any lookup.
                page.TopBar.NavigationBar.ClickOnPage("Profile View (Summarized)");
                page.WaitForPortalSpinner();
                // The same component id is looked up on six consecutive pages. The lookup is
                // repeated after each navigation so the assertions act on the viewer of the page
                // now shown, not the previous one.
                reportViewer = page.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                // Each page has its own column list; the summarized view uses "Name" where the
                // Profile Data view used "ProfileName".
                string[] expectedColumnForProfileViewSummarize = { "Type", "Name", "Count", "Total Time", "Own Time", "Created Objects" };
                reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnForProfileViewSummarize, "Fail: 'Profile View (Summarized)' report viewer does not have expected columns", 5);
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.GetDataRowsCount() > 0, "Fail: 'Profile View (Summarized)' report viewer does not have any data");

                page.TopBar.NavigationBar.ClickOnPage("Object Created Source");
                page.WaitForPortalSpinner();
                reportViewer = page.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                // Object Created Source expects exactly three columns, and its data must be
                // non-empty, like every earlier page.
                string[] expectedColumnForObjectCreatedSource = { "ObjectName", "WhereCreated", "Count" };
                reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnForObjectCreatedSource, "Fail: 'Object Created Source' report viewer does not have expected columns", 5);
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.GetDataRowsCount() > 0, "Fail: 'Object Created Source' report viewer does not have any data");

                page.TopBar.NavigationBar.ClickOnPage("Current Object Count");
                page.WaitForPortalSpinner();
                reportViewer = page.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                string[] expectedColumnCurrentObjectCount = { "ObjectName", "Count" };
                reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnCurrentObjectCount, "Fail: 'Current Object Count' report viewer does not have expected columns", 5);
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.GetDataRowsCount() > 0, "Fail: 'Current Object Count' report viewer does not have any data");

                page.TopBar.NavigationBar.ClickOnPage("Database Calls");
                page.WaitForPortalSpinner();
                reportViewer = page.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                // Database Calls and Database Call Source share "Name", "Count" and
                // "TimeWithChildren", but in different orders in their lists.
                string[] expectedColumnDatabaseCalls = { "Name", "Count", "TimeWithChildren" };
                reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnDatabaseCalls, "Fail: 'Database Calls' report viewer does not have expected columns", 5);
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.GetDataRowsCount() > 0, "Fail: 'Database Calls' report viewer does not have any data");

                page.TopBar.NavigationBar.ClickOnPage("Database Call Source");
                page.WaitForPortalSpinner();
                reportViewer = page.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                string[] expectedColumnDatabaseCallsSource = { "Name", "Parent", "TimeWithChildren", "Count" };
                reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnDatabaseCallsSource, "Fail: 'Database Call Source' report viewer does not have expected columns", 5);
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.GetDataRowsCount() > 0, "Fail: 'Database Call Source' report viewer does not have any data");

                page.TopBar.NavigationBar.ClickOnPage("User Profile Times");
                page.WaitForPortalSpinner();
                reportViewer = page.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                // User Profile Times uses "Profile Name" with a space, unlike "ProfileName" on the
                // Profile Data page.
                string[] expectedColumnUserProfileTimes = { "User", "Profile Name", "Count", "Total Time" };
                reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnUserProfileTimes, "Fail: 'User Profile Times' report viewer does not have expected columns", 5);
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.GetDataRowsCount() > 0, "Fail: 'User Profile Times' report viewer does not have any data");

                page.TopBar.NavigationBar.ClickOnPage("Profile Sessions");
                page.WaitForPortalSpinner();
                // Profile Sessions looks up a different component id than the six pages before it.
                reportViewer = page.GetComponentByID<ReportViewerPart>("317e48d5-9b89-4815-8f33-1ee4ca272563").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                string[] expectedColumnProfileSession = { "Entity Name", "Created By", "Created On Date", "Deleted" };
                // Unlike every other report page, only the columns are checked here; no row count
                // is asserted, so an empty session list still passes.
                reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnProfileSession, "Fail: 'Profile Sessions' report viewer does not have expected columns", 5);


            }, null, false);

        }
    }
}
