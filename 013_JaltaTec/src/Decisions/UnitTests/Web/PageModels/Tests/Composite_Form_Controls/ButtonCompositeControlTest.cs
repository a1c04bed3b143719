using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [FrameworkUnitTestCategory("Simple Form Controls")] //// ReSharper disable once InconsistentNaming
    [TestFixture]
    public class ButtonCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Runs the main button form, checks each button's load, focus and state, then submits to a
        /// second form. That form covers label text from data and the confirmation dialogs.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(
                delegate(RemoteWebDriver driver)
                {
                    RunFlowPage page = new RunFlowPage(driver, "003b5ea7-3ec9-11eb-9cfd-902b34b3f4ae");
                    page.WaitForPortalSpinner();

                    ButtonCompositeControl nextButton = page.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                    FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: ButtonCompositeControl as 'Next' is not loaded on the form");

                    ButtonCompositeControl invisibleButton = page.GetComponentByID<ButtonCompositeControl>("211a8aac-c137-43b7-93f8-647f414a1e3e");

                    ButtonCompositeControl disableButton = page.GetComponentByID<ButtonCompositeControl>("8615fde3-c6b1-4a63-b69e-1a1538e6d930");
                    FrameworkUnitTestAssertion.Assert(disableButton.IsLoaded, "Fail: ButtonCompositeControl as 'Initially Disabled' is not loaded on the form");

                    ButtonCompositeControl visibleFromDataFlowButton = page.GetComponentByID<ButtonCompositeControl>("0308ad5d-8423-40b8-ae04-cd5d3d2281c1");
                    FrameworkUnitTestAssertion.Assert(visibleFromDataFlowButton.IsLoaded, "Fail: ButtonCompositeControl as 'Initially Visible From Flow Data' is not loaded on the form");

                    ButtonCompositeControl invisibleFromDataFlowButton = page.GetComponentByID<ButtonCompositeControl>("56936aef-3e18-4692-bc97-5ad333ebb71e");

                    ButtonCompositeControl enableFromDataFlowButton = page.GetComponentByID<ButtonCompositeControl>("2d1413c5-6580-4a20-9fc9-6d3b9a09b3cc");
                    FrameworkUnitTestAssertion.Assert(enableFromDataFlowButton.IsLoaded, "Fail: ButtonCompositeControl as 'Initially Disabled From Flow Data' is not loaded on the form");

                    ButtonCompositeControl disableFromDataFlowButton = page.GetComponentByID<ButtonCompositeControl>("95289db5-eec1-4959-962b-e88d8f51772b");
                    FrameworkUnitTestAssertion.Assert(disableFromDataFlowButton.IsLoaded, "Fail: ButtonCompositeControl as 'Initially Enable From Flow Data' is not loaded on the form");

                    ButtonCompositeControl specialCharacterButton = page.GetComponentByID<ButtonCompositeControl>("0c9939aa-8ff4-4151-8424-ad42006f4e4a");
                    FrameworkUnitTestAssertion.Assert(specialCharacterButton.IsLoaded, "Fail: ButtonCompositeControl with special characters on it is not loaded on the form");

                    // The first wait is allowed ten seconds because focus goes to the tab index 1
                    // button only after the form finishes loading. The next check then uses the
                    // default wait once focus is known to have settled.
                    FrameworkUnitTestAssertion.Assert(nextButton.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: ButtonCompositeControl as 'Next' with tab index as 1 does not have focus on the form load");
                    FrameworkUnitTestAssertion.Assert(nextButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Next' does not get focus");

                    // This must follow the focus checks. Tabbing out only moves focus from 'Next'
                    // if 'Next' already holds it.
                    nextButton.Tabout();
                    // Tab order is 1, then 2 and 3 on a hidden and a disabled button, then 4 on
                    // this button. One tab from 'Next' must skip the two controls that cannot take
                    // focus, so focus landing here shows both were left out of the tab order.
                    FrameworkUnitTestAssertion.Assert(disableFromDataFlowButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'IsActiveWithWait' with tab index as 4 does not have focus after tabbing out from the next button with tab index 1 where in between we have hidden and disable control with tab index as 2 and 3");

                    // The expected text includes quotes, backslashes, braces and angle brackets.
                    // These catch escaping or markup problems when the label is rendered. It is a
                    // C# literal, so each backslash and quote here stands for a single character
                    // on the button.
                    specialCharacterButton.AssertButtonText("\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
                        "Given text with special character is not displayed on button control.");
                    // The rest of this block checks the state each button was given at load: four
                    // set by behaviors and four set from flow data. Each message names where the
                    // state came from.
                    invisibleButton.EnsureControlIsHidden("When hiding it via behavior");
                    nextButton.EnsureControlIsVisible("When showing it via behavior");
                    nextButton.EnsureControlIsEnabled("When enabling it via behavior");
                    disableButton.EnsureControlIsDisabled("When disabling it via behavior");
                    invisibleFromDataFlowButton.EnsureControlIsHidden("When hiding it from flow data");
                    visibleFromDataFlowButton.EnsureControlIsVisible("When showing it from flow data");
                    // The variable names for the two enable and disable buttons are swapped
                    // against what they check. The assertion and message show the real expected
                    // state.
                    disableFromDataFlowButton.EnsureControlIsEnabled("When enabling it from flow data");
                    enableFromDataFlowButton.EnsureControlIsDisabled("When disabling it from flow data");
                    
                    // Clicking 'Next' submits this form, and the flow moves on to a second form.
                    // Every ID looked up after the submit wait belongs to that second form, so
                    // these lookups cannot move above this click.
                    nextButton.Click();
                    // The second form's controls are not in the page until the submit finishes.
                    // Looking them up earlier would find nothing.
                    page.WaitForFormSubmit();

                    ButtonCompositeControl gotTextFromDataNameButton = page.GetComponentByID<ButtonCompositeControl>("98123cf8-ff9b-4342-a6c4-ed750a2627ad");
                    FrameworkUnitTestAssertion.Assert(gotTextFromDataNameButton.IsLoaded, "Fail: ButtonCompositeControl which gets its name via Data Name is not loaded on the form");

                    ButtonCompositeControl gotTextFromDataFlow = page.GetComponentByID<ButtonCompositeControl>("ee14b6a3-735a-4a95-903b-ab6c8e62ec5d");
                    FrameworkUnitTestAssertion.Assert(gotTextFromDataFlow.IsLoaded, "Fail: ButtonCompositeControl which gets its name via Data Flow is not loaded on the form");

                    ButtonCompositeControl staticNeedConfirmationButton = page.GetComponentByID<ButtonCompositeControl>("e6b02e25-bb35-4817-8fea-b4d8cbcf1a9e");
                    FrameworkUnitTestAssertion.Assert(staticNeedConfirmationButton.IsLoaded, "Fail: ButtonCompositeControl which gets static value for need confirmation is not loaded on the form");

                    ButtonCompositeControl confirmationMessageFromDataNameButton = page.GetComponentByID<ButtonCompositeControl>("ef73f9da-9b06-4bb3-bc87-5e8e3dbf3081");
                    FrameworkUnitTestAssertion.Assert(confirmationMessageFromDataNameButton.IsLoaded, "Fail: ButtonCompositeControl which gets need confirmation message via data name is not loaded on the form");

                    ButtonCompositeControl confirmationMessageFromDataFlowButton = page.GetComponentByID<ButtonCompositeControl>("26cd23a6-9868-40e6-991a-6061796b8f01");
                    FrameworkUnitTestAssertion.Assert(confirmationMessageFromDataFlowButton.IsLoaded, "Fail: ButtonCompositeControl which gets need confirmation message via data flow is not loaded on the form");

                    TextBoxCompositeControl textBox = page.GetComponentByID<TextBoxCompositeControl>("800c06bc-e5aa-4d48-a86b-9e2d31d59ac1");
                    FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on the form");
                    
                    gotTextFromDataNameButton.AssertButtonText("DONE", "Provided button text value via data name does not match. Text From Data Name property not working.");
                    gotTextFromDataFlow.AssertButtonText("EXIT", "Button text value via data flow does not match when data flow was triggered at startup. Text From Data Name property not working.");
                    // Changing the text box and tabbing out makes the data flow run again at
                    // runtime. The button should then show the new value in place of the 'EXIT' it
                    // got at startup.
                    textBox.Text = "NEXT";
                    textBox.Tabout();
                    // This check only holds after the tab out on the line above, because the text
                    // box's change takes effect when it loses focus.
                    gotTextFromDataFlow.AssertButtonText("NEXT", "Button text value does not match when button text is updated via data flow runtime. Text From Data Name property not working.");
                    
                    staticNeedConfirmationButton.Click();
                    // A new dialog model is built after every click, because each click opens a
                    // fresh confirmation dialog. The earlier one was closed with 'No'.
                    ConfirmationDialogForSimpleFormActionControls confirmationDialog = new ConfirmationDialogForSimpleFormActionControls(page);
                    FrameworkUnitTestAssertion.Assert(confirmationDialog.IsDialogDisplayed(), "Fail: Confirm dialog is not displayed when clicked on the button when Need Confirmation is set to true");
                    confirmationDialog.AssertTitle("Submit Form", "Title does not match");
                    confirmationDialog.AssertMessage("Are you sure?", "Custom confirmation message does not match when value was given as static from control level");
                    confirmationDialog.AssertYesButtonText("OK", "Custom yes button text does not match when value was given as static from control level");
                    confirmationDialog.AssertNoButtonText("CANCEL", "Custom no button text does not match when value was given as static from control level");
                    // 'No' is chosen so the form is not submitted. The remaining confirmation
                    // buttons stay on the page for the checks that follow.
                    confirmationDialog.ClickNo();
                    confirmationDialog.IsDialogClosed();

                    confirmationMessageFromDataNameButton.Click();
                    // This button shares the title with the static one but gets its message and
                    // button texts through a data name. Only those three values differ between the
                    // three dialog checks.
                    confirmationDialog = new ConfirmationDialogForSimpleFormActionControls(page);
                    FrameworkUnitTestAssertion.Assert(confirmationDialog.IsDialogDisplayed(), "Fail: Confirm dialog is not displayed when clicked on the button when Need Confirmation is set to true");
                    confirmationDialog.AssertTitle("Submit Form", "Title does not match");
                    confirmationDialog.AssertMessage("Are you really sure about this?", "Custom confirmation message does not match when it gets value via data name");
                    confirmationDialog.AssertYesButtonText("YEP", "Custom yes button text does not match when it gets value via data name");
                    confirmationDialog.AssertNoButtonText("NOPE", "Custom no button text does not match when it gets value via data name");
                    confirmationDialog.ClickNo();
                    confirmationDialog.IsDialogClosed();

                    confirmationMessageFromDataFlowButton.Click();
                    // This one gets the same values from a data flow, so the expected texts differ
                    // again.
                    confirmationDialog = new ConfirmationDialogForSimpleFormActionControls(page);
                    FrameworkUnitTestAssertion.Assert(confirmationDialog.IsDialogDisplayed(), "Fail: Confirm dialog is not displayed when clicked on the button when Need Confirmation is set to true");
                    confirmationDialog.AssertTitle("Submit Form", "Title does not match");
                    confirmationDialog.AssertMessage("Sure?", "Custom confirmation message does not match when it gets value via data flow");
                    confirmationDialog.AssertYesButtonText("YEAH", "Custom yes button text does not match when it gets value via data flow");
                    confirmationDialog.AssertNoButtonText("NAAH", "Custom no button text does not match when it gets value via data flow");
                    confirmationDialog.ClickNo();
                    confirmationDialog.IsDialogClosed();
                });
        }

        /// <summary>
        /// Checks that a button's label is translated only when its translate setting is on.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(
                delegate(RemoteWebDriver driver)
                {
                    // This test runs the same flow as BasicTest but signs in with a separate
                    // account. The expected labels depend on that account's translation setup.
                    RunFlowPage page = new RunFlowPage(driver, "003b5ea7-3ec9-11eb-9cfd-902b34b3f4ae", "TRANSLATION ACCOUNT", "<TRANSLATION_ACCOUNT_PASSWORD>");
                    page.WaitForPortalSpinner();

                    ButtonCompositeControl translatedButton = page.GetComponentByID<ButtonCompositeControl>("7486a523-2f93-460f-8d5f-23c93132577d");
                    ButtonCompositeControl nonTranslatedButton = page.GetComponentByID<ButtonCompositeControl>("ebb1b415-a517-4c48-b661-5d3fd11083d8");
                    
                    FrameworkUnitTestAssertion.Assert(translatedButton.IsLoaded, "Fail: ButtonCompositeControl as 'buttonTranslated' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(nonTranslatedButton.IsLoaded, "Fail: ButtonCompositeControl as 'buttonNonTranslated' is not loaded on the form");
                    
                    // Only the button marked for translation should change its label. The other
                    // one keeps its source text, which shows that translation is applied per
                    // button.
                    translatedButton.AssertButtonText("KNOPKA", "Translate text property as true is not working");
                    nonTranslatedButton.AssertButtonText("BUTTON", "Translate text property as true is not working");
                });
        }
        
        /// <summary>
        /// Checks each key trigger type on a button in a new window, then checks some of them again
        /// with the flow in a dialog and in a slider.
        /// </summary>
        [Test]
        public void KeyTrigersTest()
        {
            WebTestRunner.RunTest(
                delegate(RemoteWebDriver driver)
                {
                    RunFlowPage page = new RunFlowPage(driver, "d689520b-3ed2-11eb-9cfd-902b34b3f4ae");
                    page.WaitForPortalSpinner();

                    TextBoxCompositeControl textBox = page.GetComponentByID<TextBoxCompositeControl>("a2a11355-7e6b-43de-909a-f553cd8f5d9b");
                    ButtonCompositeControl setFocusButton = page.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                    ButtonCompositeControl triggerItselfButton = page.GetComponentByID<ButtonCompositeControl>("d604d05e-625b-48b8-8927-71c0e17072be");
                    ButtonCompositeControl runDataFlowButton = page.GetComponentByID<ButtonCompositeControl>("4d701e09-8431-4993-9660-ac61fb156f7b");
                    ButtonCompositeControl runValidationButton = page.GetComponentByID<ButtonCompositeControl>("ea4d81cd-fec8-445f-871b-1c8a026bfd62");
                    
                    FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(setFocusButton.IsLoaded, "Fail: ButtonCompositeControl as 'Set Focus On TextBox - Key - F' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(triggerItselfButton.IsLoaded, "Fail: ButtonCompositeControl as 'Trigger Itself - Key - T' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(runDataFlowButton.IsLoaded, "Fail: ButtonCompositeControl as 'Run DataFlow - Key - D' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(runValidationButton.IsLoaded, "Fail: ButtonCompositeControl as 'Run Validation - Key - V' is not loaded on the form");
                    
                    FrameworkUnitTestAssertion.Assert(setFocusButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Set Focus On TextBox - Key - F' does not have focus on form load.");
                    // The 'F' key trigger moves focus to the text box. It is sent while the button
                    // itself has focus, as it has at form load.
                    setFocusButton.SendKey("F");
                    FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: TextBox does not have focus. Key Trigger as GoToControl applied to the button does not work if the control has a focus on form load when flow ran on a new window.");
                    triggerItselfButton.SetFocus();
                    FrameworkUnitTestAssertion.Assert(triggerItselfButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Trigger Itself - Key - T' does not get focus.");
                    // This button's key trigger runs its own action. With the text box still
                    // empty, that action shows the required-field message, and this message is
                    // what proves the trigger fired.
                    triggerItselfButton.SendKey("T");
                    // Validation appears only after the action runs on the server, so the wait is
                    // ten seconds instead of the default.
                    FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Trigger Action  does not get trigger.");
                    runDataFlowButton.SetFocus();
                    FrameworkUnitTestAssertion.Assert(runDataFlowButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Run DataFlow - Key - D' does not get focus.");
                    runDataFlowButton.SendKey("D");
                    // The data flow writes 'Hello' into the text box. The check polls for up to
                    // ten seconds because the value comes back from the server.
                    textBox.AssertUntilTextMatch("Hello", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'D' key");

                    runValidationButton.SetFocus();
                    FrameworkUnitTestAssertion.Assert(runValidationButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Run Validation - Key - V' does not get focus.");
                    runValidationButton.SendKey("V");
                    // The text box now holds 'Hello' from the data flow, so the rule that wants
                    // 'admin' fails. That failure is what makes this message appear.
                    FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Run Validation does not get trigger.");
                    
                    //// Running flow inside dialog
                    HomePage homepage = new HomePage(driver, "c786d937-3ec3-11eb-9cfd-902b34b3f4ae", "List");
                    homepage.WaitForPortalSpinner();
                    // The flow row is found by name, so the flow must be called exactly
                    // 'KeyTriggerTestFlow' in that list.
                    FrameworkUnitTestAssertion.Assert(homepage.ListPageGridView.IsRowPresent("KeyTriggerTestFlow", 10), "Fail: Unable to find flow with the name 'KeyTriggerTestFlow' on the list page.");
                    // The context click is sent only once the grid spinner is gone. A click made
                    // while it is loading may not open the menu.
                    homepage.ListPageGridView.WaitUntilSpinnerGone();
                    homepage.ListPageGridView.ContextClickOnEntity("KeyTriggerTestFlow");
                    ContextMenu actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on the 'KeyTriggerTestFlow' flow");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Run [Advanced]", 5), "Fail: 'Run [Advanced]' is not displayed on the menu");
                    // 'Run Flow In Dialog' is a sub-action. The parent action has to be hovered
                    // first so the submenu is shown.
                    actionMenu.HoverOnAction("Run [Advanced]").ClickOnSubAction("Run Flow In Dialog");
                    FormDialog dialog = new FormDialog(homepage);
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed");

                    setFocusButton = page.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                    FrameworkUnitTestAssertion.Assert(setFocusButton.IsLoaded, "Fail: ButtonCompositeControl as 'Set Focus On TextBox - Key - F' is not loaded on the form");
                    textBox = page.GetComponentByID<TextBoxCompositeControl>("a2a11355-7e6b-43de-909a-f553cd8f5d9b");
                    FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(setFocusButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Set Focus On TextBox - Key - F' does not have focus on form load.");
                    setFocusButton.SendKey("F");
                    FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: TextBox does not have focus. Key Trigger as GoToControl applied to the button does not work if the control has a focus on form load when flow ran on a dialog.");
                    runDataFlowButton.SetFocus();
                    FrameworkUnitTestAssertion.Assert(runDataFlowButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Run DataFlow - Key - D' does not get focus.");
                    runDataFlowButton.SendKey("D");
                    textBox.AssertUntilTextMatch("Hello", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'D' key when flow ran on a dialog.");

                    // The dialog must be closed before the next run. Otherwise the slider run
                    // would open while this form is still on screen.
                    dialog.CloseFormDialog();
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: Form dialog does not get closed when clicked on the cross icon which is present on the form header");
                    
                    homepage.ListPageGridView.ContextClickOnEntity("KeyTriggerTestFlow");
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on the 'KeyTriggerTestFlow' flow");
                    actionMenu.ClickOnAction("Run Flow");
                    // 'Run Flow' without the advanced option opens the form in a slider, not a
                    // dialog.
                    Slider slider = new Slider(homepage);
                    slider.AssertSliderDisplayed(true, "Form slider is not displayed after executing 'Run Flow' action.");

                    setFocusButton = page.GetComponentByID<ButtonCompositeControl>("c0c87c2f-385c-4b29-853a-73f1d51a2231");
                    FrameworkUnitTestAssertion.Assert(setFocusButton.IsLoaded, "Fail: ButtonCompositeControl as 'Set Focus On TextBox - Key - F' is not loaded on the form");
                    textBox = page.GetComponentByID<TextBoxCompositeControl>("a2a11355-7e6b-43de-909a-f553cd8f5d9b");
                    FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(setFocusButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Set Focus On TextBox - Key - F' does not have focus on form load.");
                    setFocusButton.SendKey("F");
                    FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: TextBox does not have focus. Key Trigger as GoToControl applied to the button does not work if the control has a focus on form load when flow ran on a slider.");
                    triggerItselfButton.SetFocus();
                    FrameworkUnitTestAssertion.Assert(triggerItselfButton.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Trigger Itself - Key - T' does not get focus.");
                    triggerItselfButton.SendKey("T");
                    FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Trigger Action  does not get trigger when flow ran on a slider..");
                });
        }

        /// <summary>
        /// Checks that enable and visibility rules apply at startup only where set to, and follow
        /// later changes in the text box.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(
                delegate(RemoteWebDriver driver)
                {
                    RunFlowPage page = new RunFlowPage(driver, "5160ace9-3eee-11eb-9cfd-902b34b3f4ae");
                    page.WaitForPortalSpinner();

                    TextBoxCompositeControl textBox = page.GetComponentByID<TextBoxCompositeControl>("9c341903-0840-45a1-9796-2011e45d0364");
                    FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                    
                    // Two of these rules run at startup and two do not. The first pair should
                    // change state on load, and the second pair should keep the default state
                    // until the text box changes.
                    ButtonCompositeControl initiallyDisabledButton = page.GetComponentByID<ButtonCompositeControl>("314fb624-4535-4794-9973-499bd067a8fc");
                    ButtonCompositeControl initiallyHiddenButton = page.GetComponentByID<ButtonCompositeControl>("ad054b84-760f-4137-9892-e46ae2baa26e");
                    ButtonCompositeControl initiallyEnabledButton = page.GetComponentByID<ButtonCompositeControl>("643c7c01-e3ea-4d7e-a7dd-75be891e0f96");
                    ButtonCompositeControl initiallyVisibleButton = page.GetComponentByID<ButtonCompositeControl>("e1dbe222-65b2-4dfb-aeb3-55a42aa88cd8");

                    initiallyDisabledButton.EnsureControlIsDisabled("Rule does not trigger at startup making control as disable on form load.");
                    initiallyHiddenButton.EnsureControlIsHidden("Rule does not trigger at startup making control as hidden on form load.");
                    initiallyEnabledButton.EnsureControlIsEnabled("Rule gets trigger at startup even when it is not expected to run on startup making control as disable on form load.");
                    initiallyVisibleButton.EnsureControlIsVisible("Rule gets trigger at startup even when it is not expected to run on startup making control as hidden on form load.");
                    
                    // Any value other than 'admin' makes the rules false. So 'Hello' disables or
                    // hides the buttons, and 'admin' brings them back.
                    textBox.Text = "Hello";
                    initiallyEnabledButton.EnsureControlIsDisabled("Button control does not get disabled when rule evaluates false.");
                    initiallyVisibleButton.EnsureControlIsHidden("Button control does not get hidden when rule evaluates false.");
                    textBox.Text = "admin";
                    initiallyEnabledButton.EnsureControlIsEnabled("Button control does not get enabled when rule evaluates true.");
                    initiallyVisibleButton.EnsureControlIsVisible("Button control does not get visible when rule evaluates true.");
                });
        }

        /// <summary>
        /// Checks that clicking a button runs form validation and shows the number of failing
        /// controls on the button.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(
                delegate(RemoteWebDriver driver)
                {
                    //// Running UT flow from reporting page
                    HomePage homepage = new HomePage(driver, "c786d937-3ec3-11eb-9cfd-902b34b3f4ae", "List");
                    homepage.WaitForPortalSpinner();

                    ReportViewerPart reportViewer = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // The flow is looked up as a row in the grid. The report is switched to grid
                    // view, and the spinner waited out, before the context click.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    homepage.WaitForPortalSpinner();
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("ValidationTestFlow");
                    ContextMenu actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on 'ValidationTestFlow' flow entity.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Run [Advanced]", 5), "Fail : 'Run [Advanced]' action is not present on flow entity action menu");
                    actionMenu.HoverOnAction("Run [Advanced]");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Run Flow In Dialog"), "Fail: 'Run Flow In Dialog' sub action does not visible after hovering on 'Run [Advanced]' action.");
                    actionMenu.ClickOnSubAction("Run Flow In Dialog");
                    FormDialog dialog = new FormDialog(homepage);
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after clicking on the 'Run Flow In Dialog' action.");

                    TextBoxCompositeControl textBoxOne = dialog.GetComponentByID<TextBoxCompositeControl>("432fc8e2-fbeb-4832-9af9-4da2f389dbeb");
                    FrameworkUnitTestAssertion.Assert(textBoxOne.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBoxOne' is not loaded on the form");

                    TextBoxCompositeControl textBoxTwo = dialog.GetComponentByID<TextBoxCompositeControl>("e116d681-08f9-44a3-9dca-bf5dc6eba85b");
                    FrameworkUnitTestAssertion.Assert(textBoxTwo.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBoxTwo' is not loaded on the form");
                    
                    ButtonCompositeControl button = dialog.GetComponentByID<ButtonCompositeControl>("66accad0-31b6-478e-bb94-633c965e7678");
                    // The button has tab index 1, so it should have focus when the dialog opens.
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");
                    FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(), "Fail: ButtonCompositeControl as 'Button' with tab index as 1 does not have focus on the form load when running flow on same window");
                    // Both text boxes start empty. Clicking the button runs validation on both,
                    // and the button shows how many failed.
                    button.Click();
                    textBoxOne.AssertHasValidationWithMessage("TextBoxOne should have some value");
                    textBoxTwo.AssertHasValidationWithMessage("TextBoxTwo should have some value");
                    // The count is compared as the text shown on the button, not as a number.
                    button.AssertValidationCount("2", "Validation count text on the button control does not match");
                    
                    // Filling in one box clears its own message at once. The second click then
                    // leaves one failing box, so the count should drop from 2 to 1.
                    textBoxOne.Text = "Hi";
                    textBoxOne.EnsureNoValidation();
                    
                    button.Click();
                    textBoxTwo.AssertHasValidationWithMessage("TextBoxTwo should have some value");
                    button.AssertValidationCount("1", "Validation count text on the button control does not match");
                });
        }
    }
}
