/*
 * NUnit browser tests for the database query editor dialog, run through Selenium. Each test logs
 * in with WebTestRunner.LoginUserAndRunTest, opens the editor with OpenQueryEditor, and then wraps
 * the same HomePage in a DBQueryDialog, whose chained methods wait, click and assert in turn. The
 * tests depend on existing data: a table dbquery_test_table and a view dbquery_test_view, with the
 * table holding three rows. SaveQuery also checks that the saved query shows up in a report grid
 * on the list page.
 */
using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web
{
    [TestFixture]
    public class DBQueryEditorTest
    {
        [Test]
        public void SelectScriptRunning()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                HomePage homePage = OpenQueryEditor(driver);
                var dbQueryDialog = new DBQueryDialog(homePage);
                // Run Query has to be enabled before it is clicked. After the query runs,
                // statistic 2 must read "Selected Rows: 3", and Clear must bring back the
                // placeholder message.
                dbQueryDialog
                    .GenerateSelectScriptForTable("dbquery_test_table")
                    .WaitUntilRunQueryBecomeEnabled()
                    .ClickRunQuery()
                    .AssertStatistic(2, "Selected Rows: 3") 
                    .AssertDownloadAsCsvVisible()
                    .ClickClear()
                    .AssertResultsPlaceHolderMessage();
            });
        }

        [Test]
        public void TestTablesShouldBeDisplayed()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                var homePage = OpenQueryEditor(driver);
                var dbQueryDialog = new DBQueryDialog(homePage);

                dbQueryDialog
                    .AssertHasTable("dbquery_test_table")
                    .AssertHasTable("dbquery_test_view");
            });
        }

        [Test]
        public void SearchShouldDisplayTestTables()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                var homePage = OpenQueryEditor(driver);
                var dbQueryDialog = new DBQueryDialog(homePage);

                // Before the search, the tree's root nodes are the Views and Tables groups. After
                // searching the shared prefix, the two test objects are expected to appear as root
                // nodes themselves.
                dbQueryDialog
                    .AssertTreeHasRootNode("Views")
                    .AssertTreeHasRootNode("Tables")
                    .AssertHasTable("dbquery_test_table")
                    .AssertHasTable("dbquery_test_view")
                    .Search("dbquery_test_")
                    .AssertTreeHasRootNode("dbquery_test_table")
                    .AssertTreeHasRootNode("dbquery_test_view");
            });
        }

        [Test]
        public void SaveQuery()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                var homePage = OpenQueryEditor(driver);
                // A new GUID per run makes the query name unique, so the grid lookup by name
                // cannot match a query saved by an earlier run.
                string name = Guid.NewGuid().ToString();
                homePage.WaitUntilSpinnerGone();
                var dbQueryDialog = new DBQueryDialog(homePage);
                dbQueryDialog
                .AssertTitle("New Database Query")
                .GenerateSelectScriptForTable("dbquery_test_table")
                .WaitUntilRunQueryBecomeEnabled()
                .SaveQuery(name);

                // The title switches from "New Database Query" to one containing the name only
                // once the save completes, so this assert waits.
                dbQueryDialog.AssertTitleWithWait($"Database Query - {name}");

                dbQueryDialog.Close();
                FrameworkUnitTestAssertion.Assert(dbQueryDialog.IsDialogClosed(), "Fail: Query Editor dialog does not get closed after clicking on the close icon");

                // assert that saved query is shown on index page
                ReportViewerPart reportPortalPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode is set first because the row check below looks the name up through
                // GridView.
                reportPortalPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportPortalPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportPortalPart.ReportViewer.IsReportViewerPartLoaded(), "Report viewer on list page is not loaded");
                FrameworkUnitTestAssertion.Assert(reportPortalPart.ReportViewer.GridView.IsRowPresent(name), "Fail:'" + name + "' database query is not shown on list page after creating and saving.");
            });
        }

        /// <summary>
        /// Loads the List page of the given folder and waits for the portal spinner. It then opens
        /// the "All" secondary actions and hovers "Other" before clicking its "Query Editor"
        /// sub-action. The dialog itself is reached later by building a DBQueryDialog on the
        /// returned page.
        /// </summary>
        private HomePage OpenQueryEditor(OpenQA.Selenium.Remote.RemoteWebDriver driver)
        {
            HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", pageName: "List");
            homePage.WaitForPortalSpinner();
            var portalActionBar = new PortalActionsBar(homePage);
            portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
            var contextMenu = new ContextMenu(driver);
            contextMenu.HoverOnAction("Other");
            contextMenu.ClickOnSubAction("Query Editor");
            return homePage;
        }
    }
}
