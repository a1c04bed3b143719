/*
 * Drives the portal home page in a browser to check folder moves, renames, language-folder
 * creation and per-folder look and feel in the left-panel folder tree. Each test creates or
 * repositions folders through FolderService, runs its browser steps inside WebTestRunner.RunTest,
 * and asserts on the folder tree, action menus, report viewers and confirmation dialogs. Browser
 * actions are followed by spinner waits so the tree is read only after the page has settled.
 * Finally blocks move folders back to fixed parent ids and delete created folders through
 * ORM<Folder>, so later tests start from the same tree even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using OpenQA.Selenium.Remote;
using TorveNor.ServiceLayer.Services.Folder;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.Data.ORMapper;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// Moves folders through the helper twice, once moving MoveSubFolderTest2 and once moving
        /// FOLDER_NAME under My Apps and back. It then checks that MoveSubFolderTest is still a
        /// child of FOLDER_NAME, and exercises the Manage &gt; Move Folder to Root action twice.
        /// Cancel must leave FOLDER_NAME where it was, while OK must make it a root node of the
        /// tree.
        /// </summary>
        [Test]
        public void MoveFolderTest()
        {
            // Declared outside the lambda and assigned inside it; the finally block deletes the
            // created folder by this id.
            string newFolderId = null;

            WebTestRunner.RunTest(driver =>
            {
                // Both subfolders are created under FOLDER_ID with different behavior types, and
                // the returned ids are what the finally block deletes. The display names given
                // here are the ones the tree assertions look for.
                newFolderId = FolderService.Instance.CreateSubFolder(this.adminUserContext, "SUBFOLDER_0", "MoveSubFolderTest", typeof(DefaultFolderBehavior).FullName, FOLDER_ID);
                string moveSubFolderId2 = FolderService.Instance.CreateSubFolder(this.adminUserContext, "SUBFOLDER_1", "MoveSubFolderTest2", typeof(DesignerProjectFolder).FullName, FOLDER_ID);
                // Opens the List page of FOLDER_ID; the portal spinner wait keeps tree queries
                // from running against a half-loaded page.
                HomePage homePage = new HomePage(driver, FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                try
                {
                    //Moving subfolder and assert that it moved
                    string nameWithBreadcrumb = "Unit Tests>" + FOLDER_NAME;
                    // The breadcrumb argument is the path the helper is given for this move, here
                    // FOLDER_NAME under Unit Tests; the second move passes just "Unit Tests".
                    MoveFolderAndAssertMovedFolder(homePage, driver, "MoveSubFolderTest2", "My Apps", FOLDER_NAME, nameWithBreadcrumb);

                    //Reverting back the Folder
                    nameWithBreadcrumb = "Unit Tests";
                    // Collapsing FOLDER_NAME before it is moved back means the later Expand call
                    // starts from a collapsed node, so the IsExpanded assertion actually tests the
                    // click.
                    homePage.LeftPanel.FolderTree.Collapse(FOLDER_NAME);
                    MoveFolderAndAssertMovedFolder(homePage, driver, FOLDER_NAME, "My Apps", "Unit Tests", nameWithBreadcrumb);

                    // MoveSubFolderTest was created under FOLDER_ID and never moved on its own, so
                    // finding it as a child after the two moves shows that a subfolder travels
                    // with its parent.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible(FOLDER_NAME), $"Fail: '{FOLDER_NAME}' is not visible after clicking on 'it.");
                    //1. Expand Folder
                    homePage.LeftPanel.FolderTree.Expand(FOLDER_NAME);

                    //2. Assert Folder Expanded
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(FOLDER_NAME), $"Fail: '{FOLDER_NAME}' folder is not expand after clicking on it");

                    //3. Asert Folder Children contains subFolder
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasChildrenNodes(FOLDER_NAME, "MoveSubFolderTest"), $"Fail: 'MoveSubFolderTest' folder should be present in '{FOLDER_NAME}' folder does not get moved");

                    //4. Assert that subFolder is Navigate and selected
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("MoveSubFolderTest"), $"Fail: 'MoveSubFolderTest' is not visible after clicking on '{FOLDER_NAME}' folder. ");

                    // Move to Folder to Root for testing the Cancel Button
                    var portalActionBar = homePage.LeftPanel.FolderTree.ContextClick(FOLDER_NAME);

                    //5. Assert Action is Present
                    FrameworkUnitTestAssertion.Assert(portalActionBar.HasActionPresent("Manage"), "Fail: 'Manage' action is not present on action menu after context click on folder");
                    // The sub-action menu only appears on hover, so the assertion after it must
                    // pass before ClickOnSubAction can find Move Folder to Root.
                    portalActionBar.HoverOnAction("Manage");

                    //6. Asserting sub Action display when hovering on action
                    FrameworkUnitTestAssertion.Assert(portalActionBar.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after hovering on 'Manage' action. ");

                    //7. Click Move Folder to Root Action
                    portalActionBar.ClickOnSubAction("Move Folder to Root");
                    // Waiting for the spinner lets the confirmation dialog render before
                    // ConfirmActionHandler is built against it.
                    homePage.WaitUntilSpinnerGone();

                    //8. Asserting that Confirmation dialog is dispalyed.
                    ConfirmActionHandler actionHandler = new ConfirmActionHandler(homePage, "Move Folder to Root");

                    // Cancel path: the dialog must close and FOLDER_NAME must stay visible in its
                    // current place, so nothing was moved.
                    actionHandler.ClickOnCancel();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(actionHandler.IsDialogClosed(), $"Fail: Confirmation Dialog is not closed after clicking on cancel button. ");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible(FOLDER_NAME), $"Fail: {FOLDER_NAME} folder should be inside UI Testing folder");

                    // Move to Folder to Root for testing the OK Button
                    portalActionBar = homePage.LeftPanel.FolderTree.ContextClick(FOLDER_NAME);

                    //5. Assert Action is Present
                    FrameworkUnitTestAssertion.Assert(portalActionBar.HasActionPresent("Manage"), "Fail: 'Manage' action is not present on action menu after context click on folder");
                    // Same menu steps as the cancel run, starting from a fresh ContextClick
                    // because the earlier menu has been dismissed.
                    portalActionBar.HoverOnAction("Manage");

                    //6. Asserting sub Action display when hovering on action
                    FrameworkUnitTestAssertion.Assert(portalActionBar.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after hovering on 'Manage' action. ");

                    //7. Click Move Folder to Root Action
                    portalActionBar.ClickOnSubAction("Move Folder to Root");
                    // A new ConfirmActionHandler is built below for this second dialog rather than
                    // reusing the one whose dialog was already closed.
                    homePage.WaitUntilSpinnerGone();

                    //8. Asserting that Confirmation dialog is dispalyed.
                    actionHandler = new ConfirmActionHandler(homePage, "Move Folder to Root");
                    // OK path: this confirms the move, and the spinner wait lets the tree reload
                    // before it is checked.
                    actionHandler.ClickOnOkButton();
                    homePage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(actionHandler.IsDialogClosed(), $"Fail: Confirm Action Dialog is not closed after clicking on OK button.");
                    // Collapsing first keeps child nodes out of the tree listing, so GetRootNodes
                    // is checked only against top-level entries.
                    homePage.LeftPanel.FolderTree.Collapse(FOLDER_NAME);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.GetRootNodes().Contains(FOLDER_NAME), $"After moving {FOLDER_NAME} as root folder, folder does't get moved to root");
                }
                finally
                {
                    // Runs whatever the browser steps reached: the fixed folder id and FOLDER_ID
                    // are moved back under the folder that FolderLookAndFeelTest opens as "Unit
                    // Tests", undoing both the My Apps move and the move to root. The two created
                    // subfolders are deleted afterwards.
                    FolderService.Instance.MoveToFolder(this.adminUserContext, typeof(Folder).FullName, "be427825-7d4a-11e9-b1aa-e0d55e9239a6", "43a5b706-3f49-11e4-bee1-902b3460db21");
                    FolderService.Instance.MoveToFolder(this.adminUserContext, typeof(Folder).FullName, FOLDER_ID, "43a5b706-3f49-11e4-bee1-902b3460db21");
                    ORM<Folder> ormMapper = new ORM<Folder>();
                    ormMapper.Delete(newFolderId);
                    ormMapper.Delete(moveSubFolderId2);
                }
            });
        }

        /// <summary>
        /// Creates a designer folder with a fixed id under the "Unit Tests" folder, renames it from
        /// the portal, adds a child through the service and reloads to see it in the tree. It then
        /// renames the child, and finally adds a language from the SYSTEM/TRANSLATION folder to
        /// check that the Languages node refreshes.
        /// </summary>
        [Test]
        public void RenameFolderTest()
        {
            // A fixed id is passed to CreateSubFolder and the same string is used later to
            // navigate to the folder and to delete it.
            string parentFolderId = "Folder_To_Test_Rename_Action";
            string parentFolderName = "FolderToTestRenameAction";
            string newSubFolderId = null;

            // Created before RunTest and outside the try, so the finally block inside the lambda
            // still deletes it after any browser failure.
            FolderService.Instance.CreateSubFolder(this.adminUserContext, parentFolderId, parentFolderName, typeof(DesignerProjectFolder).FullName, "43a5b706-3f49-11e4-bee1-902b3460db21");
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    //Renaming subfolder and assert that it renamed
                    HomePage homePage = new HomePage(driver, parentFolderId, "List");
                    homePage.WaitForPortalSpinner();
                    // Fetches the report viewer part by its fixed component id, switches it to
                    // grid view and waits, so the two load assertions run against a finished grid.
                    ReportViewerPart viewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    viewerPart.WaitUntilSpinnerGone();

                    // Asserting the default report in folder
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.IsReportViewerPartLoaded(), $" Report viewer does not loaded report not loaded");
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                    // renameTo must match the last segment of the expected breadcrumb, because the
                    // later tree checks look the folder up by this new name.
                    string renameTo = "RenameTesting123";
                    string nameWithBreadcrumb = "Unit Tests>RenameTesting123";
                    RenameFolderAndAssertFolderName(homePage, driver, "FolderToTestRenameAction", renameTo, nameWithBreadcrumb);

                    // The child is added through the service after the rename, not through the UI,
                    // so the page has to be reopened below before the tree can show it.
                    newSubFolderId = FolderService.Instance.CreateSubFolder(this.adminUserContext, "DEFAULTFOLDER", "TESTINGDEFAULTFOLDER", typeof(DefaultFolderBehavior).FullName, parentFolderId);

                    // Checking the refresh behavior of the folder
                    HomePageOptions options = new HomePageOptions() { FolderId = parentFolderId, PageName = "List" };
                    // HomePageOptions carries the same folder id and page name as the first
                    // constructor call; this reopens the renamed folder with a fresh page model.
                    homePage = new HomePage(driver, options);
                    homePage.WaitForPortalSpinner();
                    viewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    viewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report not loaded with Grid View");
                    // After reopening, the folder must appear under its new name, and expanding it
                    // must list the service-created TESTINGDEFAULTFOLDER.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible(renameTo), $"Fail: '{renameTo}' folder is not visible in folder tree. ");
                    homePage.LeftPanel.FolderTree.Expand(renameTo);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.GetChildrenNodes(renameTo).Contains("TESTINGDEFAULTFOLDER"), $"'TESTINGDEFAULTFOLDER' should be present inside {renameTo} folder");

                    //Renaming inside subfolder and assert that it renamed along with it's parent
                    homePage.LeftPanel.FolderTree.Click("TESTINGDEFAULTFOLDER");
                    // Clicking the child first makes it the current folder, so the expected
                    // breadcrumb has three levels: Unit Tests, the renamed parent and the child's
                    // new name.
                    homePage.WaitUntilSpinnerGone();
                    nameWithBreadcrumb = "Unit Tests>RenameTesting123>TestingRefreshFolder";
                    RenameFolderAndAssertFolderName(homePage, driver, "TESTINGDEFAULTFOLDER", "TestingRefreshFolder", nameWithBreadcrumb);

                    // Verify after adding Language using languages hover action to the "Test Lang" sub folder.
                    homePage = new HomePage(driver, "SYSTEM/TRANSLATION", "Folder View");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // A different fixed component id is used here than on the List page; the same
                    // grid-view and load checks are repeated before any action is taken.
                    viewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    viewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // Asserting the default report in folder
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.IsReportViewerPartLoaded(), $" Report viewer does not loaded report not loaded");
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                    //Adding Language and checking that it is added.
                    PortalActionsBar actionBar = new PortalActionsBar(homePage);
                    // Add Language is reached through the All entry of the secondary action
                    // category, which opens a context menu that must become visible within the
                    // wait of 5 passed here.
                    actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not opening after clicking on 'All' secondary action.");
                    contextMenu.ClickOnAction("Add Language");
                    // The handler binds to the short-text dialog titled New Language; the text set
                    // next becomes the name of the new folder.
                    StringActionHandler stringHandler = new StringActionHandler(homePage, GetTextType.ShortText, "New Language");

                    //Changing the language name.
                    stringHandler.Text = "Test Lang";
                    stringHandler.ClickOnOkButton();
                    // The dialog must close on OK before the spinner wait, so the tree is checked
                    // only after the add has finished.
                    FrameworkUnitTestAssertion.Assert(stringHandler.IsDialogClosed(), "Fail: String short text type action handler dialog does not get closed after clicked on the ok button.");
                    homePage.WaitUntilSpinnerGone();

                    // Test Lang must show up under the Languages node without any page reload,
                    // which is the refresh behaviour being tested.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Test Lang"), "Fail: 'Test Lang' folder is not visible in folder tree. ");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.GetChildrenNodes("Languages").Contains("Test Lang"), $"After adding languages in 'Languages' folder, folder tree does not refresh");
                }
                finally
                {
                    ORM<Folder> ormMapper = new ORM<Folder>();
                    // newSubFolderId stays null when a step fails before the child is created, so
                    // its delete is skipped; parentFolderId is a fixed non-empty string, so the
                    // parent is always deleted.
                    if (!String.IsNullOrEmpty(newSubFolderId))
                        ormMapper.Delete(newSubFolderId);
                    if (!String.IsNullOrEmpty(parentFolderId))
                        ormMapper.Delete(parentFolderId);

                    // The language folder's id is never captured, so it is looked up by parent and
                    // name; a null result means Add Language never completed and there is nothing
                    // to delete.
                    Folder langTestFolder = FolderService.Instance.GetFolderByParentIDAndName(this.adminUserContext, "SYSTEM/TRANSLATION", "Test Lang");
                    if (langTestFolder != null)
                        ormMapper.Delete(langTestFolder);
                }
            });
        }

        /// <summary>
        /// Checks icon and color of a three-level folder chain under Unit Tests, then moves the top
        /// folder of that chain under MY__DESIGNS__FOLDER__ID through the service. After a browser
        /// refresh it checks that icon, color and thumbnail are unchanged under My Apps, and the
        /// finally block moves the folder back.
        /// </summary>
        [Test]
        public void FolderLookAndFeelTest()
        {
            // This test uses a logged-in session user context for its service moves instead of
            // adminUserContext.
            var userContext = Helpers.LoginAndGetSessionUserContext();
            WebTestRunner.RunTest(driver =>
            {
                string defaultDesignerFolderLookAndFeel = "Testing Designer Folder Look And Feel";
                string defaultFolderLookAndFeelSubFolder = "Sub Designer Folder Look And Feel";

                // Opens the List page of the folder the first assertion expects to be selected as
                // Unit Tests, with a ten-second spinner allowance.
                HomePage homepage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                //1. Assert that Folder is navigate after clicking on rootnode
                FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.SelectedNode == "Unit Tests", $"Fail: 'Unit Tests' folder is not selected on portal's folder tree when navigating on it. getting selected folder as '{homepage.LeftPanel.FolderTree.SelectedNode}'");

                //2. Assert Designer Folder is Visible
                homepage.LeftPanel.FolderTree.Expand("Unit Tests");
                // Each level is expanded before its child is checked, because IsNodeVisible only
                // finds nodes that the tree has rendered.
                FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible(defaultDesignerFolderLookAndFeel), $"Fail: '{defaultDesignerFolderLookAndFeel}' folder is not visible on portal's folder tree, when expanding 'Unit Tests' Folder.");

                //3. Assert Designer Folder Icon
                string imagePath = "Action/LoadImageControlImage/?id=F53DA5293A27D2A9F405DB0D8F5AB8A1";
                // Icons are compared against server-relative image paths; the same path for this
                // folder is checked again after the move.
                FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.AssertIconImage(defaultDesignerFolderLookAndFeel, imagePath), $"Fail:On left panel folder tree '{defaultDesignerFolderLookAndFeel}' folder does not displayed with given icon.");

                //4. Assert Designer Folder Color
                homepage.LeftPanel.FolderTree.AssertColor(defaultDesignerFolderLookAndFeel, "rgba(255, 0, 0, 1)");

                //5. Expand designer folder and Assert that SubFolder DefaultFolder is display 
                homepage.LeftPanel.FolderTree.Expand(defaultDesignerFolderLookAndFeel);
                FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible(defaultFolderLookAndFeelSubFolder), $"Fail: '{defaultFolderLookAndFeelSubFolder}' folder is not visible on portal's folder tree, when expanding '{defaultDesignerFolderLookAndFeel}' Folder'.");

                //6. Assert DefaultFolder Icon
                imagePath = "http://icons.iconarchive.com/icons/hopstarter/sleek-xp-basic/128/Folder-icon.png";
                // This icon is an absolute external image URL, and the call passes false as the
                // third argument, unlike the relative-path checks.
                FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.AssertIconImage(defaultFolderLookAndFeelSubFolder, imagePath, false), $"Fail:On left panel folder tree '{defaultFolderLookAndFeelSubFolder}' folder does not displayed with given icon.");

                //7. Assert DefaultFolder Color
                homepage.LeftPanel.FolderTree.AssertColor(defaultFolderLookAndFeelSubFolder, "rgba(112, 48, 160, 1)");

                //8. Expand defafaultFolderLookAndFeelSubFolder Folder and Assert that DefaultFolderLookAndFeelTestingfolder is display in left panel folder tree
                homepage.LeftPanel.FolderTree.Expand(defaultFolderLookAndFeelSubFolder);
                // Third level of the chain; its icon path and color differ from both parents, so
                // each folder's look and feel is checked independently.
                FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible("Folder Look And Feel"), $"Fail: 'Folder Look And Feel' folder is not visible on portal's folder tree, when expanding '{defaultFolderLookAndFeelSubFolder}' Folder'.");

                //9. Assert DefaultFolderLookAndFeelTestingfolder Icon
                imagePath = "Action/LoadImageControlImage/?id=78057581B45C9AF4819A7EDA3996FF6F";
                FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.AssertIconImage("Folder Look And Feel", imagePath), "Fail:On left panel folder tree 'Folder Look And Feel' folder does not displayed with given icon.");

                //10. Assert DefaultFolderLookAndFeelTestingfolder Color
                homepage.LeftPanel.FolderTree.AssertColor("Folder Look And Feel", "rgba(0, 176, 80, 1)");
                // The try begins only after the read-only checks, because nothing needs undoing
                // until the move below has run.
                try
                {
                    // Move the Unit Test Desinger Folder in My Apps and Assert icon, color and Thumbnail.
                    FolderService.Instance.MoveToFolder(userContext, typeof(Folder).FullName, "be427825-7d4a-11e9-b1aa-e0d55e9239a6", "MY__DESIGNS__FOLDER__ID");
                    // The service move is invisible to the open page, so the browser is refreshed
                    // and a new HomePage is built against the reloaded DOM before the tree is
                    // read.
                    homepage.RefreshBrowser();
                    homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    homepage = new HomePage(driver);

                    //11. Assert that Root Folder is Unit Test
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.SelectedNode == "Unit Tests", $"Fail: 'Unit Tests' folder is not selected on portal's folder tree when navigating on it and refreshing " +
                     $"browser. getting selected folder as '{homepage.LeftPanel.FolderTree.SelectedNode}'");

                    //12. Assert Folder is Visible
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible("My Apps"), $"Fail: 'My Apps' folder is not visible on folder tree.");
                    homepage.LeftPanel.FolderTree.Expand("My Apps");
                    // After the move the folder is expected under My Apps, so that node is
                    // expanded before looking for it.
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible(defaultDesignerFolderLookAndFeel), $"Fail: '{defaultDesignerFolderLookAndFeel}' folder is not visible on portal's folder tree, when moving it to different folder ");

                    //13. Assert Folder Icon
                    imagePath = "Action/LoadImageControlImage/?id=F53DA5293A27D2A9F405DB0D8F5AB8A1";
                    // The same icon path and red color as before the move show that look and feel
                    // follows the folder to its new parent.
                    FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.AssertIconImage(defaultDesignerFolderLookAndFeel, imagePath), $"Fail:On left panel folder tree '{defaultDesignerFolderLookAndFeel}' folder does not displayed with given icon, when moving it to different folder ");

                    //14. Assert Folder Color
                    homepage.LeftPanel.FolderTree.AssertColor(defaultDesignerFolderLookAndFeel, "rgba(255, 0, 0, 1)");

                    //15. Assert Folder Thumbnail 
                    imagePath = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.social-med%7C044-buffer_100_100.png&width=48&height=48";
                    // The thumbnail check gets an image path and the same color as the tree node,
                    // with true as its last argument.
                    CheckFolderThumbnail(homepage, defaultDesignerFolderLookAndFeel, imagePath, "rgba(255, 0, 0, 1)", true);
                }
                finally
                {
                    // Move the designer folder back to its original parent folder.
                    FolderService.Instance.MoveToFolder(userContext, typeof(Folder).FullName, "be427825-7d4a-11e9-b1aa-e0d55e9239a6", "43a5b706-3f49-11e4-bee1-902b3460db21");
                }
            });
        }
    }
}
