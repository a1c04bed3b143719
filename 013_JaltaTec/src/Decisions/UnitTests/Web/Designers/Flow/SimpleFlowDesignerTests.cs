using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Designers.Flow;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using SeleniumExtras.PageObjects;
using JaltaTec.UnitTests.Web.Designers.Rule;

namespace Decisions.UnitTests.Web.Designers.Flow
{
    /// <summary>
    /// The tests rely on fixed IDs of folders, flows, steps and form controls that already exist in
    /// the test data. If that data is reimported or edited, these constants must be updated as
    /// well.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Flow Designer")]
    [TestFixture]
    public class SimpleFlowDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// ID of the stored simple flow that QuickAddAndDeleteStepTest and the property grid tests
        /// open.
        /// </summary>
        private const string TEST_DESIGNER_SIMPLE_FLOW_ID = "41a4ef6a-729d-11eb-aa8c-408d5c973c5c";
        /// <summary>
        /// Folder that holds every flow used here. It is also the folder where the non-admin
        /// account gets Edit permission.
        /// </summary>
        private const string SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID = "f79e0aba-ac0d-11eb-aaa3-408d5c973c5c";

        [Test]
        public void QuickAddAndDeleteStepTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var flowDesigner = new SimpleFlowDesignerPage(driver, SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_SIMPLE_FLOW_ID);
                flowDesigner.RightSideBar.QuickAdd.EnsureHasStep("Run Rule");
                // This step is selected before quick add, so the new step is added relative to it.
                string stepWithOutConnection = "c35fb803-b2e1-4cca-869d-a6f642cdef16"; //simple rule step
                flowDesigner.Canvas.SelectStep(stepWithOutConnection);

