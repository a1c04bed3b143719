using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// Each test drives a live portal through WebTestRunner and relies on fixture data already in
    /// place: the "Unit Tests", "Flow Testing", "User Test Folder" and "My Documents" folders, and
    /// the pages and flow named by id below.
    /// </summary>
    [TestFixture]
    internal partial class FolderWebTest : BaseUnitTest
    {

        [Test]
        public void FolderAdditionDeletionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // These names are reused across the test, so a later step can find the folder
                // created by an earlier one. "designer-child" is created, deleted and created
                // again under two different parents. Every tree lookup by name therefore assumes
                // only one visible node carries that name at a time.
                string FolderDesignerAtRoot1 = "Designer At Root";
                string NormalFolderAtRoot = "Normal Folder At Root";
                string ChildFolderNDNDR = "non-designer-child";
                string ChildFolderDND = "designer-child";
                // The whole scenario runs as one ordered sequence. Each block depends on the tree,
                // selection and breadcrumb left by the block before it, so blocks cannot be
                // reordered or run alone.
                try
                {
                    /*-------------------------------- Check add folder option after context click on folder ------*/
                    HomePage page = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                    // The portal spinner must be gone before the action bar is used; otherwise the
                    // click can land on a page that is still rendering.
                    page.WaitForPortalSpinner();
                    PortalActionsBar portalActionBar = new PortalActionsBar(page);
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu contextMenu = new ContextMenu(driver);

                    //activecontext on 'Create Folder'
                    FrameworkUnitTestAssertion.Assert(
                        contextMenu.HasActionPresent("Create Folder"),
                        "Fail: 'Create Folder' action is not present on action menu after context click on folder");
                    //click on 'Create Folder' action.
                    contextMenu.ClickOnAction("Create Folder");
                    // These three flags map to the checkboxes in the add-folder dialog. The first
                    // root folder is created with all three set, and later calls pass them by name
                    // to turn off the current-directory default.
                    bool default_current_dir_checkbox = true, target_tree_node_selection_checkbox = true,
                        update_current_dir = true;
                    // After this call the new folder is expected to be selected and shown in the
                    // breadcrumb, which the assertions below depend on.
                    FillAndSubmitAddFolderDialog(page, FolderDesignerAtRoot1, default_current_dir_checkbox, target_tree_node_selection_checkbox, update_current_dir);

                    /* Verify designer root folder name appear at root level into folder tree with bread crumb path */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(FolderDesignerAtRoot1),
                        "Fail: '" + FolderDesignerAtRoot1 + "' is not visible on folder tree");

                    /* Verify designer root folder name is placed at root level into folder tree with bread crumb path */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasRootNode(FolderDesignerAtRoot1),
                        "Fail: '" + FolderDesignerAtRoot1 + "' is not placed at root level");

                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        FolderDesignerAtRoot1,
                        "Fail: Bread Crumb path is not matching after adding " + FolderDesignerAtRoot1 + " folder to root level");

                    // Verify List page is loaded by default after adding designer root folder
                    FrameworkUnitTestAssertion.Assert(
                       page.TopBar.NavigationBar.ActivePage == "LIST",
                       "Fail: Default List page is not loaded after adding '" + FolderDesignerAtRoot1 + "' folder");

                    /* Verify designer folder does not ve any expand/collapse icon when it does not have any child */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsParentNode(FolderDesignerAtRoot1) == false,
                        "Fail: Expand/Collapse icon is displayed for '" + FolderDesignerAtRoot1 + "' designer folder when it does not has any sub folder.");

                    /*-------------------- Add one designer child folder and verify it -----------*/
                    //Context click on "Designer At Root"
                    contextMenu = page.LeftPanel.FolderTree.ContextClick(FolderDesignerAtRoot1);
                    // Click on the 'Create Folder' action
                    contextMenu.ClickOnAction("Create Folder");
                    // default_current_dir_checkbox is false here, so the folder is placed under
                    // the node that was context-clicked, not under the current directory.
                    FillAndSubmitAddFolderDialog(page, ChildFolderDND, default_current_dir_checkbox: false, target_tree_node_selection_checkbox: true, update_current_dir: true);
                    // The tree refreshes asynchronously after submit, so the spinner wait comes
                    // before the visibility check.
                    page.WaitUntilSpinnerGone();

                    // Visibility is checked first, so a missing node is reported plainly rather
                    // than as a wrong parent in the next assertion.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderDND),
                        "Fail: '" + ChildFolderDND + "' is not visible on folder tree");

                    /* Verify designer folder name is placed as child of root folder into folder tree with bread crumb path */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasChildrenNodes(FolderDesignerAtRoot1, ChildFolderDND),
                        "Fail: '" + ChildFolderDND + "' folder is not placed as child of " + FolderDesignerAtRoot1 + " folder");

                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        FolderDesignerAtRoot1 + ">" + ChildFolderDND,
                        "Fail: Bread Crumb path is not matching after adding " + ChildFolderDND + " folder to existing folder " + FolderDesignerAtRoot1);

                    /* Verify sub folder creation will display Expand/Collapse icon for quick navigation */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsParentNode(FolderDesignerAtRoot1, 10) == true,
                        "Fail: Expand/Collapse icon is not displayed for ''" + FolderDesignerAtRoot1 + "' designer folder when it has sub folder.");

                    // Verify List page is loaded by default after adding designer sub folder
                    FrameworkUnitTestAssertion.Assert(
                       page.TopBar.NavigationBar.ActivePage == "LIST",
                       "Fail: Default List page is not loaded after adding '" + ChildFolderDND + "' folder");

                    /*-------------------- Don't select newly created designer child folder after deletion ------*/

                    // click on child folder
                    page.LeftPanel.FolderTree.Click(ChildFolderDND);
                    // Both the tree load and the spinner must settle before checking selection;
                    // selection is applied only after the tree re-renders.
                    page.LeftPanel.FolderTree.WaitForTreeLoading();
                    page.WaitUntilSpinnerGone();

                    // This selection is the precondition for ContextClickOnSelectedNode below,
                    // which acts on whatever node is currently selected.
                    FrameworkUnitTestAssertion.Assert(
                       page.LeftPanel.FolderTree.IsFolderSelected(ChildFolderDND),
                       "Folder should get selected after clicking on it");

                    // context click on child folder and delete folder
                    page.LeftPanel.FolderTree.ContextClickOnSelectedNode();

                    // Deleting the selected child is expected to move the selection to its parent,
                    // which is asserted next.
                    HandleDeleteFolderAction(driver, page);
                    page.WaitUntilSpinnerGone();

                    /* Verify parent folder gets selected after deleting designer child folder */
                    FrameworkUnitTestAssertion.Assert(
                       page.LeftPanel.FolderTree.IsFolderSelected(FolderDesignerAtRoot1),
                       "Folder should get selected after deleting its sub folder.");

                    /* Verify Expand/Collapse icon status after completely deleting designer child folder */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsParentNode(FolderDesignerAtRoot1) == false,
                        "Fail: Expand/Collapse icon is displayed for '" + FolderDesignerAtRoot1 + "' designer folder when it does not has any sub folder.");

                    /*--------------------- Add one designer child folder and verify it after clicking on parent folder-----------*/
                    page.WaitUntilSpinnerGone();
                    //Context click on "Designer At Root"
                    contextMenu = page.LeftPanel.FolderTree.ContextClick(FolderDesignerAtRoot1);
                    // Click on the 'Create Folder' action
                    contextMenu.ClickOnAction("Create Folder");

                    // The same child name is reused after its deletion, which also checks that a
                    // deleted name can be created again under the same parent.
                    FillAndSubmitAddFolderDialog(page, ChildFolderDND, default_current_dir_checkbox: false, target_tree_node_selection_checkbox: true, update_current_dir: true);
                    page.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderDND),
                        "Fail: '" + ChildFolderDND + "' is not visible on folder tree");

                    /* Verify designer folder name is placed as child of root folder into folder tree with bread crumb path */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasChildrenNodes(FolderDesignerAtRoot1, ChildFolderDND),
                        "Fail: '" + ChildFolderDND + "' folder is not placed as child of " + FolderDesignerAtRoot1 + " folder");

                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        FolderDesignerAtRoot1 + ">" + ChildFolderDND,
                        "Fail: Bread Crumb path is not matching after adding " + ChildFolderDND + " folder to existing folder " + FolderDesignerAtRoot1);

                    // Verify List page is loaded by default after adding designer root folder
                    FrameworkUnitTestAssertion.Assert(
                       page.TopBar.NavigationBar.ActivePage == "LIST",
                       "Fail: Default List page is not loaded after adding '" + ChildFolderDND + "' folder");

                    /*---------------- Now on parent designer folder add one non designer child folder--------------- */

                    // click on designer parent folder
                    page.LeftPanel.FolderTree.Click(FolderDesignerAtRoot1);
                    // select page controls
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    // The folder is created from the action bar rather than a context menu, so it
                    // lands in the folder clicked just above. isDesignerFolder is false here.
                    HandleAddFolderAction(driver, page, ChildFolderNDNDR, isDesignerFolder: false, updateCurrentDir: true);

                    // This block creates the non-designer child that the deeper level-2 folders
                    // are later created under.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderNDNDR),
                        "Fail: '" + ChildFolderNDNDR + "' is not visible on folder tree");

                    // HasChildrenNodes is given both children, so this checks that the earlier
                    // designer child is still listed next to the new one.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasChildrenNodes(FolderDesignerAtRoot1, ChildFolderDND, ChildFolderNDNDR),
                        "Fail: '" + ChildFolderNDNDR + "' folder is not placed as child of " + FolderDesignerAtRoot1 + " folder");

                    // A folder added through the action bar is expected to become the active node.
                    // The next steps rely on it being the current folder.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsFolderSelected(ChildFolderNDNDR),
                        "Fail: After adding folder '" + ChildFolderNDNDR + "' it is expected to be active on folder tree");

                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        FolderDesignerAtRoot1 + ">" + ChildFolderNDNDR,
                        "Fail: Bread Crumb path is not matching after adding " + ChildFolderNDNDR + " folder to existing folder " + FolderDesignerAtRoot1);

                    /* ---------------- Now add one non designer child folder on child designer folder and check entry for it -------*/
                    PortalActionsBar childActionBar = new PortalActionsBar(page);
                    // The action bar is opened again on the folder that is now current, the
                    // non-designer child, so the next folder is created one level deeper.
                    childActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    // Click on create folder option
                    ContextMenu childContextMenu = new ContextMenu(driver);
                    // The action is clicked through the menu object created earlier in the test,
                    // not through the one created on the line above.
                    contextMenu.ClickOnAction("Create Folder");

                    // These two names are the only level-2 folders. They are checked later to
                    // confirm that deleting their ancestor removes them too.
                    var nonDesignerChild1 = "Level_2 SubFolder1";
                    var nonDesignerChild2 = "Level_2 SubFolder2";

                    // Both the current-directory and tree-selection checkboxes are off here. The
                    // assertions below still expect the folder under the current folder and
                    // selected.
                    FillAndSubmitAddFolderDialog(page, nonDesignerChild1, default_current_dir_checkbox: false, target_tree_node_selection_checkbox: false, update_current_dir: true);

                    FrameworkUnitTestAssertion.Assert(
                          page.LeftPanel.FolderTree.IsNodeVisible(nonDesignerChild1),
                          "Fail: '" + nonDesignerChild1 + "' is not visible on folder tree");

                    // The parent named here is the non-designer child, not the root, which
                    // confirms nesting at the second level.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasChildrenNodes(ChildFolderNDNDR, nonDesignerChild1),
                        "Fail: '" + nonDesignerChild1 + "' folder is not placed as child of " + ChildFolderNDNDR + " folder");

                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsFolderSelected(nonDesignerChild1),
                        "Fail: After adding folder '" + nonDesignerChild1 + "' it is expected to be active on folder tree");

                    // The second level-2 folder is created through a context click on its parent.
                    // This covers the context-menu path for the same parent, next to the
                    // action-bar path used for the first.
                    page.LeftPanel.FolderTree.ContextClick(ChildFolderNDNDR).ClickOnAction("Create Folder");
                    FillAndSubmitAddFolderDialog(page, nonDesignerChild2, default_current_dir_checkbox: false, target_tree_node_selection_checkbox: false, update_current_dir: true);

                    FrameworkUnitTestAssertion.Assert(
                          page.LeftPanel.FolderTree.IsNodeVisible(nonDesignerChild2),
                          "Fail: '" + nonDesignerChild2 + "' is not visible on folder tree");

                    // Both siblings are listed, so the check also fails if adding the second
                    // folder dropped the first from the tree.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasChildrenNodes(ChildFolderNDNDR, nonDesignerChild2, nonDesignerChild1),
                        "Fail: '" + nonDesignerChild2 + "' folder is not placed as child of " + ChildFolderNDNDR + " folder");

                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsFolderSelected(nonDesignerChild2),
                        "Fail: After adding folder '" + nonDesignerChild2 + "' it is expected to be active on folder tree");

                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        FolderDesignerAtRoot1 + ">" + ChildFolderNDNDR + ">" + nonDesignerChild2,
                        "Fail: Bread Crumb path is not matching after adding " + nonDesignerChild2 + " folder to existing folder " + ChildFolderNDNDR);

                    /*------------- Now delete designer sub folder and verify the results --------*/

                    // Perform designer sub folder delete action
                    page.LeftPanel.FolderTree.ContextClick(ChildFolderDND);
                    // This deletes only the designer child. Its non-designer sibling and that
                    // sibling's children should stay in place, since they are checked again after
                    // the root is deleted.
                    HandleDeleteFolderAction(driver, page);

                    // Verify folder is not visible once deleted
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderDND, false),
                        "Fail: After deleting, '" + ChildFolderDND + "' is not expected to be visible on folder tree");

                    /*--------- Partially delete designer folder by deleting its all subfolder and verfiy it----------*/
                    page.LeftPanel.FolderTree.ContextClick(FolderDesignerAtRoot1);
                    // Deleting the root is expected to remove the whole remaining branch,
                    // including the level-2 folders checked below.
                    HandleDeleteFolderAction(driver, page);

                    // Verify folder is not visible once deleted
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(FolderDesignerAtRoot1, false),
                        "Fail: After deleting, '" + FolderDesignerAtRoot1 + "' is not expected to be visible on folder tree");

                    // Verify that default frlder (My Documents) is active on left hand tree
                    FrameworkUnitTestAssertion.Assert(
                         page.LeftPanel.FolderTree.IsFolderSelected("My Documents"),
                         "Fail: After deleting '" + FolderDesignerAtRoot1 + "' root folder, the default 'My Documents' is expected to be active");

                    /*----------------- After partially deleting designer folder verify all its sub folder is not visible on folder tree.---------*/
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(nonDesignerChild1, false),
                        "Fail: '" + nonDesignerChild1 + "' is still visible on folder tree even when its parent folder is completely deleted"
                        );

                    // Passing false to IsNodeVisible asserts absence. Both level-2 folders are
                    // checked because either one could be left in the tree on its own.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(nonDesignerChild2, false),
                        "Fail: '" + nonDesignerChild2 + "' is still visible on folder tree even when its parent folder is completely deleted"
                        );

                    /*--------------------- Verify normal child folder addition and deletion--------*/

                    // click on test safe folder
                    page.LeftPanel.FolderTree.ContextClick("Unit Tests");
                    // The context click on "Unit Tests" opens the menu this helper acts on. Even
                    // so, the assertions below expect the new folder at root level.
                    HandleAddFolderAction(driver, page, textToProvide: NormalFolderAtRoot, isDesignerFolder: true, updateCurrentDir: true);

                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(NormalFolderAtRoot),
                        "Fail: '" + NormalFolderAtRoot + "' is not visible on folder tree");

                    /* Verify designer root folder name is placed at root level into folder tree with bread crumb path */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasRootNode(NormalFolderAtRoot),
                        "Fail: '" + NormalFolderAtRoot + "' is not placed at root level");

                    // The breadcrumb updates after the tree does, so the spinner wait comes before
                    // comparing the path.
                    page.WaitUntilSpinnerGone();
                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        NormalFolderAtRoot,
                        "Fail: Bread Crumb path is not matching after adding " + NormalFolderAtRoot + " folder to root level");

                    // This selection makes the normal root the current folder for the designer
                    // child created next.
                    FrameworkUnitTestAssertion.Assert(
                       page.LeftPanel.FolderTree.IsFolderSelected(NormalFolderAtRoot),
                       "Fail: After adding folder '" + NormalFolderAtRoot + "' it is expected to be active on folder tree");

                    /*-------------------- Now add one designer sub folder on normal folder and check entry for it -----------*/

                    //Context click on normal designer folder
                    contextMenu = page.LeftPanel.FolderTree.ContextClick(NormalFolderAtRoot);
                    // Click on create folder option
                    contextMenu.ClickOnAction("Create Folder");
                    // The same designer-child name is reused under a new parent; the first
                    // instance was deleted earlier.
                    FillAndSubmitAddFolderDialog(page, ChildFolderDND, default_current_dir_checkbox: false, target_tree_node_selection_checkbox: true, update_current_dir: true);

                    /* Verify designer folder name is placed as child of root folder into folder tree with bread crumb path */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderDND),
                        "Fail: '" + ChildFolderDND + "' is not visible on folder tree");

                    // Only one child is expected at this point, because the non-designer child is
                    // added afterwards.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasChildrenNodes(NormalFolderAtRoot, ChildFolderDND),
                        "Fail: '" + ChildFolderDND + "' folder is not placed as child of " + NormalFolderAtRoot + " folder");

                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        NormalFolderAtRoot + ">" + ChildFolderDND,
                        "Fail: Bread Crumb path is not matching after adding " + ChildFolderDND + " folder to existing folder " + NormalFolderAtRoot);

                    // Verify List page is loaded by default after adding designer root folder
                    FrameworkUnitTestAssertion.Assert(
                       page.TopBar.NavigationBar.ActivePage == "LIST",
                       "Fail: Default List page is not loaded after adding '" + ChildFolderDND + "' folder");

                    /*---------------- Now on normal folder  add one non designer child folder--------------- */

                    // click on normal folder
                    page.LeftPanel.FolderTree.Click(NormalFolderAtRoot);
                    // select page controls
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    // The non-designer child goes into the normal root, which was clicked just
                    // above through the action bar.
                    HandleAddFolderAction(driver, page, ChildFolderNDNDR, isDesignerFolder: false, updateCurrentDir: true);

                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderNDNDR),
                        "Fail: '" + ChildFolderNDNDR + "' is not visible on folder tree");

                    // Both children must be listed under the normal root before the collapse
                    // checks. Those checks look for them after the parent is expanded again.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasChildrenNodes(NormalFolderAtRoot, ChildFolderDND, ChildFolderNDNDR),
                        "Fail: '" + ChildFolderNDNDR + "' folder is not placed as child of " + NormalFolderAtRoot + " folder");

                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        NormalFolderAtRoot + ">" + ChildFolderNDNDR,
                        "Fail: Bread Crumb path is not matching after adding " + ChildFolderNDNDR + " folder to existing folder " + NormalFolderAtRoot);

                    // This is asserted last in the block because the breadcrumb check above has to
                    // see the new child as current.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsFolderSelected(ChildFolderNDNDR),
                        "Fail: After adding folder '" + ChildFolderNDNDR + "' it is expected to be active on folder tree");

                    /*------------Verify Collapse, Only collapsed node should be visible, expand only expanded node*/
                    page.LeftPanel.FolderTree.Click(NormalFolderAtRoot);
                    // The tree must finish loading after the click, or Collapse may act on a node
                    // that is about to re-render.
                    page.LeftPanel.FolderTree.WaitForTreeLoading();
                    // Collapsing hides the children, so the later visibility checks show whether
                    // adding a folder expands the parent again.
                    page.LeftPanel.FolderTree.Collapse(NormalFolderAtRoot);
                    // IsExpanded takes the expected state as its second argument; false means the
                    // node must end up collapsed.
                    FrameworkUnitTestAssertion.Assert(!page.LeftPanel.FolderTree.IsExpanded(NormalFolderAtRoot, false),
                        "Fail: '" + NormalFolderAtRoot + "' folder does not collapsed after collapsing it.");
                    // A child of a collapsed node is expected to be hidden, so it is checked with
                    // false.
                    FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderDND, false),
                        "Fail: '" + ChildFolderDND + "' sub folder is displayed after collapsing it's parent folder.");
                    //add sub folder
                    page.LeftPanel.FolderTree.CreateFolder("NewSubFolder");
                    // CreateFolder works on the current folder, the collapsed normal root. Adding
                    // a subfolder is expected to expand that parent automatically.
                    FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsExpanded(NormalFolderAtRoot, true),
                        "Fail: '" + NormalFolderAtRoot + "' folder does not get expanded after adding subfolder under it.");
                    // The name "NewSubFolder" is not one of the tracked variables. Cleanup relies
                    // on deleting the normal root to remove it.
                    FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsNodeVisible("NewSubFolder"),
                        "Fail: 'NewSubFolder' sub folder is not displayed after adding it under the '" + NormalFolderAtRoot + "'.");
                    //assert sub folders added in test
                    FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderDND),
                        "Fail: '" + ChildFolderDND + "' sub folder is not displayed after collapsing it's parent folder and adding sub folder under it.");
                    // Both earlier children must reappear when the parent is expanded again. This
                    // checks that expanding shows every child, not only the one just added.
                    FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderNDNDR),
                        "Fail: '" + ChildFolderNDNDR + "' sub folder is not displayed after collapsing it's parent folder and adding sub folder under it.");

                    /*------------- Now delete normal folder(Child folder) and verify the results --------*/
                    // Perform normal folder delete action
                    page.LeftPanel.FolderTree.Click(ChildFolderNDNDR);
                    // The tree must settle after the click so the action bar opens for the
                    // selected child, not the previous folder.
                    page.LeftPanel.FolderTree.WaitForTreeLoading();

                    // The delete goes through the action bar here, while other deletes in this
                    // test use the context menu, so both paths are covered.
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    HandleDeleteFolderAction(driver, page);

                    // Verify folder is not visible once deleted
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderNDNDR, false),
                        "Fail: After deleting, '" + ChildFolderNDNDR + "' is not expected to be visible on folder tree");

                    /*------------- Now delete designer folder(Child folder) and verify the results --------*/
                    // Perform designer folder delete action
                    page.LeftPanel.FolderTree.ContextClick(ChildFolderDND);
                    // This deletion follows a context click on the node, with no separate
                    // selection click.
                    HandleDeleteFolderAction(driver, page);

                    // Verify folder is not visible once deleted
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(ChildFolderDND, false),
                        "Fail: After deleting, '" + ChildFolderDND + "' is not expected to be visible on folder tree");

                    /*----------------- After partially deleting normal designer folder verify all designer its sub folder is not visible on folder tree.---------*/
                    page.LeftPanel.FolderTree.ContextClick(NormalFolderAtRoot);
                    // Deleting the normal root also takes "NewSubFolder" with it, since that
                    // folder is not deleted on its own.
                    HandleDeleteFolderAction(driver, page);

                    // Verify folder is not visible once deleted
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(NormalFolderAtRoot, false),
                        "Fail: After deleting, '" + NormalFolderAtRoot + "' is not expected to be visible on folder tree");

                    // Verify that default frlder (My Documents) is active on left hand tree
                    FrameworkUnitTestAssertion.Assert(
                         page.LeftPanel.FolderTree.IsFolderSelected("My Documents"),
                         "Fail: After deleting '" + NormalFolderAtRoot + "' root folder, the default 'My Documents' is expected to be active");

                }
                finally
                {

                    // Cleanup runs in a fresh server-side session rather than through the browser.
                    // A failed assertion can leave the portal in any state, so a UI cleanup there
                    // might not be able to reach the folders.
                    SessionUserContext sessionUserContext = Helpers.LoginAndGetSessionUserContext();

                    // clean-up folderd created by test
                    Folder designerFolderAllAtRoot = FolderService.Instance.GetRootFolderByName(sessionUserContext, FolderDesignerAtRoot1);
                    Folder normalFolderAtRoot = FolderService.Instance.GetRootFolderByName(sessionUserContext, NormalFolderAtRoot);

                    // GetRootFolderByName can return null when the test failed before the folder
                    // was created or had already deleted it. The null check keeps cleanup from
                    // throwing and hiding the original failure.
                    if (designerFolderAllAtRoot != null)
                    {
                        // Deleting the root folder is the only cleanup step for the designer
                        // branch. Every child created under it in the test is expected to go with
                        // it, so no child is deleted by name here.
                        FolderService.Instance.DeleteFolder(sessionUserContext, designerFolderAllAtRoot.GetEntityId());
                    }

                    // The normal root folder is checked separately because either root may exist
                    // without the other, depending on where the try block stopped.
                    if (normalFolderAtRoot != null)
                    {
                        FolderService.Instance.DeleteFolder(sessionUserContext, normalFolderAtRoot.GetEntityId());
                    }

                }
            });
        }



        /// <summary>
        /// This test relies on "User Test Folder" having a default page configured. Clicking the
        /// folder should open that page instead of the list.
        /// </summary>
        [Test]
        public void FolderDefaultPage()
        {
            WebTestRunner.RunTest(driver =>
            {
                //open default page under folders
                HomePage page = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                // Both waits come before the click, because the named node may not exist in the
                // tree until loading ends.
                page.WaitForPortalSpinner();
                page.LeftPanel.FolderTree.WaitForTreeLoading();
                // Clicking a folder navigates to its default page, not to the List page the portal
                // opened on.
                page.LeftPanel.FolderTree.Click("User Test Folder");
                // The URL is read only after the spinner clears, because navigation updates the
                // pageName parameter.
                page.WaitForPortalSpinner();
                // Only the pageName query parameter is compared, so other URL parameters do not
                // affect the check.
                string url = WebTestsHelper.GetUrlParameterValue(page.GetCurrentURL(), "pageName");
                FrameworkUnitTestAssertion.Assert(url == "AccountPage", "Fail: Default page doesn't open");
                // The URL alone does not prove the page rendered, so the viewer component on it is
                // checked as well.
                ReportViewerPart accountViewer = page.GetComponentByID<ReportViewerPart>("e1d4f618-605a-40c8-a860-145c238cb5b4");
                FrameworkUnitTestAssertion.Assert(accountViewer.IsVisible, " Fail: Account Page is not loaded after click on User Test Folder");
            },
                callerMemberName: null,
                isWebApiTest: false);
        }

        /// <summary>
        /// DWA-1588: Test a folder hidden in user portal is not visible
        /// </summary>
        [Test]
        public void HideFolderInUserPortalTest()
        {
            // Set up USer Test Folder to be visible.
            SessionUserContext ctx = Helpers.LoginAndGetSessionUserContext();
            // The folder is looked up by root name; the lookup result is dereferenced below
            // without a null check, so the folder must exist at the root.
            string userTestFolder = "User Test Folder";
            Folder folder = FolderService.Instance.GetRootFolderByName(ctx, userTestFolder);
            // The folder is made visible before the test because a previous run may have left it
            // hidden. The hide action needs something to hide.
            if (folder.ShowInUserPortal == false)
            {
                folder.ShowInUserPortal = true;
                // Store persists the flag on the server before the browser session starts, so the
                // portal loads the folder as visible.
                folder.Store();
            }
            // Everything from here runs in the browser. The server-side folder object above is
            // reused in finally to restore the visibility flag.
            WebTestRunner.RunTest(driver =>
            {
                //open default page under folders
                HomePage page = new HomePage(driver, "70381b25-c2cd-11e7-9c12-902b34b80ee3", "AccountPage");
                // The report and tree assertions below need the page fully rendered first.
                page.WaitForPortalSpinner();
                // The try block lets the finally restore visibility even when an assertion fails
                // midway.
                try
                {
                    // confirm the report is loaded
                    ReportViewerPart accountViewer = page.GetComponentByID<ReportViewerPart>("e1d4f618-605a-40c8-a860-145c238cb5b4");
                    // Grid mode is forced so the loaded check below does not depend on the
                    // report's saved default view.
                    accountViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(accountViewer.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                    FrameworkUnitTestAssertion.Assert(accountViewer.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                    // The folder must be visible before hiding it; otherwise the final "not
                    // visible" check proves nothing.
                    FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsNodeVisible(userTestFolder), userTestFolder + " does not found in the folder tree.");

                    //context click the 'User Test Folder'
                    ContextMenu contextMenu = page.LeftPanel.FolderTree.ContextClick(userTestFolder);

                    // Hover over the '[Manage]' action.
                    FrameworkUnitTestAssertion.Assert(
                        contextMenu.HasActionPresent("Manage"),
                        "Fail: 'Manage' action is not present on action menu after context click on folder");
                    // The Hide action is only in the Manage submenu, which opens on hover, not
                    // click.
                    contextMenu.HoverOnAction("Manage");
                    FrameworkUnitTestAssertion.Assert(
                        contextMenu.HasSubMenuDialogDisplayed(),
                        "Fail: Sub Action Menu is not displayed after hovering on 'Manage' action. ");
                    // The sub-action label is matched exactly as the portal shows it, including
                    // its spelling.
                    FrameworkUnitTestAssertion.Assert(
                        contextMenu.HasSubActionPresent("[User Portal Visibilty] Hide"),
                        "Fail: '[User Portal Visibilty] Hide' sub action is not present on sub action menu after hover on 'Manage' action");

                    // Click on the Hide sub action
                    contextMenu.ClickOnSubAction("[User Portal Visibilty] Hide");

                    // Wait until the dialog loads.
                    page.WaitUntilSpinnerGone();

                    // Switch to the User Portal.
                    page = WebTestsHelper.SwitchToUserPortal(page, driver);
                    // Verify that the user test folder is not visible.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(userTestFolder, false),
                        "After hiding user portal visibility for '" + userTestFolder + "', folder should not be displayed in user portal");
                }
                finally
                {
                    // Visibility is set back to true even after a failure, so later tests and runs
                    // find the folder shown. This also overwrites the hide done through the UI.
                    folder.ShowInUserPortal = true;
                    folder.Store();
                }
            },
                callerMemberName: null,
                isWebApiTest: false);

        }

        /// <summary>
        /// DWA-1426 : Testing flow adding folders to tree, and verifying it does not break the page view.
        /// </summary>
        [Test]
        public void AddSubFolderByFlow()
        {
            // The flow is expected to create a folder with this fixed id, so the id is used both
            // to open the page and to clean up.
            string childFolderId = "CHILD_FOLDER";
            string childFolderName = "Child Folder";
            //Assert that entity with id CHILD_FOLDER doesn't exist before test.
            ORM<Folder> orm = new ORM<Folder>();
            // An existing folder with this id would make the test pass without the flow doing
            // anything, so the test fails at once.
            if (orm.Exists(childFolderId, false))
                FrameworkUnitTestAssertion.AssertAlways("Fail: Entity with id 'CHILD_FOLDER' already exist");
            //add subfolder to flow-testing folder, to 'Child Folder'
            FlowEngine.Start("63fcda36-80e4-11e8-9e84-902b34b80ee3");

            // The flow is started before the browser opens, so the portal loads a tree that
            // already holds the folder the flow added.
            WebTestRunner.RunTest(driver =>
            {
                // Cleanup sits in finally so the fixed id is free for the next run, which would
                // otherwise fail the existence check.
                try
                {
                    /****************************** Verify Designer Child folder on Home Page ******************************/
                    HomePage page = new HomePage(driver, childFolderId, "List");
                    // Only a short spinner wait is used here. The report checks below carry their
                    // own waits.
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                    // Get the report viewer component
                    ReportViewerPart report = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Force to select grid view if default view is not grid
                    report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Grid mode was forced above, so both the viewer and the grid view must report
                    // as loaded.
                    FrameworkUnitTestAssertion.Assert(report.ReportViewer.IsReportViewerPartLoaded(), "Report viewer on list page does not loaded.");
                    // AssertFolderId below reads from the grid, which needs the grid view to be
                    // loaded.
                    FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                    // The grid must show rows from the flow-created folder. The second argument is
                    // passed through to AssertFolderId.
                    report.ReportViewer.GridView.AssertFolderId(childFolderId, 10);

                    // The tree shows the folder by its display name, not its id, so the name is
                    // used for the tree checks.
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.IsNodeVisible(childFolderName),
                        "Fail: '" + childFolderName + "' is not visible on folder tree");

                    /* Verify designer folder name is placed as child of root folder into folder tree with bread crumb path */
                    FrameworkUnitTestAssertion.Assert(
                        page.LeftPanel.FolderTree.HasChildrenNodes("Flow Testing", childFolderName),
                        "Fail: '" + childFolderName + "' folder is not placed as child of 'Flow Testing' folder");

                    /* Verify that Bread Crumb path is displayed correctly */
                    page.TopBar.NavigationBar.AssertBreadCrumbPath(
                        "Unit Tests" + ">" + "Flow Testing" + ">" + childFolderName,
                        "Fail: Bread Crumb path is not matching after adding " + childFolderName + " folder to existing folder 'Flow Testing'");

                    // Verify List page is loaded by default after adding designer root folder
                    FrameworkUnitTestAssertion.Assert(
                       page.TopBar.NavigationBar.ActivePage.Equals("List",StringComparison.OrdinalIgnoreCase),
                       "Fail: Default List page is not loaded after adding '" + childFolderName + "' folder");
                }
                finally
                {
                    //delete subfolder created during flow start.
                    orm.Delete(childFolderId, recursive: true);
                }
            },
                callerMemberName: null,
                isWebApiTest: false);
        }

    }
}
