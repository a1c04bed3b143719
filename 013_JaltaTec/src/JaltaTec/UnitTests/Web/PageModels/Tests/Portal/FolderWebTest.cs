/*
 * Browser tests for the portal's left-panel folder tree: navigating and selecting nodes, creating
 * folders through the tree and action bars, the default-language setting, and the left-panel
 * accordion. Each test runs its steps inside WebTestRunner.RunTest against a HomePage opened on
 * MY__DESIGNS__FOLDER__ID, and reloads the report viewer part after each page change. Tests that
 * create data delete it in a finally block, so a failed assertion still leaves the portal clean.
 * Init runs once before the tests, logs in and seeds a designer project folder through the ORM.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Tests.Utilities;
using Decisions.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    [TestFixture]
    partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// Identifier of the folder that Init seeds; Init looks it up with it to decide whether the
        /// folder must be stored.
        /// </summary>
        public static readonly string FOLDER_ID = "MOVE_FOLDER_TEST";
        /// <summary>
        /// Display name given to the seeded folder when Init has to create it.
        /// </summary>
        public static readonly string FOLDER_NAME = "MoveToFolderTest";

        /// <summary>
        /// Shared ORM accessor for Folder entities, used by Init to fetch and store the seeded
        /// folder.
        /// </summary>
        ORM<Folder> orm = new ORM<Folder>();

        /// <summary>
        /// Session context of the logged-in user, set once by Init before any test runs.
        /// </summary>
        SessionUserContext adminUserContext;

        /// <summary>
        /// Runs once per fixture: the base setup first, then login, then seeding, so the ORM calls
        /// happen after the base initialization.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            base.Init();
            adminUserContext = Helpers.LoginAndGetSessionUserContext();
            // The seed is created only when a fetch by FOLDER_ID returns null, so repeated fixture
            // runs reuse one folder instead of storing a duplicate.
            if (orm.Fetch(FOLDER_ID) == null)
            {
                Folder unitsFolder = new Folder()
                {
                    EntityFolderID = "43a5b706-3f49-11e4-bee1-902b3460db21",
                    FolderID = FOLDER_ID,
                    EntityName = FOLDER_NAME,
                    FolderBehaviorType = typeof(DesignerProjectFolder).FullName
                };
                // Saving persists the new folder under the given EntityFolderID parent, with
                // FolderID as its key.
                orm.Store(unitsFolder);
            }
        }

        /// <summary>
        /// Walks down a nested folder path in the tree, then checks the grid content, the
        /// breadcrumb, node expand and collapse on clicks, and the integration-details window
        /// opened from the node's context menu.
        /// </summary>
        [Test]
        public void FolderTreeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // The report viewer part is located by its component ID and switched to Grid mode
                // before the loaded checks, because the assertions below read the GridView.
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                var folderTree = homePage.LeftPanel.FolderTree;

                // Each Expand returns the tree so the calls can chain; the final Click navigates
                // to the leaf folder and triggers a portal reload.
                folderTree.Expand("Unit Tests").Expand("UI Testing").Expand("Form Controls").Click("MergeEditor");
                homePage.WaitForPortalSpinner();
                // The part is looked up again after navigation instead of reusing the earlier
                // reference, since the page content was reloaded.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                    .SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitForPortalSpinner();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // Row "0" is the first grid row; it must show "Basic Flow" in the Name column of
                // the MergeEditor folder. The value is read a second time only to build the
                // failure message.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetCellValue("0", "Name") == "Basic Flow", "Fail: Expected value for Name Column does not match, Expected: 'Basic Flow' but Getting: '" + reportViewerPart.ReportViewer.GridView.GetCellValue("0", "Name") + "'");
                // Breadcrumb paths join folder names with '>' from the outermost folder down to
                // the current one.
                string p = "Unit Tests>UI Testing>Form Controls>MergeEditor";
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath(p, "Correct Path is not displayed on BreadCrumb, when navigating on 'MergeEditor' folder.");
                // Navigating to a subfolder must leave its parent visible and expanded in the
                // tree.
                FrameworkUnitTestAssertion.Assert(folderTree.IsNodeVisible("Form Controls"), "Fail: 'Form Controls' node is not visible in left panel, when navigating on it's sub folder.");
                FrameworkUnitTestAssertion.Assert(folderTree.IsExpanded("Form Controls", true), "Fail: 'Form Controls' node is not expanded in left panel, when navigating on it's sub folder.");

                // Clicking the parent node navigates up one level, so the breadcrumb loses its
                // last segment.
                folderTree.Click("Form Controls");
                homePage.WaitForPortalSpinner();
                p = "Unit Tests>UI Testing>Form Controls";
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath(p, "Correct Path is not displayed on BreadCrumb, when navigating to 'Form Controls' folder.");
                FrameworkUnitTestAssertion.Assert(folderTree.IsExpanded("Form Controls", true), "Fail: Folder as 'Form Controls' node on left panel should be expanded when clicked on the text.");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.SelectedNode == "Form Controls", "Fail: 'Form Controls' folder is not displayed as selected on folder tree, when clicking on it, getting selected folder as '" + homePage.LeftPanel.FolderTree.SelectedNode + "'");

                // A second click on the already-selected node must collapse it; no spinner wait
                // follows, because this click is expected only to toggle the node.
                folderTree.Click("Form Controls");
                FrameworkUnitTestAssertion.Assert(!folderTree.IsExpanded("Form Controls", false), "Fail: 'Form Controls' folder does not collapsed after clicking on the text.");

                // Opens the context menu of the selected node and goes through Manage >
                // Integration to the integration details.
                homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
                var actionMenu = new ContextMenu(driver);
                actionMenu.HoverOnAction("Manage").HoverOnSubAction("Integration").ClickOnSubCategoryAction("View Integration Details");
                // The details open in another browser window; the driver is switched to it, and
                // the page model wraps that window.
                var newWindowPage = homePage.SwitchToNextWindow();
                var integrationDetailPage = new IntegrationDetailsPage(newWindowPage);
                integrationDetailPage.AssertHeaderTitle("Form Controls", "Folder");
                integrationDetailPage.ExpandAdditionalOptions();
                // The extra window is closed and the driver switched back, so the rest of the run
                // acts on the portal window again.
                newWindowPage.Close();
                homePage.SwitchBack();
            });
        }

        /// <summary>
        /// Creates folders in three ways — the tree's add-root icon, the action bar on Folder View,
        /// and the action bar on Columns — checks name validation and breadcrumbs, and ends with
        /// the Create Folder action on a non-designer folder.
        /// </summary>
        [Test]
        public void AddFolderByFolderTree()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The action bar is checked once before and once after a browser refresh; after
                // the refresh it is built again, because the earlier page model belongs to the
                // page that was replaced.
                reportViewerPart.WaitUntilSpinnerGone();
                var actionBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(actionBar.IsDisplayed(5), "Fail: Portal action bar is not displayed");
                homePage.RefreshBrowser();
                homePage.WaitForPortalSpinner();
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                actionBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(actionBar.IsDisplayed(5), "Fail: Portal action bar is not displayed after browser refresh");

                homePage.TopBar.NavigationBar.ClickOnPage("Columns");
                homePage.WaitUntilSpinnerGone();
                // The Columns page has its own report viewer part with a different component ID,
                // and it is checked in Columns mode.
                var columnView = homePage.GetComponentByID<ReportViewerPart>("7de16073-eed4-429c-a02c-305b3a125304");
                columnView.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                FrameworkUnitTestAssertion.Assert(columnView.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                FrameworkUnitTestAssertion.Assert(columnView.ReportViewer.ColumnsView.IsViewLoaded(), "Report not loaded with Columns View");

                var folderTree = homePage.LeftPanel.FolderTree;
                // The add-root icon opens a choice dialog; picking "Create Designer Project" turns
                // it into a CreateFolderDialog, which on load shows the empty-name validation.
                folderTree.ClickOnAddRootFolderIcon();
                var eitherOrDialog = new EitherOrDialog(homePage, "Create Folder");
                var createFolderDialog = eitherOrDialog.Create<CreateFolderDialog>("Create Designer Project");
                createFolderDialog.AssertValidationWithMessage("Folder Name can not be empty", "Fail: Expected validation message is not displayed on the 'Name' field of 'Create Folder' dialog on load.");

                //Assert for html tag 
                string folderHtmlMessageName = "<img src='1' onerror='alert(01)'>";
                // This name contains '<' and '>', characters the dialog rejects with the message
                // asserted on the next line.
                createFolderDialog.Name = folderHtmlMessageName;
                createFolderDialog.AssertValidationWithMessage("Folder Name cannot contain '/', '\\', '<' or '>'", "Fail: Expected validation message is not displayed on the 'Name' field of 'Create Folder' dialog when entered invalid characters.");
                // The same dialog object is reused right after, so the test relies on the invalid
                // name keeping the dialog open when Create is clicked.
                createFolderDialog.ClickOnCreateButton();

                //Assert for special character
                folderHtmlMessageName = "$pec!@lCh@racterF0lder";
                // Characters such as '$', '!' and '@' are allowed; only '/', '\', '<' and '>'
                // trigger validation, so every message must disappear.
                createFolderDialog.Name = folderHtmlMessageName;
                FrameworkUnitTestAssertion.Assert(createFolderDialog.WaitUntillAllValidationGone(), "Fail: After entering name with special characters, validation is still displayed on the 'Name' field of 'Create Folder' dialog.");
                createFolderDialog.AddToRoot = true;
                createFolderDialog.ClickOnCreateButton();
                homePage.WaitUntilSpinnerGone();
                // Both paths stay null until their folder has been created; the finally block then
                // tells from them which folders exist.
                string createddFolderPath = null;
                string createddsubFolderPath = null;


                try
                {
                    //Assertion for validating that error dialog should not appear for valid foldername.
                    var errorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(5));
                    // A null error dialog after the five-second wait means the valid name was
                    // accepted.
                    FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "Error dialog is displayed when creating a designer project at root using folder tree '+' icon.");
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                    // A new root folder is expected to become both visible and the selected node.
                    // Its breadcrumb is just its own name, with no parent segment.
                    FrameworkUnitTestAssertion.Assert(folderTree.IsNodeVisible(folderHtmlMessageName), "Fail: Added folder does not visible on the portal folder tree.");
                    FrameworkUnitTestAssertion.Assert(folderTree.SelectedNode == folderHtmlMessageName, "Fail: Added folder does not selected in the portal folder tree.");
                    string path = folderHtmlMessageName ?? "";
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(path, "After creating the folder, breadcrumb path does not update.");
                    homePage.TopBar.NavigationBar.ClickOnPage("Folder View");
                    homePage.WaitUntilSpinnerGone();
                    homePage.TopBar.NavigationBar.AssertActivePage("Folder View");
                    var portalActionBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on after navigating to the 'Folder View' page.");
                    portalActionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Folder");
                    string dialogTitle = WebTestsHelper.GetUniqueText("TilesFolder");
                    // A folder created from the Folder View page is placed under the currently
                    // selected root folder. Example: with a unique title T, the expected
                    // breadcrumb is "$pec!@lCh@racterF0lder>T".
                    FillAndSubmitAddFolderDialog(homePage, dialogTitle, false, true, true);
                    homePage.WaitUntilSpinnerGone();
                    createddFolderPath = path + ">" + dialogTitle;
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(createddFolderPath, "Fail: Bread Crumb path is not matching after adding new designer folder on the 'Folder View' page.");
                    // After that creation the active page is asserted to be List, not the Folder
                    // View page the action came from.
                    homePage.TopBar.NavigationBar.AssertActivePage("List");
                    homePage.TopBar.NavigationBar.ClickOnPage("Columns");
                    homePage.WaitUntilSpinnerGone();
                    homePage.TopBar.NavigationBar.AssertActivePage("Columns");
                    portalActionBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on after navigating to the 'Columns' page.");
                    portalActionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Folder");
                    string columnsDialogTitle = WebTestsHelper.GetUniqueText("ColumnsFolder");
                    FillAndSubmitAddFolderDialog(homePage, columnsDialogTitle, false, false, true);
                    homePage.WaitUntilSpinnerGone();
                    // The Columns-page folder becomes a child of the folder just created, so its
                    // path has three segments: root>T>columns title.
                    createddsubFolderPath = path + ">" + dialogTitle + ">" + columnsDialogTitle;
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(createddsubFolderPath, "Fail: Bread Crumb path is not matching after adding new folder on the 'Columns' page.");
                    // After creating from the Columns page, the active page is expected to be
                    // Folder View.
                    homePage.TopBar.NavigationBar.AssertActivePage("Folder View");

                    // "User Test Folder" is not a designer folder; the check is that its context
                    // menu also offers Create Folder and that the choice dialog opens.
                    homePage.LeftPanel.FolderTree.Click("User Test Folder");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("User Test Folder"), "Fail: 'User Test Folder' folder is not selected after clicking on it.");
                    homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
                    var actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on the selected folder.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Create Folder"), "Fail: 'Create Folder' action is not present on the action menu of non designer folder.");
                    actionMenu.ClickOnAction("Create Folder");
                    eitherOrDialog = new EitherOrDialog(homePage, "Create Folder");
                    FrameworkUnitTestAssertion.Assert(eitherOrDialog.IsDialogDisplayed(), "Fail: 'Create Folder' dialog is not displayed after clicking on 'Create Folder' action of non designer folder.");

                }
                finally
                {
                    // Cleanup runs from the deepest path to the root folder; a path is still null
                    // if the test failed before that folder was created.
                    WebTestsHelper.DeleteFolder(createddsubFolderPath);
                    WebTestsHelper.DeleteFolder(createddFolderPath);
                    WebTestsHelper.DeleteFolder(folderHtmlMessageName);
                }

            });
        }


        /// <summary>
        /// Switches the portal default language to "TEST LANGUAGE", checks the action label and
        /// folder creation under it, and then restores the setting.
        /// </summary>
        [Test]
        public void AddRootFolderWithDifferentLanguage()
        {
            // The settings object and its original language are captured outside the browser
            // lambda, so the finally block can restore the same instance.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            string language = portal.DefaultLanguage;
            WebTestRunner.RunTest((driver) =>
            {
                string dialogTitle = null;
                try
                {
                    // The changed value only takes effect once it is saved, before the home page
                    // loads, so the page renders with the new language.
                    portal.DefaultLanguage = "TEST LANGUAGE";
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    var homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();
                    var actionBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(actionBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar is not loaded");
                    // Under this language setting the primary create-flow action is expected with
                    // the label "**CREATE FLOW".
                    FrameworkUnitTestAssertion.Assert(actionBar.ActionBar.HasActionByCategory(ActionCategory.Primary, "**CREATE FLOW"), "Fail: Correct action name is not displayed when changing 'Default Language' setting to 'TEST LANGUAGE'.");

                    homePage.LeftPanel.FolderTree.ClickOnAddRootFolderIcon();
                    var eitherOrDialog = new EitherOrDialog(homePage, "Create Folder");
                    var createFolderDialog = eitherOrDialog.Create<CreateFolderDialog>("Create Designer Project");
                    dialogTitle = "TestLanguageFolder";
                    createFolderDialog.Name = dialogTitle;
                    createFolderDialog.ClickOnCreateButton();
                    homePage.WaitUntilSpinnerGone();
                    //Assertion for folder created from portal folder tree (+) icon.
                    homePage.LeftPanel.FolderTree.AssertSelectedNode(dialogTitle, "Fail: Added designer folder does not selected in the portal folder tree.", 10);
                    // MY__DESIGNS__FOLDER__ID is shown as "My Apps", so a folder created there has
                    // the breadcrumb "My Apps>TestLanguageFolder".
                    string path = "My Apps>" + dialogTitle;
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(path, " Not getting correct breadcrumb path, after creating designer folder via 'Add Folder' icon.");
                }
                finally
                {
                    AbstractUserContext userContext = UserContextHolder.GetCurrent();
                    // The folder is looked up by parent ID and name only when dialogTitle was
                    // assigned, which happens just before creation; if the test failed earlier,
                    // the lookup is skipped.
                    var createdFolder = dialogTitle == null ? null : FolderService.Instance.GetFolderByParentIDAndName(userContext, "MY__DESIGNS__FOLDER__ID", dialogTitle);
                    if (createdFolder != null)
                        ((IBaseEntityService<Folder>)FolderService.Instance).Delete(userContext, createdFolder.FolderID);
                    // The language is restored and saved even after a failed assertion, so later
                    // tests see the original setting.
                    portal.DefaultLanguage = language;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Checks the left-panel accordion on "My Apps": the folder tree starts expanded and the
        /// workflow catalog collapsed. Expanding or collapsing one section is expected to leave the
        /// other's state as asserted.
        /// </summary>
        [Test]
        public void FolderExpandCollapseTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitUntilSpinnerGone();
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with grid view is not loaded, when navigating to My Apps folder's List page.");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(), "Fail: Expected 'Folder Tree' to be expanded but it's not expanded, When navigating to 'My Apps' folder.");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("My Apps"), "Fail: 'My Apps' folder is not visible in FolderTree of left panel, when navigating on it.");
                // Opening the page on MY__DESIGNS__FOLDER__ID selects the node shown as "My Apps".
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.SelectedNode == "My Apps", "Fail: 'My Apps' folder is not displayed as selected on folder tree, when navigating on it, selected folder is '" + homePage.LeftPanel.FolderTree.SelectedNode + "'");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: Expected 'Start WorkFlow' to be collapsed but it's not collpased, by default when navigating to 'My Apps' folder.");

                homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'Start WorkFlow' should be expanded after click on it.");
                // Expanding the workflow catalog must not collapse the folder tree; both sections
                // can be open at once.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(), "Fail: After expanding 'Start WorkFlow', Expected 'Folder Tree' gets collapsed.");

                homePage.LeftPanel.CollpaseAccordion(homePage.LeftPanel.WorkflowCatalog);
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'Start WorkFlow' does not get collapsed after click on it.");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(), "Fail: Expected 'Folder Tree' to be collapsed but it's not collapsed, When collapsing 'Start WorkFlow' .");

                homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                // Here the catalog is reopened before the tree is collapsed, to check that the
                // catalog's state holds while the tree is collapsed and then expanded again.
                homePage.LeftPanel.CollpaseAccordion(homePage.LeftPanel.FolderTree);
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'Start WorkFlow' should be expanded after click on it.");
                homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.FolderTree);
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'Start WorkFlow' should gets collapsed after click on it when it is expanded.");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(), "Fail: 'Start WorkFlow' should be expanded after click on it.");
            });
        }
    }
}
