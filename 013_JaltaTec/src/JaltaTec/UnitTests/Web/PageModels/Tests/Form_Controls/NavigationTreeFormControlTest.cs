using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls
{
    /// <summary>
    /// Browser tests for the folder-tree form control. Each test starts its own flow from a shared
    /// report, so a test depends only on its flow and the component IDs in that flow.
    /// </summary>
    [TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestCategory("Form Controls")]
    [TestFixture]
    public class NavigationTreeFormControlTest : BaseUnitTest
    {
        #region Test Cases

        /// <summary>
        /// Covers loading, expanding and selecting, and checks that selections from a required tree
        /// and an optional tree carry over to the next form.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = RunFlow(driver, "BasicTestFlow");

                // Component IDs come from the form designed in the flow. If a control is replaced
                // in the designer, its ID must be updated here.
                NavigationTreeFormControl firstNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("1cc2dd4c-83dd-4ef5-bc2c-69eb31d48978");
                NavigationTreeFormControl secondNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("98bbb08e-1fb1-441b-9d28-1b971bf7e96f");
                SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("e481c3f9-5a46-4263-ada1-ff7f5c1de435");

                //Assert Visible navigationtree control is loaded.               
                FrameworkUnitTestAssertion.Assert(firstNavigationTreeControl.IsLoaded, "Fail: NavigationTree control is not loaded on form.");

                //Assert Root folders node are visible.
                FrameworkUnitTestAssertion.Assert(firstNavigationTreeControl.FolderTree.IsNodeVisible("Unit Tests"), "Fail: 'Unit Tests' node is not visible on navigation tree control.");

                //Assert Child node is not visible when root folder is not expanded.
                FrameworkUnitTestAssertion.Assert(firstNavigationTreeControl.FolderTree.IsNodeVisible("UI Testing", false), "Fail: 'UI Testing' node is visible on navigation tree control when 'Unit Tests' folder is collapsed.");

                //Operation: Expand root node by clicking on it.
                firstNavigationTreeControl.FolderTree.Expand("Unit Tests");

                //Assert Root node is expanded after clicking on it.
                FrameworkUnitTestAssertion.Assert(firstNavigationTreeControl.FolderTree.IsExpanded("Unit Tests"), "Fail: 'Unit Tests' node is not expanded after clicking on it.");

                //Assert Child nodes are visible after expanding root node.
                FrameworkUnitTestAssertion.Assert(firstNavigationTreeControl.FolderTree.IsNodeVisible("UI Testing"), "Fail: 'UI Testing' node is not visible on navigation tree control after expanding 'Unit Tests' folder.");

                //Operation: Select folder from visible Navigation Tree Control.
                firstNavigationTreeControl.FolderTree.Click("My Apps");
                // Both trees get a selection before Next, so the mapped form can check the
                // required tree and the optional tree together.
                secondNavigationTreeControl.FolderTree.Click("Inbox");
                nextButton.Click();

                //Wait for form to submit and load new form.
                formDialog.WaitForFormSubmit();

                //The NavigationTree controls of the first form are mapped onto the second form.
                NavigationTreeFormControl firstNavigationTreeMappedControl = formDialog.GetComponentByID<NavigationTreeFormControl>("1cc2dd4c-83dd-4ef5-bc2c-69eb31d48978");
                // These are the first form's IDs on purpose: the mapped form carries the same
                // controls. They are looked up again after submit so that they read the reloaded
                // form, not the one that was replaced.
                NavigationTreeFormControl secondNavigationTreeMappedControl = formDialog.GetComponentByID<NavigationTreeFormControl>("98bbb08e-1fb1-441b-9d28-1b971bf7e96f");

                SilverLabel outputLabel = formDialog.GetComponentByID<SilverLabel>("8b0edad0-18c9-4a4f-bd87-28352654940a");

                //Assert the values entered at the first form are passed to second form.
                firstNavigationTreeMappedControl.NavigationTree.FolderTree.AssertSelectedNode("My Apps", "Fail: On navigationTree 'My Apps' node is not selected when mapping values from first form's required navigation tree.", 10);
                secondNavigationTreeMappedControl.NavigationTree.FolderTree.AssertSelectedNode("Inbox", "Fail: On navigationTree 'Inbox' node is not selected when mapping values from first form's optional navigation tree.", 10);
            });
        }

        /// <summary>
        /// Covers navigation properties (preset selected node, specified root folders), the
        /// required validation and its overridden message, help text and size.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = RunFlow(driver, "BasicPropertyTestFlow");

                NavigationTreeFormControl mainNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("1cc2dd4c-83dd-4ef5-bc2c-69eb31d48978");
                NavigationTreeFormControl providedSelectedNodeNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("21e908ae-39a3-447a-b433-a2b9eff52685");
                NavigationTreeFormControl displayRootFolderNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("6a07b95d-5eb1-4db9-8111-c6955b5c0bb3");
                NavigationTreeFormControl miscellaneousPropertyNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("98bbb08e-1fb1-441b-9d28-1b971bf7e96f");
                SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("e481c3f9-5a46-4263-ada1-ff7f5c1de435");

                //Assert the Navigation related properties.

                //Assert the Default selected navigation node is displayed selected .
                providedSelectedNodeNavigationTreeControl.NavigationTree.FolderTree.AssertSelectedNode("Css", "Fail: On navigationTree 'Css' node is not selected on form load, when passed 'Css' to its 'Provide Selected Node' property.", 10);

                //Assert the Specified root folders entered in the 'Root Folder Name' property .
                string[] expectedRootNode = new[] { "Administration", "Applications", "Designers", "Documentation", "Integrations", "Jobs and Events", "Security", "Settings", "System Data" };
                // The list must match the folders directly under the root given in 'Specify Root
                // Folders'. Adding or renaming a folder there breaks this check.
                displayRootFolderNavigationTreeControl.NavigationTree.FolderTree.AssertRootNodes(expectedRootNode, "Fail: Not getting expected root nodes, when passed 'System' to its 'Specify Root Folders' property.", 5);

                //Assert the field validations properties.
                nextButton.Click();
                //Wait for and assert required field validation.
                FrameworkUnitTestAssertion.Assert((mainNavigationTreeControl.HasFatalValidations()), "Fail: Required validation is not displayed on navigation tree.");
                //Assert Overridden Required validation message.
                FrameworkUnitTestAssertion.Assert(mainNavigationTreeControl.HasValidationWithMessage("Testing Overridden Required Message"), "Fail: Overridden required message is not displayed on navigation tree.");

                //Taking action after validations fired.
                mainNavigationTreeControl.FolderTree.Click("Inbox");
                //Assert that after taking action validation is gone.
                FrameworkUnitTestAssertion.Assert(mainNavigationTreeControl.WaitUntilAllValidationsGone(), "Fail: After selecting a folder required validation is still displayed on navigation tree");

                //Assert the cosmetic properties.

                //Assert the Help Text given via configuration.
                FrameworkUnitTestAssertion.Assert(miscellaneousPropertyNavigationTreeControl.HelpMessage == WebTestConstants.HelpMessage, "Fail: Expected help message is not displayed on navigationTree control. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + miscellaneousPropertyNavigationTreeControl.HelpMessage + "'");

                //Assert width and height property.
                FrameworkUnitTestAssertion.Assert(miscellaneousPropertyNavigationTreeControl.Size.Height == 200, string.Format("Fail: NavigationTree control is not loaded in given height. Given height '200', loaded in height '{0}'", miscellaneousPropertyNavigationTreeControl.Size.Height));
                // The 200-pixel width and height must match the size set on the control in the
                // designer.
                FrameworkUnitTestAssertion.Assert(miscellaneousPropertyNavigationTreeControl.Size.Width == 200, string.Format("Fail: NavigationTree control is not loaded in given width. Given width '200', loaded in width '{0}'", miscellaneousPropertyNavigationTreeControl.Size.Width));
            });
        }

        /// <summary>
        /// Checks visibility and enable rules on one control, first from values chosen on the same
        /// form and then from values mapped across forms.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = RunFlow(driver, "VisibilityRuleTestFlow");

                NavigationTreeFormControl visibleNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("e7339b97-94f0-4a96-9b08-80d22e6789fd");
                NavigationTreeFormControl enableNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("5825460f-23ae-4ff2-a2d5-b7d191fa84b9");
                NavigationTreeFormControl visiblityAndEnableNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("f45f2001-e90e-4358-9036-514be6a8de4f");
                SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                //Assert that Visiblity NavigationTree control is not visible when InitiallyVisible is set to false.
                FrameworkUnitTestAssertion.Assert(!visiblityAndEnableNavigationTreeControl.IsVisible(), "Fail: NavigationTree control is still visible when InitiallyVisible is set to false.");

                //Assert that Visiblity NavigationTree control is not enabled when InitiallyEnable is set to false.
                FrameworkUnitTestAssertion.Assert(visiblityAndEnableNavigationTreeControl.IsDisabled(), "Fail: NavigationTree control is still enable when InitiallyEnable is set to false.");

                //Operation: Pass associated value to Visiblity Rule.
                visibleNavigationTreeControl.FolderTree.Click("Unit Tests");

                //Assert that visibility NavigationTree get visible after the visibility rule gets triggered.
                FrameworkUnitTestAssertion.Assert(visiblityAndEnableNavigationTreeControl.IsVisibleWithWait(), "Fail: Visibility Rule - NavigationTree control is not visible, even after passing correct value to visibility rule.");
                // This runs before the enable rule is triggered, to show that the visibility rule
                // only shows the control and does not also enable it.
                FrameworkUnitTestAssertion.Assert(visiblityAndEnableNavigationTreeControl.IsDisabled(), "Fail: NavigationTree control get enabled after making NavigationTree visible.");

                //Operation: Pass associated value to Enable Rule.
                enableNavigationTreeControl.FolderTree.Click("User Test Folder");

                //Assert that visibility NavigationTree gets enabled after the enable rule gets triggered.
                FrameworkUnitTestAssertion.Assert(visiblityAndEnableNavigationTreeControl.IsEnabledWithWait(), "Fail: Visibility Rule - NavigationTree control is not enable, even after passing correct value to visibility rule.");

                // Submitting moves to a form whose hidden and disabled trees have their own IDs,
                // different from the first form's.
                nextButton.Click();
                formDialog.WaitForFormSubmit();

                NavigationTreeFormControl enableMappedTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("5cdc7b6d-ac2e-49ad-be23-0375f309c25d");
                NavigationTreeFormControl visibleMappedTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("8baed621-e590-4948-89db-2195ea925ff7");
                //Go back to first form
                SilverPreviousButton previousButton = formDialog.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                //Assert that Visiblity NavigationTree control is not visible when InitiallyVisible is set to false.
                FrameworkUnitTestAssertion.Assert(!visibleMappedTreeControl.IsVisible(), "Fail: HiddenNavigationTree control is visible when InitiallyVisible is set to false.");

                //Assert that Visiblity NavigationTree control is not enabled when InitiallyEnable is set to false.
                FrameworkUnitTestAssertion.Assert(enableMappedTreeControl.IsDisabled(), "Fail: DisableNavigationTree control is enabled when InitiallyEnable is set to false.");

                //Goto first form
                previousButton.Click();
                //Wait for form to load.
                formDialog.WaitForFormSubmit();

                // After Previous, every control is looked up again, the Next button included, even
                // though its ID equals nextButton's. The earlier lookup belongs to a form that has
                // since been replaced.
                SilverCheckBox visibleSilverCheckBox = formDialog.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox enabledSilverCheckBox = formDialog.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                SilverButton nextBtn = formDialog.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // These checkboxes feed the visibility and enable expressions on the next form, so
                // both must be set before Next is clicked.
                visibleSilverCheckBox.Value = true;
                enabledSilverCheckBox.Value = true;
                nextBtn.Click();
                //Wait for form to load.
                formDialog.WaitForFormSubmit();

                // These are looked up again after the second submit, since the form was rebuilt
                // and the earlier lookups point at the old one.
                NavigationTreeFormControl enabledMappedTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("5cdc7b6d-ac2e-49ad-be23-0375f309c25d");
                NavigationTreeFormControl visibleMappedTreeControl1 = formDialog.GetComponentByID<NavigationTreeFormControl>("8baed621-e590-4948-89db-2195ea925ff7");

                //Assert that NavigationTree get visible and enable after enable rule triggered through mapped expression at upcoming form.
                FrameworkUnitTestAssertion.Assert(visibleMappedTreeControl1.IsVisibleWithWait(), "Fail: VisibleNavigationTree control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                // Both controls start out hidden and disabled by their initial settings, so only
                // the mapped checkbox values can change them.
                FrameworkUnitTestAssertion.Assert(enabledMappedTreeControl.IsEnabledWithWait(), "Fail: EnabledNavigationTree control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }

        /// <summary>
        /// Each key sent to the tree is bound to a different trigger: 'v' runs validation, 'd' runs
        /// a dataflow, 'c' moves focus to a control and 't' triggers an action.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = RunFlow(driver, "KeyTriggerTestFlow");

                // The tree has tab index 1, so it should hold focus as soon as the form loads.
                SilverTextBox firstTextBoxControl = formDialog.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                SilverTextBox secondTextBoxControl = formDialog.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                NavigationTreeFormControl navigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("8172d70d-9465-4567-b3f7-4457e0672ced");

                //Assert that NavigationTree control is loaded on form.
                FrameworkUnitTestAssertion.Assert(navigationTreeControl.IsLoaded, "Fail: NavigationTree control is not loaded on form.");

                //Assert that firstTextBoxControl control is loaded on form.
                FrameworkUnitTestAssertion.Assert(firstTextBoxControl.IsLoaded, "Fail: firstTextBox control is not loaded on form.");

                //Assert that focus is on the NavigationTree control.
                FrameworkUnitTestAssertion.Assert(navigationTreeControl.IsActiveWithWait(), "Fail: NavigationTree control does not get focused on form load, when given tab index as 1.");

                //Operation: Trigger Validation.
                navigationTreeControl.SendKey("v");

                //Assert that validation of 'firstTextBoxControl control' is triggered.
                FrameworkUnitTestAssertion.Assert(firstTextBoxControl.HasValidationWithMessage("TextBox can not be empty."), " Fail: KeyTrigger - Run Validation, firstTextBox control does not have validation after pressing key 'v'.");

                //Operation: Fill firstTextBoxControl.
                firstTextBoxControl.Text = "Testing";
                //Operation: Set focus on the NavigationTree control.
                navigationTreeControl.SetFocus();

                //Assert that focus is on the NavigationTree control.
                FrameworkUnitTestAssertion.Assert(navigationTreeControl.IsActiveWithWait(), "Fail: NavigationTree control does not get focused, even after setting focus on it.");

                //Operation: Trigger Run DataFlow.
                navigationTreeControl.SendKey("d");
                //Assert that text of 'secondTextBoxControl control' is matching with text of 'firstTextBoxControl control' control after running dataflow.
                secondTextBoxControl.AssertUntilTextMatch(firstTextBoxControl.Text, " Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running dataflow by pressing key 'd'.");

                //Assert that focus of the Navigation control has not been change after running dataflow.
                FrameworkUnitTestAssertion.Assert(navigationTreeControl.IsActiveWithWait(), "Fail: The focus of NavigationTree control has gone, after running dataflow.");

                //Operation: Trigger Goto Control.
                navigationTreeControl.SendKey("c");
                //Assert that 'nextButton control' has focus after going to it by triggering key 'c'.
                FrameworkUnitTestAssertion.Assert(nextButton.IsActive(), "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");

                // Key 'c' moved focus to nextButton, and the triggers only fire while the tree has
                // focus. Without refocusing, pressing 't' would go to the button instead.
                navigationTreeControl.SetFocus();
                //Assert that focus is on the NavigationTree control.
                FrameworkUnitTestAssertion.Assert(navigationTreeControl.IsActiveWithWait(), "Fail: NavigationTree control does not get focused, even after setting focus on it, after going to nextButton control");

                //Operation: Trigger TrigerAction.
                navigationTreeControl.SendKey("t");
                //Wait for form to submit and load new form.
                formDialog.WaitForFormSubmit();
                // This button has a different ID from the first form's Next button, so finding it
                // proves that the 't' trigger submitted the form and a new one loaded.
                SilverButton secondFormNextButton = formDialog.GetComponentByID<SilverButton>("3caeaa5f-4e9e-4643-a177-fd80749687a4");

                //Assert that 'secondFormNextButton control' is loaded on second form, after triggering action(i.e. click on nextButton).
                FrameworkUnitTestAssertion.Assert(secondFormNextButton.IsLoaded, "Fail: KeyTrigger - TrigerAction, SecondFormnextButton control does not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }

        /// <summary>
        /// Selecting the right folder should satisfy an outcome rule that leaves the form on its
        /// own.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = RunFlow(driver, "OutcomeRuleTestFlow");
                NavigationTreeFormControl firstTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("1d7596e8-43d9-458f-8e00-f1292b135699");
                NavigationTreeFormControl secondTreeFormControl = formDialog.GetComponentByID<NavigationTreeFormControl>("03b954fc-a767-4285-b9b9-9aa10f862a6d");

                //Operation: Pass value accurately according to outcome rule trigger with dataFlow associated to it.
                secondTreeFormControl.FolderTree.Click("Unit Tests");
                // The outcome rule submits the form with no button click, so the test waits for
                // the spinner instead of calling WaitForFormSubmit.
                formDialog.WaitUntilSpinnerGone();

                // This button exists only on the form reached through the outcome, so finding it
                // proves the outcome was taken.
                SilverPreviousButton previousButton = formDialog.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                //Assert that previous button is loaded after triggering outcome rule.
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: previous button control does not loaded on next form, after triggering outcome rule.");
            });
        }

        /// <summary>
        /// Checks three validation rule triggers (on form show, on all outcomes, on value changed)
        /// along with their custom styles and the default style shown once each rule passes.
        /// </summary>
        [Test]
        public void ValidationRuleWithStyleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The flow name must match the report row text exactly as written, casing
                // included.
                FormDialog formDialog = RunFlow(driver, "ValidationRuleWIthStyleTestFlow");

                // The four trees are set up with different rule triggers and styles, so one
                // control's settings cannot hide another's.
                NavigationTreeFormControl duringLifecycleNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("86341136-b30e-4814-ac16-46c2de3522a0");
                NavigationTreeFormControl allOutcomeNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("6250297e-127a-485c-be6a-5711cb19f3c1");
                NavigationTreeFormControl valueChangedNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("8edb8868-2aa7-4520-84ba-eee898962edd");
                NavigationTreeFormControl valueChangedCssNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("0ad1c53b-c690-4d01-a992-fc78896d3873");
                SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("4eb2de9f-9abd-4b13-b046-6a061c73ed0f");

                //Assert Fatal Validation trigger on formShow event is triggered with custom given values.
                FrameworkUnitTestAssertion.Assert(duringLifecycleNavigationTreeControl.HasValidationWithMessage("Fatal Rule Validation Broken:- Unit Tests Folder Should Be Selected."), "Fail: Given fatal validation text is not displayed on navigationTree having rule trigger on form show.");
                //Assert custom given style of fatal validation.
                duringLifecycleNavigationTreeControl.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Text, "rgba(171, 116, 213, 1)", "rgba(64, 175, 255, 1)");

                //Operation: Pass associated value to tree navigation control.
                duringLifecycleNavigationTreeControl.FolderTree.Click("Unit Tests");
                //Assert that validation disappear after passing correct value.
                FrameworkUnitTestAssertion.Assert(duringLifecycleNavigationTreeControl.WaitUntilAllValidationsGone(), "Fail: After passing  correct value according to validation rule, fatal validation trigger on form show is still displayed on navigationTree.");
                //Assert that default style of validation get applied when validation disappears.
                duringLifecycleNavigationTreeControl.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Text, "rgba(0, 32, 96, 1)", "rgba(255, 255, 204, 1)");
                //Assert that valid message is displayed when no validation
                FrameworkUnitTestAssertion.Assert(duringLifecycleNavigationTreeControl.HasValidMessage("All Good"), "Fail : Expected valid validation message is not displayed on navigationTree, when navigationTree has no validation.");

                // The warning rule runs on outcomes only, so the first Next click is what raises
                // it.
                nextButton.Click();
                //Assert Fatal Validation trigger on all outcome event is triggered with custom given values.
                FrameworkUnitTestAssertion.Assert(allOutcomeNavigationTreeControl.HasValidationWithMessage("Warning Rule Validation Broken:- Unit Tests Folder Should Be Selected."), "Fail: Given warning validation text is not displayed on navigationTree having rule trigger on all outcome.");
                //Assert custom given style of warning validation.
                allOutcomeNavigationTreeControl.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Text, "rgba(128, 96, 0, 1)", "rgba(255, 192, 0, 1)");

                //Operation: Pass associated value to tree navigation control.
                allOutcomeNavigationTreeControl.FolderTree.Click("Unit Tests");
                // Selecting the right folder does not re-check an outcome-triggered rule, so Next
                // is clicked again to clear the warning.
                nextButton.Click();
                //Assert that validation disappear after passing correct value.
                FrameworkUnitTestAssertion.Assert(allOutcomeNavigationTreeControl.WaitUntilAllValidationsGone(), "Fail: After passing  correct value according to validation rule, warning validation trigger on all outcome is still displayed on navigationTree.");
                //Assert that default style of validation get applied when validation disappears.
                allOutcomeNavigationTreeControl.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Text, "rgba(0, 32, 96, 1)", "rgba(255, 255, 204, 1)");
                //Assert that valid message is displayed when no validation
                FrameworkUnitTestAssertion.Assert(allOutcomeNavigationTreeControl.HasValidMessage("All Good"), "Fail : Expected valid validation message is not displayed on navigationTree, when navigationTree has no validation.");

                //Assert Valid Validation trigger on valueChanged event is triggered with custom given values.
                //Operation: Change value to trigger validation
                valueChangedNavigationTreeControl.FolderTree.Click("User Test Folder");
                //Assert that fatal validation is triggered with message and custom given to style.
                FrameworkUnitTestAssertion.Assert(valueChangedNavigationTreeControl.HasValidationWithMessage("Fatal Rule Validation Broken:- Unit Tests Folder Should Be Selected."), "Fail: Given fatal validation text is not displayed on navigationTree having rule trigger on value changed.");
                //Assert custom given style of fatal validation.
                valueChangedNavigationTreeControl.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(112, 48, 160, 1)", "rgba(255, 0, 0, 1)");

                //Operation: Pass associated value to tree navigation control.
                valueChangedNavigationTreeControl.FolderTree.Click("Unit Tests");
                //Assert that fatal validation disappear after passing correct value.
                FrameworkUnitTestAssertion.Assert(valueChangedNavigationTreeControl.WaitUntilAllValidationsGone(), "Fail: After passing  correct value according to validation rule, fatal validation trigger on value changed is still displayed on navigationTree.");
                //Assert that default style of validation get applied when validation disappears.
                valueChangedNavigationTreeControl.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(56, 24, 80, 1)", "rgba(121, 255, 182, 1)");
                //Assert that valid message is displayed when no validation
                FrameworkUnitTestAssertion.Assert(valueChangedNavigationTreeControl.HasValidMessage("All Good !!"), "Fail : Expected valid validation message is not displayed on navigationTree, when navigationTree has no validation.");
            });
        }

        /// <summary>
        /// Checks that dataflows run at startup, on a timed event, on value change and through a
        /// producer attribute.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = RunFlow(driver, "DataFlowTestFlow");

                // Read without a wait, because the startup dataflow is expected to have finished
                // by the time the form is returned as loaded.
                NavigationTreeFormControl runAtStartupNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("e04a724a-e773-4444-b928-ef5960331c88");
                NavigationTreeFormControl autoRunNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("c6ca0d51-d218-408c-82cf-9642480a9b82");
                SilverButton nextButton = formDialog.GetComponentByID<SilverButton>("b051aef2-d433-4056-a276-1f8307422203");

                //Assert the 'Run DataFlow at statup'.
                FrameworkUnitTestAssertion.Assert(runAtStartupNavigationTreeControl.FolderTree.SelectedNode == "User Test Folder", "Fail: On navigationTree 'User Test Folder' node is not selected via dataflow run at startup, selected node '" + runAtStartupNavigationTreeControl.FolderTree.SelectedNode + "'.");

                // Selecting 'Unit Tests' first moves the tree off 'User Test Folder', so only the
                // timed dataflow can put it back and the next assertion cannot pass by accident.
                autoRunNavigationTreeControl.FolderTree.Click("Unit Tests");
                //Operation: Wait for dataFlow to automatically run via dataFlowEvent i.e. at '5 sec'.

                //Assert the 'Run DataFlow automatically'.
                autoRunNavigationTreeControl.NavigationTree.FolderTree.AssertSelectedNode("User Test Folder", "Fail: On navigationTree 'User Test Folder' node is not selected via dataflow auto run at 5sec.", 7);

                nextButton.Click();
                //Wait for form to submit and load mapped form.
                formDialog.WaitForFormSubmit();

                NavigationTreeFormControl runAtMapnavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("3f038ca1-1935-4811-9c80-9093b5aad0bc");
                // This ID and the producer's ID below are the same as the first form's, because
                // the mapped form reuses those controls. A failed lookup here means the mapping
                // form was redesigned, not that the values failed to map.
                NavigationTreeFormControl autoRunMapnavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("c6ca0d51-d218-408c-82cf-9642480a9b82");
                NavigationTreeFormControl producerNavigationTree = formDialog.GetComponentByID<NavigationTreeFormControl>("e04a724a-e773-4444-b928-ef5960331c88");
                NavigationTreeFormControl runProducerNavigationTree = formDialog.GetComponentByID<NavigationTreeFormControl>("ac7ad52b-6b74-4aa9-ab93-43192a314c48");

                //Operation: Select folder to result in the producer data to be passed.
                runAtMapnavigationTreeControl.FolderTree.Click("System");
                //Assert the 'Run DataFlow at value changed'.
                runAtMapnavigationTreeControl.NavigationTree.FolderTree.AssertSelectedNode("User Test Folder", "Fail: On navigationTree 'User Test Folder' node is not selected via dataflow run at value changed.", 10);

                // Choosing in the producer tree feeds runProducerNavigationTree, which should then
                // show the same node.
                producerNavigationTree.FolderTree.Click("My Apps");
                //Assert the 'Attribute as producer'.
                runProducerNavigationTree.NavigationTree.FolderTree.AssertSelectedNode("My Apps", "Fail: On navigationTree 'My Apps' node is not selected when passing it via producer.", 10);
            });
        }


        /// <summary>
        /// Checks that CSS classes apply to the tree's container and to a node's text.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDialog formDialog = RunFlow(driver, "DisplayAttributeTestFlow");

                NavigationTreeFormControl containerNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("3c873d12-3d9d-48f3-a8ab-93932e65d299");
                NavigationTreeFormControl nodeTextNavigationTreeControl = formDialog.GetComponentByID<NavigationTreeFormControl>("93fc9779-f956-408b-955d-18a9de6ae5b6");

                //Assert the css style on the container of navigation tree.
                containerNavigationTreeControl.AssertCssStyleOfContainer("font-family", "\"arial black\"", "Fail: Expected font-family is not applied on navigation tree via CSS class.");
                containerNavigationTreeControl.AssertCssStyleOfContainer("font-style", "italic", "Fail: Expected font-style is not applied on navigation tree via CSS class.");
                // Expected colors use the computed rgba form that Selenium returns from a CSS
                // query, not the hex or named value set in the class.
                containerNavigationTreeControl.AssertCssStyleOfContainer("color", "rgba(255, 255, 255, 1)", "Fail: Expected color is not applied on node of navigation tree via CSS class.");
                containerNavigationTreeControl.AssertCssStyleOfContainer("background-color", "rgba(128, 0, 128, 1)", "Fail: Expected background-color is not applied on navigation tree via CSS class.");
                containerNavigationTreeControl.AssertCssStyleOfContainer("border-style", "solid", "Fail: Expected border-style is not applied on navigation tree via CSS class.");
                containerNavigationTreeControl.AssertCssStyleOfContainer("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on navigation tree via CSS class.");
                containerNavigationTreeControl.AssertCssStyleOfContainer("border-width", "2px", "Fail: Expected border-width is not applied on navigation tree via CSS class.");
                containerNavigationTreeControl.AssertCssStyleOfContainer("border-radius", "6px", "Fail: Expected border-radius is not applied on navigation tree via CSS class.");

                //Assert the css style on the node text of navigation tree.
                nodeTextNavigationTreeControl.AssertCssStyleOfNodeText("Inbox", "font-family", "chiller", "Fail: Expected font-family is not applied on node text of navigation tree via CSS class.");
                // Node text is checked on 'Inbox' only, so that node must stay visible without
                // expanding anything.
                nodeTextNavigationTreeControl.AssertCssStyleOfNodeText("Inbox", "color", "rgba(255, 255, 255, 1)", "Fail: Expected color is not applied on node text of navigation tree via CSS class.");
                nodeTextNavigationTreeControl.AssertCssStyleOfNodeText("Inbox", "background-color", "rgba(0, 0, 0, 1)", "Fail: Expected background-color is not applied on node text of navigation tree via CSS class.");
                nodeTextNavigationTreeControl.AssertCssStyleOfNodeText("Inbox", "border-style", "solid", "Fail: Expected border-style is not applied on node text of navigation tree via CSS class.");
                // Left and right border colors are checked one at a time because they differ on
                // node text, and a single border-color query would not return one value for both
                // sides.
                nodeTextNavigationTreeControl.AssertCssStyleOfNodeText("Inbox", "border-left-color", "rgba(0, 128, 0, 1)", "Fail: Expected border-left-color is not applied on node text of navigation tree via CSS class.");
                nodeTextNavigationTreeControl.AssertCssStyleOfNodeText("Inbox", "border-right-color", "rgba(51, 102, 255, 1)", "Fail: Expected border-right-color is not applied on node text of navigation tree via CSS class.");
                nodeTextNavigationTreeControl.AssertCssStyleOfNodeText("Inbox", "border-width", "4px", "Fail: Expected border-width is not applied on node text of navigation tree via CSS class.");
                nodeTextNavigationTreeControl.AssertCssStyleOfNodeText("Inbox", "border-radius", "4px", "Fail: Expected border-radius is not applied on node text of navigation tree via CSS class.");
            });
        }

        #endregion Test Cases

        #region Private_Helper_Methods

        /// <summary>
        /// Runs the flow.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="flowName">Name of the flow.</param>
        /// <returns>FormDialog.</returns>
        private FormDialog RunFlow(RemoteWebDriver driver, string flowName)
        {
            // All test flows are listed on the report in this portal page, so every test starts
            // from the same page.
            HomePage homePage = new HomePage(driver, "560fc242-cfe1-11e9-97c0-902b34399dbf", "List");
            // The portal spinner must be gone before the report part is looked up, or the lookup
            // may hit a page that is still loading.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

            //Get the report.
            ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // Grid mode is required because the row action below goes through GridView.
            reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            reportViewer.WaitUntilSpinnerGone();
            // The rows must be loaded before an action is run on one of them. Example message:
            // "Fail: Data on 'NavigationTree' designer project is not loaded ".
            FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsDataLoaded(10), "Fail: Data on 'NavigationTree' " + "Designer Project".ToLower() + " is not loaded ");
            //Operation: Run the flow from its row of the report.
            reportViewer.ReportViewer.GridView.ExecuteActionForRow(flowName, "Run Flow");

            // The dialog opens only after the flow's first form has loaded, so this wait must come
            // before FormDialog wraps the page.
            reportViewer.WaitUntilSpinnerGone();
            // The dialog is built on the home page, so all later component lookups search the same
            // browser page.
            return new FormDialog(homePage);
        }


        #endregion Private_Helper_Methods
    }
}
