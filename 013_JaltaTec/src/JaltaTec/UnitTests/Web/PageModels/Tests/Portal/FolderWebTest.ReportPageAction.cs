/*
 * Runs two Selenium UI tests of the portal's folder handling, each inside WebTestRunner.RunTest
 * with a try/finally that deletes the data it created through the ORM, even if an assertion fails.
 * The first test uses the folder action bar's menus to add a page report to the 'Unit Tests'
 * folder and checks the grid's rows and columns. It then edits the report's target, deletes it,
 * and checks that the folder's own 'UI Testing' entry is still listed. Between steps it calls
 * ChangeFolderViewReportToHidden and re-reads the report viewer by component ID. The second test
 * creates a page whose name contains a script tag and expects the designer header to show the name
 * with that tag removed.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    partial class FolderWebTest : BaseUnitTest
    {
        [Test]
        public void AddPageReportActionTest()
        {
            // The lambda receives the driver from WebTestRunner, and every page model below is
            // built from it or from homePage.
            WebTestRunner.RunTest(driver =>
            {
                // Failures inside this block still reach the finally cleanup, so a half-finished
                // run does not leave page reports in the folder for the next run, whose row-count
                // check would then see extra rows.
                try
                {
                    // Navigate to the folder view page
                    HomePage homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "Folder View");
                    // Waiting for the portal spinner first keeps the component lookup from running
                    // against a page that is still loading.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The same component ID is used at every lookup in this test. Later lookups
                    // fetch a new object after each refresh instead of reusing this one, because
                    // the refresh reloads the page.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is set before any GridView call. Each re-fetch below sets it
                    // again, because a new part object is created each time.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Not tested for specific reponsive mode because we are able to click on folder action bar without having entity row.                    
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer of 'Unit Tests' folder is not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("UI Testing", 10),
                        "Fail: 'UI Testing' is not displayed on 'Folder View' page of 'Unit Tests' folder.");
                    PortalActionsBar portalActionBar = new PortalActionsBar(homePage);
                    // Clicking the secondary 'All' action is what opens the menu that the
                    // ContextMenu on the next line wraps.
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after clicking on 'All' action of " +
                        "designer project" + ".");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Manage", 5),
                        "Fail: 'Manage' Action is not displayed after clicking on 'All' action of " +
                        "designer project" + ".");
                    // The menu opens in levels, and each lower level only appears on hover. So
                    // Manage, then Page/Dashboard, must be hovered before the next presence check
                    // can succeed.
                    actionMenu.HoverOnAction("Manage");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Page/Dashboard"),
                        "Fail: 'Page/Dashboard' sub action is not displayed after hover on 'Manage' action of " +
                        "designer project" + ".");
                    actionMenu.HoverOnSubAction("Page/Dashboard");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubCategoryActionPresent("Add Page Report"),
                        "Fail: 'Add Page Report' sub category action is not displayed after hover on 'Manage' action of " +
                        "designer project" + ".");
                    actionMenu.ClickOnSubCategoryAction("Add Page Report");
                    // The dialog is found by its title 'Page Report', and the same title is used
                    // again for the edit dialog further down.
                    PropertyGridDialog pageReportDialog = new PropertyGridDialog(homePage, "Page Report");
                    pageReportDialog.IsColumnPropertyEditorDialog = true;
                    // The report picker is found by its data label 'ReportId', not by its visible
                    // caption.
                    SelectElementRegistrationEditor reportWebInfo = pageReportDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("ReportId");
                    // Pick chooses an existing PageReport element named ColumnColorReport rather
                    // than creating a new one.
                    reportWebInfo.CreatePickOrEditEntity(EntityAction.Pick, ElementType.PageReport, "ColumnColorReport");
                    pageReportDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(pageReportDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: 'Add Page Report' property grid dialog does not get closed after clicking on 'OK' button");
                    // Verify added report page result
                    homePage.TopBar.NavigationBar.ClickOnRefreshIcon();
                    homePage.WaitUntilSpinnerGone();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The message is built before the assertion runs, so GetDataRowsCount reports
                    // the count at that moment, which can differ from what the wait saw.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(5,
                            TimeSpan.FromSeconds(10)),
                        $"Fail: Not getting expected number of rows on 'Folder View' page after adding report page on 'Unit Tests' folder," +
                        $" expected row count as 5 but getting: " +
                        $"'{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    // These four columns come from ColumnColorReport. After the edit they are
                    // replaced by a different set, which shows the edit took effect.
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(new[]
                    {
                        "LAST NAME",
                        "AGE",
                        "IS MARRIED",
                        "HEIGHT"
                    }, "Fail:  Not getting expected columns on 'Folder View' page after adding report page on 'Unit Tests'" +
                       " folder", 5);
                    // Change the View this report for me in folder to hidden
                    ChangeFolderViewReportToHidden(reportViewerPart);
                    // Verify the newly added entity is visible on 'Unit Tests' folder
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Page Report: ColumnColorReport", 10),
                        "Fail:'Page Report: ColumnColorReport' entity is not displayed on 'Unit Tests' folder under its hidden report.");
                    // Perform edit page report action on newly added entity
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("Page Report: ColumnColorReport");
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after right clicking on 'Page Report: ColumnColorReport'.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Edit Page Report", 5),
                        "Fail: 'Edit Page Report' Action is not displayed after right clicking on " +
                        "'Page Report: ColumnColorReport'");
                    actionMenu.ClickOnAction("Edit Page Report");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    PropertyGridDialog editPageReportDialog = new PropertyGridDialog(homePage, "Page Report");
                    editPageReportDialog.IsColumnPropertyEditorDialog = true;
                    reportWebInfo = editPageReportDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("ReportId");
                    // Picking a different report in the same editor replaces the page report's
                    // target. The row label checked later changes to match.
                    reportWebInfo.CreatePickOrEditEntity(EntityAction.Pick, ElementType.PageReport, "YesOrNoInlineFieldReport");
                    editPageReportDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(editPageReportDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: 'Page Report' property grid dialog does not get closed after clicking on 'OK' button");
                    
                    // Verify edit page report result 
                    homePage.TopBar.NavigationBar.ClickOnRefreshIcon();
                    homePage.WaitUntilSpinnerGone();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;                    
                    // Only two columns are expected now. If the edit had added a report instead of
                    // replacing one, the columns would not match this list.
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(new[]
                    {
                        "FIRST NAME",
                        "YES OR NO INLINE FIELD",
                    }, "Fail:  Not getting expected columns on 'Folder View' page after updating report page on 'Unit Tests'" +
                       " folder", 5);
                    // Change the View this report for me in folder to hidden
                    ChangeFolderViewReportToHidden(reportViewerPart);
                    // Verify the Updated entity is visible on 'Unit Tests' folder
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Page Report: YesOrNoInlineFieldReport", 10),
                        "Fail:'Page Report: YesOrNoInlineFieldReport' entity is not displayed on 'Unit Tests' folder under its hidden report.");
                    
                    // Delete the entity
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Page Report: YesOrNoInlineFieldReport", "Delete Page Report");
                    ConfirmBoxDialog deleteConfirmation = new ConfirmBoxDialog(homePage, "Confirm Delete");
                    deleteConfirmation.ClickYes();
                    // The wait is on the report viewer part, not the home page, and no refresh
                    // follows. So the next check tests that the grid updates in place after the
                    // delete.
                    reportViewerPart.WaitUntilSpinnerGone();

                    // The negated check passes only when the deleted row is gone from the grid.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent("Page Report: YesOrNoInlineFieldReport", 10),
                        "Fail:'Page Report: YesOrNoInlineFieldReport' entity is displayed on 'Unit Tests' folder under its hidden report, after deleting it.");

                    // Verify the folder entity is still visible in folder
                    homePage.TopBar.NavigationBar.ClickOnRefreshIcon();
                    homePage.WaitUntilSpinnerGone();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // After a refresh, the folder's original entry must still be listed, showing
                    // that deleting the page report left the folder's own content alone.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("UI Testing", 10),
                        "Fail: 'UI Testing' is not displayed on 'Folder View' page of 'Unit Tests' folder" +
                        " after deleting 'Page Report: YesOrNoInlineFieldReport'.");
                }
                finally
                {
                    // Delete the newly created page reports
                    var or = new ORM<PageReport>();
                    // Every PageReport whose entity_folder_id is this folder's ID is removed, not
                    // just the one the test named. This also covers the case where the edit or
                    // delete step never ran.
                    or.Delete(new FieldWhereCondition("entity_folder_id", "43a5b706-3f49-11e4-bee1-902b3460db21"));
                }
            });
        }


        [Test]
        public void CreatePageTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This is the name the page is expected to be stored and shown under. Cleanup
                // matches on it, not on the raw input name.
                string expectedname =  "Test Page-Specialcharacters";
                // The same ID opens the folder's List page and limits the cleanup delete to that
                // folder.
                string guid = "d8d747b7-8ddb-11e9-9eb0-902b34b80ee3";
                try
                {
                    HomePage homePage = new HomePage(driver, guid, "List");
                    // The input carries a script element inside the name, to check how the name is
                    // cleaned when the page is created.
                    string name = "Test <script> alert('Hello') </script>Page-Specialcharacters";
                    homePage.CreateElementRegistrationFromGallery(ElementType.Page, "Page/Dashboard", "Page", name);
                    // Creating from the gallery opens the page designer. Its spinner must clear
                    // before the header can be read.
                    var designer = new Designer.PageDesigner(driver);
                    designer.WaitUntilSpinnerGone();
                    // The expected value is the input with the whole script element, tags and
                    // contents, removed, leaving 'Test Page-Specialcharacters'.
                    designer.Header.AssertEntityName(expectedname, "Fail: Page name not matching");
                }
                finally
                {
                    // Delete the newly created page
                    var or = new ORM<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration>();
                    // Both conditions are passed to the delete, matching the expected name and
                    // this folder's ID. If the stored name ever differs from expectedname, this
                    // delete matches no rows.
                    or.Delete(new FieldWhereCondition("entity_name", expectedname), new FieldWhereCondition("entity_folder_id", guid));
                }
            });
        }
       
    }
}
