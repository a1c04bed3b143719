/*
 * NUnit browser tests drive the portal's left panel through Selenium page models: the folder tree
 * and its Recent node, pinned (favorite) folders, the Workflow Catalog accordion and its catalog
 * items, translated labels, and folder color and icon settings. Each test passes a lambda to
 * WebTestRunner.RunTest, builds a HomePage for a folder id and page name, waits for spinners, acts
 * through page-model objects and checks each step with FrameworkUnitTestAssertion. Server-side
 * services and the ORM seed data before the browser step in some tests, and finally blocks remove
 * created records or restore changed settings. Three private helpers fill the pin-folder dialog,
 * add a catalog item through the folder context menu and create a designer folder; they are called
 * only from inside test lambdas. The admin session taken in one-time setup serves most of these
 * service calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Tests;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Portal.LeftPanel;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;
using FavoriteType = Decisions.UnitTests.Web.PageModels.Portal.LeftPanel.FavoriteType;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// Groups the tests under the 'Portal Left Panel' category. The class holds a single field, so
    /// tests share no page objects and each one builds its own HomePage inside its lambda.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Portal Left Panel")]
    public class LeftPanelTest : BaseUnitTest
    {
        #region Fields

        /// <summary>
        /// Admin session obtained once in SetupMethod and reused by service calls in several tests
        /// and in their finally blocks. It stays null until the one-time setup has run.
        /// RecentFolderTest does not read it and logs in again for its own cleanup.
        /// </summary>
        private SessionUserContext adminUserContext;

        #endregion

        #region Methods

        /// <summary>
        /// NUnit runs this once before any test in the fixture, so every test body and every
        /// finally block sees the same session object rather than logging in per test.
        /// </summary>
        [OneTimeSetUp]
        public void SetupMethod()
        {
            adminUserContext = Helpers.LoginAndGetSessionUserContext();
        }

        /// <summary>
        /// Checks the Recent node of the folder tree: it starts collapsed-capable, lists folders
        /// after they are visited, lets the user navigate through its entries, picks up a newly
        /// created folder and drops it again once that folder is deleted, and toggles when its text
        /// is clicked.
        /// </summary>
        [Test]
        public void RecentFolderTest()
        {
            // The whole check runs inside the lambda, which receives the RemoteWebDriver; page
            // objects are built from that driver, and the try/finally sits inside the lambda so
            // cleanup runs while the runner is still active.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Opens the List page of the designs folder; the first argument is passed where
                // other tests pass a folder id, and the spinner wait keeps the tree assertions
                // from running against a half-loaded portal.
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitForPortalSpinner();
                // At default the 'My Apps' node must not show as a parent node, that is, it must
                // have no expand/collapse icon.
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.IsParentNode("My Apps"),
                    "Fail: Expand/Collapse icon is displayed for 'My Apps' designer folder at default.");
                // The same component id is used for the list page report viewer throughout this
                // test; it is looked up again after every navigation instead of reusing the
                // earlier object, and switched to Grid mode before its load checks.
                ReportViewerPart reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    " Report viewer does not loaded report not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Report not loaded with Grid View");

                // Everything from here on may create the RECENTFOLDER designer folder, so the
                // finally block removes it whatever assertion fails.
                try
                {
                    FolderTree folderTree = homePage.LeftPanel.FolderTree;
                    // Expanding Recent triggers a tree load, so WaitForTreeLoading comes before
                    // the IsExpanded check; the second argument true is passed the same way
                    // wherever an expanded state is asserted right after an action.
                    folderTree.ExpandRecentFolder();
                    folderTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(folderTree.IsExpanded("Recent", true),
                        "Recent folder does not get expanded after click on expand icon");
                    folderTree.CollapseRecentFolder();

                    // Clicking 'Unit Tests' navigates to that folder, which is what later makes it
                    // appear as a child of the Recent node.
                    folderTree.Click("Unit Tests");
                    homePage.WaitUntilSpinnerGone();

                    reportViewerPart =
                        homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        " Report viewer does not loaded report not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report not loaded with Grid View");

                    // The tree object is read again from the left panel after navigation instead
                    // of keeping the earlier one, then Recent is expanded and must now list 'Unit
                    // Tests'.
                    folderTree = homePage.LeftPanel.FolderTree;
                    folderTree.ExpandRecentFolder();
                    FrameworkUnitTestAssertion.Assert(folderTree.HasChildrenNodes("Recent", "Unit Tests"),
                        " Recent folder should contains folder with name: Unit Tests");
                    // Navigates through the Recent entry rather than the main tree; the report
                    // viewer is then looked up and checked again to prove the navigation loaded a
                    // list page.
                    folderTree.ClickOnChildNode("Recent", "Unit Tests", true);
                    homePage.WaitUntilSpinnerGone();

                    reportViewerPart =
                        homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        " Report viewer does not loaded report not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report not loaded with Grid View");

                    // Recent is collapsed before walking the main tree, so the following Expand
                    // and Click calls act on the main tree nodes.
                    folderTree.CollapseRecentFolder();
                    homePage.WaitUntilSpinnerGone();

                    // Expand returns the tree, so the chain walks one level per call: expand 'Unit
                    // Tests', then click 'UI Testing', 'Form Controls' and finally 'MergeEditor',
                    // whose list page is then checked.
                    folderTree.Expand("Unit Tests").Click("UI Testing").Click("Form Controls").Click("MergeEditor");
                    homePage.WaitForPortalSpinner();

                    reportViewerPart =
                        homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        " Report viewer does not loaded report not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report not loaded with Grid View");
                    // Asserts that the grid's 'Name' column cell addressed by the given indexes
                    // reads 'Basic Flow', tying the page to the expected folder content.
                    reportViewerPart.ReportViewer.GridView.AssertCellValue(0, "Name", 0, "Basic Flow");

                    // Recent must not yet list RECENTFOLDER; this absence is what gives the later
                    // presence check its meaning.
                    folderTree.ExpandRecentFolder();
                    FrameworkUnitTestAssertion.Assert(!folderTree.HasChildrenNodes("Recent", "RECENTFOLDER"),
                        " Recent folder should not contains folder with name: RECENTFOLDER");
                    folderTree.CollapseRecentFolder();
                    // Creates the folder through the portal actions bar while Recent is collapsed;
                    // the next assertion expects the new folder to be listed under Recent
                    // afterwards.
                    AddDesignerFolder(homePage, "RECENTFOLDER", driver);
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(folderTree.HasChildrenNodes("Recent", "RECENTFOLDER"),
                        " Recent folder should get updated after expanding it");

                    // Opens the new folder through its Recent entry, then deletes it from the
                    // context menu of the selected node via Manage > Delete Folder.
                    folderTree.ClickOnChildNode("Recent", "RECENTFOLDER");
                    homePage.WaitUntilSpinnerGone();
                    ContextMenu actionMenu = folderTree.ContextClickOnSelectedNode();
                    actionMenu.HoverOnAction("Manage").ClickOnSubAction("Delete Folder");

                    // The delete confirmation is a property grid dialog titled 'Delete';
                    // submitting it performs the deletion, and the spinner wait lets the tree
                    // refresh before the checks.
                    PropertyGridDialog deleteDialog = new PropertyGridDialog(homePage, "Delete", true, true)
                        { IsColumnPropertyEditorDialog = true };
                    deleteDialog.SubmitValueOnPropertyGrid();
                    
                    homePage.WaitUntilSpinnerGone();
                    // After deletion the folder must be gone from Recent and, once Recent is
                    // collapsed, from the visible tree as well.
                    FrameworkUnitTestAssertion.Assert(!folderTree.HasChildrenNodes("Recent", "RECENTFOLDER"),
                        " Recent folder should not contains folder with name: RECENTFOLDER");
                    folderTree.CollapseRecentFolder();
                    FrameworkUnitTestAssertion.Assert(!folderTree.IsExpanded("Recent"), "Fail: 'Recent' node is not collapsed.");
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(folderTree.IsNodeVisible("RECENTFOLDER", false), "Fail: Folder is still displayed in the folder tree when deleting it from Recent.");
                    // Clicking the node text, not the icon, must toggle Recent: the first click
                    // expands it and the second collapses it again.
                    folderTree.Click("Recent");
                    FrameworkUnitTestAssertion.Assert(folderTree.IsExpanded("Recent", true), "Fail: 'Recent' node is not expanded after clicking on its text.");
                    folderTree.Click("Recent");
                    FrameworkUnitTestAssertion.Assert(!folderTree.IsExpanded("Recent"), "Fail: 'Recent' node is not collapsed after clicking on its text.");
                }
                finally
                {
                    // Cleanup looks the folder up by root folder name with a fresh login and
                    // deletes it only if it still exists, so a run that reached the UI delete
                    // leaves nothing to remove and the null check skips the service call.
                    Folder designerFolder =
                        FolderService.Instance.GetRootFolderByName(Helpers.LoginAndGetSessionUserContext(),
                            "RECENTFOLDER");
                    if (designerFolder != null)
                    {
                        FolderService.Instance.Delete(Helpers.LoginAndGetSessionUserContext(),
                            designerFolder.FolderID);
                    }
                }
            });
        }

        /// <summary>
        /// Checks that the Recent node's copy of a visited folder expands and collapses on its own,
        /// separate from the same folder's node in the main tree.
        /// </summary>
        [Test]
        public void RecentFoldersExpandCollapseTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // 'UI Testing' is used both as the main tree node text and as the child entry
                // looked up under Recent.
                string path = @"UI Testing";

                // Opens the List page of a folder by id; the following assertion requires that the
                // tree selects 'UI Testing' after this navigation.
                HomePage homePage = new HomePage(driver, "841f9b2d-aab9-11e4-91af-005056c00008", "List");
                homePage.WaitForPortalSpinner();

                homePage.LeftPanel.FolderTree.AssertSelectedNode(path,
                    $"Fail: '{path}' folder is not selected under folder tree after navigating on it.");

                // Collapses the main tree node first, so its state is known before anything is
                // done under Recent.
                homePage.LeftPanel.FolderTree.Collapse(path);
                homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.IsExpanded(path),
                    "Fail: " + path + " Folder does not get collapsed.");

                homePage.LeftPanel.FolderTree.Expand("Recent");
                homePage.LeftPanel.FolderTree.WaitForTreeLoading();

                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Recent", true),
                    "Recent folder does not get expanded after click on expand icon");

                // The folder visited on load must appear under Recent, and its Recent copy must
                // start collapsed; wait: false checks the state immediately.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasChildNode("Recent", path, true),
                    "Fail: " + path + " Current selected folder is not present under the Recent.");
                FrameworkUnitTestAssertion.Assert(
                    !homePage.LeftPanel.FolderTree.IsChildNodeExpanded("Recent", path, wait: false),
                    "Fail: 'UI Testing' child node of 'Recent' parent node is not get collapsed.");

                // Expands only the child under Recent and asserts that child is expanded.
                homePage.LeftPanel.FolderTree.ExpandChildNode("Recent", path);
                homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(
                    homePage.LeftPanel.FolderTree.IsChildNodeExpanded("Recent", path, wait: false),
                    "Fail: 'UI Testing' child node of 'Recent' parent node is not get expanded.");

                // After Recent collapses, the main tree node is still collapsed, which shows that
                // expanding the Recent copy did not expand the main node.
                homePage.LeftPanel.FolderTree.Collapse("Recent");
                homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.IsExpanded("Recent"),
                    "Recent folder does not get collapsed after click on collapse icon");

                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.IsExpanded(path),
                    "Fail: " + path + " Folder is not collapsed.");

                // Finally the main node is expanded and collapsed on its own, each step followed
                // by a tree-load wait before its assertion.
                homePage.LeftPanel.FolderTree.Expand(path);
                homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(path, true),
                    "Fail: " + path + " Folder is not expanded.");

                homePage.LeftPanel.FolderTree.Collapse(path);
                homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.IsExpanded(path),
                    "Fail: " + path + " Folder does not get collapsed.");
            });
        }

        /// <summary>
        /// Checks pinned folders end to end: the favorite icon and its type layer, pinning with a
        /// custom name and order, navigation through a pin, per-type visibility for another user,
        /// removal by another user, and renaming and reordering.
        /// </summary>
        [Test]
        public void PinnedFolderTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The first five characters of a new GUID string make the account unique per run;
                // for example a GUID starting "3f2a9c1e-..." gives the name "Favorite_3f2a9" and
                // an email address built from the same characters.
                string randomChar = System.Guid.NewGuid().ToString().Substring(0, 5);
                Account account = AccountTestUtility.AddNewAccountInDesignerGroup("Favorite_" + randomChar,
                    "favorite." + randomChar + "@mail.example", "decisions");
                string folderName = "Test Pinned Folder";
                string unitTestFolder = "Unit Tests";
                string formControlFolder = "Form Controls";

                // Opens the 'AccountPage' page of a folder by id; the same id is later compared
                // with the FolderId URL parameter after navigating through the pin.
                var homePage = new HomePage(driver, "70381b25-c2cd-11e7-9c12-902b34b80ee3", "AccountPage");

                homePage.WaitUntilSpinnerGone();

                ReportViewerPart reportViewerPart =
                    homePage.GetComponentByID<ReportViewerPart>("e1d4f618-605a-40c8-a860-145c238cb5b4");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The tree object captured here from the first HomePage is reused later in the
                // test, including after other HomePage instances are built.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    " Report viewer grid view does not loaded report not loaded"); FolderTree folderTree = homePage.LeftPanel.FolderTree;
                FrameworkUnitTestAssertion.Assert(folderTree.IsNodeVisible("User Test Folder", true),
                    "Fail: 'User Test Folder' folder is not visible in left panel, when navigating on it.");
                try
                {
                    // The folder opened on load must be selected; the numeric argument is passed
                    // straight to the page model.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("User Test Folder", 5),
                        "Fail: 'User Test Folder' is not selected in the folder tree when navigates on it.");
                    // Clicking the favorite icon pins the folder without a dialog; the test then
                    // requires the type layer to show 'For Me' as the default type.
                    homePage.LeftPanel.FolderTree.ClickOnFavoriteIcon("User Test Folder");
                    homePage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.PinnedFolder.HasPinnedFolderPresent("User Test Folder"),
                        "Fail: 'User Test Folder' Folder does not gets pinned after click on its favorite icon.");
                    homePage.LeftPanel.PinnedFolder.Edit("User Test Folder");
                    FavoriteIconLayer typeSection = new FavoriteIconLayer(homePage);
                    typeSection.AssertIsTypeSelected(FavoriteType.ForMe,
                        "'For Me' favorite type is not selected by default when adding folder as favorite.");
                    // The type is changed to 'For This Session' and reread through a new layer
                    // object, then 'Unfavorite' must remove the pin entirely.
                    typeSection.SelectType(FavoriteType.ForThisSession);
                    homePage.LeftPanel.PinnedFolder.Edit("User Test Folder");
                    typeSection = new FavoriteIconLayer(homePage);
                    typeSection.AssertIsTypeSelected(FavoriteType.ForThisSession,
                        "'For This Session' favorite type is not selected after selecting it.");
                    typeSection.SelectType(FavoriteType.Unfavorite);
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.PinnedFolder.HasPinnedFolderPresent("User Test Folder"),
                        "Fail: 'User Test Folder' folder is not removed from favorite when selected 'Unfavorite' favorite type.");

                    // Re-pins the same folder through the dialog as a pin for all users, placed at
                    // order 2 and shown as 'Test Pinned Folder', so the pin list shows the
                    // overriding name rather than the folder name.
                    folderTree.AddFavoriteFolder("User Test Folder", homePage);
                    HandlePinnedFolderDialog(homePage, FavoriteType.ForAllUsers, 2, true, folderName);
                    PinnedFolder pinnedFolder = homePage.LeftPanel.PinnedFolder;
                    FrameworkUnitTestAssertion.Assert(pinnedFolder.HasPinnedFolderPresent(folderName),
                        "Fail: Pinned folder with name '" + folderName + "' does not present even after add it as a favorite.");

                    // Navigates away to 'My Apps' and back through the pin; the pin must select
                    // 'User Test Folder' and set FolderId in the URL to the id the test opened
                    // with.
                    homePage.LeftPanel.FolderTree.Click("My Apps");
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.SelectedNode == "My Apps",
                        "Fail: After clicking on 'My Apps' folder, portal has to be navigated to that folder");

                    homePage.LeftPanel.PinnedFolder.Click(folderName);
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.SelectedNode == "User Test Folder",
                        $"Fail: After clicking on pinned folder '{folderName}', portal has to be navigated to folder 'User Test Folder'.");
                    string folderId = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "FolderId");
                    FrameworkUnitTestAssertion.Assert(folderId == "70381b25-c2cd-11e7-9c12-902b34b80ee3",
                        $"Fail: Folder id does not matched after clicked on the pinned folder. Expected is '70381b25-c2cd-11e7-9c12-902b34b80ee3' and actual is '{folderId}'.");

                    FrameworkUnitTestAssertion.Assert(folderTree.IsNodeVisible(unitTestFolder, true),
                        $"Fail: '{unitTestFolder}' folder is not visible in left panel folder tree.");
                    // 'Unit Tests' is pinned for this user only, and 'Form Controls' two levels
                    // deeper for this session only; the isEditingPinFolder argument true makes the
                    // helper wait for the dialog titled 'Pin Folder Details'.
                    homePage.LeftPanel.FolderTree.Click(unitTestFolder);
                    folderTree.AddFavoriteFolder(unitTestFolder, homePage);
                    HandlePinnedFolderDialog(homePage, FavoriteType.ForMe, 0, true);
                    FrameworkUnitTestAssertion.Assert(pinnedFolder.HasPinnedFolderPresent(unitTestFolder),
                        "Fail: Pinned folder with name '" + unitTestFolder + "' does not present even after add it as a favorite.");

                    homePage.LeftPanel.FolderTree.Expand(unitTestFolder).Expand("UI Testing");
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    homePage.LeftPanel.FolderTree.Click(formControlFolder);
                    homePage.LeftPanel.FolderTree.AddFavoriteFolder(formControlFolder, homePage);
                    HandlePinnedFolderDialog(homePage, FavoriteType.ForThisSession, 0, true);
                    FrameworkUnitTestAssertion.Assert(pinnedFolder.HasPinnedFolderPresent(formControlFolder),
                        "Fail: Pinned folder with name '" + formControlFolder + "' does not present even after add it as a favorite.");
                    // Expected pin order with all three pins plus an 'Inbox' pin that this test
                    // does not create: the session pin first, then 'Inbox', then the user pin,
                    // then the all-users pin that was given order 2.
                    pinnedFolder.AssertFoldersNames(new[] { formControlFolder, "Inbox", unitTestFolder, folderName },
                        "Fail: Pinned Folders are not displayed in given order.");

                    // Clears the session and logs in as the new account on a different folder's
                    // List page; the header user name must match that account before any pin is
                    // checked.
                    var logoutHomePageOptions = new HomePageOptions
                    {
                        IsClearSession = true,
                        PageName = "List",
                        FolderId = "489b5540-af2d-11e7-9c0f-902b34b80ee3",
                        Password = account.GetPassword(account),
                        UserId = account.EmailAddress
                    };
                    homePage = new HomePage(driver, logoutHomePageOptions);
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == account.EmailAddress,
                        $"Fail: User name on portal header is not matching when logged in after creating new account, Expected '{account.EmailAddress}'but Getting '{homePage.TopBar.Header.UserName}'.");
                    pinnedFolder = homePage.LeftPanel.PinnedFolder;
                    // For the other user only the all-users pin may show; the pin limited to the
                    // admin and the admin's session-only pin must not.
                    FrameworkUnitTestAssertion.Assert(pinnedFolder.HasPinnedFolderPresent(folderName),
                        $"Fail: '{folderName}' is not in pinned folder list, even when it was added for all users");
                    FrameworkUnitTestAssertion.Assert(!pinnedFolder.HasPinnedFolderPresent(unitTestFolder),
                        $"Fail: '{unitTestFolder}' is shown in pinned folder list, even when it was not added for this(other) user");
                    FrameworkUnitTestAssertion.Assert(!pinnedFolder.HasPinnedFolderPresent(formControlFolder),
                        $"Fail: '{formControlFolder}' is shown in pinned folder list for this user session, even when it was added only for previous session for other user");

                    // The other user unfavorites the all-users pin; EditFavoriteFolder gets the
                    // current HomePage so the dialog is found on the page that is now open.
                    folderTree.EditFavoriteFolder(folderName, homePage);
                    HandlePinnedFolderDialog(homePage, FavoriteType.Unfavorite, 0, true);
                    FrameworkUnitTestAssertion.Assert(!pinnedFolder.HasPinnedFolderPresent(folderName),
                        $"Fail: '{folderName}' is still in pinned folder list, even when it was removed from pin folder list");

                    // Clears the session again and logs back in as the admin; WaitForPortalSpinner
                    // here gets an explicit five-second timeout.
                    logoutHomePageOptions = new HomePageOptions
                    {
                        IsClearSession = true,
                        PageName = "List",
                        FolderId = "489b5540-af2d-11e7-9c0f-902b34b80ee3",
                        Password = "admin",
                        UserId = "admin@mail.example"
                    };
                    homePage = new HomePage(driver, logoutHomePageOptions);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == "admin@mail.example",
                        $"Fail: User name on portal header is not matching when logged in after creating new account, Expected 'admin@mail.example'but Getting '{homePage.TopBar.Header.UserName}'.");
                    pinnedFolder = homePage.LeftPanel.PinnedFolder;
                    // Back as admin, the all-users pin removed by the other user must be gone, the
                    // admin's own pin must still be there, and the session-only pin must not
                    // survive the new session.
                    FrameworkUnitTestAssertion.Assert(!pinnedFolder.HasPinnedFolderPresent(folderName),
                        $"Fail: '{folderName}' is still in pinned folder list, even when it was removed from pin folder list from other user session");
                    FrameworkUnitTestAssertion.Assert(pinnedFolder.HasPinnedFolderPresent(unitTestFolder),
                        $"Fail: '{unitTestFolder}' is not in pinned folder list, even when it was added for this user only");
                    FrameworkUnitTestAssertion.Assert(!pinnedFolder.HasPinnedFolderPresent(formControlFolder),
                        $"Fail: '{formControlFolder}' is shown in pinned folder list for this user session, even when it was added only for previous session");

                    // Turns the admin's pin into an all-users pin at order 1 and renames it to
                    // 'Unit Tests_NEW'; the old name must vanish and the new one appear.
                    folderTree.EditFavoriteFolder(unitTestFolder, homePage);
                    HandlePinnedFolderDialog(homePage, FavoriteType.ForAllUsers, 1, true,
                        $"{unitTestFolder}_NEW");
                    FrameworkUnitTestAssertion.Assert(!pinnedFolder.HasPinnedFolderPresent(unitTestFolder),
                        $"Fail: '{unitTestFolder}' is shown in pinned folder list, even when it was renamed to '{unitTestFolder}_NEW'");
                    FrameworkUnitTestAssertion.Assert(pinnedFolder.HasPinnedFolderPresent($"{unitTestFolder}_NEW"),
                        $"Fail: '{unitTestFolder}_NEW' is not in pinned folder list, even when it is renamed '{unitTestFolder}' folder");
                    // With one pin left from the test, the list must read 'Inbox' followed by
                    // 'Unit Tests_NEW'.
                    pinnedFolder.AssertFoldersNames(new[] { "Inbox", unitTestFolder + "_NEW" },
                        "Fail: Pinned Folders are not displayed in given order.");

                }
                finally
                {
                    // Cleanup deletes Favorite rows by their reference_id for three fixed ids, one
                    // of them the folder id opened in this test, and then deletes the account
                    // created before the try.
                    ORM<Favorite> orm = new ORM<Favorite>();
                    orm.Delete(new FieldWhereCondition("reference_id", QueryMatchType.Equals,
                        "43a5b706-3f49-11e4-bee1-902b3460db21"));
                    orm.Delete(new FieldWhereCondition("reference_id", QueryMatchType.Equals,
                        "70381b25-c2cd-11e7-9c12-902b34b80ee3"));
                    orm.Delete(new FieldWhereCondition("reference_id", QueryMatchType.Equals,
                        "b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46"));
                    (new ORM<Account>()).Delete(account, true);
                }
            });
        }

        /// <summary>
        /// Checks the Workflow Catalog accordion: it is hidden or shown by a portal setting, and
        /// each kind of catalog item (open page, open URL, report, report folder, run flow) works
        /// when clicked; it also creates a folder under 'Workflow Catalog' from the tree.
        /// </summary>
        [Test]
        public void WorkflowCatalogTest()
        {
            // Declared outside the lambda so the finally block can see which catalog item names
            // were queued and which folder name was created; folderName stays null until the
            // folder step runs.
            string folderName = null;
            List<string> catalogItems = new List<string>();
            // The setting is changed and saved before the browser opens, so the first page load
            // already has the catalog hidden; initialValue is restored and saved again in the
            // finally block.
            PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();
            bool initialValue = portalSettings.HideWorkflowCatalog;
            portalSettings.HideWorkflowCatalog = true;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();

            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                var homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                homePage.WaitUntilSpinnerGone();

                try
                {
                    // With the setting on, the catalog accordion must not load at all.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.WorkflowCatalog.IsLoaded(),
                        "Fail: Workflow catalog still visible even 'Hide Workflow Catalog' set to true.");

                    // Turning the setting off only takes effect on a new page load, so the test
                    // first verifies the current list page, then refreshes the browser and builds
                    // a fresh HomePage for the same driver before expecting the accordion.
                    portalSettings.HideWorkflowCatalog = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    ReportViewerPart reportViewerPart =
                        homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        "Report viewer on list page does not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report not loaded with Grid View");

                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsLoaded(),
                        "Fail: Workflow catalog does not visible even 'Hide Workflow Catalog' set to false.");

                    // Options reused by every section below to return to the catalog folder's
                    // 'Workflow Catalog' page, giving each section a freshly loaded page.
                    HomePageOptions homePageOptions = new HomePageOptions()
                        { FolderId = "SERVICE CATALOG FOLDER", PageName = "Workflow Catalog" };
                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitForPortalSpinner();

                    // The name is queued for cleanup before the item is created, so an item added
                    // by a helper that then fails an assertion is still removed.
                    string itemName = "EndFormControls";
                    catalogItems.Add(itemName);
                    AddCatalogItem(homePage, driver, "Add Open Page", itemName);

                    #region Test case for Add Open Page action

                    // The Open Page item points at 'End Form Controls' (chosen inside
                    // AddCatalogItem); clicking it must select the node and show that folder's
                    // breadcrumb path under 'Unit Tests' and 'UI Testing'.
                    homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                        "Fail: Workflow catalog does not get expanded");

                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible(itemName, true),
                        "Fail: " + itemName + " folder is not visible in Workflow catalog");
                    homePage.LeftPanel.WorkflowCatalog.Tree.Click(itemName);
                    homePage.WaitUntilSpinnerGone();
                    ReportViewerPart componentReport =
                        homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    FrameworkUnitTestAssertion.Assert(componentReport != null,
                        "Fail: After clicking on " + itemName +
                        " folder from workflow catalog, it does not navigate on currect page");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.SelectedNode == itemName,
                        "Fail: After clicking on " + itemName +
                        " folder in workflow catalog, it does not get selected");
                    string breadCrumbPath = "Unit Tests>UI Testing>End Form Controls";
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(breadCrumbPath,
                        $"Fail: Correct Path is not displayed on BreadCrumb, after clicking on '{itemName}' folder.");

                    #endregion

                    #region Test case for Add Open URL action

                    // The Open URL item opens its address in a new window; the test switches to
                    // it, compares the current URL with the address typed in AddCatalogItem,
                    // closes it and switches back so later steps act on the portal window.
                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitUntilSpinnerGone();

                    itemName = "OpenURL";
                    catalogItems.Add(itemName);
                    AddCatalogItem(homePage, driver, "Add Open URL", itemName);

                    homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                        "Fail: Workflow catalog does not get expanded");
                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible(itemName, true),
                        "Fail: " + itemName + " folder is not visible in Workflow catalog");

                    homePage.LeftPanel.WorkflowCatalog.Tree.Click(itemName);

                    NewWindowPage newWindowPage = homePage.SwitchToNextWindow();
                    string actionUrlValue = "https://www.google.com/";
                    FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Equals(actionUrlValue),
                        "Fail: after clicking on open url from workflow catalog correct website is not opened in new window : Expected Url as '" +
                        actionUrlValue + "', Getting Url as '" + newWindowPage.GetCurrentURL() +
                        "' .");
                    newWindowPage.Close();
                    homePage.SwitchBack();

                    #endregion

                    #region Test case for Add Report action

                    // The Report item runs 'ReportWithRuleFilter', the report picked in
                    // AddCatalogItem; the run dialog is looked up by that name and its viewer must
                    // load in Grid mode.
                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitUntilSpinnerGone();

                    itemName = "RunTestReport";
                    catalogItems.Add(itemName);
                    AddCatalogItem(homePage, driver, "Add Report", itemName);

                    homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                        "Fail: Workflow catalog does not get expanded");
                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible(itemName, true),
                        "Fail: " + itemName + " folder is not visible in Workflow catalog");

                    homePage.LeftPanel.WorkflowCatalog.Tree.Click(itemName);
                    homePage.WaitUntilSpinnerGone();

                    RunReportDialog runReportDialog = new RunReportDialog(homePage, "ReportWithRuleFilter");

                    FrameworkUnitTestAssertion.Assert(runReportDialog != null,
                        "Fail: Report does not open after running from workflow catalog");

                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                        "Report viewer on list page does not loaded.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                        "Report not loaded with Grid View");

                    #endregion

                    #region Test cases for Add Report [Folder]

                    // The report folder item points at 'Reports Testing'; its catalog node must
                    // expand and show 'Movies Report', which then runs in a report dialog like the
                    // single report above.
                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitUntilSpinnerGone();

                    itemName = "RunTestReport[Folder]";
                    catalogItems.Add(itemName);
                    AddCatalogItem(homePage, driver, "Add Report [Folder]", itemName);

                    homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                        "Fail: Workflow catalog does not get expanded");
                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible(itemName, true),
                        "Fail: " + itemName + " folder is not visible in Workflow catalog");

                    homePage.LeftPanel.WorkflowCatalog.Tree.Expand(itemName);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.IsExpanded(itemName, true),
                        "Fail: " + itemName + " folder doesn't get expand after click on it.");
                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible("Movies Report"),
                        "Fail: Movie Report folder is not visible in Workflow catalog");

                    homePage.LeftPanel.WorkflowCatalog.Tree.Click("Movies Report");
                    homePage.WaitUntilSpinnerGone();

                    runReportDialog = new RunReportDialog(homePage, "Movies Report");

                    FrameworkUnitTestAssertion.Assert(runReportDialog != null,
                        "Fail: Report does not open after running from workflow catalog");

                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                        "Report viewer on list page does not loaded.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                        "Report not loaded with Grid View");

                    #endregion

                    #region Test cases for Add Report Flow

                    // The Run Flow item starts 'SilverImageButtonFlow'; its form must show the
                    // image button with the given component id, and closing the form must close
                    // the dialog.
                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitUntilSpinnerGone();

                    itemName = "RunImageFlow";
                    catalogItems.Add(itemName);
                    AddCatalogItem(homePage, driver, "Add Run Flow", itemName);

                    homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                        "Fail: Workflow catalog does not get expanded");
                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible(itemName, true),
                        "Fail: " + itemName + " folder is not visible in Workflow catalog");

                    homePage.LeftPanel.WorkflowCatalog.Tree.Click(itemName);
                    homePage.WaitUntilSpinnerGone();
                    FormDialog formDialog = new FormDialog(homePage);
                    SilverImageButton imageButton = formDialog.GetComponentByID<SilverImageButton>
                        ("81d7d7c7-9246-473e-8679-b5ae267587ed");
                    FrameworkUnitTestAssertion.Assert(imageButton.IsLoaded,
                        "Fail: Silver Image Button is not displaying on form dialog ");
                    formDialog.Close();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(),
                        "Fail: Form dialog is not closed after clicking on the cross icon .");
                    #endregion
                #region Test cases for Workflow Catalog Folder Actions
                    // Right-clicking 'Workflow Catalog' in the folder tree must offer the four
                    // listed actions; the last argument is passed straight to the assertion
                    // helper.
                    ContextMenu actionMenu = homePage.LeftPanel.FolderTree.ContextClick("Workflow Catalog");
                    
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on the 'Workflow Catalog' folder.");
                    actionMenu.AssertExpectedActions(new[]{ "Create Folder", "Import/Export", "Manage", "Open" }, "Fail: Not getting expected actions on the action menu of 'Workflow Catalog' folder.", 2);

                    actionMenu.ClickOnAction("Create Folder");

                    // Creates a folder with a unique name through 'Create Folder'; it must become
                    // the selected node and appear as a child of 'Workflow Catalog'.
                    CreateFolderDialog createDialog = new CreateFolderDialog(homePage, "Create Folder");
                    folderName = WebTestsHelper.GetUniqueText("Folder");
                    createDialog.Name = folderName;
                    createDialog.ClickOnCreateButton();
                    homePage.WaitUntilSpinnerGone();
                    homePage.LeftPanel.FolderTree.AssertSelectedNode(folderName, "Fail: Added folder does not selected in the folder tree.", 10);

                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasChildNode("Workflow Catalog", folderName, true), "Fail: After creating new folder, " + folderName + " is not present under the 'Workflow Catalog' folder.");
                    #endregion

                }
                finally
                {
                    // Each queued name is looked up among items of the default catalog folder by
                    // EntityName; when no item matches, FirstOrDefault returns null and the
                    // null-conditional passes a null id to Delete.
                    foreach (var item in catalogItems)
                    {
                        var items = ServiceCatalogService.Instance.GetServiceCatalogItemsByFolderId(adminUserContext,
                            "SERVICE CATALOG DEFAULT FOLDER");
                        var catalogItem = items.FirstOrDefault(s => s.EntityName == item);
                        ServiceCatalogService.Instance.Delete(adminUserContext, catalogItem?.ServiceCatalogId);
                    }

                    // Restores the setting to the value read before the test and saves it, after
                    // the catalog items are deleted.
                    portalSettings.HideWorkflowCatalog = initialValue;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    //delete added folder
                    var workflowFolder =
                        FolderService.Instance.GetFolderByParentIDAndName(adminUserContext, "SERVICE CATALOG FOLDER",
                            folderName);
                    // Deletes the created folder through the ORM using the record found by parent
                    // id and the name recorded during the test.
                    ORM<Folder> folderORM = new ORM<Folder>();
                    folderORM.Delete(workflowFolder);
                }
            });
        }

        /// <summary>
        /// Checks that a catalog item whose report was deleted shows an error report instead of
        /// running.
        /// </summary>
        [Test]
        public void RunDeletedReportFromCatalog()
        {
            // The report is created through the service before the browser step; the returned id
            // is used both for the deletion in the middle of the test and for cleanup.
            string reportId = ConfigurationStorageService.Instance.CreateReport
                (adminUserContext, "43a5b706-3f49-11e4-bee1-902b3460db21", "CatelogTestReport");

            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Opens the catalog folder's 'Workflow Catalog' page, expands 'Workflow Catalog'
                // in the tree and opens the context menu of its 'Default' folder.
                var homePage = new HomePage(driver, "SERVICE CATALOG FOLDER", "Workflow Catalog");
                homePage.WaitUntilSpinnerGone();

                try
                {
                    homePage.LeftPanel.FolderTree.Expand("Workflow Catalog");
                    
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Workflow Catalog", true),
                        "Fail: After navigating on Workflow Catalog folder, folder does not get expand");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Default", true),
                        "Fail: After expanding 'Workflow Catalog' folder 'Default' folder does not visible");

                    ContextMenu actionMenu = homePage.LeftPanel.FolderTree.ContextClick("Default");

                    #region Add some catalog item

                    // The catalog item is added through Add Catalog Item > Add Report, named 'Run
                    // Report' and bound to the report created above, then must appear in the
                    // catalog accordion.
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Add Catalog Item"),
                        "Fail: 'Add Catalog Item' action is present in action menu");
                    actionMenu.HoverOnAction("Add Catalog Item");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubMenuDialogDisplayed(),
                        "Fail: Sub Acion menu dialog is not displaying after hovering on 'Add Catalog Item' action");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Add Report"),
                        "Fail: 'Add Report' action is present on sub action menu");
                    actionMenu.ClickOnSubAction("Add Report");

                    PropertyGridDialog propertyDialog =
                        new PropertyGridDialog(homePage, "Add Report Workflow Catalog Item", true, true)
                            { IsColumnPropertyEditorDialog = true };
                    StringEditor stringEditor = propertyDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    string itemName = "Run Report";
                    stringEditor.Text = itemName;
                    SelectElementRegistrationEditor selectElementRegistrationEditor =
                        propertyDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>
                            ("Select Report");
                    string reportName = "CatelogTestReport";
                    selectElementRegistrationEditor.PickEntity(ElementType.Report, reportName);
                    propertyDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: After submiting value on openPageDialog, openPageDialog does not get cloased");
                    homePage.WaitUntilSpinnerGone();
                    homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                        "Fail: Workflow catalog does not get expanded");
                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible(itemName, true),
                        "Fail: " + itemName + " folder is not visible in Workflow catalog");
                    #endregion

                    // The report is deleted while the catalog item that refers to it remains,
                    // which sets up the error case checked next.
                    ConfigurationStorageService.Instance.Delete(adminUserContext, reportId);
                    
                    homePage.LeftPanel.WorkflowCatalog.Tree.Click(itemName);
                    homePage.WaitUntilSpinnerGone();
                    // Clicking the item opens a run dialog titled 'Run Report'; its viewer must
                    // show the error report, and the dialog is closed afterwards.
                    RunReportDialog runReportDialog = new RunReportDialog(homePage, "Run Report");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsErrorReportDisplayed(),
                        "Fail: Error report is not displayed when opening report catalog whose report is deleted.");
                    runReportDialog.Close();
                }
                finally
                {
                    // Cleanup removes the 'Run Report' item from the default catalog folder and
                    // deletes the report by id; a null item gives a null id through the
                    // null-conditional.
                    var item = ServiceCatalogService.Instance.GetServiceCatalogItemsByFolderId(adminUserContext
                        , "SERVICE CATALOG DEFAULT FOLDER").FirstOrDefault(s => s.EntityName == "Run Report");
                    ServiceCatalogService.Instance.Delete(adminUserContext, item?.ServiceCatalogId);
                    ConfigurationStorageService.Instance.Delete(adminUserContext, reportId);
                }
            });
        }

        /// <summary>
        /// Checks a flow catalog item after its flow is deleted: the item's menu still opens,
        /// running it warns that the flow is not found, the editor shows '[not found]', and picking
        /// another flow makes the item work again.
        /// </summary>
        [Test]
        public void DeleteSelectedEntityFromCatalogItem()
        {
            string flowName = "CopiedCatalogTestFlow";
            // Copies a fixed flow into the designs folder under a fixed name; the returned id
            // appears in the expected warning text and is deleted in the finally block.
            string flowID = ConfigurationStorageService.Instance.CreateFlowCopy(adminUserContext
                , "d47fdf10-c25f-11e9-9eb6-902b34b80ee3", flowName, "MY__DESIGNS__FOLDER__ID");
            
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                var homePage = new HomePage(driver, "d47fdf10-c25f-11e9-9eb6-902b34b80ee3", "List");
                homePage.WaitUntilSpinnerGone();

                // The copied flow must be listed in the grid of the folder's List page before any
                // catalog step starts.
                ReportViewerPart componentReport =
                    homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                componentReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(componentReport.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded as default view on report viewer of 'Flow Designer' folder's list page.");
                FrameworkUnitTestAssertion.Assert(componentReport.ReportViewer.GridView.IsRowPresent(flowName, 10),
                    "Fail: '" + flowName + "' flow is not copied under the 'Flow Designer' folder.");
                
                // Declared before the try so the finally block can look the item up by name; it
                // stays null if the test fails before the name is set.
                string catalogName = null;

                try
                {
                    HomePageOptions serviceCatalogOptions = new HomePageOptions
                        { FolderId = "SERVICE CATALOG FOLDER", PageName = "Workflow Catalog" };
                    homePage = new HomePage(driver, serviceCatalogOptions);
                    homePage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Default"),
                        "Fail: After navigating to the 'Workflow Catalog' folder 'Default' folder does not visible on the folder tree");
                    // Adds a Run Flow catalog item named 'FlowCatalogTesting' under 'Default' and
                    // binds it to the copied flow; the picker must show that flow before the
                    // dialog is submitted.
                    ContextMenu actionMenu = homePage.LeftPanel.FolderTree.ContextClick("Default");

                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(20),
                        "Fail: Action menu is not displayed after context clicking on 'Default' work flow catalog folder.");

                    actionMenu.HoverOnAction("Add Catalog Item");
                    actionMenu.ClickOnSubAction("Add Run Flow");

                    PropertyGridDialog propertyDialog =
                        new PropertyGridDialog(homePage, "Add Flow Workflow Catalog Item", true, true)
                            { IsColumnPropertyEditorDialog = true };
                    StringEditor stringEditor = propertyDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    catalogName = "FlowCatalogTesting";
                    stringEditor.Text = catalogName;
                    EntityPickerEditor entityPickerEditor =
                        propertyDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Select Flow");
                    entityPickerEditor.PickEntity(ElementType.Flow, flowName);
                    FrameworkUnitTestAssertion.Assert(entityPickerEditor.MatchSelectedEntityWithWait(flowName, 5),
                        "Fail: '" + flowName +
                        "' flow is not selected on the 'Add Flow Workflow Catalog Item' dialog, getting selected flow as '" +
                        entityPickerEditor.SelectedEntity + "'.");

                    propertyDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: 'Add Flow Workflow Catalog Item' dialog does not get closed after clicking on the 'Add' button.");

                    homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                        "Fail: WorkFlow Catalog accordion does not get expanded.");
                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible(catalogName, true),
                        "Fail: Created catalog '" + catalogName + "' is not present under WorkFlow Catalog.");

                    // Clicking the new item runs the copied flow, whose form must show the label
                    // with the given component id.
                    homePage.LeftPanel.WorkflowCatalog.Tree.Click(catalogName);
                    homePage.WaitUntilSpinnerGone();
                    FormDialog silverFormDialog = new FormDialog(homePage);

                    SilverLabel silverLabel =
                        silverFormDialog.GetComponentByID<SilverLabel>("87df1edb-5fbf-4da2-bfe1-17d473e11a59");
                    FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded,
                        "Fail: Label control is not loaded on the form dialog.");

                    // Deletes the copied flow through the grid row action and its 'Confirm Delete'
                    // dialog; the row must then be absent from the grid.
                    homePage = new HomePage(driver,
                        new HomePageOptions { FolderId = "d47fdf10-c25f-11e9-9eb6-902b34b80ee3", PageName = "List" });
                    homePage.WaitUntilSpinnerGone();
                    componentReport = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    componentReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(componentReport.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded as default view on report viewer of 'Flow Designer' folder's list page.");
                    componentReport.ReportViewer.GridView.ExecuteActionForRow(flowName, "Delete Flow");
                    ConfirmBoxDialog confirmDialog = new ConfirmBoxDialog(homePage, "Confirm Delete");
                    confirmDialog.ClickYes();
                    componentReport.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!componentReport.ReportViewer.GridView.IsRowPresent(flowName, 2),
                        "Fail: Flow is still displayed on the report viewer of 'Flow Designer' folder after deleting it.");

                    // Opens the default catalog folder's page, where the service catalog part must
                    // still list the item whose flow is now gone.
                    homePage = new HomePage(driver,
                        new HomePageOptions
                            { FolderId = "SERVICE CATALOG DEFAULT FOLDER", PageName = "Workflow Catalog" });
                    homePage.WaitUntilSpinnerGone();

                    ServiceCatalogPart serviceCatalogPart =
                        homePage.GetComponentByID<ServiceCatalogPart>("0689c340-15ef-4e01-a36e-245e096ffb6d");
                    FrameworkUnitTestAssertion.Assert(serviceCatalogPart.HasCatalogItem(catalogName),
                        "Fail: Added catalog item '" + catalogName +
                        "' is not present on the 'SERVICE CATALOG DEFAULT FOLDER'.");

                    // The action button opens a context menu that is found through the driver; it
                    // must list the seven expected actions, among them the item's own name, which
                    // is the action that runs it.
                    serviceCatalogPart.ClickOnActionButton(catalogName);
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(20),
                        "Fail: Action menu is not displayed after clicking on action icon of catalog item whose selected entity is deleted.");
                    var expectedAction = new[]
                    {
                        "Delete Service Catalog Item", 
                        "Edit",
                        catalogName, 
                        "Add", 
                        "Dependencies",
                        "Import/Export",
                        "Manage"
                    };
                    actionMenu.AssertExpectedActions(expectedAction,
                        "Fail: Not getting expected actions on the action menu of catalog item whose selected entity is deleted.", 10);
                    // Running the item must show a 'Warning' dialog whose message is "Flow not
                    // found " followed by the copied flow's id; for an id "abc" the expected text
                    // is "Flow not found abc".
                    actionMenu.ClickOnAction(catalogName);
                    ErrorDialog errorDialog = new ErrorDialog(homePage, "Warning");
                    string warningText = errorDialog.GetErrorMessage();
                    string expectedText = "Flow not found " + flowID;
                    FrameworkUnitTestAssertion.Assert(warningText == expectedText,
                        " Correct warning message is not displayed when opening catalog item whose selected entity is deleted, expected '" +
                        expectedText + "' but getting '" + warningText + "'.");
                    errorDialog.ClickOnAction("DISMISS");

                    // Opens Edit on the same item; the dialog must show its two categories in this
                    // order, the flow picker must read '[not found]' and must offer no Edit entity
                    // action.
                    serviceCatalogPart.ClickOnActionButton(catalogName);
                    actionMenu = new ContextMenu(driver);

                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        "Fail: Context menu is not displayed");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Edit"),
                        "Fail : 'Edit' action is not present on the context menu.");
                    actionMenu.ClickOnAction("Edit");
                    propertyDialog =
                        new PropertyGridDialog(homePage, "Edit FlowCatalogItem", true, true);
                    propertyDialog.PropertyGrid.AssertCategoriesWithOrder(
                        new[] { "Service Catalog Item Information", "Flow Item Information" });

                    entityPickerEditor =
                        propertyDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Select Flow");
                    FrameworkUnitTestAssertion.Assert(entityPickerEditor.MatchSelectedEntityWithWait("[not found]", 5),
                        "Fail: Not getting correct value under 'Select Flow' when deleted the selected entity, expected value as '[not found]' but getting '" +
                        entityPickerEditor.SelectedEntity + "'.");
                    FrameworkUnitTestAssertion.Assert(
                        !entityPickerEditor.HasEntityAction(EntityAction.Edit),
                        "Fail: 'Edit' action is displayed on 'Select Flow' editor, when deleted the selected entity");
                    // Picks 'TexboxFlow' instead and saves; running the item must then show the
                    // textbox with the given component id.
                    entityPickerEditor.PickEntity(ElementType.Flow, "TexboxFlow");
                    FrameworkUnitTestAssertion.Assert(entityPickerEditor.MatchSelectedEntityWithWait("TexboxFlow", 5),
                        "Fail: 'TexboxFlow' flow is not selected on the 'Add Flow Workflow Catalog Item' dialog, getting selected flow as '" +
                        entityPickerEditor.SelectedEntity + "'.");

                    propertyDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: 'Edit FlowCatalogItem' dialog does not get closed after clicking on the 'Save' button.");

                    serviceCatalogPart =
                        homePage.GetComponentByID<ServiceCatalogPart>("0689c340-15ef-4e01-a36e-245e096ffb6d");
                    serviceCatalogPart.ClickOnCatalogItem(catalogName);
                    silverFormDialog = new FormDialog(homePage);

                    SilverTextBox silverTextbox =
                        silverFormDialog.GetComponentByID<SilverTextBox>("dfb08354-96ac-41e9-bc5f-c49175c7bd66");
                    FrameworkUnitTestAssertion.Assert(silverTextbox.IsLoaded,
                        "Fail: Textbox control is not loaded on the form dialog.");

                    silverFormDialog.CloseFormDialog();
                    FrameworkUnitTestAssertion.Assert(silverFormDialog.IsDialogClosed(),
                        "Fail: form dialog does not get closed after clicked on its cross icon.");

                    // Refreshes through the navigation bar, looks the catalog part up again,
                    // deletes the item through its menu and confirms; the part must no longer list
                    // it.
                    serviceCatalogPart.WaitUntilSpinnerGone();
                    homePage.TopBar.NavigationBar.ClickOnRefreshIcon();
                    homePage.WaitUntilSpinnerGone();

                    serviceCatalogPart =
                        homePage.GetComponentByID<ServiceCatalogPart>("0689c340-15ef-4e01-a36e-245e096ffb6d");
                    serviceCatalogPart.ClickOnActionButton(catalogName);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Delete Service Catalog Item");
                    ConfirmBoxDialog deleteDialog = new ConfirmBoxDialog(homePage, "Confirm Delete");
                    deleteDialog.ClickYes();
                    componentReport.WaitUntilSpinnerGone();
                    serviceCatalogPart =
                        homePage.GetComponentByID<ServiceCatalogPart>("0689c340-15ef-4e01-a36e-245e096ffb6d");
                    FrameworkUnitTestAssertion.Assert(!serviceCatalogPart.HasCatalogItem(catalogName),
                        "Fail: Catalog item '" + catalogName +
                        "' is present on the 'SERVICE CATALOG DEFAULT FOLDER' after deleting it.");
                }
                finally
                {
                    // Cleanup repeats the deletion by name through the service in case the UI
                    // steps stopped early, then deletes the copied flow by id.
                    var catalogItem = ServiceCatalogService.Instance.GetServiceCatalogItemsByFolderId(adminUserContext
                            , "SERVICE CATALOG DEFAULT FOLDER").FirstOrDefault(s => s.EntityName == catalogName);
                    ServiceCatalogService.Instance.Delete(adminUserContext, catalogItem?.ServiceCatalogId);
                    ConfigurationStorageService.Instance.Delete(adminUserContext, flowID);
                }
            });
        }

        /// <summary>
        /// Checks how a catalog item's description is shown in the catalog part and in the tooltip
        /// of the accordion tree.
        /// </summary>
        [Test]
        public void CatalogItemDescriptionTest()
        {
            // The item is looked up by EntityName in a fixed catalog folder before the browser
            // step; if it is missing, reading EntityDescription throws before anything runs.
            var catalogItem = ServiceCatalogService.Instance
                .GetServiceCatalogItemsByFolderId(adminUserContext, "d32a1e52-e770-11e5-9d3a-902b34b80ee3")
                .FirstOrDefault(s => s.EntityName == "AssignmentFlowUsingMobileForm");

            //Modifying AssignmentFlowUsingMobileForm catalog item description.
            string description = catalogItem.EntityDescription;
            // Sets the description on the fetched object to three HTML paragraphs; the assertions
            // expect the part to show them separated by single CRLF line breaks and the tooltip to
            // show them separated by three CRLF line breaks.
            catalogItem.EntityDescription = "<p>Assignment</p>\n\n<p>Flow</p>\n\n<p>UsingMobileForm</p>\n";

            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                var homePage = new HomePage(driver, "d32a1e52-e770-11e5-9d3a-902b34b80ee3",
                    "Workflow Catalog");
                homePage.WaitUntilSpinnerGone();

                try
                {
                    ServiceCatalogPart serviceCatalogPart =
                        homePage.GetComponentByID<ServiceCatalogPart>("0689c340-15ef-4e01-a36e-245e096ffb6d");
                    // The catalog part on the folder's 'Workflow Catalog' page must show the
                    // description text for the item.
                    FrameworkUnitTestAssertion.Assert(
                        serviceCatalogPart.HasItemDescription("AssignmentFlowUsingMobileForm", "Assignment\r\nFlow\r\nUsingMobileForm"),
                        "Fail: Correct description is not displayed on 'AssignmentFlowUsingMobileForm' catalog item");

                    homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                        "Fail: Workflow catalog does not expand after click on it.");
                    FrameworkUnitTestAssertion.Assert(
                        homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible("Unit Test"),
                        "Fail: Unit Test Folder is not visible in Workflow Catalog");
                    homePage.LeftPanel.WorkflowCatalog.Tree.Expand("Unit Test");

                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.IsExpanded("Unit Test", true),
                        "Fail: Unit Test folder inside Workflow catalog does not expand after click on it.");
                    // Hovering the item in the accordion tree must show a tooltip whose text
                    // matches exactly; the failure message repeats the expected and actual text.
                    homePage.LeftPanel.WorkflowCatalog.Tree.Hover("AssignmentFlowUsingMobileForm");
                    FrameworkUnitTestAssertion.Assert(serviceCatalogPart.HasToolTipDisplayed(),
                        "Fail: Description tooltip is not displaying after hover on 'AssignmentFlowUsingMobileForm' inside Workflow Catalog");
                    FrameworkUnitTestAssertion.Assert(serviceCatalogPart.GetToolTipText == 
                                                      "Assignment\r\n\r\n\r\nFlow\r\n\r\n\r\nUsingMobileForm",
                        "Fail: Description tooltip text does not match. Expected: 'Assignment\r\n\r\n\r\nFlow\r\n\r\n\r\nUsingMobileForm'" +
                        " and Actual: " + serviceCatalogPart.GetToolTipText);
                }
                finally
                {
                    // Puts the original description back on the same object.
                    catalogItem.EntityDescription = description;
                }
            });
        }

        /// <summary>
        /// Checks that a flow catalog item that needs input first asks for it and then passes it
        /// into the flow's form.
        /// </summary>
        [Test]
        public void FlowCatalogWithInputTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                homePage.WaitForPortalSpinner();
                homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);

                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.IsExpanded(),
                    "Fail: Workflow Catalog accordion should be expanded after clicking on it.");

                homePage.LeftPanel.WorkflowCatalog.Tree.Expand("Unit Test");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.IsExpanded("Unit Test", true),
                    "Fail: 'Unit Test' catalog folder is not expanded after expanding it.");
                FrameworkUnitTestAssertion.Assert(
                    homePage.LeftPanel.WorkflowCatalog.Tree.IsNodeVisible("FlowWithInputUsingMobileForm", true),
                    "Fail: 'FlowWithInputUsingMobileForm' catalog item is not present under the 'Unit Test' catalog folder.");

                homePage.LeftPanel.WorkflowCatalog.Tree.Click("FlowWithInputUsingMobileForm");
                // Clicking the item must open the flow input dialog; the value typed into its
                // 'Name' field must appear in the form's textbox after Run.
                FlowInputDialog flowInputDialog = new FlowInputDialog(homePage);
                FrameworkUnitTestAssertion.Assert(flowInputDialog.IsDialogDisplayed(),
                    "Fail: 'Form Input Data' dialog is not displayed after clicking on the Flow catalog item with input.");

                StringEditor textEditor = flowInputDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                textEditor.Text = "Decisions";
                flowInputDialog.Run();
                homePage.WaitUntilSpinnerGone();
                FormDialog formDialog = new FormDialog(homePage);
                SilverTextBox labelComponent = formDialog.GetComponentByID<SilverTextBox>
                    ("3d99071c-ec3b-4edd-8b5f-7844c1de738d");
                labelComponent.AssertUntilTextMatch("Decisions","Fail: Not getting expected value under the textbox.");
            });
        }

        /// <summary>
        /// Checks translated labels in the left panel and in a catalog item's context menu for an
        /// account whose language differs from the admin's.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // This constructor overload also takes a user and password, so the page is opened
                // as the translation account rather than the admin.
                HomePage homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "List", "TRANSLATION ACCOUNT", "decisions");
                homePage.WaitUntilSpinnerGone();
                // The catalog title and the folder tree button must show the translated text
                // expected for this account.
                homePage.LeftPanel.WorkflowCatalog.AssertTitle("NACHAT' RABOTU", "After language translation");
                homePage.LeftPanel.FolderTree.AssertButtonText("PAPKI");

                homePage.LeftPanel.ExpandAccordion(homePage.LeftPanel.WorkflowCatalog);
                //Expanding the catalog folder's children.
                homePage.LeftPanel.WorkflowCatalog.Tree.Expand("Unit Test");

                //Check if the titles of the context menu is translated or not
                ContextMenu actionMenu =
                    homePage.LeftPanel.WorkflowCatalog.Tree.ContextClick("SimpleRunFlow");
                // The catalog item's context menu must contain the translated edit action and also
                // an untranslated 'Delete' action.
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("redaktirovat'"),
                    "Fail: 'redaktirovat' is not present on context menu of catalog item");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Delete"),
                    "Fail: 'Delete' is not present on context menu of catalog item");
                //Check if the title of the form dialog is translated or not
                homePage.LeftPanel.WorkflowCatalog.Tree.Click("SimpleRunFlow");
                // Running the item must still open its form with the given label component.
                FormDialog dialog = new FormDialog(homePage);
                SilverLabel silverLabel =
                    dialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded,
                    "Fail: label is not displaying on form dialog ");
            });
        }

        /// <summary>
        /// Checks color and icon settings set while pinning a root designer folder: they show on
        /// the pin and on the folder, persist after unpinning, can be changed through Set Look and
        /// Feel, and carry over to a new pin.
        /// </summary>
        [Test]
        public void PinFolderWithColorAndIconTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                string folderName = WebTestsHelper.GetUniqueText("PinFolder");
                // The unique text is the value later passed to FolderService.Delete, while
                // 'TestPinFolder' is the text the tree shows; the folder is created through the
                // service before the try.
                string pinFolderName = "TestPinFolder";
                //Creating a root designer folder.
                FolderService.Instance.CreateRootFolder(adminUserContext, folderName, pinFolderName,
                    typeof(DesignerProjectFolder).FullName);
                try
                {
                    HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();
                    //Asserting if the created designer folder is present in folder tree.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode(pinFolderName),
                        "Fail: Created root designer folder is not present under the folder tree.");
                    // Before any change the new folder must have no icon image and the tree must
                    // show it in the color given here.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasIconImage(pinFolderName),
                        "Fail: image icon is displayed on the added root designer folder.");
                    homePage.LeftPanel.FolderTree.AssertColor(pinFolderName, "rgba(15, 98, 153, 1)");

                    // Opens Manage > 'Pin to Top Menu' from the folder's context menu and types
                    // '123' in the pin dialog's Name field.
                    var actionMenu = homePage.LeftPanel.FolderTree.ContextClick(pinFolderName);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after context clicking on root designer folder.");
                    actionMenu.HoverOnAction("Manage");
                    actionMenu.ClickOnSubAction("Pin to Top Menu");

                    PropertyGridDialog pinFolderDialog = new PropertyGridDialog(homePage, "Pin Folder to Menu", true, true)
                    { IsColumnPropertyEditorDialog = true };
                    //Setting the name for pinned folder.
                    StringEditor nameEditor = pinFolderDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    nameEditor.Text = "123";

                    // Color and Icon sit in the 'Advanced' category, which is expanded before
                    // their editors are looked up.
                    pinFolderDialog.PropertyGrid.Expand(new[]{"Advanced"});
                    //Selecting the color for pinned folder.
                    ColorEditor colorEditor = pinFolderDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Color");
                    // Picks "#FF0000" in the color dialog; in CSS hex each pair is one channel, so
                    // FF, 00, 00 give the 'rgba(255, 0, 0, 1)' asserted below.
                    colorEditor.Pick();
                    ColorPickerDialog colorPickerDialog = new ColorPickerDialog(homePage, "Pick Color");
                    colorPickerDialog.PickColor("#FF0000");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();

                    // Picks an icon from the image library by search text; the picker dialog must
                    // close after Pick.
                    ImagePickerEditor imagePicker = pinFolderDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>("Icon");
                    imagePicker.PickValue();

                    ImagePickerDialog dialog = new ImagePickerDialog(homePage, "Pick Image");
                    //Selecting the image for pinned folder.
                    dialog.SelectSource(ImageSource.Library);
                    dialog.SearchAndselectIcon("youtube-logo");
                    dialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(),
                        "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");
                    
                    pinFolderDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(pinFolderDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: ''Pin Folder to Menu' property grid dialog does not get closed after clicking on the 'Pin Folder' button");
                    homePage.WaitUntilSpinnerGone();

                    // The pin must show under 'TestPinFolder123', the folder text followed by the
                    // typed name, as the assertions below expect.
                    string pinnedFolderName = pinFolderName + "123";
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.PinnedFolder.HasPinnedFolderPresent(pinnedFolderName),
                        "Fail: '" + pinnedFolderName +
                        "' is not present under pinned folder list, even when it was added for all users");
                    // Expected image URL for the icon picked above; the same URL must be used on
                    // the pin and on the tree node.
                    string urlImagePath = "Action/LoadImageControlImage/?id=E92F1FEC2B99874C2C954E09C8EBCE18";
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.PinnedFolder.AssertIconImage(pinnedFolderName, urlImagePath),
                        "Fail: image icon is displayed on the added pinned folder.");
                    // The color and icon must apply to both the pin and the designer folder node
                    // in the tree.
                    homePage.LeftPanel.PinnedFolder.AssertColor(pinnedFolderName, "rgba(255, 0, 0, 1)");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.AssertIconImage(pinFolderName, urlImagePath),
                        "Fail: image icon is displayed on the designer folder when given image on the pin folder dialog.");
                    homePage.LeftPanel.FolderTree.AssertColor(pinFolderName, "rgba(255, 0, 0, 1)");

                    // Unfavorites the pin through its favorite type layer; afterwards the pin is
                    // gone but the folder node must keep the icon and the red color.
                    homePage.LeftPanel.PinnedFolder.Edit(pinnedFolderName);
                    FavoriteIconLayer typeSection = new FavoriteIconLayer(homePage);
                    FrameworkUnitTestAssertion.Assert(typeSection.IsFilterLayerDisplayed(),
                        "Fail: Favorite type layer is not displayed after clicking on the pinned folder's favorite icon.");
                    typeSection.SelectType(FavoriteType.Unfavorite);
                    homePage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.PinnedFolder.HasPinnedFolderPresent(pinnedFolderName),
                        "Fail: '" + pinnedFolderName +
                        "' is still present under the pinned folder list, even when it was removed from pin folder list");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.AssertIconImage(pinFolderName, urlImagePath),
                        "Fail: image icon is displayed on the designer folder when given image on the pin folder dialog and removed its pinned folder.");
                    homePage.LeftPanel.FolderTree.AssertColor(pinFolderName, "rgba(255, 0, 0, 1)");
                    //Changing the color and image of root designer folder.
                    actionMenu = homePage.LeftPanel.FolderTree.ContextClick(pinFolderName);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after context clicking on the root designer folder");
                    // Opens Manage > 'Set Look and Feel'; its color editor must already preview
                    // the red chosen in the pin dialog.
                    actionMenu.HoverOnAction("Manage");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Set Look and Feel"),
                        "Fail: 'Set Look and Feel' sub action is not displayed under the action menu of root designer folder after hover on 'Manage' action.");
                    actionMenu.ClickOnSubAction("Set Look and Feel");

                    PropertyGridDialog designerFolderDialog = new PropertyGridDialog(homePage, "Set Look and Feel", true, true);
                    colorEditor = designerFolderDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Color");
                    colorEditor.Pick();
                    colorEditor.AssertSolidColorPreview("rgba(255, 0, 0, 1)", "after selecting a color on th pinned folder dialog.");
                    colorPickerDialog = new ColorPickerDialog(homePage, "Pick Color");
                    // Picks "#98BAFF": 98, BA and FF in hex are 152, 186 and 255, matching the
                    // 'rgba(152, 186, 255, 1)' checked later.
                    colorPickerDialog.PickColor("#98BAFF");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();

                    imagePicker = designerFolderDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>("Icon");
                    imagePicker.PickValue();
                    // The image editor must already show the title of the icon picked in the pin
                    // dialog before another icon is chosen.
                    imagePicker.AssertSelectedImageTitle("youtube-logo_100_100.png", "Fail: Selected image title on the pinned folder dialog is not matching on image picker editor.");
                    homePage.WaitForPortalSpinner();
                    dialog = new ImagePickerDialog(homePage, "Pick Image");
                    dialog.SelectSource(ImageSource.Library);
                    dialog.SearchAndselectIcon("facebook-logo");
                    dialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(),
                        "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");

                    designerFolderDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(designerFolderDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: 'Set Look and Feel' property grid dialog does not get closed after clicking on 'Save' button");

                    // New expected URL for the second icon; the folder node must now show it with
                    // the new color.
                    urlImagePath = "Action/LoadImageControlImage/?id=5A364F9B748AB90C6C50D46AD623087C";
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.AssertIconImage(pinFolderName, urlImagePath),
                        "Fail: given image icon is not applied on the root designer folder.");
                    homePage.LeftPanel.FolderTree.AssertColor(pinFolderName,"rgba(152, 186, 255, 1)");

                    // Pins the folder through its favorite icon after selecting it; this pin has
                    // the folder's own text as its name and must show the same icon and color as
                    // the folder.
                    homePage.LeftPanel.FolderTree.Click(pinFolderName);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected(pinFolderName, 10),
                        pinFolderName + " is not selected in the folder tree after clicking on it.");
                    homePage.LeftPanel.FolderTree.ClickOnFavoriteIcon(pinFolderName);
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.PinnedFolder.HasPinnedFolderPresent(pinFolderName),
                        "Fail: '" + pinFolderName + "' Folder does not gets pinned after clicking on its favorite icon.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.PinnedFolder.AssertIconImage(pinFolderName, urlImagePath),
                        "Fail: given image icon is not applied on the pinned folder.");
                    homePage.LeftPanel.PinnedFolder.AssertColor(pinFolderName,"rgba(152, 186, 255, 1)");
                }
                finally
                {
                    // Deletes the created root folder by the unique text used when creating it.
                    FolderService.Instance.Delete(adminUserContext, folderName);
                }
            });
        }

        /// <summary>
        /// Fills and submits the pin dialog: optionally overrides the name, selects the favorite
        /// type, sets the order only for all-users pins and otherwise requires 'Advanced' to be
        /// absent.
        /// </summary>
        private void HandlePinnedFolderDialog(HomePage homePage, FavoriteType favoriteType, int order = 0, bool isEditingPinFolder = false, string overridenName = "")
        {
            homePage.WaitUntilSpinnerGone();
            // isEditingPinFolder picks the dialog title: true waits for 'Pin Folder Details',
            // false for 'Pin Folder to Menu'.
            PropertyGridDialog pinnedFolderDialog = new PropertyGridDialog(homePage, isEditingPinFolder? "Pin Folder Details":"Pin Folder to Menu", true, true)
                { IsColumnPropertyEditorDialog = true };
            // The empty string default means the name is left as shown; any other value clears the
            // field before typing, so text is replaced rather than appended.
            if (overridenName != string.Empty)
            {
                var nameEditor = pinnedFolderDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameEditor.Clear();
                nameEditor.Text = overridenName;
            }
            // Each enum value maps to the option text of the 'Type' radio list; a value not listed
            // here selects no option.
            RadioListEditor typeRadioListEditor = pinnedFolderDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("Type");
            switch (favoriteType)
            {
                case FavoriteType.ForAllUsers:
                    typeRadioListEditor.SelectOption("For All Users");
                    break;
                case FavoriteType.ForMe:
                    typeRadioListEditor.SelectOption("For Me");
                    break;
                case FavoriteType.ForThisSession:
                    typeRadioListEditor.SelectOption("For This Session Only");
                    break;
                case FavoriteType.Unfavorite:
                    typeRadioListEditor.SelectOption("Unfavorite");
                    break;
            }
            // Only all-users pins expose the 'Advanced' Order field; for example order 2 is typed
            // as "2" after clearing the field.
            if(favoriteType == FavoriteType.ForAllUsers)
            {
                pinnedFolderDialog.PropertyGrid.Expand(new[] {"Advanced"});
                DigitsEditor orderDigitsEditor = pinnedFolderDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Order");
                orderDigitsEditor.Clear();
                orderDigitsEditor.Text = order.ToString();
                homePage.WaitUntilSpinnerGone();
            }else
            {
                // Waits until HasCategory reports no 'Advanced' category, then asserts that
                // result; DoSafeFromStaling wraps the lookup inside each wait attempt.
                bool isNotDisplayed = true;
                pinnedFolderDialog.WaitUntil(() =>
                {
                    pinnedFolderDialog.DoSafeFromStaling(()=>
                    {
                        isNotDisplayed = pinnedFolderDialog.PropertyGrid.HasCategory("Advanced", 1);
                    });
                    return !isNotDisplayed;
                });
                FrameworkUnitTestAssertion.Assert(!isNotDisplayed,
                    "Look and Feel for favorite node should not be displayed when FavoriteType is not ForAllUsers");
            }
            // Submitting must close the property grid, and the spinner wait lets the pin list
            // refresh before the caller checks it.
            pinnedFolderDialog.SubmitValueOnPropertyGrid();
            FrameworkUnitTestAssertion.Assert(pinnedFolderDialog.PropertyGrid.IsPropertyGridClosed(),
                "Fail: After submiting value on 'Pin Folder To Menu' dialog , dialog does not get closed. ");
            homePage.WaitUntilSpinnerGone();
        }

        
        /// <summary>
        /// Adds a catalog item to the 'Default' catalog folder: opens its context menu, chooses the
        /// given sub-action under 'Add Catalog Item', types the name and fills the fields that
        /// action needs.
        /// </summary>
        private void AddCatalogItem(HomePage homePage, RemoteWebDriver driver, string actionName, string itemName)
        {
            homePage.LeftPanel.FolderTree.Expand("Workflow Catalog");
            homePage.LeftPanel.FolderTree.WaitForTreeLoading();
            
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Workflow Catalog", true),
                "Fail: After navigating on Workflow Catalog folder, folder does not get expand");
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Default", true),
                "Fail: After expanding 'Workflow Catalog' folder 'Default' folder does not visible");
            // 'Default' is clicked and the tree reloaded before the selected node is
            // context-clicked; the menu is then found again through the driver instead of using
            // the returned value.
            homePage.LeftPanel.FolderTree.Click("Default");
            homePage.WaitUntilSpinnerGone();
            homePage.LeftPanel.FolderTree.WaitForTreeLoading();
            homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
            ContextMenu actionMenu = new ContextMenu(driver);

            FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Add Catalog Item", 5),
                "Fail: 'Add Catalog Item' action is present in action menu");
            actionMenu.HoverOnAction("Add Catalog Item");
            FrameworkUnitTestAssertion.Assert(actionMenu.HasSubMenuDialogDisplayed(),
                "Fail: Sub Action menu dialog is not displaying after hovering on 'Add Catalog Item' action");
            FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent(actionName),
                "Fail: " + actionName + "' action is present on sub action menu");
            actionMenu.ClickOnSubAction(actionName);

            // The dialog is located by the '.propertyWindow' selector rather than a title, so the
            // same code serves every add action.
            PropertyGridDialog propertyDialog =
                new PropertyGridDialog(".propertyWindow", homePage) { IsColumnPropertyEditorDialog = true };
            propertyDialog.WaitUntilSpinnerGone();
            StringEditor stringEditor = propertyDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            stringEditor.Text = itemName;

            // Branches on the exact action text; an action name not listed here only gets a name
            // before submitting.
            if (actionName == "Add Open Page")
            {
                EntityPickerEditor folderEditor =
                    propertyDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Select Folder");
                folderEditor.ClickOnPickButton();
                PickEntityDialog entityDialog = new PickEntityDialog(homePage, "Select Folder");
                string expectedFolder = "End Form Controls";
                entityDialog.Searchbox.Text = expectedFolder;
                entityDialog.Searchbox.Submit();
                FrameworkUnitTestAssertion.Assert(entityDialog.TreeView.IsNodeVisible(expectedFolder, true),
                    "Fail: '" + expectedFolder + "' is not visible after searching for '" + expectedFolder +
                    "' on pick entity dialog. ");
                entityDialog.TreeView.Click(expectedFolder);
                FrameworkUnitTestAssertion.Assert(entityDialog.TreeView.SelectedNode == expectedFolder,
                    "Fail: Not getting expected entity as selected on pick entity dialog, after clicking on it, expected '" +
                    expectedFolder + "' as selcected but getting '" + entityDialog.TreeView.SelectedNode + "'.");
                entityDialog.ClickOnPickButton();
                homePage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(entityDialog.IsDialogClosed(),
                    "Fail: After clicking on submit button SelectFolderActionHandler does not get closed");
            }
            else if (actionName == "Add Open URL")
            {
                StringEditor urlEditor = propertyDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Url");
                urlEditor.Clear();
                urlEditor.Text = "https://www.google.com/";
            }
            else if (actionName == "Add Report")
            {
                // The report is picked by name, then the Pick entity action opens the 'Create or
                // Pick Report' dialog, which is closed before the dialog is submitted.
                var reportEditor =
                    propertyDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Select Report");
                string reportName = "ReportWithRuleFilter";
                reportEditor.PickEntity(ElementType.Report, reportName);
                reportEditor.ClickOnEntityAction(EntityAction.Pick);
                PickElementRegistrationDialog pickRegistrationDialog =
                    new PickElementRegistrationDialog(homePage, "Create or Pick Report");
                pickRegistrationDialog.Close();
            }
            else if (actionName == "Add Report [Folder]")
            {
                EntityPickerEditor folderEditor =
                    propertyDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Select Folder");
                folderEditor.ClickOnPickButton();
                PickEntityDialog entityDialog = new PickEntityDialog(homePage, "Select Folder");
                string expectedFolder = "Reports Testing";
                entityDialog.Searchbox.Text = expectedFolder;
                entityDialog.Searchbox.Submit();
                FrameworkUnitTestAssertion.Assert(entityDialog.TreeView.IsNodeVisible(expectedFolder, true),
                    "Fail: '" + expectedFolder + "' is not visible after searching for '" + expectedFolder +
                    "' on pick entity dialog. ");
                entityDialog.TreeView.Click(expectedFolder);
                FrameworkUnitTestAssertion.Assert(entityDialog.TreeView.SelectedNode == expectedFolder,
                    "Fail: Not getting expected entity as selected on pick entity dialog, after clicking on it, expected '" +
                    expectedFolder + "' as selected but getting '" + entityDialog.TreeView.SelectedNode + "'.");
                entityDialog.ClickOnPickButton();
                homePage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(entityDialog.IsDialogClosed(),
                    "Fail: After clicking on submit button SelectFolderActionHandler does not get closed");
            }
            else if (actionName == "Add Run Flow")
            {
                EntityPickerEditor entityPickerEditor =
                    propertyDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Select Flow");
                string flowName = "SilverImageButtonFlow";
                entityPickerEditor.PickEntity(ElementType.Flow, flowName);
            }

            // Waits for the dialog spinner so the picked values are in place before submitting;
            // the property grid must then close.
            propertyDialog.WaitUntilSpinnerGone();
            propertyDialog.SubmitValueOnPropertyGrid();

            FrameworkUnitTestAssertion.Assert(propertyDialog.PropertyGrid.IsPropertyGridClosed(),
                "Fail: After submitting value on openPageDialog, openPageDialog does not get closed");
            homePage.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Creates a designer project folder at the root through the portal actions bar, its
        /// 'Create Folder' action and the either/or dialog.
        /// </summary>
        private void AddDesignerFolder(HomePage homePage, string folderName, RemoteWebDriver driver)
        {
            PortalActionsBar actionbar = new PortalActionsBar(homePage);
            // The 'All' secondary action opens a context menu, found through the driver, which
            // must offer 'Create Folder'.
            actionbar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
            
            ContextMenu contextMenu = new ContextMenu(driver);
            FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Create Folder", 5),
                "Fail: 'Create Folder' action is not present on action menu after context click on folder");
            contextMenu.ClickOnAction("Create Folder");

            // Chooses 'Create Designer Project', sets the name, waits for validation messages to
            // clear and then sets AddToRoot before clicking Create.
            EitherOrDialog createFolderDialog = new EitherOrDialog(homePage, "Create Folder");
            CreateFolderDialog folderDialog = createFolderDialog.Create<CreateFolderDialog>("Create Designer Project");
            folderDialog.Name = folderName;
            folderDialog.WaitUntillAllValidationGone();
            folderDialog.AddToRoot = true;
            folderDialog.ClickOnCreateButton();
            homePage.WaitUntilSpinnerGone();
        }

        #endregion

    }
}
