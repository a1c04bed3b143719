/*
 * Browser tests drive a web portal's folder tree, folder lists and report sliders through
 * page-model objects, with private helpers for moving and renaming folders and for setting a
 * default page. Each test runs its steps in a lambda given to WebTestRunner.RunTest, which
 * supplies the RemoteWebDriver from which every page object is built. After each navigation or
 * dialog submit, the code waits for a spinner or tree load before it asserts, so that assertions
 * read the refreshed page. Tests that create data give it unique names or keep its ids, and delete
 * it in a finally block through the ORM layer.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using TorveNor.Data.ORMapper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Flow;
using TorveNor.Design;
using TorveNor.Design.Form;
using System.Collections.Generic;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    partial class FolderWebTest : BaseUnitTest
    {
        #region FOLDERS ACTIONS
        /// <summary>
        /// Checks two ways of creating an entity inside the child folder "ApprovalChain" while its
        /// parent "Form Controls" is the open folder: a flow from the row's action and a form from
        /// the details slider's action. After each, the parent must stay selected, and the new
        /// entity must be listed only in the child folder.
        /// </summary>
        [Test]
        public void CreateEntityInSelectedChildFolderTest()
        {
            // Unique names let repeated runs avoid collisions, and let the finally block delete
            // exactly these two entities by entity_name.
            String flowName = WebTestsHelper.GetUniqueText("Flow");
            String formName = WebTestsHelper.GetUniqueText("Form");

            WebTestRunner.RunTest(driver =>
            {
                // Because the cleanup is in finally, the flow and form rows are removed even when
                // an assertion throws midway.
                try
                {
                    // Opens the portal on a fixed folder id in "List" view, then waits for the
                    // spinner so the grid is loaded before rows are looked up.
                    HomePage homePage = new HomePage(driver, "b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46", "List");
                    homePage.WaitForPortalSpinner();
                    // Precondition for every later step: the child folder must be a row of the
                    // opened folder.
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("ApprovalChain", 10), "Fail: 'ApprovalChain' designer folder is not present on the 'Form Controls' designer folder.");

                    // Runs the action on the row without selecting the folder, so the current
                    // folder stays the parent; the later parent-selection assertions depend on
                    // this.
                    homePage.ListPageGridView.ExecuteActionForRow("ApprovalChain", "Create Flow");
                    // Creation passes through three dialogs in order: an either/or choice where
                    // "Create New" is picked, a template picker, and a name dialog titled "Create
                    // Default". Each dialog is found only after the previous one is submitted.
                    var createEntityDialog = (new EitherOrDialog(homePage, "Create Flow")).Create<CreateEntityDialog>("Create New");
                    createEntityDialog.SelectTemplate("Flow");
                    var createNameDialog = new CreateEntityNameDialog(homePage, "Create Default") { Name = flowName };
                    createNameDialog.Create();
                    homePage.WaitForPortalSpinner();

                    // Creating the flow opens its designer; closing it and waiting for it to close
                    // returns control to the portal before the tree is checked.
                    FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, flowName, 0);
                    flowDesigner.Header.Close();
                    flowDesigner.WaitUntilDesignerClosed();
                    
                    // The negative row check passes 2 where the positive checks pass 10.
                    homePage.LeftPanel.FolderTree.AssertSelectedNode("Form Controls", "Fail: Expected folder is not selected, after crating a flow using 'Create Flow' action of its child folder.");
                    FrameworkUnitTestAssertion.Assert(!homePage.ListPageGridView.IsRowPresent(flowName,2), "Fail: Flow is created under the parent folder when using 'Create Flow' action of its child folder.");
                    
                    // Waits for the tree to finish loading after the click before asserting
                    // selection, then confirms the flow is listed in the child folder.
                    homePage.LeftPanel.FolderTree.Click("ApprovalChain");
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    homePage.LeftPanel.FolderTree.AssertSelectedNode("ApprovalChain", "Fail: Expected folder is not selected, after navigating on it.");
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(flowName, 10), "Fail: Flow is created under the selected child folder when using 'Create Flow' action of it.");
                    
                    // Goes back to the parent so the second entry point starts from the same state
                    // as the first.
                    homePage.LeftPanel.FolderTree.Click("Form Controls");
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    homePage.LeftPanel.FolderTree.AssertSelectedNode("Form Controls", "Fail: Expected folder is not selected, after navigating on it.");

                    // Selecting the row, rather than running a row action, opens the report
                    // slider; checking its title confirms the action about to be clicked belongs
                    // to "ApprovalChain".
                    homePage.ListPageGridView.SelectEntity("ApprovalChain");
                    var reportSlider = new ReportSlider(homePage);
                    reportSlider.AssertSliderDisplayed(true, "After clicking on the designer folder entity Big Details Layer,");
                    reportSlider.EntityDetails.AssertEntityTitle("ApprovalChain");
                    reportSlider.EntityDetails.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Form");

                    // Same dialog chain as for the flow, but with the "Form" template and a name
                    // dialog titled "Create Normal Form"; the dialog variables are reused.
                    createEntityDialog = (new EitherOrDialog(homePage, "Create Form")).Create<CreateEntityDialog>("Create New");
                    createEntityDialog.SelectTemplate("Form");
                    createNameDialog = new CreateEntityNameDialog(homePage, "Create Normal Form") { Name = formName };
                    createNameDialog.Create();
                    homePage.WaitForPortalSpinner();

                    // The header check proves the dialog chain reached the designer of the new
                    // form before it is closed.
                    FormDesigner formDesigner = new FormDesigner(driver,0);
                    formDesigner.Header.AssertEntityName(formName, "Correct form name is not displayed on designer header");
                    formDesigner.Header.Close();
                    formDesigner.WaitUntilDesignerClosed();

                    // Same pair of checks as for the flow: the parent is still selected and the
                    // form is absent from its list.
                    homePage.LeftPanel.FolderTree.AssertSelectedNode("Form Controls", "Fail: Expected folder is not selected, after crating a form using 'Create Form' action present on the big details layer of child folder.");
                    FrameworkUnitTestAssertion.Assert(!homePage.ListPageGridView.IsRowPresent(formName, 2), "Fail: Form is created under the parent folder when using 'Create Form' action present on the big details layer of child folder.");

                    homePage.LeftPanel.FolderTree.Click("ApprovalChain");
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    homePage.LeftPanel.FolderTree.AssertSelectedNode("ApprovalChain", "Fail: Expected folder is not selected, after navigating on it.");
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(formName, 10), "Fail: form is created under the selected child folder when using 'Create Form' action present on the big details layer of child folder.");
                }
                finally
                {
                    // Each delete condition matches one of this run's unique names. It is issued
                    // whether or not that entity was actually created.
                    ORM<ElementRegistration> elementORM = new ORM<ElementRegistration>();
                    elementORM.Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, formName));
                    elementORM.Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, flowName));
                }
            });
        }

        /// <summary>
        /// Checks that the hidden folder "App Details" appears only in the with-hidden report. It
        /// then submits "Set Look and Feel" unchanged on that folder and on "System" and checks the
        /// tree state. No data is created, so there is no cleanup.
        /// </summary>
        [Test]
        public void DuplicateAndHiddenFolderTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "Folder View");
                homePage.WaitForPortalSpinner();
                // The default folder report must not list the hidden folder; the negative check
                // passes 2.
                FrameworkUnitTestAssertion.Assert(!homePage.FolderPageGridView.IsRowPresent("App Details", 2), "Fail: 'App Details' hidden folder is displayed on the 'Folder View' page.");

                // The report part is found by a fixed component id and passed to
                // ChangeFolderViewReportToHidden. The same grid is then expected to list the
                // hidden folder.
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                ChangeFolderViewReportToHidden(reportViewerPart);
                FrameworkUnitTestAssertion.Assert(homePage.FolderPageGridView.IsRowPresent("App Details", 10), "Fail: 'App Details' hidden folder is displayed on the 'All Folder Items (with Hidden)' report of 'Folder View' page.");

                // A context click on a grid row does not return a menu, so a ContextMenu is built
                // from the driver and must appear within the wait passed to IsVisibleWithWait.
                homePage.FolderPageGridView.ContextClickOnEntity("App Details");
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after context clicking on the root designer folder");
                contextMenu.HoverOnAction("Manage");
                contextMenu.ClickOnSubAction("Set Look and Feel");
                // No property is changed before submitting; the test checks only that the dialog
                // closes and what the tree shows afterwards.
                var propertyGridDialog = new PropertyGridDialog(homePage, "Set Look and Feel", true, true);
                propertyGridDialog.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Set Look and Feel' property grid dialog does not get closed after clicking on 'Save' button");
                // The second argument is false here. The rename helper passes false in the same
                // way for a folder that must no longer be in the tree.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("App Details",false,2), "Fail: 'App Details' folder is displayed under the folder tree after submitting values on the 'Set Look and Feel' dialog.");

                // Unlike the grid, the tree's ContextClick returns the menu directly.
                contextMenu = homePage.LeftPanel.FolderTree.ContextClick("System");
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after context clicking on the 'System' folder");
                contextMenu.HoverOnAction("Manage");
                contextMenu.ClickOnSubAction("Set Look and Feel");
                propertyGridDialog = new PropertyGridDialog(homePage, "Set Look and Feel", true, true);
                propertyGridDialog.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Set Look and Feel' property grid dialog does not get closed after clicking on 'Save' button");
                // After submitting on "System", the folder must be expanded with exactly 9 child
                // nodes. Any folder added to or removed from "System" in the environment changes
                // this result.
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("System",true), "Fail: 'System' folder is not expanded after submitting values on the 'Set Look and Feel' dialog.");
                homePage.LeftPanel.FolderTree.AssertChildNodeCount("System", 9, "Fail: Not getting correct count of child folders under 'System' root folder  after submitting values on the 'Set Look and Feel' dialog.");
            });
        }

        /// <summary>
        /// Visits a new parent folder and its child so both enter "Recent". Deleting the parent
        /// from the tree must then remove both from "Recent".
        /// </summary>
        [Test]
        public void DeletingParentFolderNotReflectingInRecent()
        {
            //Arrange
            String parentFolder = WebTestsHelper.GetUniqueText("Parent");
            // Both folders are created through FolderService before the browser session starts, so
            // the tree contains them when the portal loads. The child is linked to the parent
            // through parentFolderId, and both ids are kept for cleanup.
            String parentFolderId = FolderService.Instance.CreateRootFolder(UserContextHolder.GetCurrent(), WebTestsHelper.GetUniqueText("PID"), parentFolder, typeof(DesignerProjectFolder).FullName);

            String childFolder = WebTestsHelper.GetUniqueText("Child");
            String childFolderId = FolderService.Instance.CreateSubFolder(UserContextHolder.GetCurrent(), WebTestsHelper.GetUniqueText("CID"), childFolder, typeof(DesignerProjectFolder).FullName, parentFolderId);
            WebTestRunner.RunTest(driver =>
            {
                // Cleanup deletes the folders by id in finally, so it also runs when an assertion
                // fails before the UI delete.
                try
                {
                    var homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();
                    // Expanding and collapsing "Recent" first checks that expansion works. It also
                    // leaves "Recent" collapsed before the visits, so the later expansion is
                    // checked after the visits.
                    homePage.LeftPanel.FolderTree.ExpandRecentFolder();
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Recent", true), "Recent folder does not get expanded after click on expand icon");

                    homePage.LeftPanel.FolderTree.CollapseRecentFolder();

                    // Visits the parent and then the child, waiting after each click. The
                    // breadcrumb joins names with ">" and no spaces, for example "Parent1>Child1".
                    homePage.LeftPanel.FolderTree.Click(parentFolder);
                    homePage.WaitForPortalSpinner();
                    homePage.LeftPanel.FolderTree.Click(childFolder);
                    homePage.WaitForPortalSpinner();
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(parentFolder + ">" + childFolder, "Fail: Not navigated to the child folder.");

                    // Collapses the parent and moves to "My Apps" so that neither new folder is
                    // the current location when "Recent" is inspected.
                    homePage.LeftPanel.FolderTree.Collapse(parentFolder);
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.IsExpanded(parentFolder,false), "Fail: " + parentFolder + " folder does not get collapsed.");

                    homePage.LeftPanel.FolderTree.Click("My Apps");
                    homePage.WaitForPortalSpinner();
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("My Apps", "Fail: Not navigated to the 'My Apps' folder.");

                    homePage.LeftPanel.FolderTree.ExpandRecentFolder();
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Recent", true), "Recent folder does not get expanded after click on expand icon");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasChildNode("Recent", parentFolder, true), "Fail: " + parentFolder + " folder is not present under the Recent.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasChildNode("Recent", childFolder, true), "Fail: " + childFolder + " folder is not present under the Recent.");

                    // Expanding the parent under "Recent" must list the child beneath it, which
                    // shows that "Recent" entries keep the folder hierarchy.
                    homePage.LeftPanel.FolderTree.ExpandChildNode("Recent", parentFolder, false);
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsChildNodeExpanded("Recent", parentFolder, false, true), "Fail: '" + parentFolder + "' child node of 'Recent' parent node is not get expanded.");
                    homePage.LeftPanel.FolderTree.AssertChildNodes(parentFolder, new String[] { childFolder }, "Fail: Not getting '" + childFolder + "' sub folder under the " + parentFolder + " parent folder after expanding it under the Recent.");
                    // Collapses "Recent" before the delete so that the next expansion reflects the
                    // state after the delete.
                    homePage.LeftPanel.FolderTree.CollapseRecentFolder();
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.IsExpanded("Recent", false), "Recent folder does not get collapsed after click on collapse icon");

                    // HandleDeleteFolderAction works through the delete from the context menu
                    // opened here; the spinner wait lets the delete finish before "Recent" is
                    // checked.
                    homePage.LeftPanel.FolderTree.ContextClick(parentFolder);
                    HandleDeleteFolderAction(driver,homePage);
                    homePage.WaitUntilSpinnerGone();

                    homePage.LeftPanel.FolderTree.ExpandRecentFolder();
                    homePage.LeftPanel.FolderTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Recent", true), "Recent folder does not get expanded after click on expand icon");
                    // Both must be gone, including the child, which was not deleted directly.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasChildNode("Recent", parentFolder, true), "Fail: " + parentFolder + " folder is present under the Recent after deleting it from Folder tree.");
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasChildNode("Recent", childFolder, true), "Fail: " + childFolder + " folder is present under the Recent after deleting it's parent folder from Folder tree.");
                }
                finally
                {
                    ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderORM = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                    // Deletes the parent id first, then the child id.
                    Array.ForEach(new String[] { parentFolderId, childFolderId }, folderId =>
                    {
                        folderORM.Delete(folderId);
                    });
                }
            });
        }

        /// <summary>
        /// Sets a folder's default page through the portal actions bar: "All", then "Manage", then
        /// "Page/Dashboard", then "Set Default Page". Each menu level is asserted present before it
        /// is hovered or clicked, and pageName is then chosen in a radio-group dialog.
        /// </summary>
        private static void SetDefaultPage(RemoteWebDriver driver, HomePage homePage, String pageName)
        {
            PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
            portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
            ContextMenu contextMenu = new ContextMenu(driver);
            // "Designer Project".ToLower() puts "designer project" into each failure message.
            FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action of "+ "Designer Project".ToLower() +".");
            FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Manage"), "Fail: 'Manage' Action is not displayed after clicking on 'All' action of " + "Designer Project".ToLower() + ".");

            contextMenu.HoverOnAction("Manage");
            FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Page/Dashboard"), "Fail: 'Page/Dashboard' sub action is not displayed after hover on 'Manage' action of " + "Designer Project".ToLower() + ".");

            contextMenu.HoverOnSubAction("Page/Dashboard");
            FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("Set Default Page"), "Fail: 'Set Default Page' sub category action is not displayed after hover on 'Manage' action of " + "Designer Project".ToLower() + ".");

            contextMenu.ClickOnSubCategoryAction("Set Default Page");
            MakeSelectionActionHandler makeSelection = new MakeSelectionActionHandler(homePage, MakeSelectionType.RadioGroup, "Set Default Page");
            int optionsCount = makeSelection.Selector.SelectionOptionsCount;
            // Exactly 5 options are required. Any other count fails even when pageName is among
            // the options.
            FrameworkUnitTestAssertion.Assert(optionsCount == 5, string.Format("Fail: On 'Set Default Page' dialog all pages present on the folder are not displayed, expected page count as 5 but getting '{0}' ", optionsCount));
            FrameworkUnitTestAssertion.Assert(makeSelection.Selector.HasSelectionOption(pageName), "Fail: '"+ pageName +"' page is not present on 'Set Default Page' dialog of 'JSPageControl' " + "Designer Project".ToLower() + ".");

            // Picks the page and confirms; this helper does not assert the result.
            makeSelection.Selector.SelectOption(pageName);
            makeSelection.ClickOnOkButton();
        }

        /// <summary>
        /// Moves folderName from oldParentFolder to newParentFolder through "Manage" then "Move
        /// To", and asserts the outcome. folderName must be a visible child of oldParentFolder.
        /// Afterwards, the old parent must not hold it, the new parent must be expanded and hold
        /// it, the old parent must be selected, and the breadcrumb must equal breadCrumbPath.
        /// </summary>
        private void MoveFolderAndAssertMovedFolder(HomePage homePage,RemoteWebDriver driver, String folderName, String newParentFolder, String oldParentFolder, String breadCrumbPath)
        {
            // Gets the report part by a fixed id in grid mode and waits for it to load before the
            // tree is used.
            var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
            reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");

            homePage.LeftPanel.FolderTree.WaitForTreeLoading();
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible(folderName, true, 10), folderName + " does not found in the folder tree.");
            // Clicks the node under oldParentFolder itself, not just any node with that name.
            homePage.LeftPanel.FolderTree.ClickOnChildNode(oldParentFolder, folderName);
            homePage.WaitForPortalSpinner();

            // The part is fetched again after navigation, so the checks use the part of the page
            // that was just loaded.
            reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
            reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
            homePage.LeftPanel.FolderTree.WaitForTreeLoading();
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected(folderName,5), folderName + " is not selected in the folder tree.");

            ContextMenu contextMenu = homePage.LeftPanel.FolderTree.ContextClick(folderName);
            FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Manage"), "Fail: 'Manage' action is not present on action menu after context click on folder");
            contextMenu.HoverOnAction("Manage");
            contextMenu.ClickOnSubAction("Move To");
            homePage.WaitUntilSpinnerGone();

            SelectFolderActionHandler selectFolder = new SelectFolderActionHandler(homePage, "Move To");
            // Searching narrows the pick dialog's tree before the new parent is checked for
            // visibility and clicked.
            selectFolder.PickEntityDialog.Searchbox.Text = newParentFolder;
            selectFolder.PickEntityDialog.Searchbox.Submit();
            FrameworkUnitTestAssertion.Assert(selectFolder.PickEntityDialog.TreeView.IsNodeVisible(newParentFolder, true, 5), "Fail: '"+ newParentFolder +"' is not visible after searching for '"+ newParentFolder +"' on pick entity dialog. ");

            selectFolder.PickEntityDialog.TreeView.Click(newParentFolder);
            // The picked node must be the selected one before confirming; the message shows what
            // was selected instead.
            FrameworkUnitTestAssertion.Assert(selectFolder.PickEntityDialog.TreeView.SelectedNode == newParentFolder, "Fail: Not getting expected entity as selected on pick entity dialog, after clicking on it, expected '"+ newParentFolder +"' as selcected but getting '"+ selectFolder.PickEntityDialog.TreeView.SelectedNode +"'.");
            String buttonText = selectFolder.OkButtonText;
            // The confirm button must read "MOVE", which tells this dialog apart from other uses
            // of the folder picker.
            FrameworkUnitTestAssertion.Assert(buttonText == "MOVE", "Fail: Ok button text not matched, Expected: 'MOVE', Actual: '" + buttonText + "'");

            selectFolder.ClickOnOkButton();
            homePage.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(selectFolder.IsDialogClosed(), "Fail: After clicking on sumbit button SelectFolderActionHandler does not get closed");
            FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasChildrenNodes(oldParentFolder, new String[] { folderName }), "Fail: After moving '" + folderName + "' folder in '" + newParentFolder + "', "+ folderName +" does not get moved");
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(newParentFolder, true), "Fail:'" + newParentFolder + "' folder does not get expand after click on it");
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasChildrenNodes(newParentFolder, new String[] { folderName }), "Fail: After moving '" + folderName + "' folder in '" + newParentFolder + "' folder does not get moved");
            // After the move, selection falls back to the old parent, so the caller's
            // breadCrumbPath should be the path to that folder.
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected(oldParentFolder, 5), "Fail: Parent folder should be selected after moving seleted child folder");
            homePage.TopBar.NavigationBar.AssertBreadCrumbPath(breadCrumbPath, "BreadCrumbPath does not matched after moving child folder");

        }

        /// <summary>
        /// Renames folderName to newFolderName through "Manage" then "Set Name and Description". It
        /// asserts that the dialog closes, that the new name is in the tree and the old one is
        /// gone, and that the breadcrumb equals breadCrumbPath.
        /// </summary>
        private void RenameFolderAndAssertFolderName(HomePage homePage, RemoteWebDriver driver, String folderName, String newFolderName, String breadCrumbPath)
        {
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible(folderName, true, 5), folderName + " does not found in the folder tree.");
            homePage.LeftPanel.FolderTree.Click(folderName);
            // The folder is clicked and must be selected before the context menu opens, so the
            // breadcrumb checked afterwards belongs to this folder.
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.SelectedNode == folderName, folderName + " is not selected on folder tree");
            ContextMenu contextMenu = homePage.LeftPanel.FolderTree.ContextClick(folderName);
            FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Manage"), "Fail: 'Manage' action is not present on action menu after context click on folder");
            contextMenu.HoverOnAction("Manage");
            contextMenu.ClickOnSubAction("Set Name and Description");
            homePage.WaitUntilSpinnerGone();

            TitleAndDescriptionHandler titleAndDescription = new TitleAndDescriptionHandler(homePage, "Set Name and Description");
            // Only the title is set; the description field is left unchanged.
            titleAndDescription.Title = newFolderName;
            titleAndDescription.ClickOnOkButton();
            homePage.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(titleAndDescription.IsDialogClosed(), "Fail: Set name and description dialog is not closed even after clicking on OK button");
            // Hovers the new name before checking that it is visible; the second argument is true
            // for the new name and false for the old one.
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.Hover(newFolderName).IsNodeVisible(newFolderName, true, 5), newFolderName + " does not found in the folder tree.");
            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible(folderName, false, 5), folderName + " should not be present in the folder tree.");
            FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is not loaded");
            // Checks that the breadcrumb is displayed before comparing its path, so a missing
            // breadcrumb gives its own failure message.
            homePage.TopBar.NavigationBar.AssertBreadCrumbPath(breadCrumbPath, "Correct Path is not displayed on BreadCrumb after renaming folder");
        }
        #endregion

    }
}
