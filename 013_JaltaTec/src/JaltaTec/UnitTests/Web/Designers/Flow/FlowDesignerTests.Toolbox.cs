/*
 * UI tests, run in a browser through Selenium by WebTestRunner, that check three things in the
 * flow designer's toolbox: marking steps as favorites, renaming and removing them, and how a
 * favorite scoped 'For Me' looks to other accounts; hiding a toolbox category with a visibility
 * rule that depends on group membership; and saving a flow after it has been debugged. Each test
 * drives page models for the home page, the flow designer, property grid dialogs and the report
 * viewer. Server-side state is set up directly through the service layer and the ORM. The
 * CreateFlow helper of this partial class returns both the designer page and the new flow's
 * registration id. The finally blocks use those ids, and they run whether or not an assertion
 * fails.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Torsanix.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    public partial class FlowDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// Walks one favorite through its lifecycle as one account, with checks after each step:
        /// add by star, rename, remove by star, add again from search, then rename with the default
        /// 'For Me' scope. It then logs in as a second, new designer account to check that the
        /// favorite is absent there. Finally it logs back in to find the favorite still present,
        /// and removes it with the Unfavorite option.
        /// </summary>
        [Test]
        public void AddingStepToFavoriteTest()
        {
            // The lambda receives the browser driver, and every browser action of the test happens
            // inside it.
            WebTestRunner.RunTest(driver =>
            {
                // Used for the group lookups below and passed to both CreateFlow calls.
                AbstractUserContext userContext = UserContextHolder.GetCurrent();
                // Both ids are declared outside try so finally can reach them, and they stay null
                // until CreateFlow fills them. registrationId is the first flow;
                // debugRegistrationId is the flow created while logged in as the new designer.
                string registrationId = null;
                string debugRegistrationId = null;

                // Creating new designer account.
                Account newDesignerAccount = Helpers.GetNewAccount();
                
                // The new account joins DESIGNERS so that the later login with it can create and
                // open a flow in the designer.
                string designerGroupId = GroupService.Instance.GetByGroupName(userContext, "DESIGNERS").GroupId;
                // AddAccountToGroups takes an array of group ids; here it holds only the designer
                // group.
                AccountService.Instance.AddAccountToGroups(userContext, newDesignerAccount.AccountID, new[]{designerGroupId});

                // The account already exists at this point, so the finally block below deletes it
                // even when a browser step fails.
                try
                {
                    // Opens the My Designs folder on its list page, logged in as the browser
                    // session's current user.
                    HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();

                    // Creating new Flow.
                    string flowName = WebTestsHelper.GetUniqueText("Flow");
                    FlowDesignerPage flowDesignerPage;
                    // CreateFlow returns, through out parameters, the registration id for cleanup
                    // and the designer page that the rest of the test drives.
                    CreateFlow(driver, userContext, flowName, homePage, out registrationId, out flowDesignerPage);

                    // Expanding 'Flow Management' node in the tool box.
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Flow Management");
                    // Waiting after each expand lets the children render before the next lookup.
                    // 'Branching' is looked for only after the first expand has loaded.
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    
                    // Expanding 'Branching' node in the tool box.
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Branching");
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    // The second argument of IsNodeVisible is the expected visibility, so this
                    // passes only when 'Branch Step' is shown.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Branch Step", true), "Fail: 'Branch Step' node is not visible after expanding 'Branching' node under tool box.");
                    
                    // Adding 'Branch Step' under Favorite node.
                    flowDesignerPage.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Branch Step");
                    // The star click changes the favorites, and the spinner wait lets the tree
                    // show that change before HasChildrenNodes looks under 'Favorite Steps'.
                    homePage.WaitUntilSpinnerGone();
                    
                    // Asserting 'Branch Step' node is added under Favorite node in tool box.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "Branch Step"), "Fail: 'Branch Step' step is not added to favorites after click on its favorite start icon.");

                    // Editing 'Branch Step' favorite by editing it's override name to 'BranchStepAsFev'.
                    flowDesignerPage.LeftSideBar.ToolBox.EditFavorites("Branch Step");
                    // Attaches to the 'Edit Step Favorite' dialog that EditFavorites opened.
                    // OverrideName is the data label of the text field that sets the name shown
                    // under favorites.
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(flowDesignerPage, "Edit Step Favorite", true, true);
                    StringEditor overridenNameInput = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("OverrideName");
                    // Clearing first means only the new name is submitted, not text already in the
                    // field.
                    overridenNameInput.Clear();
                    overridenNameInput.Text = "BranchStepAsFev";
                    // Submitting saves the favorite and closes the dialog, which the next
                    // assertion checks.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    
                    // Assert that Edit Favorite dialog gets closed.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), "Fail: 'Add Step Favorite' dialog does not gets closed after clicking on 'SAVE FAVORITE'.");
                    // The tree reloads after the save, so the renamed node is looked for only once
                    // loading has finished.
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    
                    // Asserting 'Branch Step' node has been renamed to 'BranchStepAsFev' under Favorite node in tool box.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "BranchStepAsFev"), "Fail: 'Branch Step' step is not displayed as 'BranchStepAsFev' step under favorites after adding it to favorites with Overridden name.");
                    
                    // Removing 'Branch Step' favorite.
                    flowDesignerPage.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Branch Step");
                    
                    // Asserting 'Branch Step' node is removed form Favorite node in tool box.
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "BranchStepAsFev"), "Fail: 'Branch Step' step is not removed from favorites after click on its favorite start icon.");
                    
                    // Asserting default favorite node contains 'Create Data' node.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "Create Data"), "Fail: 'Create Data' step is not present under favorites.");

                    // Asserting default favorite node does not contain 'Run Flow' node.
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "Run Flow"), "Fail: 'Run Flow' step is present under favorites.");

                    // Searching for 'Run Flow' step and asserting 'Run Flow' gets displayed under tool box.
                    flowDesignerPage.LeftSideBar.ToolBox.SearchBox.Text = "Run Flow";
                    // Submitting the search filters the tree, so 'Run Flow' can be found without
                    // expanding its category. The third argument of IsNodeVisible, 10, is the wait
                    // allowed for the results.
                    flowDesignerPage.LeftSideBar.ToolBox.SearchBox.Submit();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Run Flow", true, 10), "Fail: 'Run Flow' step is not present under tool box after searching for it.");
                    
                    // Adding 'Run Flow' under Favorite node.
                    flowDesignerPage.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Run Flow");
                    // Removing the search text brings back the full tree. The wait lets 'Favorite
                    // Steps' load again before its children are checked.
                    flowDesignerPage.LeftSideBar.ToolBox.SearchBox.Remove();
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();

                    // Asserting 'Run Flow' node gets added under Favorite node in tool box.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "Run Flow"), "Fail: 'Run Flow' step is not displayed under favorites after adding it to favorites.");
                    
                    // Editing 'Run Flow' favorite name to 'RFAsFev'.
                    flowDesignerPage.LeftSideBar.ToolBox.EditFavorites("Run Flow");
                    // A new dialog model is built because the earlier one belongs to a dialog that
                    // has closed.
                    propertyGridDialog = new PropertyGridDialog(flowDesignerPage, "Edit Step Favorite", true, true);
                    overridenNameInput = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("OverrideName");
                    overridenNameInput.Clear();
                    overridenNameInput.Text = "RFAsFev";
                    
                    // Asserting options on 'TypeOfFavorite' radio list editor and choosing option as 'For Me'.
                    RadioListEditor typeOfFavoriteRadioListEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("TypeOfFavorite");
                    // The scope choices the dialog must offer, in this order: all users, the
                    // current account, the session only, and removal.
                    typeOfFavoriteRadioListEditor.AssertOptions(new [] { "For All Users", "For Me", "For This Session Only", "Unfavorite" }, "Not getting expected options on 'TypeOfFavorite' radio list editor.");
                    // The scope is left at its default, 'For Me'. The checks made later as other
                    // accounts depend on this: the favorite should stay with the account that made
                    // it.
                    FrameworkUnitTestAssertion.Assert(typeOfFavoriteRadioListEditor.SelectedOption == "For Me", "Fail: 'For Me' option is not selected by default on 'TypeOfFavorite' radio list editor.");
                    // Saves the new name RFAsFev with the 'For Me' scope.
                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    // Assert that Edit Favorite dialog gets closed.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), "Fail: 'Add Step Favorite' dialog does not gets closed after clicking on 'SAVE FAVORITE'.");

                    // The renamed favorite must appear under its override name once the tree has
                    // reloaded.
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "RFAsFev"), "Fail: 'Run Flow' step is not displayed as 'RFAsFev' step under favorites after adding it to favorites with Overridden name.");
                    
                    // Login with other designer.
                    HomePageOptions options = new HomePageOptions
                    {
                        UserId = newDesignerAccount.EmailAddress,
                        Password = newDesignerAccount.GetPassword(newDesignerAccount),
                        FolderId = "MY__DESIGNS__FOLDER__ID",
                        PageName = "List",
                        IsClearSession = true
                    };
                    // IsClearSession drops the current browser session, so this home page is
                    // loaded under the new designer's email address and password.
                    homePage = new HomePage(driver, options);
                    homePage.WaitForPortalSpinner();

                    // A flow is needed to reach the designer toolbox as this account. Its id goes
                    // into debugRegistrationId so that finally deletes it as well.
                    CreateFlow(driver, userContext, WebTestsHelper.GetUniqueText("Flow"), homePage, out debugRegistrationId, out flowDesignerPage);

                    // Default favorites such as 'Create Data' still show for the new designer.
                    // 'Run Flow' must not appear under either its own name or RFAsFev, because it
                    // was favorited 'For Me' by another account.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "Create Data"), "Fail: 'Create Data' step is not present under favorites when login with new designer user.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "Run Flow"), "Fail: 'Run Flow' step is present under favorites when login with new designer user.");
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "RFAsFev"), "Fail: After login with new designer user, 'Run Flow' step is displayed as 'RFAsFev' step under favorites when added it to favorites with 'For Me' option.");

                    // Login with admin user.
                    options = new HomePageOptions
                    {
                        UserId = "admin@torsanix.com",
                        Password = "admin",
                        FolderId = "MY__DESIGNS__FOLDER__ID",
                        PageName = "List",
                        IsClearSession = true
                    };
                    // Logs in again with the session cleared. The assertion below expects RFAsFev
                    // here, so this is the account under which the favorite was made.
                    homePage = new HomePage(driver, options);
                    homePage.WaitForPortalSpinner();

                    // Asserting created flow is present under My Designs list page and click on 'Edit Flow' option
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(flowName, 10), "Fail: '" + flowName + "' created flow is not present under 'My Apps' " + TestManager.ProjectName.ToLower() + ".");
                    // The 'Edit Flow' row action opens the first flow in the designer. The page
                    // model below attaches to it by flow name.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Edit Flow");
                    
                    flowDesignerPage = new FlowDesignerPage(driver, flowName);
                    
                    // The favorite survived the logout and the other account's session, so it is
                    // stored for this account.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "RFAsFev"), "Fail: 'Run Flow' step is not displayed as 'RFAsFev' step under favorites after adding it to favorites with Overridden name.");
                    
                    // Editing 'Run Flow' favorite by making it 'Unfavorite'
                    flowDesignerPage.LeftSideBar.ToolBox.EditFavorites("RFAsFev");
                    propertyGridDialog = new PropertyGridDialog(flowDesignerPage, "Edit Step Favorite", true, true);

                    typeOfFavoriteRadioListEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("TypeOfFavorite");
                    // Choosing 'Unfavorite' and submitting removes the favorite instead of saving
                    // it.
                    typeOfFavoriteRadioListEditor.SelectOption("Unfavorite");
                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    // Assert that Edit Favorite dialog gets closed.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), "Fail: 'Add Step Favorite' dialog does not gets closed after clicking on 'SAVE FAVORITE'.");

                    // After the tree reloads, RFAsFev must be gone from 'Favorite Steps'.
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorite Steps", "RFAsFev"), "Fail: 'Run Flow' step is displayed as 'RFAsFev' step under favorites after editing it's favorites to 'Unfavorite' option'.");
                }
                finally
                {
                    // Deletes stored favorites whose override_name column equals RFAsFev, so that
                    // favorite does not outlast a run that stops before the Unfavorite step.
                    new ORM<Favorite>().Delete(new FieldWhereCondition("override_name", QueryMatchType.Equals, "RFAsFev"));
                    // Removes the designer account created at the start of the test.
                    new ORM<Account>().Delete(newDesignerAccount);
                    ORM<ElementRegistration> ormElementRegistration = new ORM<ElementRegistration>();
                    // Deletes both flows by registration id: the first flow and the one the new
                    // designer created.
                    ormElementRegistration.Delete(registrationId);
                    ormElementRegistration.Delete(debugRegistrationId);
                }
            });
        }

        /// <summary>
        /// Checks a toolbox visibility rule that hides the 'Toolbox Customization' category. With
        /// the rule enabled and the account in DESIGNERS, the category and the rule itself stay out
        /// of both the tree and search. After the account is removed from DESIGNERS, the designer
        /// is reopened and both show. The finally block puts the account back in the group and
        /// disables the rule again.
        /// </summary>
        [Test]
        public void ToolboxCustomizationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Used for the group and account lookups and for changing group membership while
                // the browser stays open.
                AbstractUserContext userContext = UserContextHolder.GetCurrent();

                // Updating 'ToolBoxVisibilityRuleForHidingToolboxCustomizationCategoryForDesigner' rule to enabled state.
                ElementRegistration toolBoxVisibilityRuleForHidingToolboxCustomizationCategoryForDesigner = ConfigurationStorageService.Instance.GetByID(userContext, "26791191-63fc-4b45-9c55-0a76740745ff");
                // The rule is loaded by a fixed registration id, and Store saves the Enabled
                // change so the designer applies it. The same object is kept so finally can set it
                // back to disabled.
                toolBoxVisibilityRuleForHidingToolboxCustomizationCategoryForDesigner.Enabled = true;
                toolBoxVisibilityRuleForHidingToolboxCustomizationCategoryForDesigner.Store();
                
                // Getting designer group and admin user account.
                Group designerGroup = GroupService.Instance.GetByGroupName(userContext, "DESIGNERS");
                // The account's AccountID is what removing it from the designer group, and adding
                // it back, needs.
                Account userAccount = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), "admin@torsanix.com");
                
                // Both the rule and the group membership are restored in finally, whatever happens
                // in this block.
                try
                {
                    // Open Flow Designer and search for Toolbox Customization rule and assert it does not gets displayed.
                    FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                    
                    // Opens a fixed test flow in a fixed folder. Waiting for the spinner keeps the
                    // header from being read too early.
                    flowDesignerPage.WaitUntilSpinnerGone();
                    
                    // The header name confirms that the expected test flow opened before the
                    // toolbox is inspected.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == "DesignerTestFlow", "Fail: Correct flow name is not displayed on designer header, expected 'DesignerTestFlow' but getting '" + flowDesignerPage.Header.DesignerEntityName + "'");
                    
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    
                    // The third argument allows a wait for the node to appear.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Designer Entities", true, 5), "Fail: 'Designer Entities' node is not present on left side bar of the flow designer.");
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Click("Designer Entities");
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    // 'Rules' is only looked for after clicking 'Designer Entities' and waiting
                    // for the tree to load.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Rules", true), "Fail: 'Rules' node is not visible under tool box.");

                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Rules");
                    // The path Rules, [Root Folder], System, Designers is opened one level at a
                    // time. Each expand is checked before the next, so a failure names the level
                    // that did not load.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Root Folder]", true, 20, true), "Fail: '[Root Folder]' node is not visible after expanding 'Rules' node under tool box.");

                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("[Root Folder]");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("System", true, 20, true), "Fail: 'System' node is not visible after expanding '[Root Folder]' node under tool box.");

                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("System");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Designers", true, 20, true), "Fail: 'Designers' node is not visible after expanding 'System' node under tool box.");

                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Designers");
                    // The expected visibility is false, so this passes only when 'Toolbox
                    // Customization' is hidden: the enabled rule's effect while the account is in
                    // DESIGNERS.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Toolbox Customization", false), "Fail: 'Toolbox Customization' node is visible when Login with Designer And Administrator Group user.");
                    
                    // The rule's display name serves as the search text and as the base of the
                    // expected result label.
                    string customizationRuleSearchString = "ToolBoxVisibilityRule For Hiding 'Toolbox Customization' Category For Designer Group";
                    flowDesignerPage.LeftSideBar.ToolBox.SearchBox.Text = customizationRuleSearchString;
                    flowDesignerPage.LeftSideBar.ToolBox.SearchBox.Submit();
                    // Search results show the category path in parentheses after the name, so the
                    // expected label is the name plus ' (Toolbox Customization/Element Rules)'.
                    // Expected false means the hidden category keeps the rule out of search as
                    // well.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(customizationRuleSearchString + " (Toolbox Customization/Element Rules)", false, 5, true), "Fail: Toolbox Customization Rule is displayed under tool box after search when its category is hidden.");
                    
                    // Removing admin from designer group
                    AccountService.Instance.RemoveAccountFromGroup(userContext, userAccount.AccountID, designerGroup.GroupId);

                    // A new FlowDesignerPage reloads the same flow, so the toolbox is built again
                    // under the account's new group membership.
                    flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                    flowDesignerPage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == "DesignerTestFlow", "Fail: Correct flow name is not displayed on designer header, expected 'DesignerTestFlow' but getting '" + flowDesignerPage.Header.DesignerEntityName + "'");
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Designer Entities", true, 5), "Fail: 'Designer Entities' node is not present on left side bar of the flow designer.");
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Click("Designer Entities");
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                    // The path is opened again in the same order as before, this time expecting
                    // each level to load for the account outside DESIGNERS.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Rules", true, 5), "Fail: 'Rules' node is not visible under tool box.");

                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Rules");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Root Folder]", true, 20, true), "Fail: '[Root Folder]' node is not visible after expanding 'Rules' node under tool box.");
                    
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("[Root Folder]");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("System", true, 20, true), "Fail: 'System' node is not visible after expanding '[Root Folder]' node under tool box.");
                    
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("System");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Designers", true, 20, true), "Fail: 'Designers' node is not visible after expanding 'System' node under tool box.");
                    
                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Designers");
                    // Now the expected visibility is true: outside DESIGNERS, the rule no longer
                    // hides the category.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Toolbox Customization", true, 20, true), "Fail: 'Toolbox Customization' node is not visible after expanding 'System' node when Login with Non Designer Group user.");

                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Toolbox Customization");
                    // 'Element Rules' is the subfolder under the category that holds the rule.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Element Rules", true, 20, true), "Fail: 'Element Rules' node is not visible after expanding 'Toolbox Customization' node under tool box.");

                    flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Element Rules");
                    // The rule appears under its own name once its folder is expanded.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(customizationRuleSearchString, true, 20, true), "Fail: Toolbox Customization Rule is not displayed after expanding 'Element Rules' node under tool box.");

                    flowDesignerPage.LeftSideBar.ToolBox.SearchBox.Text = customizationRuleSearchString;
                    flowDesignerPage.LeftSideBar.ToolBox.SearchBox.Submit();
                    // With the category visible, the search also finds the rule.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(customizationRuleSearchString, true, 20, true), "Fail: Toolbox Customization Rule is not displayed under tool box after search when its category is visible.");
                }
                finally
                {
                    // Adding admin to Designer Group
                    AccountService.Instance.AddAccountToGroups(userContext, userAccount.AccountID, new[] { designerGroup.GroupId });

                    // Updating 'ToolBoxVisibilityRuleForHidingToolboxCustomizationCategoryForDesigner' rule to disabled state.
                    toolBoxVisibilityRuleForHidingToolboxCustomizationCategoryForDesigner.Enabled = false;
                    // Store saves the disabled state, so other tests see the default toolbox. The
                    // account is put back in DESIGNERS before this.
                    toolBoxVisibilityRuleForHidingToolboxCustomizationCategoryForDesigner.Store();
                }
            });
        }

        /// <summary>
        /// Checks that debugging does not save the flow, and that saving after a debug keeps the
        /// inputs. An input added before debugging is expected to be gone when the flow is reopened
        /// without saving. The input is then added again, the flow is debugged again, and this time
        /// the flow is saved on close. Reopening it from the list must show the input.
        /// </summary>
        [Test]
        public void SaveDialogAferDebug()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Stays null until CreateFlow fills it, so finally can delete the flow by this id.
                string registraionId = null;
                try
                {
                    HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();
                    
                    // Creating new Flow.
                    string flowName = WebTestsHelper.GetUniqueText("Flow");
                    FlowDesignerPage flowDesignerPage;

                    // The current user context is passed directly. The out parameters return the
                    // flow's id and its open designer.
                    CreateFlow(driver, UserContextHolder.GetCurrent(), flowName, homePage, out registraionId, out flowDesignerPage);


                    // The input data designer returns its own page model. AddRow adds an input
                    // named inputTest, and SaveAndClose goes back to the flow designer.
                    DataDesignerPage inputsDesignerPage = flowDesignerPage.OpenInputDataDesigner();
                    inputsDesignerPage.ListView.AddRow("inputTest");
                    inputsDesignerPage.SaveAndClose();
                    flowDesignerPage.WaitUntilSpinnerGone();
                    // The checks chain: the input prompt must be visible and must list inputTest.
                    flowDesignerPage.CheckInputPromptIsVisible()
                        .CheckPromptShowsInputs("inputTest");

                    // Starts a debug run from the header, then waits for the spinner before the
                    // debug dialog is looked up.
                    flowDesignerPage.Header.Debug();
                    flowDesignerPage.WaitUntilSpinnerGone();

                    // The debug dialog model is found by flow name. Close uses the dialog's cross
                    // icon.
                    DebugDialog debugDialog = new DebugDialog(flowDesignerPage, flowName);
                    debugDialog.Close();
                    FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
                    flowDesignerPage.WaitUntilSpinnerGone();
                    
                    // Reopens the flow by registration id without having saved it. The test
                    // expects the input added before debugging to be absent, so debugging did not
                    // store the unsaved change.
                    flowDesignerPage = new FlowDesignerPage(driver, "MY__DESIGNS__FOLDER__ID", registraionId);
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == flowName, "Fail: Correct flow name is not displayed on designer header, expected '" + flowName + "' but getting '" + flowDesignerPage.Header.DesignerEntityName + "'");
                    flowDesignerPage.CheckPromptDoesNotShowInputs();
                    inputsDesignerPage = flowDesignerPage.OpenInputDataDesigner();
                    // The same input is added again, so the save that follows has something to
                    // keep.
                    inputsDesignerPage.ListView.AddRow("inputTest");
                    inputsDesignerPage.SaveAndClose();
                    flowDesignerPage.WaitUntilSpinnerGone();
                    flowDesignerPage.CheckInputPromptIsVisible()
                        .CheckPromptShowsInputs("inputTest");
                    
                    flowDesignerPage.Header.Debug();
                    flowDesignerPage.WaitUntilSpinnerGone();
                    // A fresh dialog model is built for the second debug run, because the earlier
                    // one belongs to a closed dialog.
                    debugDialog = new DebugDialog(flowDesignerPage, flowName);
                    debugDialog.Close();
                    FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
                    flowDesignerPage.WaitUntilSpinnerGone();

                    // Closing and saving designer page.
                    flowDesignerPage.Header.Close();
                    // Closing the designer raises the 'Save Flow' dialog. Save stores the flow,
                    // and the assertion then allows a wait of 10 for the designer to close.
                    ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                    elementRegistrationDialog.Save();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(10), "Fail: Flow designer does not gets closed when saving the flow after clicking on debug then close.");
                    // Asserting correct info got saved.
                    
                    homePage = new HomePage(driver);
                    // The home page opens without folder arguments, and the spinner wait comes
                    // before the list is read.
                    homePage.WaitUntilSpinnerGone();

                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Grid mode is set, and the view must finish loading before rows are searched.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer of 'My Apps' folder's list page.");

                    // The row is found by the flow's unique name, with a wait of 10.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(flowName, 10), "Fail: '" + flowName + "' flow is not created under 'My Apps' " + TestManager.ProjectName.ToLower() + ".");
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Edit Flow");
                    flowDesignerPage = new FlowDesignerPage(driver, flowName);
                    // The input shows after reopening, so the save made after debugging stored it.
                    flowDesignerPage.CheckInputPromptIsVisible()
                        .CheckPromptShowsInputs("inputTest");
                }
                finally
                {
                    // Deletes the flow created by this test by its registration id.
                    new ORM<ElementRegistration>().Delete(registraionId);
                }
            });
        }
    }
}