                var quickAdd = flowDesigner.RightSideBar.QuickAdd;
                quickAdd.SelectStep("Run Rule");
                // The expected total of 4 assumes the flow is unchanged from its saved state.
                // Closing without saving at the end keeps it that way for the next run.
                flowDesigner.Canvas.AssertTotalStepsOnCanvas(4, "Run Rule step does not get added");
                flowDesigner.Canvas.DeleteStepFromKeyboard(flowDesigner.GetIdOfStep("SimpleRuleStep"));
                // The count goes from 4 to 2 after one delete. A single delete therefore removes
                // two canvas items from the count.
                flowDesigner.Canvas.AssertTotalStepsOnCanvas(2, "Run Rule step does not get deleted");
                flowDesigner.Header.Close();
                // Discarding the changes keeps the shared flow at its saved step count for the
                // other tests.
                new SaveDialog(flowDesigner).DontSave();
            });
        }

        [Test]
        public void SimpleFlowStepAsTemplate()
        {
            WebTestRunner.RunTest(driver =>
            {

                // These IDs start as null so the finally block can run even if the test fails
                // before the elements are created.
                string testSimpleFlowStepId = null;
                string testSimpleFlowStepTemplateId = null;

                try
                {
                    // Locating flow explorer page.
                    //
                    var flowExplorer = new HomePage(driver, SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, "List");
                    flowExplorer.WaitForPortalSpinner();

                    // Creating a simple flow step.
                    //
                    string testSimpleFlowStepName = WebTestsHelper.GetUniqueText("SimpleFlowStep");
                    flowExplorer.CreateElementRegistrationFromGallery(ElementType.SimpleFlowStep, "Simple", "Simple Flow Step", testSimpleFlowStepName);
                    // The designer is looked up by the unique name just used, so it attaches to
                    // the new step rather than to an older one.
                    FlowDesignerPage imemFlowDesigner = new FlowDesignerPage(driver, testSimpleFlowStepName);

                    // Getting id of flow as we need to delete it at the ending of test if do not get failed.
                    //
                    testSimpleFlowStepId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, testSimpleFlowStepName).FirstOrDefault().GetEntityId();

                    // Adding imem on canvas and finally saving.
                    //
                    imemFlowDesigner.LeftSideBar.ToolBox.DragAndDropOnCanvas("Log Step", new Point(300, 400), false);
                    // The toolbox panel must be swapped for the steps explorer before the node
                    // tree can be checked.
                    imemFlowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);

                    // Ensuring Log 1 on canvas.
                    //
                    FrameworkUnitTestAssertion.Assert(imemFlowDesigner.LeftSideBar.StepExplorer.NodeTree.IsNodeVisible("Log 1"), "Fail: 'Log 1' step is not displayed on the steps explorer.");
                    imemFlowDesigner.Header.Close();
                    // Saving is done through the element registration dialog that appears on
                    // close, not through a save button in the header.
                    new ElementRegistrationDialog(imemFlowDesigner).Save();

                    // Making template the simple flow step.
                    //
                    imemFlowDesigner.Header.WaitForSaving();
                    // This component ID identifies the folder's report part on the explorer page.
                    // The part is switched to grid view so rows can be found by name.
                    ReportViewerPart reportAsGrid = flowExplorer.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Ensuring the grid of flow explorer report is loaded.
                    //
                    FrameworkUnitTestAssertion.Assert(reportAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");

                    // Ensuring that the created simple flow step is present in grid having 10 second of duration as it takes some to get elastic index.
                    //
                    FrameworkUnitTestAssertion.Assert(reportAsGrid.ReportViewer.GridView.IsRowPresent(testSimpleFlowStepName, 10), "Fail: '" + testSimpleFlowStepName + "' simple flow step is not present under 'Simple Flow Designer' designer folder.");

                    // Right clicking on reference flow and making as a template.
                    //
                    reportAsGrid.ReportViewer.GridView.ContextClickOnEntity(testSimpleFlowStepName);
                    var actionMenu = new ContextMenu(driver);
                    // The Make Template action sits two submenu levels deep, under Edit and then
                    // Advanced. Each hover must finish before the next level can be reached.
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after right clicking on " + testSimpleFlowStepName + " simple flow step.");
                    actionMenu.HoverOnAction("Edit");
                    actionMenu.HoverOnSubAction("Advanced");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubCategoryActionPresent("Make Template"), "Fail: 'Make Template' Action is not displayed after hovering on 'Advanced' action of form.");
                    actionMenu.ClickOnSubCategoryAction("Make Template");

                    // Waiting for portal spinner is gone after clicking yes on Confirm dialog, which take some to built the inspector radio.
                    //
                    flowExplorer.WaitForPortalSpinner();

                    // Verifying the confirmation dialog title and confirm Yes.
                    //
                    var confirmationDialog = new ConfirmBoxDialog(flowExplorer);
                    // The dialog title is checked before confirming, so a different dialog is
                    // never accepted by mistake.
                    FrameworkUnitTestAssertion.Assert(confirmationDialog.GetTitle() == "Make current item a template", "Fail: Correct confirmation dialog is not displayed after clicking on 'Make Template' action, expected dialog title as 'Make current item a template', but getting '" + confirmationDialog.GetTitle() + "'");
                    confirmationDialog.ClickYes();
                    // The template has to be registered before the gallery can offer it. The
                    // create call that follows therefore waits for this spinner.
                    reportAsGrid.WaitUntilSpinnerGone();

                    // Creating a simple flow step from the template.
                    //
                    string testSimpleFlowStepFromTemplateName = WebTestsHelper.GetUniqueText("SimpleFlowStepTemplate");
                    // The template name, testSimpleFlowStepName, is passed as the gallery item.
                    // The new element should then inherit the Log 1 step.
                    flowExplorer.CreateElementRegistrationFromGallery(ElementType.SimpleFlowStep, "Simple", testSimpleFlowStepName, testSimpleFlowStepFromTemplateName);
                    testSimpleFlowStepTemplateId = DataFormHelper.GetEntityIDByName(SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, testSimpleFlowStepFromTemplateName);
                    imemFlowDesigner = new FlowDesignerPage(driver, testSimpleFlowStepFromTemplateName);
                    imemFlowDesigner.LeftSideBar.ToolBox.DragAndDropOnCanvas("Show Form [External Form]", new Point(200, 300), false);

                    // Verifying simple flow step tempate has been inherited from the simple flow step.
                    //
                    imemFlowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                    // Log 1 was never added to this element directly, so it can only be present if
                    // it came from the template.
                    FrameworkUnitTestAssertion.Assert(imemFlowDesigner.LeftSideBar.StepExplorer.NodeTree.IsNodeVisible("Log 1"), "Fail: 'Log 1' step is not displayed on the steps explorer after creating a simple flow step from template.");
                    FrameworkUnitTestAssertion.Assert(imemFlowDesigner.LeftSideBar.StepExplorer.NodeTree.IsNodeVisible("Show Form [External Form] 1"), "Fail: 'Show Form [External Form] 1' step is not displayed on the steps explorer when taking it on the created a simple flow step from template.");
                }
                finally
                {
                    // Cleanup deletes both registrations through the ORM whether the test passed
                    // or failed. If a failure came before an ID was assigned, the matching Delete
                    // call receives null.
                    ORM<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration> ormEngine = new ORM<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration>();
                    ormEngine.Delete(testSimpleFlowStepId);
                    ormEngine.Delete(testSimpleFlowStepTemplateId);
                }
            });
        }

        [Test]
        public void EditSimpleFlowWithNonAdminAccount()
        {
            // The account is created outside RunTest, so the finally block can remove it even when
            // the browser test throws.
            var designerEditorAccount = WebElementHelper.CreateNewAccount(false, "decisions");
            // Membership in the designers group, together with Edit permission on only this
            // folder, gives the rights of a designer who is not an admin.
            AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), designerEditorAccount.AccountID, new List<string>() { "DESIGNERS GROUP" }.ToArray());
            FolderService.Instance.AddAccountPermission(UserContextHolder.GetCurrent(),
                previousTestDirectoryID: SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID,
                accountID: designerEditorAccount.AccountID,
                permission: FolderPermission.Edit); // edit only on the designers folder
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    // Passing an email address and password logs the browser in as the new account
                    // rather than the default user.
                    var flowDesigner = new HomePage(driver, SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, "List",
                      designerEditorAccount.EmailAddress, designerEditorAccount.GetPassword(designerEditorAccount));
                    flowDesigner.ListPageGridView.RunDefaultActionByName("Simple Flow (Empty)");
                    var simpleFlowDesigner = new SimpleFlowDesignerPage(driver, "Simple Flow (Empty)");
                    simpleFlowDesigner.RightSideBar.QuickAdd.EnsureHasStep("Run Rule");
                    // This step ID is the same one used by the admin quick add test, so it is
                    // assumed that "Simple Flow (Empty)" contains it.
                    string stepWithOutConnection = "c35fb803-b2e1-4cca-869d-a6f642cdef16"; //simple rule step
                    simpleFlowDesigner.Canvas.SelectStep(stepWithOutConnection);

                    var quickAdd = simpleFlowDesigner.RightSideBar.QuickAdd;
                    quickAdd.SelectStep("Run Rule");
                    // A count of 4 here confirms that the non-admin account could edit the canvas.
                    simpleFlowDesigner.Canvas.AssertTotalStepsOnCanvas(4, "Run Rule step does not get added");
                    simpleFlowDesigner.Header.Close();
                    // Discarding the changes leaves "Simple Flow (Empty)" unchanged for later
                    // runs.
                    new SaveDialog(simpleFlowDesigner).DontSave();
                });
            }
            finally
            {
                // The permission is revoked before the account is deleted, so no grant is left
                // pointing at an account that no longer exists.
                FolderService.Instance.RevokeAccountPermission(UserContextHolder.GetCurrent(),
                        previousTestDirectoryID: SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID,
                        accountID: designerEditorAccount.AccountID);
                AccountService.Instance.Delete(UserContextHolder.GetCurrent(), designerEditorAccount.AccountID);
            }
        }

        [Test]
        public void TestPropertyGridUpdatingAfterSelectingSteps()
        {
            WebTestRunner.RunTest(driver =>
            {
                string stepWithOutConnection = "c35fb803-b2e1-4cca-869d-a6f642cdef16"; //simple rule step
                string flowStep = "d80d9d55-421c-4a1f-851f-231b988a4f40";  // Run Flow Step
                var flowDesigner = new SimpleFlowDesignerPage(driver, SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_SIMPLE_FLOW_ID);
                flowDesigner.Canvas.SelectStep(stepWithOutConnection);
                // When the rule step is selected, the quick add panel is shown instead of
                // properties. The assertion sets that as the starting state.
                flowDesigner.RightSideBar.QuickAdd.AssertIsDisplayed();
                flowDesigner.Canvas.SelectStep(flowStep);
                // The sidebar must finish reloading before the check. Otherwise the editor of the
                // previous selection could still be found.
                flowDesigner.RightSideBar.WaitForLoading();
                // The "Flow Input Data" editor only appears for the Run Flow step, which proves
                // the grid was rebuilt for the new selection.
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait(dataLabel: "Flow Input Data"), "Property grid is not updating after clicking on start step");

                // Switching back to the rule step checks that the panel also refreshes in the
                // other direction.
                flowDesigner.Canvas.SelectStep(stepWithOutConnection);
                flowDesigner.RightSideBar.QuickAdd.AssertIsDisplayed();
            });
        }

        [Test]
        public void TestSimpleFlowWithSimpleForm()
        {
            // This test uses the same flow, steps and assertions as
            // TestPropertyGridUpdatingAfterSelectingSteps.
            WebTestRunner.RunTest(driver =>
            {
                string stepWithOutConnection = "c35fb803-b2e1-4cca-869d-a6f642cdef16"; //simple rule step
                string flowStep = "d80d9d55-421c-4a1f-851f-231b988a4f40";  // Run Flow Step
                var flowDesigner = new SimpleFlowDesignerPage(driver, SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_SIMPLE_FLOW_ID);
                flowDesigner.Canvas.SelectStep(stepWithOutConnection);
                flowDesigner.RightSideBar.QuickAdd.AssertIsDisplayed();
                flowDesigner.Canvas.SelectStep(flowStep);
                flowDesigner.RightSideBar.WaitForLoading();
                FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait(dataLabel: "Flow Input Data"), "Property grid is not updating after clicking on start step");

                flowDesigner.Canvas.SelectStep(stepWithOutConnection);
                flowDesigner.RightSideBar.QuickAdd.AssertIsDisplayed();
            });
        }

        [Test]
        public void TestSimpleFlowStepWithNormalForm()
        {
            WebTestRunner.RunTest(driver =>
            {
                //simple flow step registration contains form registration inside
                string simpleFlowStepRegistrationId = "8f22e6ae-acde-11eb-aaa3-408d5c973c5c";
                string stepToChangeForm = "d4cbb7d9-22f4-4067-a348-477ecbafdcfe";
                var flowDesigner = new SimpleFlowDesignerPage(driver, SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, simpleFlowStepRegistrationId);
                flowDesigner.Canvas.SelectStep(stepToChangeForm);
                flowDesigner.RightSideBar.WaitForLoading();
                // The configuration form only appears after toggling to the ConfigFlow view. The
                // control IDs below belong to that form.
                flowDesigner.RightSideBar.Toggle(PropertyGridToggler.ConfigFlow);

                string textBoxId = "8558b668-c916-429e-86eb-a76c42e75296"; //id for textbox1 control present in config flow
                SilverTextBox textBox1 = flowDesigner.RightSideBar.GetComponentByID<SilverTextBox>(textBoxId);
                // The text box value is then asserted, because setting Text may not take effect
                // immediately.
                textBox1.Text = "Dwayne";
                
                textBox1.AssertUntilTextMatch("Dwayne", "Unable to change textbox value of config flow");
                
                string okBtnId = "c97a9506-9b57-4a07-9bf7-a0246babc9c1";  //id for OK button present in config flow
                SilverButton btnOk = flowDesigner.RightSideBar.GetComponentByID<SilverButton>(okBtnId);
                // Clicking OK writes the form's value into the step's "Name" input as a constant.
                btnOk.Click();

                flowDesigner.WaitUntilSpinnerGone();

                // Selecting a different step and then reselecting forces the property grid to
                // reload from stored state. This rules out values that are only still shown on
                // screen.
                flowDesigner.Canvas.SelectStep("4231e18b-e538-4eec-a979-a75bcb78d40f");
                flowDesigner.RightSideBar.WaitForLoading();

                flowDesigner.Canvas.SelectStep(stepToChangeForm);
                flowDesigner.RightSideBar.WaitForLoading();
                SuggestStringEditor theNameValue = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<SuggestStringEditor>("Inputs", "Name", "Name__constant");
                FrameworkUnitTestAssertion.Assert(theNameValue.MatchTextWithWait("Dwayne"), "Name value does not matched, expected: Dwayne and getting: " + theNameValue.Text);

                // A debug run checks the saved value at runtime. The StringEquals rule is expected
                // to return true with "Dwayne".
                DebugDialog _DebugDialog = flowDesigner.Header.Debug();
                _DebugDialog.StartDebugging();
                RuleDebuggerPage ruleDebugger = new RuleDebuggerPage(driver);
                ruleDebugger.SelectTreeNode("StringEquals", 0);

                ruleDebugger.EnsureLogicalResult(expectedResult: true);
                ruleDebugger.Close();
                // The dialog must close fully before the canvas is clicked again.
                ruleDebugger.IsDialogClosed();

                flowDesigner.Canvas.SelectStep(stepToChangeForm);
                flowDesigner.RightSideBar.WaitForLoading();
                flowDesigner.RightSideBar.Toggle(PropertyGridToggler.ConfigFlow);
                // The control is fetched again because the form was rebuilt after the toggle. The
                // earlier reference points to the old element.
                textBox1 = flowDesigner.RightSideBar.GetComponentByID<SilverTextBox>(textBoxId);
                
                string cancelBtnId = "c8fd6bec-bbc5-415e-8636-35040a813c6f"; //id for Cancel button present in config flow
                SilverButton btnCancel = flowDesigner.RightSideBar.GetComponentByID<SilverButton>(cancelBtnId);
                
                textBox1.Text = "admin";
                // Cancel must throw away "admin", so the later check still expects "Dwayne".
                btnCancel.Click();
                flowDesigner.WaitUntilSpinnerGone();

                flowDesigner.Canvas.SelectStep("4231e18b-e538-4eec-a979-a75bcb78d40f");
                flowDesigner.RightSideBar.WaitForLoading();

                flowDesigner.Canvas.SelectStep(stepToChangeForm);
                flowDesigner.RightSideBar.WaitForLoading();
                theNameValue = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<SuggestStringEditor>("Inputs", "Name", "Name__constant");
                FrameworkUnitTestAssertion.Assert(theNameValue.MatchTextWithWait("Dwayne"), "Name value does not matched, expected: Dwayne and getting: " + theNameValue.Text);
            });
        }

        [Test]
        public void TestSimpleFlowStepWithSimpleForm()
        {
            WebTestRunner.RunTest(driver =>
            {
                //simple flow step registration contains form registration inside
                string simpleFlowStepRegistrationId = "036dcd98-ad79-11eb-aaa4-408d5c973c5c";
                string stepToChangeForm = "44b284b1-3603-4771-9c41-dcc330e66217";
                var flowDesigner = new SimpleFlowDesignerPage(driver, SIMPLE_FLOW_DESIGNER_TEST_FOLDER_ID, simpleFlowStepRegistrationId);
                flowDesigner.Canvas.SelectStep(stepToChangeForm);
                flowDesigner.RightSideBar.WaitForLoading();
                flowDesigner.RightSideBar.Toggle(PropertyGridToggler.ConfigFlow);

                string textBoxId = "37f39200-d016-4e7a-bd5d-589ece2fd046"; //id for textbox1 control present in config flow
                // In a simple form the control is a composite text box, and OK and Cancel are both
                // reached through one ButtonPanel component.
                TextBoxCompositeControl textBox1 = flowDesigner.RightSideBar.GetComponentByID<TextBoxCompositeControl>(textBoxId);
                textBox1.Text = "Dwayne";
                textBox1.AssertUntilTextMatch("Dwayne");

                string okBtnId = "06756558-b98c-404c-9a1d-9d9edbc60b69";  //id for OK button present in config flow
                ButtonPanel btnOk = flowDesigner.RightSideBar.GetComponentByID<ButtonPanel>(okBtnId);
                btnOk.ClickOk();

                flowDesigner.WaitUntilSpinnerGone();

                flowDesigner.Canvas.SelectStep("df138977-1e54-4ca5-90df-963d7deb1e2c");
                flowDesigner.RightSideBar.WaitForLoading();

                flowDesigner.Canvas.SelectStep(stepToChangeForm);
                flowDesigner.RightSideBar.WaitForLoading();
                SuggestStringEditor theNameValue = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<SuggestStringEditor>("Inputs", "Name", "Name__constant");
                FrameworkUnitTestAssertion.Assert(theNameValue.MatchTextWithWait("Dwayne"), "Name value does not matched, expected: Dwayne and getting: " + theNameValue.Text);

                DebugDialog _DebugDialog = flowDesigner.Header.Debug();
                _DebugDialog.StartDebugging();
                RuleDebuggerPage ruleDebugger = new RuleDebuggerPage(driver);
                ruleDebugger.SelectTreeNode("StringEquals", 0);

                ruleDebugger.EnsureLogicalResult(expectedResult: true);
                ruleDebugger.Close();
                ruleDebugger.IsDialogClosed();

                flowDesigner.Canvas.SelectStep(stepToChangeForm);
                flowDesigner.RightSideBar.WaitForLoading();
                flowDesigner.RightSideBar.Toggle(PropertyGridToggler.ConfigFlow);
                textBox1 = flowDesigner.RightSideBar.GetComponentByID<TextBoxCompositeControl>(textBoxId);
                textBox1.Text = "admin";
                // The ButtonPanel fetched before the debug run is reused here, while the text box
                // is fetched again. That only works if the panel's element is still valid after
                // the form reloads.
                btnOk.ClickCancel();
                flowDesigner.WaitUntilSpinnerGone();

                flowDesigner.Canvas.SelectStep("df138977-1e54-4ca5-90df-963d7deb1e2c");
                flowDesigner.RightSideBar.WaitForLoading();

                flowDesigner.Canvas.SelectStep(stepToChangeForm);
                flowDesigner.RightSideBar.WaitForLoading();
                theNameValue = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<SuggestStringEditor>("Inputs", "Name", "Name__constant");
                // "Dwayne" is still expected, which proves Cancel did not save "admin".
                FrameworkUnitTestAssertion.Assert(theNameValue.MatchTextWithWait("Dwayne"), "Name value does not matched, expected: Dwayne and getting: " + theNameValue.Text);
            });
        }

    }
}
