/*
 * Runs browser checks of a tab-container form control through page models, using the NUnit and
 * Selenium types imported here. Each test opens a flow or home page by id, finds components by
 * GUID, acts on them, and asserts through FrameworkUnitTestAssertion. Page creation goes through
 * the virtual RunFlow, and validation wiring through the virtual ValidationProvider factory, so a
 * derived fixture can swap either one. Most tests follow the same order: find the control, wait
 * for a spinner where needed, select a tab, then read the controls inside it. Several tests move
 * to later forms by clicking a button and waiting again. TabsVisibilityTest is a shared body
 * called from two tests that start from different flows.
 */
using NUnit.Framework;
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Design.Properties;
using DataRepeater = JaltaTec.UnitTests.Web.PageModels.Controls.UserControls.DataRepeater;
using DataRepeaterAddButton = JaltaTec.UnitTests.Web.PageModels.Controls.UserControls.DataRepeaterAddButton;
using DataRepeaterRemoveButton = JaltaTec.UnitTests.Web.PageModels.Controls.UserControls.DataRepeaterRemoveButton;
using MergeEditor = JaltaTec.UnitTests.Web.PageModels.Controls.MergeEditor;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverDynamicDataGrid = JaltaTec.UnitTests.Web.PageModels.Controls.SilverDynamicDataGrid;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverLabel = JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel;
using SilverPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverPreviousButton;
using SilverTextArea = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextArea;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;
using SilverToggleButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverToggleButton;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts
{
    /// <summary>
    /// The category attribute groups this fixture under a pair of strings. NUnit finds the class
    /// through TestFixture and runs each Test-marked method as its own case inside a
    /// WebTestRunner.RunTest lambda.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Layouts")]
    [TestFixture]
    public class SilverTabContainerTest : BaseUnitTest
    {
        /// <summary>
        /// Builds the page model that the flow-based tests start from, passing the driver and id
        /// straight into RunFlowPage. The return type is BasePage and the tests call only BasePage
        /// members on the result, so an override can return another page type without changing any
        /// test body.
        /// </summary>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            return new RunFlowPage(driver, id);
        }

        /// <summary>
        /// A factory, not a provider instance. Call sites pass a control's own
        /// ValidationParameters, taken from InitializeValidationParam, and assign the returned
        /// IValidationProvider to that control's Validation property. Each control therefore gets
        /// its own provider, built from its own parameters. The property is virtual, so a derived
        /// fixture can supply a different provider type.
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider => (validationParam) => new ValidationProvider(validationParam);

        /// <summary>
        /// Checks one form's static tab setup in order. First come a left-header container's tabs,
        /// default selection, colour and exact size. Next is a top-header container whose tabs are
        /// visited one by one to find one control per tab. Then a chain of four nested containers
        /// is reached tab by tab. The last step compares the help message. Each later lookup
        /// depends on the tab selected just before it, so the SelectTab order matters.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The test body is a lambda that RunTest calls with the RemoteWebDriver, which RunFlow
            // needs to build the page model.
            WebTestRunner.RunTest((driver) =>
            {
                // The GUID is the flow id handed to RunFlow. Each test that starts a flow in this
                // fixture uses a different id.
                var flowPage = RunFlow(driver, "050f8caf-98dc-11e9-a62f-9cb6d0d24086");
                // BasicTest waits with WaitUntilSpinnerGone before its first lookup. Later tests
                // call WaitForPortalSpinner at this point, and VisibilityRuleTest,
                // CustomValidationStyleTest, DisplayAttributeTest and ControlsSizeTest call
                // neither.
                flowPage.WaitUntilSpinnerGone();

                // assertion for tab container which hidden at start-up.
                var tabContainer = flowPage.GetComponentByID<SilverTabContainer>("b377ea1e-9957-453c-ab24-f1ce5aeeb672");
                // Later calls on tabContainer depend on this container being present, so a false
                // IsLoaded stops the test here with a clear message.
                FrameworkUnitTestAssertion.Assert(tabContainer.IsLoaded, "Fail: silverTabContainer is not loaded on the form.");

                // Assertion for tabs present inside the container
                tabContainer.TabControl.AssertTabs("Tab A", "Tab B", "Selected Tab");

                // No tab is clicked before this check, so 'Selected Tab' has to be selected by the
                // form itself on load. The second argument, 2, goes to the wait helper. Most
                // default-selection checks in this file pass 2, while checks after a click in the
                // later tests pass 10.
                FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabSelectedWithWait("Selected Tab", 2), "Fail: Given default tab from data name - 'Selected Tab' is not selected, on form load.");

                // Assertion for Tab Font-Color.
                tabContainer.TabControl.AssertTabStyle("Selected Tab", "color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on selected tab text.");

                // A boolean check of header placement. The same helper is negated for the next
                // container, where false is taken to mean the header sits at the top.
                FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabHeaderPlacedAtLeft(), "Fail: Tab header is not placed at left, after passing value as 'Left' to its 'Tab Header Placement' property.");

                // Exact pixel equality with no tolerance: a height of 299 or 301 fails. The
                // interpolated message is built before Assert runs, so Size is read a second time
                // on every pass, not only when the check fails.
                FrameworkUnitTestAssertion.Assert(tabContainer.Size.Height == 300, $"Fail: SilverTabContainer layout is not loaded in given height. Given height '300', loaded in height '{tabContainer.Size.Height}'");
                // Same exact check for width, expecting 200.
                FrameworkUnitTestAssertion.Assert(tabContainer.Size.Width == 200, $"Fail: SilverTabContainer layout is not loaded in given width. Given width '200', loaded in width '{tabContainer.Size.Width}'");

                // This container is found once and reused after each SelectTab below. The same
                // page-model object must therefore reflect whichever tab is currently shown.
                var tabContainerDefaultSelectedOnLoad = flowPage.GetComponentByID<SilverTabContainer>("4364fd97-ab96-49e8-b61f-eea3dec07a3a");

                var checkBoxTab = "Check Box";
                // 'Check Box' must be selected on load without a click. That is why its control is
                // read before any SelectTab call on this container.
                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.TabControl.IsTabSelectedWithWait(checkBoxTab, 2), string.Format("Fail: Passed as 'Default Selected Tab' - '{0}' tab is not selected, on form load.", checkBoxTab));

                // Negated placement check: this container is expected not to have its header at
                // the left.
                FrameworkUnitTestAssertion.Assert(!tabContainerDefaultSelectedOnLoad.TabControl.IsTabHeaderPlacedAtLeft(), "Fail: Tab header is not placed at Top, after passing value as 'Top' to its 'Tab Header Placement' property.");

                // GetControlInTab takes the tab name and the control's GUID. Here the tab was
                // confirmed selected just before the lookup, and the tabs below follow the same
                // pattern.
                var checkBox = tabContainerDefaultSelectedOnLoad.GetControlInTab<SilverCheckBox>(checkBoxTab, "dae6d977-76a3-48f9-be7e-4401974035ea");

                // IsLoaded only shows that the control exists.
                FrameworkUnitTestAssertion.Assert(checkBox.IsLoaded, "Fail: CheckBox control is not loaded inside the " + checkBoxTab + " tab");

                // This second check ties the control's ComponentId to the named tab, so finding
                // the control is not enough: it must belong to 'Check Box'.
                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.TabControl.TabHasControl(checkBoxTab, checkBox.ComponentId), "Fail : CheckBox control is not present inside'" +
                   checkBoxTab + " tab'.");

                // The tab name is held in a variable so that the selection, the wait, the lookup
                // and both messages all use the same string.
                var dataGridTab = "Data Grid";

                // Selects the tab first. The selection check that follows means the lookup below
                // runs only after the tab switch has been confirmed or the test has failed.
                tabContainerDefaultSelectedOnLoad.TabControl.SelectTab(dataGridTab);

                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.TabControl.IsTabSelectedWithWait(dataGridTab, 2), "Fail : '" + dataGridTab + "' is not selected, after clicking on it.");

                // Looked up after 'Data Grid' is confirmed selected. The per-tab steps are:
                // select, wait, look up, loaded check, membership check.
                var dataGrid = tabContainerDefaultSelectedOnLoad.GetControlInTab<SilverDynamicDataGrid>(dataGridTab, "7e3bdeb4-592a-4ff8-9302-268b96f04942");

                FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, "Fail: DataGrid control is not loaded inside the " + dataGridTab + " tab");

                // Confirms the grid belongs to 'Data Grid' and not to the 'Check Box' tab shown
                // earlier.
                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.TabControl.TabHasControl(dataGridTab, dataGrid.ComponentId), "Fail : DataGrid control is not present inside'" +
                   dataGridTab + " tab'.");

                var textBoxTab = "Text Box";

                // The same select, wait, look up and verify steps, applied to the 'Text Box' tab.
                tabContainerDefaultSelectedOnLoad.TabControl.SelectTab(textBoxTab);

                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.TabControl.IsTabSelectedWithWait(textBoxTab, 2), "Fail : '" + textBoxTab + "' is not selected, after clicking on it.");

                // Runs once 'Text Box' is confirmed selected, so the text box is read while its
                // own tab is shown.
                var textBox = tabContainerDefaultSelectedOnLoad.GetControlInTab<SilverTextBox>(textBoxTab, "5f5e09f5-adc4-445f-8dd9-9ecee917520f");

                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox control is not loaded inside the " + textBoxTab + " tab");

                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.TabControl.TabHasControl(textBoxTab, textBox.ComponentId), "Fail : TextBox control is not present inside'" +
                                   textBoxTab + " tab'.");

                var mergeEditorTab = "Merge Editor";

                // The last single-control tab of this container, following the same steps.
                tabContainerDefaultSelectedOnLoad.TabControl.SelectTab(mergeEditorTab);

                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.TabControl.IsTabSelectedWithWait(mergeEditorTab, 2), "Fail : '" + mergeEditorTab + "' is not selected, after clicking on it.");

                // MergeEditor resolves to the page-model type through the alias in the imports,
                // not to any other type with that name.
                var mergeEditor = tabContainerDefaultSelectedOnLoad.GetControlInTab<MergeEditor>(mergeEditorTab, "282cc2fd-b176-486d-aa6e-4582d60687fe");

                FrameworkUnitTestAssertion.Assert(mergeEditor.IsLoaded, "Fail: MergeEditor control is not loaded inside the " + mergeEditorTab + " tab");

                // This membership check is the last use of this container until the help-message
                // check at the end of the test.
                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.TabControl.TabHasControl(mergeEditorTab, mergeEditor.ComponentId), "Fail : MergeEditor control is not present inside'" +
                                   mergeEditorTab + " tab'.");

                // Assertion for tabContainer nested with-in another tabContainer.
                var firstTabContainer = flowPage.GetComponentByID<SilverTabContainer>("ef81f0af-1a74-421a-ad99-8a1bb06ef4b5");

                // The outermost container of the nested chain is not clicked. 'First Tab A' must
                // be its default selection.
                var firstTabContainerTabName = "First Tab A";

                FrameworkUnitTestAssertion.Assert(firstTabContainer.TabControl.IsTabSelectedWithWait(firstTabContainerTabName, 2), "Fail : '" + firstTabContainerTabName + "' tab is not selected, on form load.");

                // The second container is found inside the first one's tab, not on the page. The
                // lookup therefore runs only after 'First Tab A' is confirmed selected.
                var secondTabContainer = firstTabContainer.GetControlInTab<SilverTabContainer>(firstTabContainerTabName, "13725c83-267c-4dc2-9091-7bac75a34d57");

                // The second container must be present before its own TabControl is used below.
                FrameworkUnitTestAssertion.Assert(secondTabContainer.IsLoaded, "Fail: secondTabContainer is not loaded inside the " + firstTabContainerTabName + " tab");

                var secondTabContainerTabName = "Second Tab B";

                // At each nested level a tab is clicked before the next container inside it is
                // looked up. Skipping a SelectTab would leave the next container in a tab that is
                // not shown.
                secondTabContainer.TabControl.SelectTab(secondTabContainerTabName);

                FrameworkUnitTestAssertion.Assert(secondTabContainer.TabControl.IsTabSelectedWithWait(secondTabContainerTabName, 2), "Fail : '" + secondTabContainerTabName + "' tab is not selected, after clicking on it.");

                // The third container is reached through the second container's 'Second Tab B'.
                var thirdTabContainer = secondTabContainer.GetControlInTab<SilverTabContainer>(secondTabContainerTabName, "8bd14c27-a517-40a1-a9c2-f28c8095d90d");

                FrameworkUnitTestAssertion.Assert(thirdTabContainer.IsLoaded, "Fail: thirdTabContainer is not loaded inside the " + secondTabContainerTabName + " tab");

                var thirdTabContainerTabName = "Third Tab C";

                // Selects the tab that holds the fourth container.
                thirdTabContainer.TabControl.SelectTab(thirdTabContainerTabName);

                FrameworkUnitTestAssertion.Assert(thirdTabContainer.TabControl.IsTabSelectedWithWait(thirdTabContainerTabName, 2), "Fail : '" + thirdTabContainerTabName + "' tab is not selected, after clicking on it.");

                // The fourth and deepest container, found inside 'Third Tab C'.
                var fourthTabContainer = thirdTabContainer.GetControlInTab<SilverTabContainer>(thirdTabContainerTabName, "0726bd18-20af-4203-bd6e-c656b9dcdcaa");

                FrameworkUnitTestAssertion.Assert(fourthTabContainer.IsLoaded, "Fail: fourthTabContainer is not loaded inside the " + thirdTabContainerTabName + " tab");

                // Nothing is clicked at the fourth level, so 'Last Tab' must be selected by
                // default even this deep in the nesting.
                FrameworkUnitTestAssertion.Assert(fourthTabContainer.TabControl.IsTabSelectedWithWait("Last Tab", 2), "Fail : 'Last Tab' of fourthTabContainer is not selected by default.");

                // Compares the help message of the second container with
                // WebTestConstants.HelpMessage. It runs last, after several tab switches on other
                // containers, so those switches must leave this text unchanged.
                FrameworkUnitTestAssertion.Assert(tabContainerDefaultSelectedOnLoad.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on tab container. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + tabContainerDefaultSelectedOnLoad.HelpMessage + "'");
            });
        }

        /// <summary>
        /// Drives visibility rules across two forms. Typing into a text box reveals a hidden
        /// container, and a button then moves to a second form where one container must be hidden.
        /// The previous button returns to the first form, two check boxes are set to true and the
        /// same button is used again, after which that container must be visible. Values set on the
        /// first form decide what the second form shows.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // No spinner wait before the first lookups here, unlike BasicTest.
                var flowPage = RunFlow(driver, "ab14ccea-c4ac-11e9-97b7-902b34399dbf");

                // assertion for visibleTextBox
                var visiblityTextBox = flowPage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                // This text box is only written to, further down, and has no assertion of its own.
                var enableVisbilityTextBox = flowPage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                var intiallyHiddenTabContainer = flowPage.GetComponentByID<SilverTabContainer>("ab93281d-fc9e-4ef8-8c38-7df3b2c9dba7");
                // The same GUID is looked up again after the return trip from the second form,
                // into enableTabContainer, instead of reusing this variable.
                var enableTabContainerButton = flowPage.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // The hidden check comes before the text is entered and the visible check after,
                // so the change is observed across the text entry.
                FrameworkUnitTestAssertion.Assert(intiallyHiddenTabContainer.IsHiddenWithWait(), "Fail: SilverTabContainer control is still visible when InitiallyVisible is set to false.");
                // Setting Text writes the value into the control. The visible check that follows
                // waits for the result.
                visiblityTextBox.Text = "visible";
                FrameworkUnitTestAssertion.Assert(intiallyHiddenTabContainer.IsVisibleWithWait(), "Fail: SilverTabContainer control is not visible, even after entering 'visible' text into visibleTextBox. ");

                // Set before the button click, with nothing checked directly on it.
                enableVisbilityTextBox.Text = "enable";

                // Moves to the next form; every lookup after the spinner wait refers to controls
                // on that form.
                enableTabContainerButton.Click();
                // The wait must finish before lookups on the new form, or they could run against
                // the page being replaced.
                flowPage.WaitUntilSpinnerGone();

                //Assertion to silverTabContainer which is disabled at start-up.
                var inititallyEnabledTabContainer = flowPage.GetComponentByID<SilverTabContainer>("eea75552-84a6-4c41-b93a-f223a021fdcb");
                // This container is expected hidden on this visit and visible on the later one.
                var initiallyVisibleTabContainer = flowPage.GetComponentByID<SilverTabContainer>("bf5c584d-508c-4ded-a9a1-82ab85fc91bf");

                // The previous button is what brings the flow back to the first form.
                var previousButton = flowPage.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");

                // Checked before the return trip, while the first form's check boxes are still
                // unset.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleTabContainer.IsHiddenWithWait(), "Fail: HiddenTabContainer control is still visible when InitiallyVisible is set to false.");

                // After click on previous button.
                previousButton.Click();
                // Waits for the first form to render again before its check boxes are looked up.
                flowPage.WaitUntilSpinnerGone();

                // Both check boxes are looked up fresh after navigating back.
                var visibilityCheckBox = flowPage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                var enableCheckBox = flowPage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                // Same GUID as enableTabContainerButton; this fresh lookup on the re-shown form is
                // the one that is clicked.
                var enableTabContainer = flowPage.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // Both boxes are confirmed loaded before their values are written.
                FrameworkUnitTestAssertion.Assert(visibilityCheckBox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                // setting value on check box present on form-1.
                visibilityCheckBox.Value = true;
                // Both values are set before the click, so the second form is reached with both
                // boxes true.
                enableCheckBox.Value = true;

                // Moves to the second form again.
                enableTabContainer.Click();
                // Lookups below are on the second form after this wait.
                flowPage.WaitUntilSpinnerGone();

                //Assertion to silverTabContainer which is enabled at start-up.
                var hiddenTabContainer = flowPage.GetComponentByID<SilverTabContainer>("eea75552-84a6-4c41-b93a-f223a021fdcb");
                // Same GUID as initiallyVisibleTabContainer, which was asserted hidden on the
                // first visit. The check box values set on the first form are the only difference
                // between the two visits that the test makes.
                var tabContainerVisible = flowPage.GetComponentByID<SilverTabContainer>("bf5c584d-508c-4ded-a9a1-82ab85fc91bf");

                // Expected visible now, after the first form's check boxes were set to true.
                FrameworkUnitTestAssertion.Assert(tabContainerVisible.IsVisibleWithWait(), "Fail: HiddenTabContainer control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
            });
        }

        /// <summary>
        /// Attaches validation providers to two containers and types a partial word into a text box
        /// inside each. The container, not the text box, must then show a fatal or warning message,
        /// and completing the word must clear it. The test then moves to a second form whose
        /// container must open on its 'User' tab.
        /// </summary>
        [Test]
        public void CustomValidationStyleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var flowPage = RunFlow(driver, "e807ce4d-c4d6-11e9-97b7-902b34399dbf");

                // Set FatalCustomRule for tabContainer.
                var fatalTabContainer = flowPage.GetComponentByID<SilverTabContainer>("1ec73eb2-47d2-4195-99d5-d8ed1586a1e8");
                // Validation and Name are set on the page-model object before any validation
                // check. Name is passed back as the third argument of HasValidationWithMessage, so
                // the two must agree.
                fatalTabContainer.Validation = ValidationProvider(fatalTabContainer.InitializeValidationParam());
                fatalTabContainer.Name = "TabContainer Fatal";

                //Set WarningCustomRule for tabContainer.
                var warningTabContainer = flowPage.GetComponentByID<SilverTabContainer>("c1a8f6b6-7d5b-4d81-9f5d-4bb0e7e65d4f");
                // The warning container is set up the same way as the fatal one, with its own
                // parameters and provider.
                warningTabContainer.Validation = ValidationProvider(warningTabContainer.InitializeValidationParam());
                warningTabContainer.Name = "TabContainer Warning";

                // Found now but clicked only after both validation cases are done.
                var navButton = flowPage.GetComponentByID<SilverButton>("9bae9270-4c8e-4f58-8631-f3366d6f6ee5");

                // Assertion for Fatal Custom Validation Display.
                FrameworkUnitTestAssertion.Assert(fatalTabContainer.IsLoaded, "Fail: fatalTabContainer is not loaded on the form.");

                // The tab on this form is named 'Textbox', spelled as one word.
                var fatalTabContainerTextBox = fatalTabContainer.GetControlInTab<SilverTextBox>("Textbox", "074ce182-8564-47a2-8cd7-59a1d1800426");

                // AppendText adds to the existing content. 'adm' here plus 'in' later makes
                // 'admin', the value the expected message asks for, so the partial text is what
                // breaks the rule.
                fatalTabContainerTextBox.AppendText("adm");

                // The message literal must match the container's validation text. The second
                // argument is passed as null, and the third is the Name set above.
                FrameworkUnitTestAssertion.Assert(fatalTabContainer.HasValidationWithMessage("Fatal Validation Rule Broken: Textbox value should contain admin.", null, fatalTabContainer.Name), "Fail: Tab container does not has validation with expected message.");

                // The rule is reported on the container, so the text box inside it must show no
                // validation of its own.
                FrameworkUnitTestAssertion.Assert(!fatalTabContainerTextBox.HasValidations(), "Fail: After triggering validation expected no validation on textbox, but validation is shown.");

                // Completes the word, so the text box now holds 'admin'.
                fatalTabContainerTextBox.AppendText("in");

                // After entering 'admin' in textbox, validation should removed. 
                FrameworkUnitTestAssertion.Assert(fatalTabContainer.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox, validation is still displayed on tab container layout.");

                // Assertion for waring custom validation Display.
                var warningTabContainerTextBox = warningTabContainer.GetControlInTab<SilverTextBox>("Textbox", "bc589555-9e8b-4082-bbc1-6e8fc842e771");

                // Same partial input as the fatal case, applied to the warning container's text
                // box.
                warningTabContainerTextBox.AppendText("adm");

                // Same check as the fatal case, but the expected text starts with 'Warning'
                // instead of 'Fatal'.
                FrameworkUnitTestAssertion.Assert(warningTabContainer.HasValidationWithMessage("Warning Validation Rule Broken: Textbox value should contain admin.", null, warningTabContainer.Name), "Fail: Tab container does not has validation with expected message.");

                FrameworkUnitTestAssertion.Assert(!warningTabContainerTextBox.HasValidations(), "Fail: After triggering validation expected no validation on textbox, but validation is shown.");

                // After this append the text box holds 'admin', as in the fatal case.
                warningTabContainerTextBox.AppendText("in");

                // After entering 'admin' in textbox, validation should removed. 
                FrameworkUnitTestAssertion.Assert(warningTabContainer.WaitUntilAllValidationsGone(), "Fail: After entering 'admin' into textbox, validation is still displayed on tab container layout.");

                // Navigate to next form.
                navButton.Click();
                // Moves to the next form; navButton was found before the validation steps and is
                // used only here.
                flowPage.WaitUntilSpinnerGone();

                // Holds a tab container, not a page, despite its name. It is looked up through the
                // original flowPage object after navigation.
                var secondAppflowPage = flowPage.GetComponentByID<SilverTabContainer>("aaa74b4d-3d16-4670-b49e-bc4a0050d827");

                FrameworkUnitTestAssertion.Assert(secondAppflowPage.IsLoaded, "Fail: tabContainer is not loaded on the form.");
                // This container must have exactly the tabs 'Admin' and 'User'.
                secondAppflowPage.TabControl.AssertTabs("Admin", "User");

                // No tab is clicked, so 'User' must be the default selection.
                FrameworkUnitTestAssertion.Assert(secondAppflowPage.TabControl.IsTabSelectedWithWait("User", 2), "Fail: Given default tab from data name - 'User' is not selected, on form load. When default container as Tabs");

                // Looked up from the container itself rather than from flowPage or through a tab
                // name.
                var button = secondAppflowPage.GetComponentByID<SilverButton>("e7e0c942-1c18-475a-834d-4684a5f34b8c");

                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button does not loaded inside tab container");
            });
        }

        /// <summary>
        /// Compares computed styles against fixed strings. The first container's 'Tab A' font
        /// settings are checked, then background on a second container and border on a third. On a
        /// fourth container, tab text styles are checked for three tabs and panel border, font and
        /// colour styles for two. The expected values are literal CSS strings, so colour format,
        /// units and keyword spelling must stay as written.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // No spinner wait before the lookups in this test.
                var flowPage = RunFlow(driver, "5c1dcf04-c4be-11e9-97b7-902b34399dbf");

                var transparentTabContainer = flowPage.GetComponentByID<SilverTabContainer>("4e848c7d-4d0e-4144-a3e2-b3d886717e01");

                // Despite its name this variable is a tab container; it is used for the
                // background-colour check.
                var backgroundColor = flowPage.GetComponentByID<SilverTabContainer>("d4e9fe89-7441-4941-a7ab-930a5cbeb451");

                // Also a tab container, used for the border checks.
                var borderBackground = flowPage.GetComponentByID<SilverTabContainer>("c271a22c-3d00-427b-b429-3e672564ce9e");

                // The fourth container carries the combined container, tab and panel style checks.
                var tabContainer = flowPage.GetComponentByID<SilverTabContainer>("8df13d55-f260-4369-a2e9-6400158e83c0");

                // Assertion for Tab's Style.
                FrameworkUnitTestAssertion.Assert(transparentTabContainer.IsLoaded, "Fail: transparentTabContainer is not loaded on the form.");

                // Font family goes through TabHasFontFamily, which returns a bool that is asserted
                // here. The other properties use AssertTabStyle, which takes its failure message
                // and does the assertion itself.
                FrameworkUnitTestAssertion.Assert(transparentTabContainer.TabControl.TabHasFontFamily("Tab A", "Roboto"), "Fail: Invalid Font-Family is applied on 'Tab A' of transparentTabContainer.");

                // Font size is expected with its unit, as '18px'.
                transparentTabContainer.TabControl.AssertTabStyle("Tab A", "font-size", "18px", "Fail: Invalid Font-Size is applied on 'Tab A' of transparentTabContainer.");

                // Single colour properties are expected as rgba with alpha 1.
                transparentTabContainer.TabControl.AssertTabStyle("Tab A", "color", "rgba(48, 117, 255, 1)", "Fail: Invalid Font-Color is applied on 'Tab A' of transparentTabContainer.");

                // Weight is expected as the numeric string '700', not a keyword.
                transparentTabContainer.TabControl.AssertTabStyle("Tab A", "font-weight", "700", "Fail: Invalid Font-Weight is applied on 'Tab A' of transparentTabContainer.");

                // Text decoration is compared as the single keyword 'underline'.
                transparentTabContainer.TabControl.AssertTabStyle("Tab A", "text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on 'Tab A' of transparentTabContainer.");

                // This is the last of the first container's tab-text checks.
                transparentTabContainer.TabControl.AssertTabStyle("Tab A", "font-style", "italic", "Fail: Invalid Font-Style is applied on 'Tab A' of transparentTabContainer.");

                // Assertion for background color.
                backgroundColor.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Background-color does not matched when set 'Background-Type' as color");

                // Assertion for Border's Radius and color.
                borderBackground.AssertCssStyle("border-radius", "20px", "Fail: Border radius does not matched");
                // The border shorthand is one string of width, style and colour, and its colour is
                // written as rgb without alpha. Single colour properties above use rgba with alpha
                // 1, so each expected string keeps the form already used for its property.
                borderBackground.AssertCssStyle("border", "2px solid rgb(112, 48, 160)", "Fail: Border width and color does not matched");

                // Assertion for TabContainer styling.
                tabContainer.AssertCssStyle("background-color", "rgba(122, 237, 199, 1)", "Fail: Container Background color does not matched");
                // The container border is expected as 2px solid in the rgb form.
                tabContainer.AssertCssStyle("border", "2px solid rgb(255, 0, 0)", "Fail: Container Border color does not matched");

                // Assertion for Tab style.
                tabContainer.TabControl.AssertTabStyle("Tab A", "font-family", "serif", "Fail: Tab A font-family does not matched");
                // 'Tab A', 'Tab B' and 'Tab C' share the same four expected values. The block is
                // written out for each tab rather than looped.
                tabContainer.TabControl.AssertTabStyle("Tab A", "color", "rgba(255, 0, 0, 1)", "Fail: Tab A color does not matched");
                tabContainer.TabControl.AssertTabStyle("Tab A", "font-size", "12px", "Fail: Tab A font-size does not matched");
                tabContainer.TabControl.AssertTabStyle("Tab A", "font-style", "italic", "Fail: Tab A font-style does not matched");

                // The 'Tab B' repeat of the same four tab-text values.
                tabContainer.TabControl.AssertTabStyle("Tab B", "font-family", "serif", "Fail: Tab B font-family does not matched");
                tabContainer.TabControl.AssertTabStyle("Tab B", "color", "rgba(255, 0, 0, 1)", "Fail: Tab A color does not matched");
                tabContainer.TabControl.AssertTabStyle("Tab B", "font-size", "12px", "Fail: Tab A font-size does not matched");
                tabContainer.TabControl.AssertTabStyle("Tab B", "font-style", "italic", "Fail: Tab A font-style does not matched");

                // The 'Tab C' repeat, which completes the three tabs.
                tabContainer.TabControl.AssertTabStyle("Tab C", "font-family", "serif", "Fail: Tab C font-family does not matched");
                tabContainer.TabControl.AssertTabStyle("Tab C", "color", "rgba(255, 0, 0, 1)", "Fail: Tab A color does not matched");
                tabContainer.TabControl.AssertTabStyle("Tab C", "font-size", "12px", "Fail: Tab A font-size does not matched");
                tabContainer.TabControl.AssertTabStyle("Tab C", "font-style", "italic", "Fail: Tab A font-style does not matched");

                // Assertion for Tab Panel.
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-bottom-color", "rgba(0, 128, 0, 1)", "Fail: Tab A panel border color does not matched");
                // AssertTabPanelStyle reads the panel under a tab, apart from the tab header
                // styled above. Each side is checked through its own color, style and width
                // properties rather than a shorthand.
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-bottom-style", "solid", "Fail: Tab A panel border style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-bottom-width", "5px", "Fail: Tab A panel border width does not matched");

                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-right-color", "rgba(0, 128, 0, 1)", "Fail: Tab A panel border style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-right-style", "solid", "Fail: Tab A panel border style does not matched");
                // The right side expects the same 5px width and colour as the bottom.
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-right-width", "5px", "Fail: Tab A panel border width does not matched");

                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-top-color", "rgba(0, 128, 0, 1)", "Fail: Tab A panel border style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-top-style", "solid", "Fail: Tab A panel border style does not matched");
                // The top side matches the bottom and right sides.
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-top-width", "5px", "Fail: Tab A panel border width does not matched");

                // The left side differs from the other three: 2px wide with another colour, so a
                // uniform border on all four sides would fail here.
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-left-color", "rgba(255, 192, 203, 1)", "Fail: Tab A panel border left color does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-left-style", "solid", "Fail: Tab A panel border left style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "border-left-width", "2px", "Fail: Tab A panel border left width does not matched");

                // The panel's own font size, 15px, is separate from the tab header's 12px.
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "font-size", "15px", "Fail: Tab A panel font-size does not matched");
                // The panel background and text colour are checked in the same rgba form.
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "background-color", "rgba(128, 128, 128, 1)", "Fail: Tab A panel background color does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab A", "color", "rgba(255, 192, 203, 1)", "Fail: Tab A panel color does not matched");

                // 'Tab B' panel checks repeat the 'Tab A' values side by side. 'Tab C' gets no
                // panel checks.
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-bottom-color", "rgba(0, 128, 0, 1)", "Fail: Tab B panel border color does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-bottom-style", "solid", "Fail: Tab B panel border style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-bottom-width", "5px", "Fail: Tab B panel border width does not matched");

                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-right-color", "rgba(0, 128, 0, 1)", "Fail: Tab B panel border style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-right-style", "solid", "Fail: Tab B panel border style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-right-width", "5px", "Fail: Tab B panel border width does not matched");

                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-top-color", "rgba(0, 128, 0, 1)", "Fail: Tab B panel border style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-top-style", "solid", "Fail: Tab B panel border style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-top-width", "5px", "Fail: Tab B panel border width does not matched");

                // The 'Tab B' left side again expects 2px and the different colour.
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-left-color", "rgba(255, 192, 203, 1)", "Fail: Tab B panel border left color does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-left-style", "solid", "Fail: Tab B panel border left style does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "border-left-width", "2px", "Fail: Tab B panel border left width does not matched");

                // 'Tab B' closes with the same font size, background and text colour as 'Tab A'.
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "font-size", "15px", "Fail: Tab B panel font-size does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "background-color", "rgba(128, 128, 128, 1)", "Fail: Tab B panel background color does not matched");
                tabContainer.TabControl.AssertTabPanelStyle("Tab B", "color", "rgba(255, 192, 203, 1)", "Fail: Tab B panel color does not matched");
            });
        }

        /// <summary>
        /// Looks up a text area in 'Tab A', selects 'Tab B', confirms a label is loaded and belongs
        /// to that tab, then passes the label's Size to the tab control's size assertion.
        /// </summary>
        [Test]
        public void ControlsSizeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // No spinner wait before the first lookups here.
                var flowPage = RunFlow(driver, "02ecb39d-13ff-11e9-b150-e0d55e9239a6");

                // tabType holds 'Tab A' first and is reassigned to 'Tab B' further down.
                var tabType = "Tab A";

                var tabContainer = flowPage.GetComponentByID<SilverTabContainer>("488dbc91-35db-4a36-8d8a-dc30417295b1"); ;

                FrameworkUnitTestAssertion.Assert(tabContainer.IsLoaded, "Fail: tabContainer is not loaded on the form.");

                // 'Tab A' is read here without a SelectTab or selection check first.
                var textAreaTabA = tabContainer.GetControlInTab<SilverTextArea>(tabType, "171bc458-0b15-4f40-aa35-58fbd8503dfb");

                FrameworkUnitTestAssertion.Assert(tabContainer.IsLoaded, "Fail: tabContainer is not loaded on the form.");

                // Reassigning tabType means every call below refers to 'Tab B'.
                tabType = "Tab B";

                // The switch to 'Tab B' must happen before the label lookup that follows.
                tabContainer.TabControl.SelectTab(tabType);

                // This check passes the same tabType value used by SelectTab.
                FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabSelectedWithWait(tabType, 2), "Fail : 'Tab B' is not selected, after clicking on it.");

                // Runs only after 'Tab B' is confirmed selected.
                var labelTabB = tabContainer.GetControlInTab<SilverLabel>(tabType, "b49eb0ac-bec8-4bbb-8c28-5b569ff27c51");

                FrameworkUnitTestAssertion.Assert(labelTabB.IsLoaded, "Fail: Label control is not loaded inside the tab B");

                // Ties the label's ComponentId to 'Tab B'.
                FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.TabHasControl(tabType, labelTabB.ComponentId), "Fail : Label control is not present inside'Tab B'.");

                // The label's Size is read after it is confirmed loaded and inside 'Tab B', then
                // handed to AssertControlSize on the tab control.
                tabContainer.TabControl.AssertControlSize(labelTabB.Size);
            });
        }

        /// <summary>
        /// Runs the shared TabsVisibilityTest body on one flow and stops there. The sibling test
        /// differs in its flow id and in the checks it adds after the shared body.
        /// </summary>
        [Test]
        public void TabsVisibilityTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var flowPage = RunFlow(driver, "5e4b4f28-1f08-11e9-b3bc-902b34b816c8");
                // Waits for the portal spinner before handing the page to the shared body, which
                // starts with lookups.
                flowPage.WaitForPortalSpinner();

                // All assertions for this test live in the shared body.
                TabsVisibilityTest(flowPage);
            });
        }

        /// <summary>
        /// Runs the shared body on another flow, then continues on the page the body leaves after
        /// its final submit. There it checks a child container's 'Tab 1' enable state and 'Tab 2'
        /// visibility through two check boxes.
        /// </summary>
        [Test]
        public void TabsVisibilityTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var flowPage = RunFlow(driver, "7483e17a-c7a3-11ea-9ce2-902b34b3f4ae");
                // The same wait as the sibling test, before the shared body starts.
                flowPage.WaitForPortalSpinner();

                // Ends by clicking the second form's submit button, so every lookup below is on
                // the page shown after that submit.
                TabsVisibilityTest(flowPage);

                var mainTabContainer = flowPage.GetComponentByID<SilverTabContainer>("c259c2fc-26d6-440e-9ea7-dcc5bf8467fa");

                // The child container is looked up from the main container's scope, not from
                // flowPage.
                var childTabContainer = mainTabContainer.GetComponentByID<SilverTabContainer>("8725de80-53bf-4b2c-9287-af76a991dbee");

                // The button is only checked for presence in this test.
                var addButton = flowPage.GetComponentByID<SilverButton>("e16829e9-713e-4f42-83da-3efd13fc23c3");

                FrameworkUnitTestAssertion.Assert(addButton.IsLoaded, "Silver Button is not loaded on the form");

                var enableDisableTabsCheckBox = flowPage.GetComponentByID<SilverCheckBox>("47ad506e-d1c8-4525-b700-5a80839b6539");

                FrameworkUnitTestAssertion.Assert(enableDisableTabsCheckBox.IsLoaded, "Silver CheckBox is not loaded on the form");

                // The second check box drives 'Tab 2' visibility, while the first one drives 'Tab
                // 1' enable state.
                var showTabCheckBox = flowPage.GetComponentByID<SilverCheckBox>("d57591c9-a2c4-4c0c-95e7-faf5adf6f47a");

                FrameworkUnitTestAssertion.Assert(showTabCheckBox.IsLoaded, "Silver CheckBox is not loaded on the form");

                // assert at startup
                FrameworkUnitTestAssertion.Assert(childTabContainer.TabControl.IsTabDisable("Tab 1"), "Fail: 'Tab 1' within child tab container is expected to be disabled when visibility rule runs at startup, but its enabled");
                // Start state: 'Tab 1' of the child is disabled and 'Tab 2' is hidden, before
                // either check box is touched.
                FrameworkUnitTestAssertion.Assert(childTabContainer.TabControl.IsTabHidden("Tab 2"), "Fail: 'Tab 2' within child tab container is expected to be hidden when visibility rule runs at startup, but its visible");

                //set check box value true and its should make 'child tab container - Tab 1' enabled, then set its value back to false and its should get disable.
                enableDisableTabsCheckBox.Value = true;
                // Each value written is confirmed by reading it back before the tab state is
                // checked. A failure can then name the check box when the value did not take,
                // rather than the tab rule. string.Format reads Value again while building the
                // message, on every pass.
                FrameworkUnitTestAssertion.Assert(enableDisableTabsCheckBox.IsCheckBoxValueMatchedWithWait(true), string.Format("Fail: Enable/Disable check box value does not match after settings its value, Expected: 'True' but Actual value is '{0}'.", enableDisableTabsCheckBox.Value));
                // With the box true, 'Tab 1' of the child must become enabled.
                FrameworkUnitTestAssertion.Assert(childTabContainer.TabControl.IsTabEnable("Tab 1"), "Fail: 'Tab 1' within child tab container is expected to get enable when visibility rule runs on check box value change event and evaluates true, but its disabled");

                // Sets the box back to false to check that the rule reverses.
                enableDisableTabsCheckBox.Value = false;
                FrameworkUnitTestAssertion.Assert(enableDisableTabsCheckBox.IsCheckBoxValueMatchedWithWait(false), string.Format("Fail: Enable/Disable check box value does not match after settings its value, Expected: 'False' but Actual value is '{0}'.", enableDisableTabsCheckBox.Value));
                // With the box false, 'Tab 1' must be disabled again, matching the start state.
                FrameworkUnitTestAssertion.Assert(childTabContainer.TabControl.IsTabDisable("Tab 1"), "Fail: 'Tab 1' within child tab container is expected to get disabled when visibility rule runs on check box value change event and evaluates false, but its enabled");

                //set check box value true and its should make 'child tab container - Tab 2' visible, then set its value back to false and its should get hidden.
                showTabCheckBox.Value = true;
                // The same read-back step for the show/hide box.
                FrameworkUnitTestAssertion.Assert(showTabCheckBox.IsCheckBoxValueMatchedWithWait(true), string.Format("Fail: Hide/Show check box value does not match after settings its value, Expected: 'True' but Actual value is '{0}'.", showTabCheckBox.Value));
                // With the box true, 'Tab 2' of the child must be visible.
                FrameworkUnitTestAssertion.Assert(childTabContainer.TabControl.IsTabVisible("Tab 2"), "Fail: 'Tab 1' within child tab container is expected to get visible when visibility rule runs on check box value change event and evaluates true, but its hidden");

                // Sets the show/hide box back to false.
                showTabCheckBox.Value = false;
                FrameworkUnitTestAssertion.Assert(showTabCheckBox.IsCheckBoxValueMatchedWithWait(false), string.Format("Fail: Hide/Show check box value does not match after settings its value, Expected: 'False' but Actual value is '{0}'.", showTabCheckBox.Value));
                // With the box false, 'Tab 2' returns to hidden, matching the start state.
                FrameworkUnitTestAssertion.Assert(childTabContainer.TabControl.IsTabHidden("Tab 2"), "Fail: 'Tab 1' within child tab container is expected to get hidden when visibility rule runs on check box value change event and evaluates false, but its visible");
            });
        }

        /// <summary>
        /// Shared body for both visibility tests. On the first form it drives hide/show and
        /// enable/disable rules on tabs of several containers through two text boxes, then a
        /// tab-click rule through a third text box. It moves to a second form and exercises rules
        /// on TabB to TabE, driven by a data repeater's row count and two check boxes. It ends by
        /// clicking that form's submit button, so a caller that continues works on the page left by
        /// that submit.
        /// </summary>
        private void TabsVisibilityTest(BasePage flowPage)
        {
            //Assert for-hide tab at on-load theorem (IsVisible)
            var viewModel_1 = flowPage.GetComponentByID<SilverTabContainer>("703c0070-134b-47f0-ae88-8ba0d30d3cb2");
            // viewModel_1 and viewModel_2 are the two containers whose tab visibility depends on
            // textBox.
            var viewModel_2 = flowPage.GetComponentByID<SilverTabContainer>("5840f4fe-02b1-482a-8b92-6191bddb782c");
            var textBox = flowPage.GetComponentByID<SilverTextBox>("00eb0423-2784-4f19-94e8-34ce3b69d206");

            // textBox is the input whose value changes drive the hide/show checks below.
            FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "TextBox is not loaded on the form");

            // The next button is found now and clicked only after the first form's checks.
            var nextButton = flowPage.GetComponentByID<SilverButton>("d7e5d493-32b5-4dbc-a319-6d5dc8a529d9");

            FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Silver Button is not loaded on the form");

            // Start state: viewModel_1 has 'Tab B' and 'Tab C' hidden, and viewModel_2 has 'Tab B'
            // visible.
            FrameworkUnitTestAssertion.Assert(viewModel_1.TabControl.IsTabHidden("Tab B"), "Fail: 'Tab B' of 'hideTabAtStartupTabContainer' is expected to get hidden when visibility rule run at startup, but its visible");
            FrameworkUnitTestAssertion.Assert(viewModel_1.TabControl.IsTabHidden("Tab C"), "Fail: 'Tab C' of 'hideTabAtStartupTabContainer' is expected to get hidden when visibility rule run at startup, but its visible");
            FrameworkUnitTestAssertion.Assert(viewModel_2.TabControl.IsTabVisible("Tab B"), "Fail:'Tab B' of 'hideShowTabContainerOnTextboxValueChange' is expected to get visible at form load, but its hidden");

            // change value in textbox101 which means rule gets trigger from value change event of textbox101.
            textBox.Text = "xyz";

            // With 'xyz' typed, viewModel_1's two tabs are still asserted hidden.
            FrameworkUnitTestAssertion.Assert(viewModel_1.TabControl.IsTabHidden("Tab B"), "Fail: 'Tab B' of 'hideTabAtStartupTabContainer' is expected to get visible when visibility rule get trigger on value change event of TextBox, but its hidden");
            FrameworkUnitTestAssertion.Assert(viewModel_1.TabControl.IsTabHidden("Tab C"), "Fail: 'Tab C' of 'hideTabAtStartupTabContainer' is expected to get visible when visibility rule get trigger on value change event of TextBox, but its hidden");
            // With 'xyz' typed, viewModel_2's 'Tab B' switches from visible to hidden.
            FrameworkUnitTestAssertion.Assert(viewModel_2.TabControl.IsTabHidden("Tab B"), "Fail:'Tab B' of 'hideShowTabContainerOnTextboxValueChange' is expected to get hidden when visibility rule get trigger on value change event of TextBox, but its visible");

            // change value in textbox101 which means rule gets trigger from value change event of textbox101.
            textBox.Text = "admin";

            // With 'admin' typed, all three checked tabs are visible. The trace: start gives
            // hidden, hidden, visible; 'xyz' gives hidden, hidden, hidden; 'admin' gives visible,
            // visible, visible.
            FrameworkUnitTestAssertion.Assert(viewModel_1.TabControl.IsTabVisible("Tab B"), "Fail: 'Tab B' of 'hideTabAtStartupTabContainer' is expected to get visible when visibility rule get trigger on value change event of TextBox, but its hidden");
            FrameworkUnitTestAssertion.Assert(viewModel_1.TabControl.IsTabVisible("Tab C"), "Fail: 'Tab C' of 'hideTabAtStartupTabContainer' is expected to get visible when visibility rule get trigger on value change event of TextBox, but its hidden");
            // Completes the 'admin' case for viewModel_2.
            FrameworkUnitTestAssertion.Assert(viewModel_2.TabControl.IsTabVisible("Tab B"), "Fail: 'Tab B' of 'hideShowTabContainerOnTextboxValueChange' is expected to get visible when visibility rule get trigger on value change event of TextBox, but its hidden'");

            //Assert for silver tab container - enable_disable_at_startup,enableDisableTabsOnTextboxValueChange
            var viewModel_3 = flowPage.GetComponentByID<SilverTabContainer>("010751e8-ebb0-4a25-b412-2f9a7848edb6");
            // viewModel_3 and viewModel_4 are the containers for the enable/disable checks driven
            // by the second text box.
            var viewModel_4 = flowPage.GetComponentByID<SilverTabContainer>("e761b06b-eba5-4cd7-8e8e-fd01e403ad64");
            // This text box drives the enable/disable checks, separate from the hide/show text box
            // above.
            var textBoxForEnableDisableTab = flowPage.GetComponentByID<SilverTextBox>("965143c8-a553-439a-a71b-513e948f3d8a");

            // Start state: 'Tab B' and 'Tab C' of viewModel_3 are disabled.
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabDisable("Tab B"), "Fail: 'Tab B' of 'disableTabsAtStartupTabContainer' is expected to get disable when visibility rule run at startup, but its enable");
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabDisable("Tab C"), "Fail: 'Tab C' of 'disableTabsAtStartupTabContainer' is expected to get disable when visibility rule run at startup, but its enable");
            // This third start-state check reads 'Tab B' of viewModel_2 as enabled.
            FrameworkUnitTestAssertion.Assert(viewModel_2.TabControl.IsTabEnable("Tab B"), "Fail:'Tab B' of 'enableDisableTabsOnTextboxValueChange' is expected to get enable at form load, but its disable");

            // change value in textbox102 which means rule gets trigger from value change event of textbox102.
            textBoxForEnableDisableTab.Text = "Xyz";

            // With 'Xyz' typed, both viewModel_3 tabs are still asserted disabled.
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabDisable("Tab B"), "Fail: 'Tab B' of 'disableTabsAtStartupTabContainer' is expected to get disable when visibility rule run on value change event of 'inputTextboxForEnableDisable', but its enable");
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabDisable("Tab C"), "Fail: 'Tab C' of 'disableTabsAtStartupTabContainer' is expected to get disable when visibility rule run on value change event of 'inputTextboxForEnableDisable', but its enable");
            // With 'Xyz' typed, 'Tab B' of viewModel_4 is asserted disabled.
            FrameworkUnitTestAssertion.Assert(viewModel_4.TabControl.IsTabDisable("Tab B"), "Fail:'Tab B' of 'enableDisableTabsOnTextboxValueChange' is expected to get disable when visibility rule run on value change event of 'inputTextboxForEnableDisable', but its enable");

            // change value in textbox102 which means rule gets trigger from value change event of textbox102.
            textBoxForEnableDisableTab.Text = "admin";

            // With 'admin' typed, all three checked tabs become enabled. The trace: 'Xyz' gives
            // disabled on all three, 'admin' gives enabled on all three.
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabEnable("Tab B"), "Fail: 'Tab B' of 'disableTabsAtStartupTabContainer' is expected to get enable when visibility rule run on value change event of 'inputTextboxForEnableDisable', but its disable");
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabEnable("Tab C"), "Fail: 'Tab C' of 'disableTabsAtStartupTabContainer' is expected to get enable when visibility rule run on value change event of 'inputTextboxForEnableDisable', but its disable");
            // Completes the 'admin' case for viewModel_4.
            FrameworkUnitTestAssertion.Assert(viewModel_4.TabControl.IsTabEnable("Tab B"), "Fail:'Tab B' of 'enableDisableTabsOnTextboxValueChange' is expected to get enable when visibility rule run on value change event of 'inputTextboxForEnableDisable', but its disable");

            // The text value of this box is what the tab-click rule below checks.
            var validationTextBox = flowPage.GetComponentByID<SilverTextBox>("cfae6e52-5cdc-4c5d-89ae-df58224d12de");

            // Assertion on-click of 'Tab A'.
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabVisible("Tab A"), "Fail: 'Tab A' of 'disableTabsAtStartupTabContainer' is expected to visible on form load, but it is hidden");
            // Comparing with string.Empty means a null Text fails as well as any non-empty text.
            FrameworkUnitTestAssertion.Assert(validationTextBox.Text == string.Empty, "Fail: TextBox value does not matched. Expected " + string.Empty + " and Actual : " + validationTextBox.Text);

            // Clicking 'Tab B' while the validation text box is empty is the step that must hide
            // 'Tab A'.
            viewModel_3.TabControl.SelectTab("Tab B");
            // These selection checks pass 10 to the wait helper, where most earlier tests pass 2.
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabSelectedWithWait("Tab B", 10), "Fail : 'Tab B' is not selected, after clicking on it.");

            // 'Tab A' goes from visible to hidden across the 'Tab B' click.
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabHidden("Tab A"), "Fail: 'Tab A' of 'disableTabsAtStartupTabContainer' is expected to get hidden after rule evaluates false, but it is Visible");

            // Typed before the next tab click. 'Tab A' is checked only after that click, so the
            // change is observed through the click.
            validationTextBox.Text = "admin";

            // clicked Tab C
            viewModel_3.TabControl.SelectTab("Tab C");
            // Selecting 'Tab C' with 'admin' typed is the step after which 'Tab A' must reappear.
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabSelectedWithWait("Tab C", 10), "Fail : 'Tab C' is not selected, after clicking on it.");

            // 'Tab A' must be visible again after the 'Tab C' click.
            FrameworkUnitTestAssertion.Assert(viewModel_3.TabControl.IsTabVisible("Tab A"), "Fail: 'Tab A' of 'disableTabsAtStartupTabContainer' is expected to get visible after rule evaluates true, but it is hidden");

            // Moves to the second form.
            nextButton.Click();
            // Lookups below are on the second form after this wait.
            flowPage.WaitUntilSpinnerGone();

            // Assertion on next page- second flow page.
            var secondFlowPageSubmitButton = flowPage.GetComponentByID<SilverButton>("d5fde4d3-8b1f-4209-872a-8b135126b5fa");
            // Found now and clicked only as the last step of this method.
            FrameworkUnitTestAssertion.Assert(secondFlowPageSubmitButton.IsLoaded, "Silver Button on the main form is not loaded");

            // Alias imports make DataRepeaterAddButton and DataRepeaterRemoveButton resolve to the
            // page-model types.
            var addButtonDataRepeate = flowPage.GetComponentByID<DataRepeaterAddButton>("adfd2440-f827-497f-862c-09a11730ee73");
            FrameworkUnitTestAssertion.Assert(addButtonDataRepeate.IsLoaded, "Data Repeater Add Button on the main form is not loaded");

            // The remove button is used once, after a row field has been focused.
            var buttonRemove = flowPage.GetComponentByID<DataRepeaterRemoveButton>("ecf783f3-0d34-4df0-b52e-d3a1ea298a30");
            FrameworkUnitTestAssertion.Assert(buttonRemove.IsLoaded, "Data Repeater Remove Button on the main form is not loaded");

            // All second-form checks go through this container and its tabs 'TabA' to 'TabE',
            // spelled without a space on this form.
            var tabContainer = flowPage.GetComponentByID<SilverTabContainer>("7c492f2d-8164-4b33-bf5f-2e922a116210");
            FrameworkUnitTestAssertion.Assert(tabContainer.IsLoaded, "Tab Container on the main form is not loaded");

            // Data repeater validation
            var dataRepeater = tabContainer.GetControlInTab<DataRepeater>("TabA", "79afdfc9-80eb-465e-ad73-4c8639726342");
            // The repeater sits in 'TabA' and drives the rules on other tabs.
            FrameworkUnitTestAssertion.Assert(dataRepeater.IsLoaded, "Data repeater within the Tab Container Tab A is not loaded");
            // The second form starts with exactly one row. The wait gets a 10-second TimeSpan. The
            // interpolated message is built before Assert runs, so GetAllItems is enumerated with
            // LINQ Count on every pass, and the count shown may differ from the one the wait saw.
            FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), $"Row items count does not match. Expected: '1' but getting: '{dataRepeater.GetAllItems().Count()}'");
            // Ties the repeater to 'TabA' by its ComponentId.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.TabHasControl("TabA", dataRepeater.ComponentId), "Fail : Data Repeater not present within 'TabA'.");

            // CheckBox validation
            var checkBox = tabContainer.GetControlInTab<SilverCheckBox>("TabB", "7b2489eb-ef91-4d00-9696-5f68bf8ed54a");
            // This check box is looked up inside 'TabB' without selecting that tab first, and is
            // used later to drive 'TabD'.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.TabHasControl("TabB", checkBox.ComponentId), "Fail : CheckBox not present within 'TabB'.");

            // CheckBox validation
            var checkBox2 = tabContainer.GetControlInTab<SilverCheckBox>("TabC", "2449908f-c99d-4cb7-b901-2b74fc83a122");
            // The second check box sits in 'TabC' and later drives 'TabE'.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.TabHasControl("TabC", checkBox2.ComponentId), "Fail : CheckBox not present within 'TabC'.");

            // Start state with one row: 'TabB' and 'TabD' visible, 'TabC' and 'TabE' disabled.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabVisible("TabB"), "Fail: 'TabB' is expected to be visible even when rule evaluates as false when rule run at startup is false, here rule gets trigger via control present within another tab 'TabA'.");
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabVisible("TabD"), "Fail: 'TabD' is expected to be visible even when rule evaluates as false when rule run at startup is false, here rule gets trigger via control present within another tab 'TabB'.");

            // Start state continued: 'TabC' is disabled.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabDisable("TabC"), "Fail: 'TabC' is expected to be disabled when rule evaluates as false as rule runs at startup, here rule gets trigger via control present within another tab 'TabA'.");
            // Start state continued: 'TabE' is disabled.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabDisable("TabE"), "Fail: 'TabC' is expected to be disabled when rule evaluates as false as rule runs at startup, here rule gets trigger via control present within another tab 'TabC'.");


            // The final argument picks the repeater row by index, 0 being the first row.
            var empTextBoxFirstRow = dataRepeater.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);
            // The remove-button message speaks of a selected row. A field in row 0 is focused, and
            // the focus confirmed, before the click.
            empTextBoxFirstRow.SetFocus();
            FrameworkUnitTestAssertion.Assert(empTextBoxFirstRow.IsActiveWithWait(), "First row FirstName TextBox does not get active after focusing on it");

            // Removes the focused row; the only row, so the count should drop to zero.
            buttonRemove.Click();

            // One row minus one gives zero rows.
            FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(0, TimeSpan.FromSeconds(10)), $" Data Repeater items rows count does not match after selecting row and hitting data repeater remove button, Expected: '0' but Getting: '{dataRepeater.GetAllItems().Count()}'");

            // With zero rows, 'TabB' becomes hidden and 'TabC' stays disabled.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabHidden("TabB"), "Fail: 'TabB' is expected to gets hidden when rule evaluates as false, here rule gets trigger via data repeater present within another tab 'TabA'.");
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabDisable("TabC"), "Fail: 'TabD' is expected to gets disabled when rule evaluates as false, here rule gets trigger via data repeater present within another tab 'TabA'.");

            // First add after the removal, taking the count from zero to one.
            addButtonDataRepeate.Click();
            // The repeater's own spinner wait runs between each add and the row-count check.
            dataRepeater.WaitUntilSpinnerGone();
            // One add from zero gives one row.
            FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)), $" Data Repeater items rows count does not match after hitting data repeater add button, Expected: '1' but Getting: '{dataRepeater.GetAllItems().Count()}'");

            // Second add.
            addButtonDataRepeate.Click();

            dataRepeater.WaitUntilSpinnerGone();
            // Two adds from zero give two rows. The literal in the message still reads '1' while
            // the check expects 2.
            FrameworkUnitTestAssertion.Assert(dataRepeater.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), $" Data Repeater items rows count does not match after hitting data repeater add button, Expected: '1' but Getting: '{dataRepeater.GetAllItems().Count()}'");

            // Two field GUIDs, each read at row index 0 and 1. Only the field differs between the
            // FirstRow and SecondRow names; the 1 and 2 in the names map to row index 0 and 1.
            var empTextBox1FirstRow = dataRepeater.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 0);
            var empTextBox2FirstRow = dataRepeater.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18", 1);

            // The second field, read at row 0 and row 1.
            var empTextBox1SecondRow = dataRepeater.GetComponentByID<SilverTextBox>("0dba3bdf-4c3b-47a5-b53e-07195d20ece4", 0);
            var empTextBox2SecondRow = dataRepeater.GetComponentByID<SilverTextBox>("0dba3bdf-4c3b-47a5-b53e-07195d20ece4", 1);

            // All four fields must be present before any of them is written.
            FrameworkUnitTestAssertion.Assert(empTextBox1FirstRow.IsLoaded, "First row FirstName TextBox does not loaded");
            FrameworkUnitTestAssertion.Assert(empTextBox2FirstRow.IsLoaded, "First row FirstName TextBox does not loaded");
            FrameworkUnitTestAssertion.Assert(empTextBox1SecondRow.IsLoaded, "Second row LastName TextBox does not loaded");
            FrameworkUnitTestAssertion.Assert(empTextBox2SecondRow.IsLoaded, "Second row LastName TextBox does not loaded");

            // Worked fill: row 0 gets 'A' and 'AA', row 1 gets 'B' and 'BB' in the two fields.
            empTextBox1FirstRow.Text = "A";
            empTextBox2FirstRow.Text = "B";
            empTextBox1SecondRow.Text = "AA";
            empTextBox2SecondRow.Text = "BB";

            // With both rows filled, 'TabB' must be visible again after being hidden at zero rows.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabVisible("TabB"), "Fail: 'TabB' is expected to gets visible when rule evaluates as true, here rule gets trigger via data repeater present within another tab 'TabA'.");
            // With both rows filled, 'TabC' must be enabled.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabEnable("TabC"), "Fail: 'TabD' is expected to gets disabled when rule evaluates as true, here rule gets trigger via data repeater present within another tab 'TabA'.");

            //click on Tab B
            tabContainer.TabControl.SelectTab("TabB");
            // 'TabB' is selected before its check box is changed.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabSelectedWithWait("TabB", 10), "Fail : 'TabB' is not selected, after clicking on it.");

            // Set true and confirmed before being set false, so the false value below is a real
            // change.
            checkBox.Value = true;
            // Read-back of the true value, with a 10-second TimeSpan.
            FrameworkUnitTestAssertion.Assert(checkBox.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(10)), $"Fail: Value on Check box within 'TabB' is expected to be 'true' after clicking on it but it is not. Actual value is '{checkBox.Value}'.");

            // This false value is the one that must hide 'TabD'.
            checkBox.Value = false;
            // Read-back of the false value.
            FrameworkUnitTestAssertion.Assert(checkBox.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(10)), $"Fail: Value on Check box within 'TabB' is expected to be 'false' after clicking on it but it is not. Actual value is '{checkBox.Value}'.");

            // False on the 'TabB' check box hides 'TabD'.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabHidden("TabD"), "Fail: 'Tab D' is expected to gets hidden when rule evaluates as false, here rule gets trigger via CheckBox present within another tab 'TabB' where whole Tab gets hide/show with respect to data repeater row count present within Tab A.");

            // Back to true; 'TabD' is checked only after this read-back passes.
            checkBox.Value = true;
            FrameworkUnitTestAssertion.Assert(checkBox.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(10)), $"Fail: Value on Check box within 'TabB' is expected to be 'true' after clicking on it but it is not. Actual value is '{checkBox.Value}'.");

            // True on the 'TabB' check box shows 'TabD' again.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabVisible("TabD"), "Fail: 'TabD' is expected to get visible when rule evaluates as true, here rule gets trigger via CheckBox present within another tab 'TabB' where whole TabB gets hide/show with respect to data repeater row count present within 'TabA'.");

            // 'TabC' must be selected before its check box is touched.
            tabContainer.TabControl.SelectTab("TabC");
            // Confirms the switch to 'TabC' before the check box is changed.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabSelectedWithWait("TabC", 10), "Fail : 'TabC' is not selected, after clicking on it.");

            // The 'TabC' check box is set true first here, where the 'TabB' box went true, false,
            // true.
            checkBox2.Value = true;
            // Read-back of the true value.
            FrameworkUnitTestAssertion.Assert(checkBox2.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(10)), $"Fail: Value on Check box within 'TabC' is expected to be 'true' after clicking on it but it is not. Actual value is '{checkBox2.Value}'.");

            // True on the 'TabC' check box enables 'TabE'.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabEnable("TabE"), "Fail: 'TabE' is expected to get enabled when rule evaluates as true, here rule gets trigger via CheckBox present within another tab 'TabC' where whole TabC gets enable/disable with respect to data repeater row count present within 'TabA'.");

            // Back to false to check that the enable rule reverses.
            checkBox2.Value = false;
            // Read-back of the false value.
            FrameworkUnitTestAssertion.Assert(checkBox2.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(10)), $"Fail: Value on Check box within 'TabC' is expected to be 'false' after clicking on it but it is not. Actual value is '{checkBox2.Value}'.");

            // False disables 'TabE' again.
            FrameworkUnitTestAssertion.Assert(tabContainer.TabControl.IsTabDisable("TabE"), "Fail: 'TabE' is expected to get disabled when rule evaluates as false, here rule gets trigger via CheckBox present within another tab 'TabC' where whole TabC gets enable/disable with respect to data repeater row count present within 'TabA'.");

            // Submits the second form. TabsVisibilityTestWithActiveFormFlows continues on the page
            // this leaves.
            secondFlowPageSubmitButton.Click();
            // The caller's next lookups run after this wait.
            flowPage.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Starts from a home page rather than a flow. It runs a flow from a report grid row,
        /// confirms a dialog, completes the form with its button, then opens the completed form
        /// from a folder timeline and walks its tab container's tabs. The method is virtual, so a
        /// derived fixture can replace the whole scenario.
        /// </summary>
        [Test]
        public virtual void TabContainerOnCompletedFormTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // HomePage is built from the driver, a GUID and the string 'List', all passed as
                // given.
                var homePage = new HomePage(driver, "3425f181-1f08-11e9-b3bc-902b34b816c8", "List");
                // Waits for the portal spinner before the report part is looked up.
                homePage.WaitForPortalSpinner();

                // The report part on the home page, looked up by GUID.
                var folderReportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                // Grid mode is set before GridView is used. The same setup is repeated later on a
                // fresh lookup of the part.
                folderReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Runs the 'Run Flow' action on the row named 'TabLayoutOnCompletedForm'.
                folderReportViewer.ReportViewer.GridView.ExecuteActionForRow("TabLayoutOnCompletedForm", "Run Flow");

                // Waits on the report part's own spinner before the dialog is built.
                folderReportViewer.WaitUntilSpinnerGone();

                // The dialog is built over homePage after the action. Answering yes on it leads to
                // the form.
                var dialog = new AssignedFormDialog(homePage);

                // Answers yes on the dialog.
                dialog.ClickYes();

                // Waits for the page spinner before the form dialog is read.
                homePage.WaitUntilSpinnerGone();

                // Controls of the running form are found through this dialog, not through homePage
                // directly.
                var formDialog = new FormDialog(homePage);

                // The button GUID is found again on the completed form further down.
                var silverButton = formDialog.GetComponentByID<SilverButton>("20e3c143-7cdd-4e87-9f97-e0891f9b173c");

                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail : Button control does not loaded on form");

                // Clicking the button completes the form, which the later timeline entry shows as
                // completed.
                silverButton.Click();

                // Waits for the page to settle after the form is submitted.
                homePage.WaitUntilSpinnerGone();

                // The report part is looked up again and grid mode is set again, instead of
                // reusing the earlier object.
                folderReportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                // Grid mode is set on the fresh lookup before GridView is used.
                folderReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Runs the default action of the grid entry named 'WF_Testing'.
                folderReportViewer.ReportViewer.GridView.RunDefaultActionByName("WF_Testing");

                // Waits for the portal spinner before the timeline part is looked up.
                homePage.WaitForPortalSpinner();

                var processView = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");

                // On this part IsLoaded is a method call, where controls use a property.
                FrameworkUnitTestAssertion.Assert(processView.IsLoaded(), "Fail : Folder timeline is not loaded on process view pageafter clicking on process view folder.");

                // A spinner wait follows the loaded check, before the timeline content is read.
                homePage.WaitUntilSpinnerGone();

                // Expects 'Form with Tabs' under the 'Started' state, with the false flag passed
                // as given.
                FrameworkUnitTestAssertion.Assert(processView.Content.HasAssignment("Started", "Form with Tabs", false), "Fail: On folder timeline, completed 'Form with Tabs (Completed)' is not present under 'Started' state.");

                // Opens 'View Completed Form' on the '(Completed)' entry, with both flags false.
                processView.Content.OpenAction("Form with Tabs (Completed)", "View Completed Form", false, false);

                // Waits for the portal spinner before the re-opened form is read.
                homePage.WaitForPortalSpinner();

                // A new FormDialog is built for the re-opened form; the earlier instance belonged
                // to the first run.
                formDialog = new FormDialog(homePage);

                // The container on the completed form whose tabs are walked below.
                var silverTabContainer = formDialog.GetComponentByID<SilverTabContainer>("d090ccb2-f63d-41b9-af47-72ffe69d5d16");

                // Same button GUID as on the first run, now read from the completed form.
                silverButton = formDialog.GetComponentByID<SilverButton>("20e3c143-7cdd-4e87-9f97-e0891f9b173c");

                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail : Button control does not loaded on form");

                // No tab is clicked, so 'Old Root' must be the default selection on the completed
                // form.
                FrameworkUnitTestAssertion.Assert(silverTabContainer.TabControl.IsTabSelectedWithWait("Old Root", 2), "Fail: Given default tab from data name - 'Old Root' is not selected, on form load.");

                // The label in the default tab is read before any tab switch.
                var silverLabel = silverTabContainer.GetControlInTab<SilverLabel>("Old Root", "7b760404-57fe-43fc-95bc-8105d2f7cbd2");

                FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Lable is not loaded inside the Old Root tab");

                // 'Tab A', 'Tab B' and 'Tab C' are each selected, confirmed, then checked for
                // their own label GUID, so each tab shows its content when selected.
                silverTabContainer.TabControl.SelectTab("Tab A");
                FrameworkUnitTestAssertion.Assert(silverTabContainer.TabControl.IsTabSelectedWithWait("Tab A", 2), "Fail: 'Tab A' is not selected after click on it");

                // silverLabel is reassigned for each tab, so only the latest lookup is checked.
                silverLabel = silverTabContainer.GetControlInTab<SilverLabel>("Tab A", "0b808392-cfbc-464a-8d7c-c2144b2613e0");
                FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Lable is not loaded inside the Tab A tab");

                // The switch to 'Tab B' follows the same select, wait and check steps.
                silverTabContainer.TabControl.SelectTab("Tab B");
                FrameworkUnitTestAssertion.Assert(silverTabContainer.TabControl.IsTabSelectedWithWait("Tab B", 2), "Fail: 'Tab B' is not selected after click on it");

                // Runs after 'Tab B' is confirmed selected.
                silverLabel = silverTabContainer.GetControlInTab<SilverLabel>("Tab B", "d0af1de7-fa78-4e7a-aba5-73d176d70c5c");
                FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Lable is not loaded inside the Tab B tab");

                // The last tab walked on the completed form.
                silverTabContainer.TabControl.SelectTab("Tab C");
                FrameworkUnitTestAssertion.Assert(silverTabContainer.TabControl.IsTabSelectedWithWait("Tab C", 2), "Fail: 'Tab C' is not selected after click on it");

                // The label lookup for 'Tab C'.
                silverLabel = silverTabContainer.GetControlInTab<SilverLabel>("Tab C", "8a90ba93-1fd1-44ce-a4ce-4822fac37eb4");
                FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Lable is not loaded inside the Tab c tab");
            });
        }

        /// <summary>
        /// Places a tab container inside each of six layout containers: horizontal split,
        /// horizontal stack, scroll box, header container, vertical split and vertical stack. In
        /// each case a control on one tab must drive a rule or data flow that changes another tab
        /// or the enclosing container. The effects checked are hiding, disabling, required
        /// validation, a focus jump, copied text and a validation message.
        /// </summary>
        [Test]
        public void TabContainersWithinOtherContainersAndFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This flow id is used once, and all six container cases run on the same form.
                var flowPage = RunFlow(driver, "06fb40be-bd30-11ea-9cdb-902b34b3f4ae");
                // Waits for the portal spinner before the first lookup.
                flowPage.WaitForPortalSpinner();

                // This button is checked much later for focus and validation.
                var button = flowPage.GetComponentByID<SilverButton>("4632a256-a6f5-4a74-aff8-52a29b899ac3");

                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Silver button is not loaded on the form.");
                // Providers are attached to the button and to the required text box at the start,
                // because both are checked for validation only after the scroll box's text box
                // changes.
                button.Validation = ValidationProvider(button.InitializeValidationParam());

                // Assertion for required styletextbox which has reference inside splitPanel.
                var requiredTextBox = flowPage.GetComponentByID<SilverTextBox>("c4ed3ab2-6d9c-4905-9bed-c464e49a462b");

                // The required text box gets its provider before its loaded check; only its
                // validation message is checked, much later.
                requiredTextBox.Validation = ValidationProvider(requiredTextBox.InitializeValidationParam());

                FrameworkUnitTestAssertion.Assert(requiredTextBox.IsLoaded, "Fail: TextBox as required outcome is not loaded on the form");

                // Assertion for splitPanel.
                var splitPanel = flowPage.GetComponentByID<SilverSplitPanelHorizontal>("cf27a8aa-7d10-430f-9a71-7dff0b3f3608");

                // From here on, controls are looked up from the split panel's scope rather than
                // from flowPage.
                FrameworkUnitTestAssertion.Assert(splitPanel.IsLoaded, "Fail: HorizontalSplitPanel is not loaded on the form.");

                // The tab container inside the horizontal split panel.
                var srTabContainerWithinSplitPanel = splitPanel.GetComponentByID<SilverTabContainer>("5a334c41-dd41-42cf-bf60-39cfeb7005e8");

                FrameworkUnitTestAssertion.Assert(srTabContainerWithinSplitPanel.IsLoaded, "Fail: TabContainer within HorizontalSplitPanel is not loaded on the form.");

                // 'Tab A' is read without a prior selection check; its default selection is
                // confirmed further down.
                var tabSrLabelInTabA = srTabContainerWithinSplitPanel.GetControlInTab<SilverLabel>("Tab A", "30927614-8c65-4b76-b18d-e52301d8bc7e");

                FrameworkUnitTestAssertion.Assert(tabSrLabelInTabA.IsLoaded, "Fail: Label inside the Tab A is not loaded on form load when TabContainer is inside HorizontalSplitPanel");

                // This label sits in the split panel itself, outside the tab container, and is
                // hidden by the same rule.
                var labelWithinSplitPanel = splitPanel.GetComponentByID<SilverLabel>("1052f982-acfb-4d3f-8f41-5c5d8804b67d");

                FrameworkUnitTestAssertion.Assert(labelWithinSplitPanel.IsLoaded, "Fail: Label within HorizontalSplitPanel is not loaded on form.");

                // The container must have exactly 'Tab A' and 'Tab B'.
                srTabContainerWithinSplitPanel.TabControl.AssertTabs("Tab A", "Tab B");

                FrameworkUnitTestAssertion.Assert(srTabContainerWithinSplitPanel.TabControl.IsTabSelectedWithWait("Tab A", 2), "Fail: Default 'Tab A' is not selected on form load when TabContainer is inside HorizontalSplitPanel.");

                // Both labels are visible before the rule fires.
                FrameworkUnitTestAssertion.Assert(tabSrLabelInTabA.IsVisibleWithWait(), "Fail: Label inside the Tab A is not visible on form when TabContainer is inside HorizontalSplitPanel");

                FrameworkUnitTestAssertion.Assert(labelWithinSplitPanel.IsVisibleWithWait(), "Fail: Label inside HorizontalSplitPanel is not visible");

                // Switches to 'Tab B', where the check box that triggers the rule lives.
                srTabContainerWithinSplitPanel.TabControl.SelectTab("Tab B");

                FrameworkUnitTestAssertion.Assert(srTabContainerWithinSplitPanel.TabControl.IsTabSelectedWithWait("Tab B", 10), "Fail: 'Tab B' is not selected, after clicking on it when TabContainer is inside HorizontalSplitPanel.");

                // Looked up only after 'Tab B' is confirmed selected.
                var srCheckBoxWithinSplitPanelTab = srTabContainerWithinSplitPanel.GetControlInTab<SilverCheckBox>("Tab B", "8296f548-5351-4556-a772-1486b62df1c7");

                FrameworkUnitTestAssertion.Assert(srCheckBoxWithinSplitPanelTab.IsLoaded, "Fail: CheckBox inside the Tab B is not loaded when Tab B is selected where TabContainer is inside HorizontalSplitPanel");
                // Setting false fires the rule that hides both labels.
                srCheckBoxWithinSplitPanelTab.Value = false;

                // Read-back of the false value with a 10-second TimeSpan, before the tab switch.
                FrameworkUnitTestAssertion.Assert(srCheckBoxWithinSplitPanelTab.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(10)), string.Format("Fail: CheckBox value does not match after setting its value. Expected Value: 'false' and Actual Value: '{0}'.", srCheckBoxWithinSplitPanelTab.Value));

                // 'Tab A' is selected again before the hidden checks, so the label in it is read
                // with its own tab shown.
                srTabContainerWithinSplitPanel.TabControl.SelectTab("Tab A");

                FrameworkUnitTestAssertion.Assert(srTabContainerWithinSplitPanel.TabControl.IsTabSelectedWithWait("Tab A", 10), "Fail: 'Tab A' is not selected, after clicking on it when TabContainer is inside HorizontalSplitPanel.");

                // The label in 'Tab A' becomes hidden.
                FrameworkUnitTestAssertion.Assert(tabSrLabelInTabA.IsHiddenWithWait(), "Fail: TabContainer Inside HorizontalSplitPanel - Label inside the Tab A does not get hidden when rule gets trigger via check box value change event which on Tab B");

                // The label outside the tab container, in the split panel, becomes hidden too.
                FrameworkUnitTestAssertion.Assert(labelWithinSplitPanel.IsHiddenWithWait(), "Fail: Label inside HorizontalSplitPanel does not get hidden when rule gets trigger via check box value change event which on Tab B and TabContainer is inside HorizontalSplitPanel");

                // The horizontal stack case mirrors the split panel case, but checks enabled and
                // disabled state instead of visibility.
                var horizontalStack = flowPage.GetComponentByID<SilverHorizontalStack>("6e17b5f2-4efb-4ff4-a110-dbd71a436ff5");

                FrameworkUnitTestAssertion.Assert(horizontalStack.IsLoaded, "Fail: HorizontalStack is not loaded on the form.");

                // The tab container inside the horizontal stack.
                var srTabContainerWithinStack = horizontalStack.GetComponentByID<SilverTabContainer>("07982907-c870-42c4-9734-e631ed5f0b29");

                FrameworkUnitTestAssertion.Assert(srTabContainerWithinStack.IsLoaded, "Fail: TabContainer within HorizontalStack is not loaded on the form.");

                // Despite its name, this variable holds a label inside 'Tab A'.
                var tabContainerTab = srTabContainerWithinStack.GetControlInTab<SilverLabel>("Tab A", "32a52b3f-f63c-4dfe-b020-c7167515a31f");

                FrameworkUnitTestAssertion.Assert(tabContainerTab.IsLoaded, "Fail: Label inside the Tab A is not loaded on form load when TabContainer is inside HorizontalStack");

                // The label that sits directly in the stack.
                var labelWithStack = horizontalStack.GetComponentByID<SilverLabel>("2a016d8e-6c00-41e8-9076-5678e6445abe");

                FrameworkUnitTestAssertion.Assert(labelWithStack.IsLoaded, "Fail: Label within HorizontalStack is not loaded on form.");

                // The container must have exactly 'Tab A' and 'Tab B'.
                srTabContainerWithinStack.TabControl.AssertTabs("Tab A", "Tab B");

                // No tab is clicked, so 'Tab A' must be the default selection.
                FrameworkUnitTestAssertion.Assert(srTabContainerWithinStack.TabControl.IsTabSelectedWithWait("Tab A", 2), "Fail: Default 'Tab A' is not selected on form load when TabContainer is inside HorizontalStack.");

                // Both labels start enabled.
                FrameworkUnitTestAssertion.Assert(tabContainerTab.IsEnabledWithWait(), "Fail: Label inside the Tab A is not enable on form when TabContainer is inside HorizontalStack.");

                FrameworkUnitTestAssertion.Assert(labelWithStack.IsEnabledWithWait(), "Fail: Label inside HorizontalStack is not enabl.e");

                // Switches to the tab that holds the toggle button.
                srTabContainerWithinStack.TabControl.SelectTab("Tab B");

                FrameworkUnitTestAssertion.Assert(srTabContainerWithinStack.TabControl.IsTabSelectedWithWait("Tab B", 10), "Fail: 'Tab B' is not selected, after clicking on it when TabContainer is inside HorizontalStack.");

                // Looked up only after 'Tab B' is confirmed selected.
                var toggleButtonWithinTabB = srTabContainerWithinStack.GetControlInTab<SilverToggleButton>("Tab B", "4720d4b6-4322-4ffa-874e-ee6072d51c6f");

                FrameworkUnitTestAssertion.Assert(toggleButtonWithinTabB.IsLoaded, "Fail: Toggle button inside the Tab B is not loaded when Tab B is selected where TabContainer is inside HorizontalStack.");
                // The toggle is set to false, which must disable both labels.
                toggleButtonWithinTabB.SetToggleButtonValue(false);

                // The expected value is the string 'False' with a capital F, checked within a
                // 10-second TimeSpan before the tab switch.
                toggleButtonWithinTabB.AssertUntilValueMatch("False", string.Format("Toggle button value does not match after setting its value."), TimeSpan.FromSeconds(10));
                // 'Tab A' is selected again before the disabled checks.
                srTabContainerWithinStack.TabControl.SelectTab("Tab A");

                FrameworkUnitTestAssertion.Assert(srTabContainerWithinStack.TabControl.IsTabSelectedWithWait("Tab A", 10), "Fail: 'Tab B' is not selected, after clicking on it when TabContainer is inside HorizontalStack.");

                // The label in 'Tab A' becomes disabled.
                FrameworkUnitTestAssertion.Assert(tabContainerTab.IsDisabledWithWait(), "Fail: TabContainer Inside HorizontalStack - Label inside the Tab A does not get disabled when rule gets trigger via toggle button value change event which on Tab B.");

                // The stack's own label becomes disabled as well.
                FrameworkUnitTestAssertion.Assert(labelWithStack.IsDisabledWithWait(), "Fail: Label inside HorizontalStack does not get disabled when rule gets trigger via toggle button value change event which on Tab B and TabContainer is inside HorizontalStack.");

                // The scroll box case changes controls outside the scroll box, through the button
                // and required text box set up at the start.
                var scrollPanel = flowPage.GetComponentByID<SilverScrollBox>("134f2215-2000-47c4-879c-b76347dcca1b");

                FrameworkUnitTestAssertion.Assert(scrollPanel.IsLoaded, "Fail: ScrollPanel is not loaded on the form.");

                // The tab container inside the scroll box.
                var tabContainerWithinScroll = scrollPanel.GetComponentByID<SilverTabContainer>("41407a23-0982-4469-8cc8-102dba740494");

                FrameworkUnitTestAssertion.Assert(tabContainerWithinScroll.IsLoaded, "Fail: TabContainer within ScrollPanel is not loaded on the form.");

                // The container must have exactly 'Tab A' and 'Tab B'.
                tabContainerWithinScroll.TabControl.AssertTabs("Tab A", "Tab B");

                // No tab is clicked, so 'Tab A' must be the default selection.
                FrameworkUnitTestAssertion.Assert(tabContainerWithinScroll.TabControl.IsTabSelectedWithWait("Tab A", 2), "Fail: Default 'Tab A' is not selected on form load when TabContainer is inside ScrollPanel.");

                // Switches to the tab that holds the trigger text box.
                tabContainerWithinScroll.TabControl.SelectTab("Tab B");

                FrameworkUnitTestAssertion.Assert(tabContainerWithinScroll.TabControl.IsTabSelectedWithWait("Tab B", 10), "Fail: 'Tab B' is not selected, after clicking on it when TabContainer is inside ScrollPanel.");

                // Looked up only after 'Tab B' is confirmed selected.
                var tabContainerScrollTextBox = tabContainerWithinScroll.GetControlInTab<SilverTextBox>("Tab B", "4c3daaae-c6df-4465-aa00-7590f64adf10");

                FrameworkUnitTestAssertion.Assert(tabContainerScrollTextBox.IsLoaded, "Fail: TextBox inside the Tab B is not loaded when Tab B is selected where TabContainer is inside ScrollPanel.");

                // Typing 'admin' here must raise validation on two controls outside the scroll
                // box.
                tabContainerScrollTextBox.Text = "admin";

                // The required text box must show the message naming 'TextBoxAsRequired'. That
                // name is passed as the third argument, since its Name was not set in this test.
                FrameworkUnitTestAssertion.Assert(requiredTextBox.HasValidationWithMessage("'TextBoxAsRequired' must be specified", null, "TextBoxAsRequired"), "Validation is not shown on required TextBox. Outcome rule does not get triggered when rule evaluates false, where rule gets triggered from TextBox value change event which is inside Tab B within ScrollPanel");

                // The button only needs to have some validation; no message text is compared.
                FrameworkUnitTestAssertion.Assert(button.HasValidations(), "Validation is not shown on silver button. Outcome rule does not get triggered when rule evaluates false, where rule gets triggered from TextBox value change event which is inside Tab B within ScrollPanel");

                // The header container case checks a focus jump to the button set up at the start.
                var headerContainer = flowPage.GetComponentByID<SilverHeaderPartContainer>("a3769ed6-fb13-4243-8b34-188ee3181498");

                FrameworkUnitTestAssertion.Assert(headerContainer.IsLoaded, "Fail: HeaderContainer is not loaded on the form.");

                // The tab container inside the header container.
                var tabContainerTabWithHeader = headerContainer.GetComponentByID<SilverTabContainer>("045f24ef-85ad-49e9-a6ed-f2afe89e02a7");

                FrameworkUnitTestAssertion.Assert(tabContainerTabWithHeader.IsLoaded, "Fail: TabContainer within HeaderContainer is not loaded on the form.");

                // The container must have exactly 'Tab A' and 'Tab B'.
                tabContainerTabWithHeader.TabControl.AssertTabs("Tab A", "Tab B");
                // No tab is clicked, so 'Tab A' must be the default selection.
                FrameworkUnitTestAssertion.Assert(tabContainerTabWithHeader.TabControl.IsTabSelectedWithWait("Tab A", 2), "Fail: Default 'Tab A' is not selected on form load when TabContainer is inside HeaderContainer.");

                // Switches to the tab that holds the text box.
                tabContainerTabWithHeader.TabControl.SelectTab("Tab B");

                FrameworkUnitTestAssertion.Assert(tabContainerTabWithHeader.TabControl.IsTabSelectedWithWait("Tab B", 10), "Fail: 'Tab B' is not selected, after clicking on it when TabContainer is inside HeaderContainer.");

                // Looked up only after 'Tab B' is confirmed selected.
                var tabContainerHeaderTextBox = tabContainerTabWithHeader.GetControlInTab<SilverTextBox>("Tab B", "3a149ea7-cfca-4ec8-a7f7-868186bd93a8");

                FrameworkUnitTestAssertion.Assert(tabContainerHeaderTextBox.IsLoaded, "Fail: TextBox inside the Tab B is not loaded when Tab B is selected where TabContainer is inside HeaderContainer.");

                // Focus is set and confirmed on the text box before a single character is
                // appended. If the button holds focus afterwards, focus moved after that
                // keystroke.
                tabContainerHeaderTextBox.SetFocus();

                FrameworkUnitTestAssertion.Assert(tabContainerHeaderTextBox.IsActiveWithWait(), "Fail: TextBox inside the Tab B does not get focus when TabContainer is inside HeaderContainer.");

                // One character typed into the focused text box.
                tabContainerHeaderTextBox.AppendText("f");

                // The button found at the start of the test must now hold focus.
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(), "Fail: Button does not have focus. Trigger Type - GoToControl not working when applied at TextBox which is inside the Tab B and TabContainer is inside HeaderContainer.");

                // The vertical split panel case checks text copied by a data flow to two text
                // boxes.
                var spitPanelVertical = flowPage.GetComponentByID<SilverSplitPanelVertical>("d81e0abd-d39d-4841-88b5-309de488cb33");

                FrameworkUnitTestAssertion.Assert(spitPanelVertical.IsLoaded, "Fail: VerticalSplitPanel is not loaded on the form.");

                // The tab container inside the vertical split panel.
                var tabContainerWithinVerticalSplitPanel = spitPanelVertical.GetComponentByID<SilverTabContainer>("75be2938-8279-459c-96e3-1c19735abfb1");

                FrameworkUnitTestAssertion.Assert(tabContainerWithinVerticalSplitPanel.IsLoaded, "Fail: TabContainer within VerticalSplitPanel is not loaded on the form.");

                // 'Tab A' holds one of the two text boxes that receive the copied text.
                var tabContainerVerticalTextBox = tabContainerWithinVerticalSplitPanel.GetControlInTab<SilverTextBox>("Tab A", "e4cb54ad-4a94-4ccd-8495-523857b41095");

                FrameworkUnitTestAssertion.Assert(tabContainerVerticalTextBox.IsLoaded, "Fail: TextBox inside the Tab A is not loaded on form load when TabContainer is inside VerticalSplitPanel");
                // The other receiving text box sits in the split panel itself, outside the tab
                // container.
                var textBoxWithinVerticalSplitPanelTabContainer = spitPanelVertical.GetComponentByID<SilverTextBox>("a598d927-1e34-4b7d-97ea-0d9f4d117285");

                FrameworkUnitTestAssertion.Assert(textBoxWithinVerticalSplitPanelTabContainer.IsLoaded, "Fail: TextBox within VerticalSplitPanel is not loaded on form.");

                // The container must have exactly 'Tab A' and 'Tab B'.
                tabContainerWithinVerticalSplitPanel.TabControl.AssertTabs("Tab A", "Tab B");
                // No tab is clicked, so 'Tab A' must be the default selection.
                FrameworkUnitTestAssertion.Assert(tabContainerWithinVerticalSplitPanel.TabControl.IsTabSelectedWithWait("Tab A", 2), "Fail: Default 'Tab A' is not selected on form load when TabContainer is inside VerticalSplitPanel.");

                // Comparing with an empty literal fails on null Text as well as on any existing
                // text.
                FrameworkUnitTestAssertion.Assert(tabContainerVerticalTextBox.Text == "", "Fail: TextBox on Tab A which is within VerticalSplitPanel should be empty, but it has value '" + tabContainerVerticalTextBox.Text + "'");
                // The outside text box must also start empty.
                FrameworkUnitTestAssertion.Assert(textBoxWithinVerticalSplitPanelTabContainer.Text == "", "Fail: TextBox within VerticalSplitPanel should be empty, but it has value '" + textBoxWithinVerticalSplitPanelTabContainer.Text + "'");

                // Switches to the tab that holds the source text box.
                tabContainerWithinVerticalSplitPanel.TabControl.SelectTab("Tab B");

                FrameworkUnitTestAssertion.Assert(tabContainerWithinVerticalSplitPanel.TabControl.IsTabSelectedWithWait("Tab B", 10), "Fail: 'Tab B' is not selected, after clicking on it when TabContainer is inside VerticalSplitPanel.");

                // The source text box, looked up after 'Tab B' is confirmed selected.
                var tabContainerVerticalTextBoxTabB = tabContainerWithinVerticalSplitPanel.GetControlInTab<SilverTextBox>("Tab B", "226c15da-8d60-4c1b-bac3-1aa0e9bdd05c");

                FrameworkUnitTestAssertion.Assert(tabContainerVerticalTextBoxTabB.IsLoaded, "Fail: TextBox inside the Tab B is not loaded when Tab B is selected where TabContainer is inside VerticalSplitPanel");

                // 'hello' typed on 'Tab B' is the value both receiving text boxes must show.
                tabContainerVerticalTextBoxTabB.Text = "hello";

                // The text box outside the tab container is checked while 'Tab B' is still
                // selected.
                textBoxWithinVerticalSplitPanelTabContainer.AssertUntilTextMatch("hello", "TextBox inside VerticalSplitPanel does not get value via data flow which gets trigger via TextBox value change event present on Tab B when TabConatiner is inside VerticalSplitPanel");

                // 'Tab A' is selected again before its own text box is read.
                tabContainerWithinVerticalSplitPanel.TabControl.SelectTab("Tab A");

                FrameworkUnitTestAssertion.Assert(tabContainerWithinVerticalSplitPanel.TabControl.IsTabSelectedWithWait("Tab A", 10), "Fail: 'Tab A' is not selected, after clicking on it when TabContainer is inside VerticalSplitPanel.");

                // After switching back, the 'Tab A' text box must hold the same 'hello'.
                tabContainerVerticalTextBox.AssertUntilTextMatch("hello", "TextBox inside Tab A does not get value via data flow which gets trigger via TextBox value change event present on Tab B when TabConatiner is inside VerticalSplitPanel");

                // The vertical stack case checks validation messages raised from a check box on
                // another tab.
                var verticalStackPanel = flowPage.GetComponentByID<SilverVerticalStack>("8259dcd1-5cf1-4e7f-9ebe-85fbac572721");

                FrameworkUnitTestAssertion.Assert(verticalStackPanel.IsLoaded, "Fail: VerticalStack is not loaded on the form.");

                // The tab container inside the vertical stack.
                var tabContainerWithinVerticalStack = verticalStackPanel.GetComponentByID<SilverTabContainer>("776a2156-9287-46c7-8144-84a5e155ee01");

                FrameworkUnitTestAssertion.Assert(tabContainerWithinVerticalStack.IsLoaded, "Fail: TabContainer within VerticalStack is not loaded on the form.");

                var tabContainerVerticalStackTextBox = tabContainerWithinVerticalStack.GetControlInTab<SilverTextBox>("Tab A", "9e426783-46b6-4151-a5de-b11aa7c319fc");

                // Providers are attached to both text boxes before the check box changes, because
                // only validation is checked on them at the end.
                tabContainerVerticalStackTextBox.Validation = ValidationProvider(tabContainerVerticalStackTextBox.InitializeValidationParam());

                FrameworkUnitTestAssertion.Assert(tabContainerVerticalStackTextBox.IsLoaded, "Fail: TextBox inside the Tab A is not loaded on form load when TabContainer is inside VerticalStack");

                // Despite the Id suffix, this variable is the text box that sits directly in the
                // stack.
                var tabContainerVerticalStackTextBoxId = verticalStackPanel.GetComponentByID<SilverTextBox>("9c98fd97-d3c3-4578-b23a-d99592660712");

                // The stack's own text box gets its provider before the check box changes.
                tabContainerVerticalStackTextBoxId.Validation = ValidationProvider(tabContainerVerticalStackTextBoxId.InitializeValidationParam());

                FrameworkUnitTestAssertion.Assert(tabContainerVerticalStackTextBoxId.IsLoaded, "Fail: TextBox within VerticalStack is not loaded on form.");

                // The container must have exactly 'Tab A' and 'Tab B'.
                tabContainerWithinVerticalStack.TabControl.AssertTabs("Tab A", "Tab B");
                // No tab is clicked, so 'Tab A' must be the default selection.
                FrameworkUnitTestAssertion.Assert(tabContainerWithinVerticalStack.TabControl.IsTabSelectedWithWait("Tab A", 2), "Fail: Default 'Tab A' is not selected on form load when TabContainer is inside VerticalStack.");

                // Both text boxes must start empty; a null Text fails as well.
                FrameworkUnitTestAssertion.Assert(tabContainerVerticalStackTextBox.Text == "", "Fail: TextBox on Tab A which is within VerticalStack should be empty, but it has value '" + tabContainerVerticalStackTextBox.Text + "'");
                // The stack's own text box must also start empty.
                FrameworkUnitTestAssertion.Assert(tabContainerVerticalStackTextBoxId.Text == "", "Fail: TextBox within VerticalStack should be empty, but it has value '" + tabContainerVerticalStackTextBoxId.Text + "'");

                // Switches to the tab that holds the check box.
                tabContainerWithinVerticalStack.TabControl.SelectTab("Tab B");

                FrameworkUnitTestAssertion.Assert(tabContainerWithinVerticalStack.TabControl.IsTabSelectedWithWait("Tab B", 10), "Fail: 'Tab B' is not selected, after clicking on it when TabContainer is inside Within VerticalStack.");

                // Looked up only after 'Tab B' is confirmed selected.
                var tabVerticalStackCheckBox = tabContainerWithinVerticalStack.GetControlInTab<SilverCheckBox>("Tab B", "f81da161-5154-458c-936b-f493f0b65d4b");

                FrameworkUnitTestAssertion.Assert(tabVerticalStackCheckBox.IsLoaded, "Fail: CheckBox inside the Tab B is not loaded when Tab B is selected where TabContainer is inside VerticalStack");
                // Setting false is what breaks the rule behind both validations checked below.
                tabVerticalStackCheckBox.Value = false;

                // Read-back of the false value, within a 10-second TimeSpan.
                FrameworkUnitTestAssertion.Assert(tabVerticalStackCheckBox.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(10)), string.Format("Fail: CheckBox value does not match after setting its value. Expected Value: 'false' and Actual Value: '{0}'.", tabVerticalStackCheckBox.Value));

                // 'Tab A' is selected again before the validation checks.
                tabContainerWithinVerticalStack.TabControl.SelectTab("Tab A");

                FrameworkUnitTestAssertion.Assert(tabContainerWithinVerticalStack.TabControl.IsTabSelectedWithWait("Tab A", 10), "Fail: 'Tab A' is not selected, after clicking on it when TabContainer is inside VerticalStack.");

                // The 'Tab A' text box must show this exact message under the name
                // 'TextBoxTabAVerticalStack'.
                FrameworkUnitTestAssertion.Assert(tabContainerVerticalStackTextBox.HasValidationWithMessage("Check Box Inside Tab B Inside Vertical Stack Should Be True", null, "TextBoxTabAVerticalStack"), "Validation is not shown on TextBox present on Tab A. Validation rule does not get triggered when rule evaluates false, where rule gets triggered from check box value change event which is inside Tab B within VerticalStack");

                // The stack's own text box only needs to have some validation.
                FrameworkUnitTestAssertion.Assert(tabContainerVerticalStackTextBoxId.HasValidations(), "Validation is not shown on TextBox present on VerticalStack. Validation rule does not get triggered when rule evaluates false, where rule gets triggered from CheckBox value change event which is inside Tab B within VerticalStack");
            });
        }

        /// <summary>
        /// Checks tab selection set by data flows. At load the parent shows 'Tab 3'. Event buttons
        /// then select 'Tab 1' on the parent and 'Tab A1' on a nested child whose load default is
        /// 'Tab B1'. On the second form, a root container and an outer/inner pair must open on 'Tab
        /// B', and 'Tab B' with 'Tab 3'.
        /// </summary>
        [Test]
        public void TabSelectionsViaDataFlow()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This flow id is used once in the fixture.
                var flowPage = RunFlow(driver, "4a8f63a4-dca6-11ea-9ce8-902b34b3f4ae");
                // Waits for the portal spinner before the first lookup.
                flowPage.WaitForPortalSpinner();

                // The parent container whose selection the event buttons change.
                var parentTabContainer = flowPage.GetComponentByID<SilverTabContainer>("fcc7fcd4-003f-4565-914a-91f8688b78e4");

                FrameworkUnitTestAssertion.Assert(parentTabContainer.IsLoaded, "Parent Tab Container is not loaded on the form");

                // The three event buttons are looked up from flowPage, not through a tab.
                var tabEventButton1 = flowPage.GetComponentByID<SilverEventButton>("a76da4c1-95b4-4410-b3e9-c2683bed7106");

                var tabEventButton2 = flowPage.GetComponentByID<SilverEventButton>("1efe16a5-4646-4a4b-920b-c1843c48eb6a");

                var tabEventButton3 = flowPage.GetComponentByID<SilverEventButton>("70a148de-a79e-4851-b04c-0e4b7fa8333e");

                FrameworkUnitTestAssertion.Assert(tabEventButton1.IsLoaded, "Event Button as text as 'Tab 1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(tabEventButton2.IsLoaded, "Event Button as text as 'Tab 2' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(tabEventButton3.IsLoaded, "Event Button as text as 'Tab 3' is not loaded on the form");

                // The parent must have exactly 'Tab 1', 'Tab 2' and 'Tab 3'.
                parentTabContainer.TabControl.AssertTabs("Tab 1", "Tab 2", "Tab 3");
                // 'Tab 3' must be selected at load without any click.
                FrameworkUnitTestAssertion.Assert(parentTabContainer.TabControl.IsTabSelectedWithWait("Tab 3", 2), "Fail: 'Tab 3' is not active on Parent Tab Container on form load as data flow which makes 'Tab 3' as active is triggered at startup.");

                // The label inside 'Tab 3' is looked up while that tab is selected by default.
                var tabLabelInsideTab3 = parentTabContainer.GetControlInTab<SilverLabel>("Tab 3", "11437378-c3b3-4de4-b3ad-773303bb568b");

                // The label must be visible while its tab is selected.
                FrameworkUnitTestAssertion.Assert(tabLabelInsideTab3.IsVisibleWithWait(), "Fail: Label inside the Tab 3 of parent tab container is not visible even when Tab 3 of parent tab container is active");

                //click on event button (tab 1) to trigger data flow which will make tab 1 active tab on outer most tab container.
                tabEventButton1.Click();
                // After the first event button's click, 'Tab 1' must be selected on the parent.
                FrameworkUnitTestAssertion.Assert(parentTabContainer.TabControl.IsTabSelectedWithWait("Tab 1", 2), "Fail: 'Tab 1' does not get active on Parent Tab Container via data flow which gets triggered by event button 'Tab 1' value change event");

                // The child container sits in 'Tab 1', so this lookup needs 'Tab 1' selected
                // first.
                var childTabContainer = parentTabContainer.GetControlInTab<SilverTabContainer>("Tab 1", "9e865f8f-ebee-4487-a066-7332252cdb73");

                // The child container must be visible once 'Tab 1' is selected.
                FrameworkUnitTestAssertion.Assert(childTabContainer.IsVisibleWithWait(), "Fail: Child Tab Container inside the Tab 1 of parent tab container is not visible when Tab 1 is active");

                // These buttons are looked up after 'Tab 1' is shown, from the page scope.
                var eventButtonTabA1 = flowPage.GetComponentByID<SilverEventButton>("be0554a4-a6a2-4be9-9759-0d2b923825e3");

                var eventButtonTabB1 = flowPage.GetComponentByID<SilverEventButton>("ac82e01b-621f-4828-8f14-5f680c9f65f4");

                FrameworkUnitTestAssertion.Assert(eventButtonTabA1.IsLoaded, "Event Button as text as 'Tab A1' is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(eventButtonTabB1.IsLoaded, "Event Button as text as 'Tab B1' is not loaded on the form");

                // The child must have exactly 'Tab A1' and 'Tab B1'.
                childTabContainer.TabControl.AssertTabs("Tab A1", "Tab B1");
                // Before any click on the child, 'Tab B1' must be selected at load.
                FrameworkUnitTestAssertion.Assert(childTabContainer.TabControl.IsTabSelectedWithWait("Tab B1", 2), "Fail: 'Tab B1' is not active on Child Tab Container via data flow is triggers at startup and makes 'Tab B1' as active when child tab container is present within parent tab container.");

                // The label inside 'Tab B1', read while that tab is selected.
                var tabChildTabContainerLabelInTabB1 = childTabContainer.GetControlInTab<SilverLabel>("Tab B1", "173d72f7-cf4f-4afe-9a0c-15578fcfa62b");

                FrameworkUnitTestAssertion.Assert(tabChildTabContainerLabelInTabB1.IsVisibleWithWait(), "Fail: Label inside the Tab B1 of child tab container is not visible even when Tab B1 is active");

                // The button click moves the child's selection from 'Tab B1' to 'Tab A1'.
                eventButtonTabA1.Click();
                FrameworkUnitTestAssertion.Assert(childTabContainer.TabControl.IsTabSelectedWithWait("Tab A1", 2), "Fail: 'Tab A1' does not get active on Child Tab Container via data flow which gets triggered by event button 'Tab A1' value change event when child tab container is present within parent tab container");

                // The label inside 'Tab A1', looked up after the switch.
                var childContainerTabLabel = childTabContainer.GetControlInTab<SilverLabel>("Tab A1", "40057efa-4a4b-4689-be2b-4bfa06920699");

                // The label must be visible once 'Tab A1' is selected.
                FrameworkUnitTestAssertion.Assert(childContainerTabLabel.IsVisibleWithWait(), "Fail: Label inside the Tab A1 of child tab container is not visible even when TabA1 of child tab container is active");

                // The button that moves the flow to the second form.
                var nextButton = flowPage.GetComponentByID<SilverButton>("ab604428-84be-4129-b3e2-f5c4dacc8315");

                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Next Button is not loaded on the form");

                // Moves to the second form.
                nextButton.Click();
                // Lookups below are on the second form after this wait.
                flowPage.WaitUntilSpinnerGone();

                // The root container of the second form.
                var tabContainerAsRoot = flowPage.GetComponentByID<SilverTabContainer>("5f9afe1d-1f13-4235-a815-78e98ec8bb52");

                FrameworkUnitTestAssertion.Assert(tabContainerAsRoot.IsLoaded, "Tab Container as root is not loaded on the form");
                // The root container must have exactly 'Tab A', 'Tab B' and 'Tab C'.
                tabContainerAsRoot.TabControl.AssertTabs("Tab A", "Tab B", "Tab C");
                // On the root container, 'Tab B' must be selected at load.
                FrameworkUnitTestAssertion.Assert(tabContainerAsRoot.TabControl.IsTabSelectedWithWait("Tab B", 2), "Fail: Default tab property not working on Tab Container which is a root container. Tab B was expected as active tab on form load but it is not");

                // The outer container of the nested pair on the second form.
                var nextFormOuterContainer = flowPage.GetComponentByID<SilverTabContainer>("eceed1fb-888c-48d5-b209-075271d785ba");

                FrameworkUnitTestAssertion.Assert(nextFormOuterContainer.IsLoaded, "Parent Tab Container is not loaded on the second form");

                // The outer container must have exactly 'Tab A', 'Tab B' and 'Tab C'.
                nextFormOuterContainer.TabControl.AssertTabs("Tab A", "Tab B", "Tab C");

                // On the outer container, 'Tab B' must be selected at load, set from data at
                // startup.
                FrameworkUnitTestAssertion.Assert(nextFormOuterContainer.TabControl.IsTabSelectedWithWait("Tab B", 2), "Fail: 'Default Tab From Data Name' property not working. 'Tab B' is not active on Parent Tab Container on form load when setting default tab value via data flow which triggers at startup.");

                // The inner container is found inside the outer container's 'Tab B', which is
                // already selected.
                var nextFormInnerContainer = nextFormOuterContainer.GetControlInTab<SilverTabContainer>("Tab B", "e41132fe-aa9f-4050-907b-d939f0328a2a");

                // The inner container must be visible inside the outer container's selected 'Tab
                // B'.
                FrameworkUnitTestAssertion.Assert(nextFormInnerContainer.IsVisibleWithWait(), "Fail: Child Tab Container inside the Tab B of parent tab container is not visible when Tab B is active on parent");

                // The inner container must have exactly 'Tab 1', 'Tab 2' and 'Tab 3'.
                nextFormInnerContainer.TabControl.AssertTabs("Tab 1", "Tab 2", "Tab 3");
                // The check expects 'Tab 3' on the inner container.
                FrameworkUnitTestAssertion.Assert(nextFormInnerContainer.TabControl.IsTabSelectedWithWait("Tab 3", 2), "Fail: 'Default Tab From Data Name' property not working. 'Tab 2' is not active on child Tab Container (nested tab container) on form load when setting default tab value via data flow which triggers at startup.");

                // The label inside the inner container's 'Tab 3'.
                var tabSilverLabel = nextFormInnerContainer.GetControlInTab<SilverLabel>("Tab 3", "ca32a978-2383-4191-a255-e5021c0dd7ce");

                // The label must be visible while 'Tab 3' is selected.
                FrameworkUnitTestAssertion.Assert(tabSilverLabel.IsVisibleWithWait(), "Fail: Label inside the Tab 3 of child tab container is not visible even when Tab 3 is active");
            });
        }

        /// <summary>
        /// Walks eight forms of one flow, each with a tab container as root. The first form checks
        /// the default tab, top header placement and full tab and panel styling. Later forms check
        /// left placement with border, tab font styling and background colour, a solid background
        /// colour, three background-image alignments and a stretched image. The button in each
        /// form's 'Tab A' is the way forward, so siveButtonRoot is reassigned on each form before
        /// it is clicked.
        /// </summary>
        [Test]
        public void PropertyTestOnRootSurface()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This single page object serves all eight forms.
                var outerMostFormFlowPage = RunFlow(driver, "610245c8-ddf4-11ea-9ce8-902b34b3f4ae");

                // Waits for the portal spinner before the first lookup.
                outerMostFormFlowPage.WaitForPortalSpinner();

                var tabRootSurface = outerMostFormFlowPage.GetComponentByID<SilverTabContainer>("9e19ff14-6054-480c-9b8c-5727b4021242");

                FrameworkUnitTestAssertion.Assert(tabRootSurface.IsLoaded, "Fail: Tab Container as root is not loaded on the form.");

                // Looked up in 'Tab A' while 'Tab B' is the default selection checked just below.
                // It is later clicked without any SelectTab.
                var siveButtonRoot = tabRootSurface.GetControlInTab<SilverButton>("Tab A", "3450ae0f-cace-4636-91d9-393006d146a4");

                FrameworkUnitTestAssertion.Assert(siveButtonRoot.IsLoaded, "Fail: Silver button within root tab container Tab A is not loaded on the form.");

                // The root container must have exactly 'Tab A' and 'Tab B'.
                tabRootSurface.TabControl.AssertTabs("Tab A", "Tab B");

                // 'Tab B' must be selected at load without any click.
                FrameworkUnitTestAssertion.Assert(tabRootSurface.TabControl.IsTabSelectedWithWait("Tab B", 2), "Fail: 'Tab B' is not active on Root Tab Container on form load when Tab was set as Default tab.");

                // Negated placement check: the header is expected not to be at the left on the
                // first form.
                FrameworkUnitTestAssertion.Assert(!tabRootSurface.TabControl.IsTabHeaderPlacedAtLeft(), "Fail: Tab header is not placed at Top, after passing value as 'Top' to its 'Tab Header Placement' property.");

                // transparent container default style
                tabRootSurface.AssertCssStyle("background-color", "rgba(122, 237, 199, 1)", "Fail: Container Background color does not matched");
                // The container, tab and panel values on this form are the same strings as for the
                // fourth container in DisplayAttributeTest.
                tabRootSurface.AssertCssStyle("border", "2px solid rgb(255, 0, 0)", "Fail: Container Border color does not matched");

                //Tab styling assertions.
                tabRootSurface.TabControl.AssertTabStyle("Tab A", "font-family", "serif", "Fail: Tab A font-family does not matched");
                // The four tab-text properties are checked for 'Tab A' and 'Tab B'.
                tabRootSurface.TabControl.AssertTabStyle("Tab A", "color", "rgba(255, 0, 0, 1)", "Fail: Tab A color does not matched");
                tabRootSurface.TabControl.AssertTabStyle("Tab A", "font-size", "12px", "Fail: Tab A font-size does not matched");
                tabRootSurface.TabControl.AssertTabStyle("Tab A", "font-style", "italic", "Fail: Tab A font-style does not matched");

                // The 'Tab B' repeat of the same four values.
                tabRootSurface.TabControl.AssertTabStyle("Tab B", "font-family", "serif", "Fail: Tab B font-family does not matched");
                tabRootSurface.TabControl.AssertTabStyle("Tab B", "color", "rgba(255, 0, 0, 1)", "Fail: Tab A color does not matched");
                tabRootSurface.TabControl.AssertTabStyle("Tab B", "font-size", "12px", "Fail: Tab A font-size does not matched");
                tabRootSurface.TabControl.AssertTabStyle("Tab B", "font-style", "italic", "Fail: Tab A font-style does not matched");

                // Assertion for Tab Panel.
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-bottom-color", "rgba(0, 128, 0, 1)", "Fail: Tab A panel border color does not matched");
                // The panel sides are checked one by one. Top, right and bottom expect 5px in one
                // colour, and left expects 2px in another.
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-bottom-style", "solid", "Fail: Tab A panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-bottom-width", "5px", "Fail: Tab A panel border width does not matched");

                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-right-color", "rgba(0, 128, 0, 1)", "Fail: Tab A panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-right-style", "solid", "Fail: Tab A panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-right-width", "5px", "Fail: Tab A panel border width does not matched");

                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-top-color", "rgba(0, 128, 0, 1)", "Fail: Tab A panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-top-style", "solid", "Fail: Tab A panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-top-width", "5px", "Fail: Tab A panel border width does not matched");

                // The left side differs from the other three, as in DisplayAttributeTest.
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-left-color", "rgba(255, 192, 203, 1)", "Fail: Tab A panel border left color does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-left-style", "solid", "Fail: Tab A panel border left style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "border-left-width", "2px", "Fail: Tab A panel border left width does not matched");

                // The panel font size, background and text colour for 'Tab A'.
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "font-size", "15px", "Fail: Tab A panel font-size does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "background-color", "rgba(128, 128, 128, 1)", "Fail: Tab A panel background color does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab A", "color", "rgba(255, 192, 203, 1)", "Fail: Tab A panel color does not matched");

                // 'Tab B' panel checks repeat the 'Tab A' values.
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-bottom-color", "rgba(0, 128, 0, 1)", "Fail: Tab B panel border color does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-bottom-style", "solid", "Fail: Tab B panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-bottom-width", "5px", "Fail: Tab B panel border width does not matched");

                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-right-color", "rgba(0, 128, 0, 1)", "Fail: Tab B panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-right-style", "solid", "Fail: Tab B panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-right-width", "5px", "Fail: Tab B panel border width does not matched");

                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-top-color", "rgba(0, 128, 0, 1)", "Fail: Tab B panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-top-style", "solid", "Fail: Tab B panel border style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-top-width", "5px", "Fail: Tab B panel border width does not matched");

                // The 'Tab B' left side again expects 2px and the different colour.
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-left-color", "rgba(255, 192, 203, 1)", "Fail: Tab B panel border left color does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-left-style", "solid", "Fail: Tab B panel border left style does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "border-left-width", "2px", "Fail: Tab B panel border left width does not matched");

                // 'Tab B' closes with the same font size, background and colour as 'Tab A'.
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "font-size", "15px", "Fail: Tab B panel font-size does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "background-color", "rgba(128, 128, 128, 1)", "Fail: Tab B panel background color does not matched");
                tabRootSurface.TabControl.AssertTabPanelStyle("Tab B", "color", "rgba(255, 192, 203, 1)", "Fail: Tab B panel color does not matched");

                //Go to second form
                siveButtonRoot.Click();
                // Waits for the second form before its root container is looked up.
                outerMostFormFlowPage.WaitUntilSpinnerGone();

                // Each form has its own root container GUID, so the page object is queried again
                // after every move.
                var tabRootSurfaceSecondForm = outerMostFormFlowPage.GetComponentByID<SilverTabContainer>("1f725b28-a7df-43b3-a662-77ae089b4335");

                FrameworkUnitTestAssertion.Assert(tabRootSurfaceSecondForm.IsLoaded, "Fail: Tab Container as root is not loaded on the second form.");

                // The variable now refers to the second form's button, which is clicked to reach
                // the third form.
                siveButtonRoot = tabRootSurfaceSecondForm.GetControlInTab<SilverButton>("Tab A", "3da69b1b-935e-44ae-a5e5-2072279f7f9f");

                FrameworkUnitTestAssertion.Assert(siveButtonRoot.IsLoaded, "Fail: Silver button within root tab container Tab A is not loaded on the second form.");

                // Unlike the first form, the second form's header must be at the left.
                FrameworkUnitTestAssertion.Assert(tabRootSurfaceSecondForm.TabControl.IsTabHeaderPlacedAtLeft(), "Fail: Tab header is not placed at Left, after passing value as 'Left' to its 'Tab Header Placement' property.");

                //Assert for border-radius and background-color on second form.
                tabRootSurfaceSecondForm.AssertCssStyle("border-radius", "20px", "Fail: Border radius does not matched");
                // The border shorthand in the rgb form, together with the radius on the line
                // above.
                tabRootSurfaceSecondForm.AssertCssStyle("border", "2px solid rgb(112, 48, 160)", "Fail: Border width and color does not matched");

                //Go to third form.
                siveButtonRoot.Click();
                outerMostFormFlowPage.WaitUntilSpinnerGone();

                // The root container of the third form.
                var tabRootSurfaceThirdForm = outerMostFormFlowPage.GetComponentByID<SilverTabContainer>("4432e6e4-3a8d-4055-9020-de4fc2fcd74d");

                FrameworkUnitTestAssertion.Assert(tabRootSurfaceThirdForm.IsLoaded, "Fail: Tab Container as root is not loaded on the third form.");

                // The third form's button, found the same way.
                siveButtonRoot = tabRootSurfaceThirdForm.GetControlInTab<SilverButton>("Tab A", "425e2a21-8a35-42ad-b212-3adec6853d51");

                FrameworkUnitTestAssertion.Assert(siveButtonRoot.IsLoaded, "Fail: Silver button within root tab container Tab A is not loaded on the third form.");

                // Assert for default tab styling on third form.
                FrameworkUnitTestAssertion.Assert(tabRootSurfaceThirdForm.TabControl.TabHasFontFamily("Tab A", "Roboto"), "Fail: Invalid Font-Family is applied on 'Tab A' on transparentTabContainer.");
                // The same tab-text values as the first container in DisplayAttributeTest.
                tabRootSurfaceThirdForm.TabControl.AssertTabStyle("Tab A", "font-size", "18px", "Fail: Invalid Font-Size is applied on 'Tab A' on transparentTabContainer.");
                tabRootSurfaceThirdForm.TabControl.AssertTabStyle("Tab A", "color", "rgba(48, 117, 255, 1)", "Fail: Invalid Font-Color is applied on 'Tab A' on transparentTabContainer.");
                // Weight is expected as the numeric string '700'.
                tabRootSurfaceThirdForm.TabControl.AssertTabStyle("Tab A", "font-weight", "700", "Fail: Invalid Font-Weight is applied on 'Tab A' on transparentTabContainer.");
                tabRootSurfaceThirdForm.TabControl.AssertTabStyle("Tab A", "text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on 'Tab A' on transparentTabContainer.");
                tabRootSurfaceThirdForm.TabControl.AssertTabStyle("Tab A", "font-style", "italic", "Fail: Invalid Font-Style is applied on 'Tab A' on transparentTabContainer.");

                // The message speaks of a transparent background, while the value compared is a
                // literal rgba string with alpha 1.
                tabRootSurfaceThirdForm.AssertCssStyle("background-color", "rgba(255, 255, 255, 1)", "Fail: Expected transparent background is not applied on root tab container.");

                //Go to fourth form - BackgroundType - Color
                siveButtonRoot.Click();
                // Waits for the fourth form.
                outerMostFormFlowPage.WaitUntilSpinnerGone();

                // The root container of the fourth form.
                var tabRootSurfaceFourthForm = outerMostFormFlowPage.GetComponentByID<SilverTabContainer>("a7c787de-2d9a-41b5-bc3f-2e7c55089061");

                FrameworkUnitTestAssertion.Assert(tabRootSurfaceFourthForm.IsLoaded, "Fail: Tab Container as root is not loaded on the fourth form.");

                // The fourth form's button.
                siveButtonRoot = tabRootSurfaceFourthForm.GetControlInTab<SilverButton>("Tab A", "23b40a9d-c8ab-483f-9a44-614023cc06f8");

                FrameworkUnitTestAssertion.Assert(siveButtonRoot.IsLoaded, "Fail: Silver button within root tab container Tab A is not loaded on the fourth form.");

                // The same background value that DisplayAttributeTest expects for a container with
                // a colour background type.
                tabRootSurfaceFourthForm.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Background-color does not matched when set 'Background-Type' as color");

                //Go to fifth form - background image - 
                siveButtonRoot.Click();
                // Waits for the fifth form.
                outerMostFormFlowPage.WaitUntilSpinnerGone();

                // The root container of the fifth form.
                var tabRootSurfaceFifthForm = outerMostFormFlowPage.GetComponentByID<SilverTabContainer>("2fdf776a-cfdc-4165-ae75-5800f8e82813");

                FrameworkUnitTestAssertion.Assert(tabRootSurfaceFifthForm.IsLoaded, "Fail: Tab Container as root is not loaded on the fifth form.");

                // The fifth form's button.
                siveButtonRoot = tabRootSurfaceFifthForm.GetControlInTab<SilverButton>("Tab A", "fc0b87c1-f07a-486e-a55d-a8a8dd8ef952");

                FrameworkUnitTestAssertion.Assert(siveButtonRoot.IsLoaded, "Fail: Silver button within root tab container Tab A is not loaded on the fifth form.");

                // Forms five to seven each check one horizontal and vertical pair: Center with
                // Bottom, Left with Middle, then Right with Top.
                tabRootSurfaceFifthForm.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center, "Fail: Given background image is not horizontally aligned as Center on root tab container.");
                // The vertical half of the fifth form's pair, Bottom.
                tabRootSurfaceFifthForm.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom, "Fail: Given background image is not vertically aligned as Bottom on root tab container..");


                //Go to sixth form - background image
                siveButtonRoot.Click();
                // Waits for the sixth form.
                outerMostFormFlowPage.WaitUntilSpinnerGone();

                // The root container of the sixth form.
                var tabRootSurfaceSixthForm = outerMostFormFlowPage.GetComponentByID<SilverTabContainer>("a5839a28-24e6-4f94-9dc2-e1e25ab85f90");

                FrameworkUnitTestAssertion.Assert(tabRootSurfaceSixthForm.IsLoaded, "Fail: Tab Container as root is not loaded on the sixth form.");

                // The sixth form's button.
                siveButtonRoot = tabRootSurfaceSixthForm.GetControlInTab<SilverButton>("Tab A", "7cb6ad3b-dc63-4620-a29b-278701dadb33");

                FrameworkUnitTestAssertion.Assert(siveButtonRoot.IsLoaded, "Fail: Silver button within root tab container Tab A is not loaded on the sixth form.");

                // The sixth form's pair: Left horizontally.
                tabRootSurfaceSixthForm.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left, "Fail: Given background image is not horizontally aligned as Left on root tab container.");
                // The vertical half of the sixth form's pair, Middle.
                tabRootSurfaceSixthForm.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle, "Fail: Given background image is not vertically aligned as Center on root tab container..");

                // Go to seventh form - background image
                siveButtonRoot.Click();
                // Waits for the seventh form.
                outerMostFormFlowPage.WaitUntilSpinnerGone();

                // The root container of the seventh form.
                var tabRootSurfaceSeventhForm = outerMostFormFlowPage.GetComponentByID<SilverTabContainer>("de9046eb-fc28-4f89-9b6e-9de1071d3ac2");

                FrameworkUnitTestAssertion.Assert(tabRootSurfaceSeventhForm.IsLoaded, "Fail: Tab Container as root is not loaded on the seventh form.");

                // The seventh form's button.
                siveButtonRoot = tabRootSurfaceSeventhForm.GetControlInTab<SilverButton>("Tab A", "58ba5078-076b-4790-a18c-0583e3a015a9");

                FrameworkUnitTestAssertion.Assert(siveButtonRoot.IsLoaded, "Fail: Silver button within root tab container Tab A is not loaded on the seventh form.");

                // The seventh form's pair: Right horizontally.
                tabRootSurfaceSeventhForm.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, "Fail: Given background image is not horizontally aligned as Right on root tab container.");
                // The vertical half of the seventh form's pair, Top.
                tabRootSurfaceSeventhForm.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, "Fail: Given background image is not vertically aligned as Top on root tab container..");

                // Go to eighth form - background image with stretch.
                siveButtonRoot.Click();
                // Waits for the eighth and last form.
                outerMostFormFlowPage.WaitUntilSpinnerGone();

                // The root container of the eighth form.
                var tabRootSurfaceEightForm = outerMostFormFlowPage.GetComponentByID<SilverTabContainer>("a43c0458-419d-4c1f-a544-995fcfd7b86d");

                FrameworkUnitTestAssertion.Assert(tabRootSurfaceEightForm.IsLoaded, "Fail: Tab Container as root is not loaded on the eight form.");

                // The eighth form's button is looked up and checked but not clicked, since this is
                // the last form.
                siveButtonRoot = tabRootSurfaceEightForm.GetControlInTab<SilverButton>("Tab A", "ae265bf5-e6ad-443e-8404-87c2c3a3f5b0");

                FrameworkUnitTestAssertion.Assert(siveButtonRoot.IsLoaded, "Fail: Silver button within root tab container Tab A is not loaded on the eight form.");

                // A boolean check that the eighth form's background image is stretched.
                FrameworkUnitTestAssertion.Assert(tabRootSurfaceEightForm.IsBackgroundImageStretched(), "Fail: Given background image is not stretched.");
            });
        }
    }
}
