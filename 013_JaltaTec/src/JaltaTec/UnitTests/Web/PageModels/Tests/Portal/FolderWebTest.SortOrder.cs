/*
 * Runs two browser tests of the portal folder tree through WebTestRunner, each driving a HomePage
 * page model over the Selenium driver it is given. The sort-order test changes folder order values
 * on the server with SetFolderOrder, reloads the page and checks the order of child folders in the
 * tree. It then sets an order through the 'Manage' > 'Set Order' context action and its integer
 * dialog. The delete test builds a folder hierarchy and a flow through FolderService and
 * ConfigurationStorageService, deletes folders from the context menu via HandleDeleteFolderDialog
 * and checks in a grid report where their contents went. Each test resets folder order or deletes
 * its created folders in a finally block, so this cleanup runs even when an assertion fails.
 */
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// Tests for basic folder actions
    /// </summary>
    internal partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// Tests the sort order of folders
        /// </summary>
        [Test]
        public void FolderSortOrderTest()
        {
            // The whole scenario runs inside the delegate, so every page object below is bound to
            // the same driver instance.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the portal on a fixed object id with the "Folder View" layout, which holds
                // the folder tree used by this test.
                var homePage = new HomePage(driver: driver,
                                            editingObjectId: "93a0b2d6-6887-11e7-9c06-902b34b80ee3",
                                            portalLayoutName: "Folder View");
                // Waits up to five seconds for the portal spinner before the tree is queried.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Server-side ids of the two folders whose order values are changed; they are
                // passed to SetFolderOrder, not looked up by name.
                string filterFolderStreamId = "ba8a3d48-6887-11e7-9c06-902b34b80ee3";
                string flowFolderStreamId = "c1d64cf7-6887-11e7-9c06-902b34b80ee3";
                string parentFolderName = "Parent Root Folder";
                try
                {
                    // Expands the parent node while searching, retrying up to five times, and does
                    // not require the node to be selected.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Parent Root Folder", expand: true, maxTries: 5, verifySelected: false),
                                                     "Fail: Folder with name 'Parent Root Folder' does not visible on the portal folder tree.");
                    homePage.LeftPanel.FolderTree.Expand("Parent Root Folder");

                    var childFolders = new string[] { "First Sub Folder", "Second Sub Folder" };
                    // Baseline check: before any change the children appear as First, then Second.
                    homePage.LeftPanel.FolderTree.AsserChildFoldersOrder(parentFolderName, childFolders);

                    //Change order of folders
                    SetFolderOrder(filterFolderStreamId, 2);
                    // After this the folder set to 1 sorts ahead of the one set to 2, which
                    // reverses the baseline order.
                    SetFolderOrder(flowFolderStreamId, 1);

                    //Verify folders are ordered as we just switch the folder positioning on folder tree.
                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver); //Creating a new copy of the homePage as current instance object's state is corrupted.
                    homePage.WaitUntilSpinnerGone();

                    // A descending string sort of the two names gives "Second Sub Folder", "First
                    // Sub Folder", because 'S' sorts after 'F'; this is just the reverse of the
                    // baseline array.
                    var expectedOrder = childFolders.OrderByDescending((x) => x).ToArray();
                    homePage.LeftPanel.FolderTree.AsserChildFoldersOrder(parentFolderName, expectedOrder);

                    //Reset folder order to original order
                    SetFolderOrder(filterFolderStreamId, 1);
                    // Both folders now have order 1, and the check below expects the baseline
                    // order to come back.
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver); //Creating a new copy of the homePage as current instance object's state is corrupted.
                    homePage.WaitUntilSpinnerGone();

                    // Confirms the reset before the dialog path is tested, so the dialog step
                    // starts from the baseline order.
                    homePage.LeftPanel.FolderTree.AsserChildFoldersOrder(parentFolderName, childFolders);

                    //Set Folder order with the Legacy "Set Order" action, verification
                    var folderActionMenu = homePage.LeftPanel.FolderTree.ContextClick("First Sub Folder");
                    FrameworkUnitTestAssertion.Assert(folderActionMenu.HasActionPresent("Manage", maxTries: 5), "Fail: 'Manage' action is not present on action menu after context click on folder");
                    folderActionMenu.HoverOnAction("Manage");
                    FrameworkUnitTestAssertion.Assert(folderActionMenu.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after hovering on 'Manage' action. ");

                    folderActionMenu.ClickOnSubAction("Set Order");
                    // Wraps the integer input dialog opened by the "Set Order" sub-action.
                    var setOrderActionHandler = new GetIntActionHandler(homePage, actionName: "Set Order");
                    // The dialog must show 1 for "First Sub Folder", the order value it was given
                    // by the reset step.
                    FrameworkUnitTestAssertion.Assert(setOrderActionHandler.Value == 1, $"Fail: Not getting correct value under folder order field, Expected '1' but getting: {setOrderActionHandler.Value}");
                    // Lowering the value to 0 keeps it below the other folder's order of 1.
                    setOrderActionHandler.Value = 0;
                    setOrderActionHandler.ClickOnOkButton();

                    // The dialog has to close before the tree is checked, otherwise the check
                    // could read the tree before the new order is applied.
                    FrameworkUnitTestAssertion.Assert(setOrderActionHandler.IsDialogClosed(), "Fail: 'Set Order' int action handler dialog does not get closed after click on the OK button.");
                    setOrderActionHandler.WaitUntilSpinnerGone();

                    // Setting the first folder's order to 0 through the dialog, while the second
                    // folder still has order 1, should keep the first folder first. The
                    // expected order is the original one.
                    homePage.LeftPanel.FolderTree.AsserChildFoldersOrder(parentFolderName, childFolders);
                }
                finally
                {
                    // Resets both folders to order 0 whether or not an assertion failed.
                    SetFolderOrder(filterFolderStreamId, 0);
                    SetFolderOrder(flowFolderStreamId, 0);
                }
            });
        }

        /// <summary>
        /// Tests the delete folder Action
        /// </summary>
        [Test]
        public void DeleteFolderWithKeepContents()
        {
            // Names of the hierarchy built below: RootParent holds ParentOfContent, which holds
            // Content1, Content2 and the flow; NewParent starts empty and later receives moved
            // contents.
            string rootFolder = "RootParent";
            string folderWithContent = "ParentOfContent";
            string contentFolder1 = "Content1";
            string contentFolder2 = "Content2";
            string folderToKeepContent = "NewParent";
            string contentFlow = "contentFow";

            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Both root folders are created before the sub folders, since each sub folder
                    // is created under a parent given by name.
                    FolderService.Instance.CreateRootFolder(adminUserContext, rootFolder, rootFolder, typeof(DesignerProjectFolder).FullName);
                    FolderService.Instance.CreateRootFolder(adminUserContext, folderToKeepContent, folderToKeepContent, typeof(DesignerProjectFolder).FullName);
                    FolderService.Instance.CreateSubFolder(adminUserContext, folderWithContent, folderWithContent, typeof(DesignerProjectFolder).FullName, parentFolderName: rootFolder);
                    FolderService.Instance.CreateSubFolder(adminUserContext, contentFolder1, contentFolder1, typeof(DesignerProjectFolder).FullName, parentFolderName: folderWithContent);
                    FolderService.Instance.CreateSubFolder(adminUserContext, contentFolder2, contentFolder2, typeof(DesignerProjectFolder).FullName, parentFolderName: folderWithContent);
                    // Adds a flow inside ParentOfContent so the moved contents include a
                    // non-folder item as well as sub folders.
                    ConfigurationStorageService.Instance.CreateFlowWithId(adminUserContext, contentFlow, folderWithContent, contentFlow);

                    // Opens the portal on RootParent with the "List" layout.
                    HomePage homePage = new HomePage(driver, rootFolder, "List");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode(rootFolder),
                                      $"Fail: '{rootFolder}' folder is not placed at root level");

                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode(folderToKeepContent),
                                      $"Fail: '{folderToKeepContent}' folder is not placed at root level");

                    homePage.WaitUntilSpinnerGone();

                    // The report grid is found by a fixed component id and switched to grid view
                    // so its "Name" column can be read.
                    ReportViewerPart grid = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    grid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    grid.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { folderWithContent },
                                                                $"Fail: '{folderWithContent}' folder does not have expected content");

                    homePage.LeftPanel.FolderTree.Click(folderWithContent);

                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasChildrenNodes(folderWithContent, contentFolder1, contentFolder2),
                                     $"Fail: '{folderWithContent}' does not have expected sub folders");

                    // NewParent must start with no children, so any children it has later came
                    // from the delete.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.GetChildrenNodes(folderToKeepContent).Count == 0,
                                 $"Fail: '{folderToKeepContent}' does not have expected sub folders");

                    homePage.WaitUntilSpinnerGone();

                    // The grid is looked up again after the folder click, and again after each
                    // later click, instead of reusing the earlier object.
                    grid = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    grid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    grid.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { contentFolder1, contentFolder2, contentFlow },
                                                                $"Fail: '{folderWithContent}' folder does not have expected content");

                    // The context-menu chain returns the menu at each step, so hover and
                    // sub-action run in order on one menu.
                    homePage.LeftPanel.FolderTree.ContextClick(folderWithContent)
                                                  .HoverOnAction("Manage")
                                                  .ClickOnSubAction("Delete Folder");

                    // Empty target folder: the later assertion expects the contents to move to the
                    // deleted folder's parent, RootParent.
                    HandleDeleteFolderDialog(homePage, DeleteOptions.SubFolderContentsMovedToAnotherFolder, "");

                    // Selecting RootParent loads its contents into the grid for the check below.
                    homePage.LeftPanel.FolderTree.Click(rootFolder);
                    homePage.WaitUntilSpinnerGone();

                    grid = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    grid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The three items that were inside ParentOfContent are now listed directly
                    // under RootParent.
                    grid.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { contentFolder1, contentFolder2, contentFlow },
                                                                $"Fail: After deleting '{folderWithContent}' folder, its content does not moved to parent folder i.e.'{rootFolder}' folder does not have expected content");

                    homePage.LeftPanel.FolderTree.ContextClick(rootFolder)
                                                  .HoverOnAction("Manage")
                                                  .ClickOnSubAction("Delete Folder");

                    // This time NewParent is named as target, so RootParent's contents, the same
                    // three items, should end up there.
                    HandleDeleteFolderDialog(homePage, DeleteOptions.SubFolderContentsMovedToAnotherFolder, folderToKeepContent);

                    homePage.LeftPanel.FolderTree.Click(folderToKeepContent);
                    homePage.WaitUntilSpinnerGone();

                    grid = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    grid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The same three names are expected again, now under NewParent, after two
                    // moves.
                    grid.ReportViewer.GridView.AssertColumnValues("Name", 0, new[] { contentFolder1, contentFolder2, contentFlow },
                                                                $"Fail: After deleting '{rootFolder}' folder, its content does not moved to '{folderToKeepContent}' folder");
                }
                finally
                {
                    // Deletes both root folders created at the start, so this cleanup also runs
                    // when an assertion fails.
                    FolderService.Instance.DeleteFolder(adminUserContext, rootFolder);
                    FolderService.Instance.DeleteFolder(adminUserContext, folderToKeepContent);
                }
            });
        }
    }
}
