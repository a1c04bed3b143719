/*
 * Runs browser tests of the entity details slider and page for entities in a portal folder. Where
 * a test needs its own entity, it creates it on the server through ConfigurationStorageService
 * before the browser starts. It then hands a lambda to WebTestRunner.RunTest, which supplies the
 * RemoteWebDriver that every page model (HomePage, ReportViewerPart, ReportSlider, dialogs) is
 * built from. Entities are renamed, deleted, undeleted and opened through their action menus, and
 * the grid, dialogs, folder tree and breadcrumb are checked after each step. Page models are
 * rebuilt after any action that navigates or reopens a panel, and seeded entities are removed in a
 * finally block so a failed assertion still cleans up.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// The three tests share no state: each opens its own page inside WebTestRunner.RunTest and
    /// builds fresh page models from the driver it is given.
    /// </summary>
    [FrameworkUnitTestCategory("Big Details Layer")]
    [TestFixture]
    public class BigDetailsLayerTest : BaseUnitTest
    {
        [Test]
        public void PerformingEntityActionsTest()
        {
            // The form is created before the browser run so it is already in the grid when the
            // page loads; formId is captured for the finally cleanup.
            var formId = ConfigurationStorageService.Instance.CreateForm(UserContextHolder.GetCurrent(), "a992c9f0-450e-11e6-b239-902b34b80ee3", "BDLForm");
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
            try
            {
                HomePage homePage = new HomePage(driver, "a992c9f0-450e-11e6-b239-902b34b80ee3", "List");
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode is set first because every row lookup and selection below goes through
                // GridView.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Fail: Report viewer with Grid view is not loaded on 'Designer Page Filter Test' designer folder.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("BDLForm"), "Fail: 'BDLForm' entity is not present on 'Designer Page Filter Test' designer folder.");
                // Selecting the row opens the details slider, which is wrapped by ReportSlider on
                // the next line.
                reportViewerPart.ReportViewer.GridView.SelectEntity("BDLForm");
                ReportSlider reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true,"After clicking on the form entity Big Details Layer,");
                reportSlider.EntityDetails.AssertEntityTitle("BDLForm");
                reportSlider.EntityDetails.ActionMenu.HoverOnAction("Edit");
                FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.ActionMenu.HasSubActionPresent("Set Name and Description"), "Fail: 'Set Name and Description' Action is not displayed after hovering on 'Edit' action of the form.");
                reportSlider.EntityDetails.ActionMenu.ClickOnSubAction("Set Name and Description");
                // The dialog model is built right after the click; the slider is then expected to
                // have closed, because the sub action replaces it with the dialog.
                TitleAndDescriptionHandler titleAndDescriptionHandler = new TitleAndDescriptionHandler(homePage,"Set Name and Description");
                reportSlider.AssertSliderClosed("After clicking on the 'Set Name and Description' sub action form Big Details Layer");
                titleAndDescriptionHandler.Title = "EditedBDLForm";
                titleAndDescriptionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(titleAndDescriptionHandler.IsDialogClosed(), "Fail: 'Set Name and Description' dialog doesn't get closed after clicking on OK button");
                // Waiting for the spinner lets the grid reload before the renamed row is looked
                // up.
                homePage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("EditedBDLForm"), "Fail: 'EditedBDLForm' entity is not present on the 'Designer Page Filter Test' after renaming a form.");
                // The row is selected by its new name "EditedBDLForm" after the rename. The slider
                // title check below is what confirms the new name, "EditedBDLForm".
                reportViewerPart.ReportViewer.GridView.SelectEntity("EditedBDLForm");
                // A new ReportSlider is built because the earlier one closed when the dialog
                // opened.
                reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true,"After clicking on the form entity Big Details Layer,");
                reportSlider.EntityDetails.AssertEntityTitle("EditedBDLForm");
                reportSlider.EntityDetails.ActionMenu.ClickOnAction("Delete Form");
                ConfirmBoxDialog confirmBoxDialogDeleteForm = new ConfirmBoxDialog(homePage,"Confirm Delete");
                // Same pattern as the rename: the slider closes once the confirm dialog opens.
                reportSlider.AssertSliderClosed("After clicking on the 'Confirm Delete' action form Big Details Layer");
                confirmBoxDialogDeleteForm.ClickYes();
                reportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Fail: Report viewer is not loaded.");
                // Negative check that the row is gone; the finally block still calls Delete on
                // formId after the UI deletion.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent("EditedBDLForm"), "Fail: 'EditedBDLForm' entity does not get deleted.");
                // The rest of this test works on a report that must already be in the folder; it
                // is not created here, so it is not cleaned up.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Account Group Data Report"), "Fail: 'Account Group Data Report' entity is not present on 'Designer Page Filter Test' designer folder.");
                reportViewerPart.ReportViewer.GridView.SelectEntity("Account Group Data Report");
                reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true, "After clicking on the report entity Big Details Layer,");
                reportSlider.EntityDetails.AssertEntityTitle("Account Group Data Report");
                reportSlider.EntityDetails.ActionMenu.HoverOnAction("Manage");
                FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.ActionMenu.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after hovering on 'Manage' action of the form.");
                FrameworkUnitTestAssertion.Assert(reportSlider.EntityDetails.ActionMenu.HasSubActionPresent("Open Containing Folder"),"Fail: 'Open Containing Folder' Action is not displayed after hovering on 'Dependencies' action of the form.");
                reportSlider.EntityDetails.ActionMenu.ClickOnSubAction("Open Containing Folder");
                // "Open Containing Folder" navigates away, so HomePage is rebuilt from the driver
                // alone to read whatever page is now shown.
                homePage = new HomePage(driver);
                String selectedNode = homePage.LeftPanel.FolderTree.SelectedNode;
                String expectedNode = "Designer Page Filter Test";
                // Compares the tree's selected node text to the folder name exactly; the actual
                // value is included in the failure text.
                FrameworkUnitTestAssertion.Assert(selectedNode == expectedNode, "Fail:'" + expectedNode + "' folder is not selected under the folder tree after clicking on the 'Open Containing Folder' action of entity present on the same folder. getting selected folder as '" +
                        selectedNode + "'.");
            }
            finally
            {
                    // Runs whether the steps pass or throw.
                    new ORM<ElementRegistration>().Delete(formId);
            }
            });
        }

        [Test]
        public void DetailsOfDeletedEntityTest()
        {
            var flowName = "FlowWillBeDeleted";
            // flowId is used twice: in the expected warning text and in the finally cleanup.
            var flowId = ConfigurationStorageService.Instance.CreateFlow(UserContextHolder.GetCurrent(), "a992c9f0-450e-11e6-b239-902b34b80ee3", flowName);
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
            try
            {
                HomePage homePage = new HomePage(driver, "a992c9f0-450e-11e6-b239-902b34b80ee3", "Folder View");
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(flowName), "Fail: '" + flowName + "' flow is not created under the designer folder.");
                // The row action runs "Delete Flow" straight from the grid, without opening the
                // slider.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Delete Flow");
                ConfirmBoxDialog confirmBoxDialogDeleteFlow = new ConfirmBoxDialog(homePage, "Confirm Delete");
                confirmBoxDialogDeleteFlow.ClickYes();
                reportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(flowName,2),"Fail: Flow is still displayed on the report viewer of designer folder after deleting it.");
                    // The configuration icon opens the report header dialog, whose Change Report
                    // link opens the report picker used below.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(),"Fail : Report header dialog is not displayed when clicked on the configuration icon of report viewer.");
                    reportViewerPart.ReportViewer.ReportHeader.ClickChangeReportLink();
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.ChangeReport()
                    .IsNodeVisible("All Folder Items (with Deleted)", true), "Fail: 'All Folder Items (with Deleted)' report " +
                                                                               " is not displayed on 'Change Report' dialog of unit tests folder.");
                reportViewerPart.ReportViewer.ReportHeader.ChangeReport().Click("All Folder Items (with Deleted)");
                    reportViewerPart.ReportViewer.ReportHeader.SubmitChangeReportDialog();
                reportViewerPart.WaitUntilSpinnerGone();
                // After the report is swapped, the part is fetched again and grid mode is set
                // again before any grid checks.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with grid view");
                // On the with-deleted report, the deleted flow is expected under a grouping row.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.RowDataIsUnderGroup(flowName, "admin@company.example"), "Fail: '" + flowName + "' is not present under the 'admin@company.example' group " +
                        "on the 'All Folder Items (with Deleted)' Report.");
                reportViewerPart.ReportViewer.GridView.SelectEntity(flowName);
                // Selecting a deleted entity raises a Warning dialog first; the expected text is
                // "Flow not found " followed by the flowId returned by CreateFlow.
                ErrorDialog errorDialog = new ErrorDialog(homePage, "Warning");
                var actualMessage = errorDialog.GetErrorMessage();
                var expectedMessage = "Flow not found " + flowId;
                FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessage, "Fail: Not getting correct message on the warning dialog after " +
                                               "clicking on deleted entity, expected '" + expectedMessage +
                                               "' but getting '" + actualMessage + "'.");
                // After the dialog is dismissed, the slider still opens with the flow's title and
                // its Behavior Name property.
                errorDialog.ClickOnAction("DISMISS");
                ReportSlider reportSlider = new ReportSlider(homePage);
                reportSlider.AssertSliderDisplayed(true, "After clicking on the deleted entity Big Details Layer,");
                reportSlider.EntityDetails.AssertEntityTitle(flowName);
                reportSlider.EntityDetails.PropertiesPanel.AssertPropertyValue("Behavior Name","Flow");
                // The slider is closed and the spinner awaited so the grid's row action menu can
                // be reached again.
                reportSlider.CloseSlider();
                homePage.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName,"Undelete Flow");
                confirmBoxDialogDeleteFlow = new ConfirmBoxDialog(homePage, "Undelete Flow");
                confirmBoxDialogDeleteFlow.ClickYes();
                reportViewerPart.WaitUntilSpinnerGone();
                // Checked while still on the with-deleted report, before the refresh below.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.RowDataIsUnderGroup(flowName,""),"Fail: '" + flowName + "' is not present under the ' ' group" +
                        " on the 'All Folder Items (with Deleted)' Report, after undelete it.");
                // The refresh reloads the page, so the part is looked up and switched to grid
                // again.
                homePage.TopBar.NavigationBar.RefreshPage();
                homePage.WaitUntilSpinnerGone();
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Report viewer is not loaded with grid view");
                // After the reload, the grid must show no grouping rows and must list the
                // undeleted flow.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyGroupingRowPresent(),"Fail: Grouping row is present on the folder view page when 'All Folder Items (with Deleted)' Report was selected.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(flowName),"Fail: '" + flowName + "' flow is not present under the designer folder's folder view page after undelete it.");
            }
            finally
            {
                    // Runs even when an assertion fails.
                    new ORM<ElementRegistration>().Delete(flowId,true);
            }
            });
        }

        [Test]
        public void FoldersOpenActionTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver, "a992c9f0-450e-11e6-b239-902b34b80ee3", "List");
                homePage.WaitUntilSpinnerGone();
                var portalActionsBar = new PortalActionsBar(homePage);
                portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    // ContextMenu is built from the driver, not from homePage, to read the menu
                    // opened by the "All" action.
                    var contextMenu = new ContextMenu(driver);
                contextMenu.HoverOnAction("Manage")
                    .ClickOnSubAction("See Entity Details");
                    // "See Entity Details" opens another window; the driver is switched to it
                    // before EntityDetailsPage is built.
                    homePage.SwitchToNextWindow();
                EntityDetailsPage entityDetailsPage = new EntityDetailsPage(homePage);
                entityDetailsPage.EntityDetails.AssertEntityTitle("Designer Page Filter Test");
                entityDetailsPage.EntityDetails.ActionMenu.HoverOnAction("Open")
                    .ClickOnSubAction("[New Tab] Open Unit Test Results");
                    // The "[New Tab]" action opens a further window, and the driver is switched to
                    // it by index.
                    var newWindowPage = homePage.SwitchToWindowByIndex(2);
                newWindowPage.WaitForPortalSpinner();
                // Only a fragment of the URL is matched, through IsURLContains, so the host and
                // path before it do not matter.
                String expectedUrl = "?FolderId=a992c9f0-450e-11e6-b239-902b34b80ee3&pageName=Unit%20Test%20Results&Chrome=Off";
                    // actualUrl is read only to put it in the failure message.
                    var actualUrl = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(newWindowPage.IsURLContains(expectedUrl), "Fail: After clicking on the '[New Tab] Open Unit Test Results' sub action, correct URL is not opened in a new window," +
                        " expected URL contains '" + expectedUrl + "' but getting '" + actualUrl + "'.");
                var reportViewerPart = newWindowPage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e").SetMode(ReportViewMode.Grid);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Fail: Report viewer is not loaded on the Unit Tests Result page.");
                    // The tab is closed and the driver returned to the details window so
                    // entityDetailsPage can be used again.
                    newWindowPage.Close();
                    newWindowPage = homePage.SwitchToWindowByIndex(1);
                // "Open Columns" navigates the current window, so HomePage is rebuilt from the
                // driver to read the new page.
                entityDetailsPage.EntityDetails.ActionMenu.HoverOnAction("Open").ClickOnSubAction("Open Columns");
                    homePage.WaitForPortalSpinner();
                homePage = new HomePage(driver);
                String expectedBreadCrumb = "Unit Tests>UI Testing>Page Controls>Designer Page Filter Test";
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedBreadCrumb, "Fail: Correct Path is not displayed on breadCrumb after clicking on the 'Open Columns' action");
                homePage.TopBar.NavigationBar.AssertActivePage("Columns");
                // Going back returns to the entity details page, so its action menu is usable for
                // the last sub action.
                homePage.NavigateBack();
                homePage.WaitForPortalSpinner();
                entityDetailsPage.EntityDetails.ActionMenu.HoverOnAction("Open").ClickOnSubAction("Open Designer Folder : Designer Page Filter Test");
                homePage.WaitForPortalSpinner();
                homePage = new HomePage(driver);
                // The same breadcrumb is expected as for "Open Columns"; only the active page
                // differs, "Columns" there and "List" here.
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedBreadCrumb, "Fail: Correct Path is not displayed on breadCrumb after clicking on the 'Open Columns' action");
                homePage.TopBar.NavigationBar.AssertActivePage("List");
            });
        }
    }
}
