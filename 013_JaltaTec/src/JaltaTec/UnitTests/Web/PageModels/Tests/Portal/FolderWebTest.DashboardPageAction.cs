/*
 * Drives a browser through NUnit tests for a folder's page actions. The first test adds, edits and
 * deletes a page/dashboard entry through menus and property-grid dialogs, and checks the top
 * navigation bar and list grid after each step. The second test checks which page a folder opens
 * on, first for a page name that does not exist and then after each change of default page. Both
 * tests run their steps in a try block and undo their changes in a finally block: one deletes the
 * page record through the ORM and the other resets the default page through the folder service.
 */
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    internal partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the whole life of one page/dashboard entry in the folder opened below: add it
        /// with order 120, edit its name, order and target page, then delete it. The grid contents
        /// and the navigation bar are checked after each step.
        /// </summary>
        [Test]
        public void AddPageDashboardActionTest()
        {
            // All steps run inside the lambda that RunTest receives, using the driver it passes
            // in.
            WebTestRunner.RunTest(driver =>
            {
                // Declared outside the try block so the finally block can read it. It is
                // reassigned during the edit, so the cleanup always deletes by the name the record
                // should have at that point.
                String pageName = "TableRelationTestPage";
                try
                {
                    // The folder ID string given here is the same one the finally block uses to
                    // scope its delete, so cleanup only touches records in this folder.
                    HomePage homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    PortalActionsBar actionBar = new PortalActionsBar(homePage);
                    // The menu path is All, then Manage, then Page/Dashboard, then Add
                    // Page/Dashboard. Each hover has to come before the next presence check,
                    // because the deeper level is only looked for after its parent is hovered.
                    actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action of " + "Designer Project".ToLower() + ".");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Manage",5), "Fail: 'Manage' Action is not displayed after clicking on 'All' action of " + "Designer Project".ToLower() + ".");
                    contextMenu.HoverOnAction("Manage");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Page/Dashboard"), "Fail: 'Page/Dashboard' sub action is not displayed after hover on 'Manage' action of " + "Designer Project".ToLower() + ".");
                    contextMenu.HoverOnSubAction("Page/Dashboard");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("Add Page/Dashboard"), "Fail: 'Add Page/Dashboard' sub category action is not displayed after hover on 'Manage' action of " + "Designer Project".ToLower() + ".");
                    contextMenu.ClickOnSubCategoryAction("Add Page/Dashboard");

                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Add Page/Dashboard", true,true);
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    DigitsEditor orderEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Order");
                    // With order 120 the new page is expected at the end of the navigation bar,
                    // after FOLDER VIEW (see the expected list further down).
                    orderEditor.Text = "120";

                    SelectElementRegistrationEditor pageEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Page");
                    // Before any page is picked, the Page editor should show a required-value
                    // validation. This proves the field is mandatory before the test fills it.
                    FrameworkUnitTestAssertion.Assert(pageEditor.Validation.HasValidationWithMessage("Property ConfigurationStorageID must be supplied"),"Fail: Expected validation is not displayed when no page is selected.");
                    // Picks the existing page named in pageName. The next two assertions confirm
                    // that the selection shows up and that the validation clears within 5 seconds.
                    pageEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.PageDashboard, pageName);
                    FrameworkUnitTestAssertion.Assert(pageEditor.MatchSelectedEntityWithWait(pageName), "Fail: NOt getting expected page name as selected, expected '" + pageName + "' but getting " + pageEditor.SelectedEntity);
                    FrameworkUnitTestAssertion.Assert(pageEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed even when page is selected.");

                    PropertyGridDialog advancedPropertyGridDialog = propertyGridDialog.PropertyGrid.Edit("Advanced");
                    // The Advanced grid is reached through a new PropertyGridDialog built with the
                    // title "Advanced", and all the following Advanced checks go through this
                    // object.
                    PropertyGridDialog advancedPropertyEditordialog = new PropertyGridDialog(homePage, "Advanced", true, true);
                    FrameworkUnitTestAssertion.Assert(advancedPropertyEditordialog.IsDialogDisplayed(), "Fail: 'Advanced' property grid dialog is not displayed when clicked on the 'Edit' link.");
                    CheckListEditor displayPlatformEditor = advancedPropertyEditordialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("Display Platforms");
                    // Select/De-select All should tick every Display Platforms box. The test
                    // expects exactly 3 after the click, and the edit step later expects the same
                    // 3 to have been saved.
                    displayPlatformEditor.SelectDeselectAll();
                    displayPlatformEditor.AssertSelectedItemCount(3,"Fail: All check boxes shown for the Display Platforms does not get selected when clicking on the 'Select/De-select All' link.");
                    advancedPropertyEditordialog.Close();
                    FrameworkUnitTestAssertion.Assert(advancedPropertyEditordialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Advanced' property grid dialog does not get closed after clicking on close icon.");

                    // Submitting the outer dialog saves the order, the page and the advanced
                    // settings together, and the assertion after it requires the dialog to close.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Page/Dashboard' property grid dialog does not get closed after clicking on 'OK' button");

                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent(pageName),"Fail: After adding page/dashboard, page name is not displayed on breadcrumb.");
                    
                    // Expected left-to-right order of the navigation bar once the page is added.
                    // The page name is upper-cased because the bar labels are compared in upper
                    // case here.
                    String[] expectedVisiblePages = new string[] {"LIST", "COLUMNS", "UNIT TEST RESULTS", "FOLDER VIEW", pageName.ToUpper() };
                    homePage.TopBar.NavigationBar.AssertAllVisiblePages(expectedVisiblePages, "Fail: Added page/dashboard is not added in given order.");

                    // Opening the added page should show the grid part with the given ID. Setting
                    // it to grid view first lets the row and column checks read it as a grid.
                    homePage.TopBar.NavigationBar.ClickOnPage(pageName.ToUpper());
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("402f693c-7335-40d4-b2cd-5a5ebdfe5307");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The picked page is expected to show 2 data rows and the six columns listed
                    // next. These values are compared again after the edit to show that the target
                    // page changed.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), String.Format("Fail: Not getting expected number of rows on added page/dashboard of 'Unit Tests' folder, expected row count as 2 but getting: '{0}'", reportViewer.ReportViewer.GridView.GetDataRowsCount()));
                    reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(new String[] { "NAME", "MODEL", "COLOR", "TABLERELATION BIKE NAME", "TABLERELATION BIKE MODEL", "TABLERELATION BIKE COLOR" }, "Fail:  Not getting expected columns on added page/dashboard of 'Unit Tests' folder");
                    
                    // Goes back to the List page so the new entry can be found as a row in the
                    // folder's list grid.
                    homePage.TopBar.NavigationBar.ClickOnPage("List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // A new HomePage is made with only the driver after navigating, so later
                    // component lookups go through a new model and not the one built for the
                    // folder URL.
                    homePage = new HomePage(driver);
                    ReportViewerPart listPageReportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    listPageReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(listPageReportViewer.ReportViewer.GridView.IsRowPresent(pageName,10),"Fail:'"+pageName+"' page/dashboard is not displayed on list page of 'Unit Tests' folder.");
                   
                    // Right-clicking the row opens the entry's own context menu, which must offer
                    // Edit Page Data.
                    listPageReportViewer.ReportViewer.GridView.ContextClickOnEntity(pageName);
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on page/dashboard");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Edit Page Data", 5), "Fail: 'Edit Page Data' Action is not displayed after right clicking on page/dashboard");
                    contextMenu.ClickOnAction("Edit Page Data");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    PropertyGridDialog updatePropertyGridDialog = new PropertyGridDialog(homePage, "Edit Page Data", true, true);
                    updatePropertyGridDialog.IsColumnPropertyEditorDialog = true;
                    StringEditor pageNameEditor = updatePropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Page Name");
                    // pageName is reassigned before the editor is filled, so every later check and
                    // the cleanup in the finally block use the new name.
                    pageName = "NewEditedTableRelationTestPage";
                    pageNameEditor.Clear();
                    pageNameEditor.Text = pageName;
                    orderEditor = updatePropertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Order");
                    orderEditor.Clear();
                    // Order 90 is expected to move the page ahead of FOLDER VIEW. The expected
                    // list after the save puts it between UNIT TEST RESULTS and FOLDER VIEW.
                    orderEditor.Text = "90";
                    advancedPropertyGridDialog = updatePropertyGridDialog.PropertyGrid.Edit("Advanced");
                    advancedPropertyEditordialog = new PropertyGridDialog(homePage, "Advanced", true, true);
                    FrameworkUnitTestAssertion.Assert(advancedPropertyEditordialog.IsDialogDisplayed(), "Fail: 'Advanced' property grid dialog is not displayed when clicked on the 'Edit' link.");
                    displayPlatformEditor = advancedPropertyEditordialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("Display Platforms");
                    // The 3 platforms selected during the add should still be ticked when the
                    // Advanced grid is reopened. This shows that the setting was saved, not just
                    // shown.
                    displayPlatformEditor.AssertSelectedItemCount(3,  "Fail: All check boxes are not selected even when all were selected while displaying the page on the top bar");
                    advancedPropertyEditordialog.Close();
                    FrameworkUnitTestAssertion.Assert(advancedPropertyEditordialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Advanced' property grid dialog does not get closed after clicking on close icon.");

                    pageEditor = updatePropertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Page");
                    // Removing the current page should bring the required-value validation back.
                    // Picking TestEditPage afterwards should clear it again within 5 seconds.
                    pageEditor.RemoveSelectedEntity();
                    FrameworkUnitTestAssertion.Assert(pageEditor.Validation.HasValidationWithMessage("Property ConfigurationStorageID must be supplied"), "Fail: Expected validation is not displayed when removing the selected page.");
                    pageEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.PageDashboard, "TestEditPage");
                    FrameworkUnitTestAssertion.Assert(pageEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed even when page is selected.");

                    // Saves the new name, the order 90 and the TestEditPage target in one submit.
                    updatePropertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(updatePropertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Flow (Form) Page' property grid dialog does not get closed after clicking on 'OK' button");

                    // The navigation bar is checked under the new name, which also confirms that
                    // the rename was applied.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent(pageName), "Fail: After editing page/dashboard, updated page name is not displayed on breadcrumb.");
                   
                    expectedVisiblePages = new string[] {"LIST", "COLUMNS", "UNIT TEST RESULTS", pageName.ToUpper(), "FOLDER VIEW" };
                    homePage.TopBar.NavigationBar.AssertAllVisiblePages(expectedVisiblePages, "Fail: Updated page/dashboard is not added in given order.");

                    homePage.TopBar.NavigationBar.ClickOnPage(pageName.ToUpper());
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // After the edit the page is expected to show 5 rows with ID, FIRST NAME, LAST
                    // NAME and CREATED ON DATE columns, instead of the 2 rows with bike columns
                    // seen before. This shows that the picked target page changed.
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("2309f507-83f1-4fdb-8bfb-ff51491afb36");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), String.Format("Fail: Not getting expected number of rows on updated page/dashboard of 'Unit Tests' folder, expected row count as 5 but getting: '{0}'", reportViewer.ReportViewer.GridView.GetDataRowsCount()));
                    reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(new String[] { "ID", "FIRST NAME", "LAST NAME", "CREATED ON DATE" }, "Fail: Not getting expected columns on updated page/dashboard of 'Unit Tests' folder");

                    homePage.TopBar.NavigationBar.ClickOnPage("List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // The page model is made again after navigating back to List, in the same way
                    // as after the add step.
                    homePage = new HomePage(driver);
                    listPageReportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    listPageReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(listPageReportViewer.ReportViewer.GridView.IsRowPresent(pageName,10),"Fail:'"+pageName+ "' edited page/dashboard is not displayed on list page of 'Unit Tests' folder.");

                    listPageReportViewer.ReportViewer.GridView.ContextClickOnEntity(pageName);
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on page/dashboard");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete Page Data", 5), "Fail: 'Delete Page Data' Action is not displayed after right clicking on page/dashboard");
                    // Deleting opens a Confirm Delete dialog, which must be answered Yes before
                    // the row goes away.
                    contextMenu.ClickOnAction("Delete Page Data");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    ConfirmBoxDialog confirmDialog = new ConfirmBoxDialog(homePage, "Confirm Delete");
                    confirmDialog.ClickYes();
                    // The list grid's spinner has to finish before the absence checks, or the row
                    // could still be present from before the refresh.
                    listPageReportViewer.WaitUntilSpinnerGone();
                    // After the delete, the renamed entry must be gone from both the list grid and
                    // the navigation bar.
                    FrameworkUnitTestAssertion.Assert(!listPageReportViewer.ReportViewer.GridView.IsRowPresent(pageName, 10), "Fail:'" + pageName + "' page/dashboard is not deleted from list page of 'Unit Tests' folder.");
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsPagePresent(pageName), "Fail: After deleting page/dashboard, page name is not still displayed on breadcrumb.");
                }
                finally
                {
                    // Runs even if an assertion fails. It deletes any PageData whose entity_name
                    // equals the current pageName inside the test folder, so a failed run does not
                    // leave a page behind for the next run.
                    ORM<PageData> orm = new ORM<PageData>();
                    orm.Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, pageName), new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "43a5b706-3f49-11e4-bee1-902b3460db21"));
                }

            });
        }

        /// <summary>
        /// Checks which page a folder opens on. A page name that does not exist falls back to List,
        /// and then PageWithJSControl, Columns and List are each set as the default and checked in
        /// turn.
        /// </summary>
        [Test]
        public void SetDefaultPageActionTest() 
        {
            WebTestRunner.RunTest(driver =>
            {
                // The finally block resets the default page to List, so later tests see the folder
                // as it was even if this test stops partway.
                try 
                {
                    // The page name passed here is not expected to exist in the folder, which is
                    // why the first check expects List to be active.
                    HomePage homePage = new HomePage(driver, "860e010d-c18b-11e8-b123-e0d55e9239a6", "abc123");
                    // wait for page load spinner to go
                    homePage.WaitForPortalSpinner();

                    // default page should be shown on the top bar if not found
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage == "List".ToUpper(), "Fail: 'List' default page is not displayed as active when giving not present page name on navigation for 'JSPageControl' folder.");
                    // The List page is checked through its grid part: the view must load and must
                    // contain the PageWithJSControl row.
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer of 'JSPageControl' folder is not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent("PageWithJSControl", 10), "Fail: 'PageWithJSControl' is not displayed on 'List' page of 'JSPageControl' folder.");

                    // make 'PageWithJSControl' page as the default page and navigate it on the top bar
                    SetDefaultPage(driver, homePage, "PageWithJSControl");
                    // Clicking the folder in the navigation bar reloads it without naming a page,
                    // so the default page set just before decides which page becomes active.
                    homePage.TopBar.NavigationBar.ClickOnFolder("JSPageControl");
                    homePage.WaitUntilSpinnerGone();

                    // PageWithJSControl page should be shown on the top bar when making it as the default page
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage == "PageWithJSControl".ToUpper(), "Fail: 'PageWithJSControl' page is not displayed as active on navigation bar for " + "Designer Project".ToLower() + ", when making it default page and navigating on the folder.");
                    
                    // JSPageControl should be loaded when making 'PageWithJSControl' as default page
                    JSBasedPageComponent jsControl = homePage.GetComponentByID<JSBasedPageComponent>("03cad7fd-a636-4e0f-a6ab-f771f605699b");
                    // Besides the active label, the JS-based component on PageWithJSControl must
                    // report loaded. This shows the page's content rendered and not just its
                    // label.
                    FrameworkUnitTestAssertion.Assert(jsControl.IsLoaded, "Fail: 'JSPageControl' is not loaded on 'PageWithJSControl' when making it default page.");
                    
                    // make 'Columns' page as the default page and navigate it on the top bar
                    SetDefaultPage(driver, homePage, "Columns");
                    homePage.TopBar.NavigationBar.ClickOnFolder("JSPageControl");
                    homePage.WaitUntilSpinnerGone();

                    // Columns page should be shown on the top bar when making it as the default page
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage == "Columns".ToUpper(), "Fail: 'Columns' page is not displayed as active on navigation bar for " + "Designer Project".ToLower() + ", when making it default page and navigating on the folder.");
                    // The Columns default is checked in columns view, not grid view. Its PAGEDATA
                    // column should list exactly one heading, PageWithJSControl.
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("7de16073-eed4-429c-a02c-305b3a125304");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.ColumnsView.IsViewLoaded(), "Fail: Report viewer of 'JSPageControl' folder is not loaded in columns view, after making columns view as default page.");

                    reportViewer.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn("PAGEDATA", new string[] {"PageWithJSControl"} , "Fail: Not getting expected entities under system column when searching with 'Rule' valid value after report refresh.");

                    // make 'List' page as the default page again and navigate it on the top bar
                    SetDefaultPage(driver, homePage, "List");
                    // Setting List back as the default and reloading the folder should bring back
                    // the grid state checked at the start.
                    homePage.TopBar.NavigationBar.ClickOnFolder("JSPageControl");
                    homePage.WaitUntilSpinnerGone();

                    // List page should be shown on the top bar when making it as the default page
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage == "List".ToUpper(), "Fail: 'List' page is not displayed as active on navigation bar for " + "Designer Project".ToLower() + ", when making it default page and navigating on the folder.");
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer of 'JSPageControl' folder is not loaded in list view, after making columns view as default page.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent("PageWithJSControl", 10), "Fail: 'PageWithJSControl' is not displayed on 'List' page of 'JSPageControl' folder.");
                }
                finally
                {
                    // Sets the default page back to List through the folder service using
                    // adminUserContext. This runs whether or not the browser steps succeeded.
                    FolderService.Instance.SetDefaultPage(adminUserContext, "860e010d-c18b-11e8-b123-e0d55e9239a6", "List");
                }
            });
        }
    }
}
