/*
 * Browser-driven tests for the wizard property grid form control, each run through
 * WebTestRunner.RunTest, which hands a WebDriver to the test body. Every test opens a flow page by
 * its ID, finds controls by component ID, drives them by clicking, typing or sending keys, and
 * checks each result with FrameworkUnitTestAssertion, which takes a condition and a failure
 * message. After a click that submits a form or reruns a flow, the test waits for the submit or
 * spinner and then looks controls up again, since the controls checked next sit on the form that
 * was just loaded. BasicTest edits a value fed from a context provider and runs a revert flow in a
 * finally block.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls
{
    /// <summary>
    /// Fixture grouped under the 'Form Controls' category, derived from BaseUnitTest; it holds five
    /// independent tests, each wrapping its whole body in one WebTestRunner.RunTest call.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls")]
    [TestFixture()]
    public class SilverWizardPropertyGridTest : BaseUnitTest
    {
        /// <summary>
        /// Walks the first form's grid through three wizard screens, checks that an edited value
        /// reaches a grid on the next form, and then round-trips a value in a grid fed by a context
        /// provider ID. Each screen change is checked twice: the editor of the previous screen must
        /// be gone, and an editor of the new screen must appear within the wait.
        /// </summary>
        [Test()]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow whose first form holds the grid and its wizard next and previous
                // buttons; BasicPropertyTest opens the same flow ID.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f1a777fe-df96-11e9-97cb-902b34399dbf");

                SilverWizardPropertyGrid silverWizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("7457a299-1397-4230-ac12-bd14e3bafb37");
                SilverWizardNextButton nextButton = runFlowPage.GetComponentByID<SilverWizardNextButton>("4b88148f-09c1-4b28-8e62-bc5f35574a73");
                SilverWizardPreviousButton previousButton = runFlowPage.GetComponentByID<SilverWizardPreviousButton>("11eeb9ce-e0b2-48fc-a1ab-87cd59146ecc");


                // IsLoaded is checked first, so a missing grid is reported by its own message
                // before any editor path is searched.
                FrameworkUnitTestAssertion.Assert(silverWizardPropertyGrid.IsLoaded, "Fail: WizardPropertyGrid control is not loaded on form.");
                // Paths name a node and then a field, as the messages read them; the first screen
                // must show EntityDescription under the Data node, and 5 is the wait handed to the
                // lookup.
                FrameworkUnitTestAssertion.Assert(silverWizardPropertyGrid.PropertyGrid.HasEditorByPathWithWait("[Data,EntityDescription]", 5),
                    "Fail: Description editor within 'Data' node is not on loaded wizardPropertyGrid.");

                // WaitForFormSubmit after each next click lets the screen change finish before the
                // grid is queried; the grid object found before the click is reused, since only
                // its screens change.
                nextButton.Click();
                runFlowPage.WaitForFormSubmit();
                // Negated check: the first screen's editor must no longer be found, which
                // separates a real screen change from a grid that merely shows both paths.
                FrameworkUnitTestAssertion.Assert(!silverWizardPropertyGrid.PropertyGrid.HasEditorByPathWithWait("[Data,EntityDescription]", 5),
                    "Fail: After clicking on wizardNextButton second screen is not loaded on WizardPropertyGrid.");
                FrameworkUnitTestAssertion.Assert(silverWizardPropertyGrid.PropertyGrid.HasEditorByPathWithWait("[[Settings],FolderID]", 5),
                    "Fail: On second screen of WizardPropertyGrid, FolderID field within 'Settings' node is not displayed.");

                // The second next click moves to the third screen, where the Settings editor must
                // disappear and EntityName under Entity Information must appear.
                nextButton.Click();
                runFlowPage.WaitForFormSubmit();
                FrameworkUnitTestAssertion.Assert(!silverWizardPropertyGrid.PropertyGrid.HasEditorByPathWithWait("[[Settings],FolderID]", 5),
                    "Fail: After clicking on wizardNextButton third screen is not loaded on WizardPropertyGrid.");
                FrameworkUnitTestAssertion.Assert(silverWizardPropertyGrid.PropertyGrid.HasEditorByPathWithWait("[Entity Information,EntityName]", 5),
                    "Fail: On third screen of WizardPropertyGrid, EntityName field within 'Entity Information' node is not displayed.");

                // EntityName on the third screen must start as 'Testing'; it is read before any
                // typing.
                StringEditor entityNameEditor = silverWizardPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("EntityName");
                FrameworkUnitTestAssertion.Assert(entityNameEditor.Text == "Testing",
                    "Fail: EntityName field of wizardPropertyGrid does not has given value, expected 'Testing' but getting $'" + entityNameEditor.Text + "'");
                // The editor is not cleared first, so typing '123' leaves 'Testing123', which is
                // the value the second form's grid is expected to show at the EntityName check
                // further down.
                entityNameEditor.Text = "123";

                // This click submits the first form; every control used afterwards is looked up on
                // the form that loads, including a next button whose ID differs from the first
                // form's.
                nextButton.Click();
                runFlowPage.WaitForFormSubmit();
                SilverWizardPropertyGrid silverWizardPropertyGridOnSecondForm = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("09d5c03f-646d-4692-bb29-510c13f70cb4");
                // One grid on the new form receives the first grid's data, while this one takes
                // its data through a context provider ID, per the assertion messages.
                SilverWizardPropertyGrid silverWizardPropertyGridHavingContextProviderId = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("949c1337-2e16-4fa5-aa50-1eac2fe8062e");
                nextButton = runFlowPage.GetComponentByID<SilverWizardNextButton>("7652d183-59bf-4330-823a-454deef894e9");
                // Button that reruns the flow; it carries the context-provider grid's edits
                // forward and is looked up again after each reload.
                SilverButton runFlowAfter5SecondsButton = runFlowPage.GetComponentByID<SilverButton>("dcb604fe-aa04-4d27-9d69-7dc74ddda008");

                FrameworkUnitTestAssertion.Assert(silverWizardPropertyGridHavingContextProviderId.IsLoaded,
                    "Fail: WizardPropertyGrid control having input type as ContextProviderId is not loaded on form.");

                // No WaitForFormSubmit follows these two next clicks; the waiting editor lookups
                // give each screen change time to appear.
                nextButton.Click();
                FrameworkUnitTestAssertion.Assert(silverWizardPropertyGridOnSecondForm.PropertyGrid.HasEditorByPathWithWait("[[Settings],FolderID]", 5),
                    "Fail: On second screen of mappedWizardPropertyGrid, FolderID field within 'Settings' nodes is not displayed.");
                nextButton.Click();
                FrameworkUnitTestAssertion.Assert(silverWizardPropertyGridOnSecondForm.PropertyGrid.HasEditorByPathWithWait("[Entity Information,EntityName]", 5),
                   "Fail: On third screen of mappedWizardPropertyGrid, EntityName field within 'Entity Information' node is not displayed.");

                // Read from the second form's grid, so 'Testing123' here shows the edit made on
                // the first form was carried over.
                entityNameEditor = silverWizardPropertyGridOnSecondForm.PropertyGrid.GetEditorByDataLabel<StringEditor>("EntityName");
                FrameworkUnitTestAssertion.Assert(entityNameEditor.Text == "Testing123",
                    "Fail: Data of WizardPropertyGrid is not mapped to next form's wizard property grid, expected value inside EntityName field as 'Testing' but getting $'" + entityNameEditor.Text + "'");

                // The context-provider grid was not moved by the next clicks above; it must show
                // BikeModel under Data, starting with the value 'SuperSport'.
                FrameworkUnitTestAssertion.Assert(silverWizardPropertyGridHavingContextProviderId.PropertyGrid.HasEditorByPathWithWait("[Data,BikeModel]", 5),
                    "Fail: WizardPropertyGrid doesn't gets data from ContextProviderId.");

                StringEditor ModelEditor = silverWizardPropertyGridHavingContextProviderId.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeModel");

                FrameworkUnitTestAssertion.Assert(ModelEditor.Text == "SuperSport",
                    "Fail: BikeModel field of wizardPropertyGridWithContextProviderId does not has expected value, expected 'SuperSport' but getting $'" + ModelEditor.Text + "'");

                // Everything from here changes BikeModel, so it runs inside try and the revert
                // flow in finally still runs when an assertion fails partway.
                try
                {                    
                    // Clear comes before setting Text so the new value replaces 'SuperSport',
                    // unlike the EntityName edit above, where setting Text kept the existing text
                    // in front.
                    ModelEditor.Clear();
                    ModelEditor.Text = "New Bike";
                    runFlowAfter5SecondsButton.Click();
                    runFlowPage.WaitForFormSubmit();

                    // After the flow reruns, BikeModel is read from a grid with its own ID on the
                    // form that loads; 'New Bike' there shows the edit passed through the flow.
                    SilverWizardPropertyGrid silverWizardPropertyGridHavingContextProviderIdForm = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("e4d81ef9-2b30-41c6-b96b-2c4e2f115fbb");
                    runFlowAfter5SecondsButton = runFlowPage.GetComponentByID<SilverButton>("dcb604fe-aa04-4d27-9d69-7dc74ddda008");

                    FrameworkUnitTestAssertion.Assert(silverWizardPropertyGridHavingContextProviderIdForm.IsLoaded,
                        "Fail: WizardPropertyGrid control is not loaded on the form.");

                    ModelEditor = silverWizardPropertyGridHavingContextProviderIdForm.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeModel");
                    FrameworkUnitTestAssertion.Assert(ModelEditor.Text == "New Bike",
                        "Fail: BikeModel field of wizardPropertyGridWithContextProviderId does not has expected value, expected 'New Bike' but getting $'" + ModelEditor.Text + "'");

                    // The value is put back before the final run: cleared, checked empty, then set
                    // to 'SuperSport', the value the first BikeModel check expected.
                    ModelEditor.Clear();

                    FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(ModelEditor.Text),
                        "Fail: BikeModel field of wizardPropertyGridWithContextProviderId does not has expected value, expected empty value but getting '" + ModelEditor.Text + "'");

                    ModelEditor.Text = "SuperSport";
                    // MatchTextWithWait is given 10 as its wait for the text to settle, where the
                    // earlier checks read Text once.
                    FrameworkUnitTestAssertion.Assert(ModelEditor.MatchTextWithWait("SuperSport", 10),
                        "Fail: BikeModel field of wizardPropertyGridWithContextProviderId does not has expected value, expected 'SuperSport' but getting $'" + ModelEditor.Text + "'");
                    // This run submits the restored 'SuperSport'; the revert flow in finally still
                    // runs after it.
                    runFlowAfter5SecondsButton.Click();

                    //Waiting for flow to ends.
                    runFlowPage.WaitForFormSubmit();
                }
                finally
                {
                    //Running flow to revert back changes.
                    TorveNor.Design.Flow.FlowEngine.StartSyncFlow("475cffde-7bf0-11eb-9ba1-0c9d9266b5e4", null);
                }
            });
        }

        /// <summary>
        /// Checks configured properties of the first form's grid: help text, a 400 by 600 size,
        /// container and node styles, and whether the previous button shows on the first screen,
        /// which is on for the first form and off for the second.
        /// </summary>
        [Test()]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f1a777fe-df96-11e9-97cb-902b34399dbf");

                SilverWizardPropertyGrid wizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("7457a299-1397-4230-ac12-bd14e3bafb37");
                SilverWizardNextButton nextButton = runFlowPage.GetComponentByID<SilverWizardNextButton>("4b88148f-09c1-4b28-8e62-bc5f35574a73");
                SilverWizardPreviousButton previousButton = runFlowPage.GetComponentByID<SilverWizardPreviousButton>("11eeb9ce-e0b2-48fc-a1ab-87cd59146ecc");
                SilverButton runFlowButton = runFlowPage.GetComponentByID<SilverButton>("4dc5a1af-45e4-48b8-81dc-fd9b7c241e7b");

                // WebTestConstants.HelpMessage holds the expected help text; the message prints
                // both values so a mismatch shows what differs.
                FrameworkUnitTestAssertion.Assert(wizardPropertyGrid.HelpMessage == WebTestConstants.HelpMessage,
                    "Fail: Expected help message is not displayed on wizardPropertyGrid control. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + wizardPropertyGrid.HelpMessage + "'");
                FrameworkUnitTestAssertion.Assert((wizardPropertyGrid.Size.Height == 400),
                    $"Fail: WizardPropertyGrid control is not loaded in given height. Given height '400', loaded in height '{ wizardPropertyGrid.Size.Height }'");
                FrameworkUnitTestAssertion.Assert((wizardPropertyGrid.Size.Width == 600),
                    $"Fail: WizardPropertyGrid control is not loaded in given width. Given width '600', loaded in width '{ wizardPropertyGrid.Size.Width }'");

                // On this form the previous button is set to show even on the first screen, so it
                // must be displayed before any navigation.
                FrameworkUnitTestAssertion.Assert(previousButton.IsDisplayed,
                   "Fail: Previous Wizard Button is not visible on first screen, even after passing true to its 'Previous Button Visible On First Screen' property.");

                // The first five checks read styles from the grid's container, the next two from
                // the Data category node and the EntityDescription label, each set through a CSS
                // class per the messages.
                wizardPropertyGrid.AssertCssStyleOfContainer("background-color", "rgba(128, 0, 128, 1)", "Fail: Expected background-color is not applied on container of WizardPropertyGrid via CSS class.");
                wizardPropertyGrid.AssertCssStyleOfContainer("border-style", "solid", "Fail: Expected border-style is not applied on container of WizardPropertyGrid via CSS class.");
                wizardPropertyGrid.AssertCssStyleOfContainer("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on container of WizardPropertyGrid via CSS class.");
                wizardPropertyGrid.AssertCssStyleOfContainer("border-width", "2px", "Fail: Expected border-width is not applied on container of WizardPropertyGrid via CSS class.");
                wizardPropertyGrid.AssertCssStyleOfContainer("border-radius", "6px", "Fail: Expected border-radius is not applied on container of WizardPropertyGrid via CSS class.");
                wizardPropertyGrid.AssertCssStyleOfNodeCategory("[Data]", "font-style", "italic", "Fail: Expected font-style is not applied on node category of WizardPropertyGrid via CSS class.");
                wizardPropertyGrid.AssertCssStyleOfNodeLabel("[Data,EntityDescription]", "color", "rgba(255, 255, 255, 1)", "Fail: Expected color is not applied on node label of WizardPropertyGrid via CSS class.");

                // Runs the flow to the second form; WaitUntilSpinnerGone is the wait used here
                // rather than WaitForFormSubmit.
                runFlowButton.Click();
                runFlowPage.WaitUntilSpinnerGone();

                // Grid on the second form, the same component ID that BasicTest reads as the grid
                // receiving mapped data.
                wizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("09d5c03f-646d-4692-bb29-510c13f70cb4");
                // The next and previous buttons on the second form are looked up again after the
                // reload; the next button there has its own ID.
                nextButton = runFlowPage.GetComponentByID<SilverWizardNextButton>("7652d183-59bf-4330-823a-454deef894e9");
                // The previous button has the same ID as on the first form, so it is found by that
                // ID again after the reload.
                previousButton = runFlowPage.GetComponentByID<SilverWizardPreviousButton>("11eeb9ce-e0b2-48fc-a1ab-87cd59146ecc");

                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded,
                    "Fail: WizardNextButton is not loaded on form");

                // The second form's previous button is set not to show on the first screen; the
                // next three checks cover hidden on the first screen, shown on the second, and
                // hidden again after going back.
                FrameworkUnitTestAssertion.Assert(!previousButton.IsDisplayed,
                   "Fail: Previous Wizard Button is visible on first screen, even after passing false to its 'Previous Button Visible On First Screen' property.");
                nextButton.Click();

                FrameworkUnitTestAssertion.Assert(previousButton.IsDisplayed,
                    "Fail: Previous Wizard Button is not visible when navigating to second screen");

                previousButton.Click();

                FrameworkUnitTestAssertion.Assert(!previousButton.IsDisplayed,
                    "Fail: Previous Wizard Button is visible when navigating to first screen, even after passing false to its 'Previous Button Visible On First Screen' property.");
            });
        }

        /// <summary>
        /// Checks the grid's visibility and enable rules, first driven by text typed into two
        /// textboxes on one form, then on a second form driven by checkboxes set on the first form
        /// before the flow reruns.
        /// </summary>
        [Test()]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "10a4b522-debc-11e9-97cb-902b34399dbf");
                // WaitForPortalSpinner runs before the lookups here, as in KeyTriggerTest.
                runFlowPage.WaitForPortalSpinner();

                SilverTextBox visibleTextBox = runFlowPage.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox enableTextBox = runFlowPage.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                SilverWizardPropertyGrid hiddenWizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("52f993a9-5ce9-4de9-b805-410b86c60cab");
                SilverButton runFlowButton1 = runFlowPage.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // Starting state is hidden and disabled, as InitiallyVisible and InitiallyEnable
                // are false per the messages.
                FrameworkUnitTestAssertion.Assert(!hiddenWizardPropertyGrid.IsVisible(),
                    "Fail: wizardPropertyGrid control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(hiddenWizardPropertyGrid.IsDisabled(),
                    "Fail: wizardPropertyGrid control is still enable when InitiallyEnable is set to false.");

                FrameworkUnitTestAssertion.Assert(visibleTextBox.IsLoaded, "Fail: visibleTextBox control is not loaded on the form.");
                // Typing 'visible' meets only the visibility rule; the grid must then show while
                // staying disabled, so the two rules are shown to act separately.
                visibleTextBox.Text = "visible";

                FrameworkUnitTestAssertion.Assert(hiddenWizardPropertyGrid.IsVisibleWithWait(),
                    "Fail: wizardPropertyGrid control is not visible, even after entering 'visible' text into visibleTextBox. ");
                FrameworkUnitTestAssertion.Assert(hiddenWizardPropertyGrid.IsDisabled(),
                    "Fail: wizardPropertyGrid control get enabled after making wizardPropertyGrid visible.");

                // 'enable' in the second textbox meets the enable rule; the WithWait check allows
                // for the rule to apply after typing.
                enableTextBox.Text = "enable";

                FrameworkUnitTestAssertion.Assert(hiddenWizardPropertyGrid.IsEnabledWithWait(),
                    "Fail: wizardPropertyGrid control is not enable, even after entering 'enable' text into disableTextBox. ");

                // Moves to the second form, whose two grids are hidden or disabled by their
                // settings; its previous button leads back to a form with two checkboxes.
                runFlowButton1.Click();
                runFlowPage.WaitForFormSubmit();

                SilverWizardPropertyGrid wizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("790ecebe-c87c-4765-84ac-c956b34bcc9e");
                SilverWizardPropertyGrid hiddenwizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("b46e1b9b-2e43-4a8d-bf71-d2f14258eadc");
                SilverPreviousButton silverPreviousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded,
                    "Fail: silverPreviousButton control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(!hiddenwizardPropertyGrid.IsVisible(),
                    "Fail: HiddenWizardPropertyGrid control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(wizardPropertyGrid.IsDisabled(),
                      "Fail: DisableWizardPropertyGrid control is still enabled when InitiallyEnable is set to false.");

                // Going back loads the form with the checkboxes; its run flow button has the same
                // ID as before but is looked up again after the reload.
                silverPreviousButton.Click();
                runFlowPage.WaitForFormSubmit();

                SilverCheckBox visibleSilverCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox enableSilverCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                SilverButton runFlowButton2 = runFlowPage.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded,
                    "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableSilverCheckBox.IsLoaded,
                    "Fail: EnableSilverCheckBox control is not loaded on form.");

                // Both checkboxes are set true before the flow runs, so the second form's grids
                // are expected visible and enabled when it loads again.
                visibleSilverCheckBox.Value = true;
                enableSilverCheckBox.Value = true;

                runFlowButton2.Click();
                runFlowPage.WaitForFormSubmit();

                // Both grids are looked up again, since those found earlier belong to the second
                // form as it was loaded before the previous-button click.
                wizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("790ecebe-c87c-4765-84ac-c956b34bcc9e");
                hiddenwizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("b46e1b9b-2e43-4a8d-bf71-d2f14258eadc");

                FrameworkUnitTestAssertion.Assert(hiddenwizardPropertyGrid.IsVisibleWithWait(),
                    "Fail: HiddenWizardPropertyGrid control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(wizardPropertyGrid.IsEnabledWithWait(),
                    "Fail: DisableWizardPropertyGrid control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }
        /// <summary>
        /// Checks the grid's key triggers with focus on the grid: 'v' runs validation, 'd' runs a
        /// dataflow, 'c' moves focus to a control and 't' triggers a button action, per the
        /// messages.
        /// </summary>
        [Test()]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "6a495cc9-df93-11e9-97cb-902b34399dbf");
                runFlowPage.WaitForPortalSpinner();

                SilverTextBox firstTextBox = runFlowPage.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded,
                    "Fail: First TextBox is not loaded on the form.");

                SilverTextBox secondTextBox = runFlowPage.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                FrameworkUnitTestAssertion.Assert(secondTextBox.IsLoaded,
                    "Fail: Second TextBox is not loaded on the form.");

                SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded,
                    "Fail: Button control is not loaded on the form.");

                SilverWizardPropertyGrid wizardPropertyGrid = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("a9fbdac8-ed9e-4a4c-ad1f-c471fc851ae1");
                FrameworkUnitTestAssertion.Assert(wizardPropertyGrid.IsLoaded,
                   "Fail: WizardPropertyGrid control is not loaded on the form.");

                // The first textbox must start empty so the validation run by 'v' reports 'TextBox
                // can not be empty.'.
                firstTextBox.AssertUntilTextMatch(string.Empty, "Fail: textbox is not empty on form load.");

                // The grid holds the first tab index, so it is expected to have focus once the
                // form loads.
                FrameworkUnitTestAssertion.Assert(wizardPropertyGrid.IsActiveWithWait(),
                    "Fail: wizardPropertyGrid control with tabIndex-1 does not have focus on form load.");

                wizardPropertyGrid.SendKey("v");

                FrameworkUnitTestAssertion.Assert(firstTextBox.HasValidationWithMessage("TextBox can not be empty."),
                   " Fail: KeyTrigger - Run Validation, firstTextBox control does not have validation after pressing key 'v'.");

                // Filling the textbox gives the dataflow a value to copy; the grid is refocused
                // because typing into the textbox moves focus to it.
                firstTextBox.Text = "Testing";

                wizardPropertyGrid.SetFocus();
                FrameworkUnitTestAssertion.Assert(wizardPropertyGrid.IsActive(),
                   "Fail: wizardPropertyGrid control does not get focused, even after setting focus on it.");

                wizardPropertyGrid.SendKey("d");

                // The 'd' dataflow copies the first textbox's text into the second, so 'Testing'
                // is expected there, and the grid must keep focus after the flow runs.
                secondTextBox.AssertUntilTextMatch(firstTextBox.Text, " Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running dataflow by pressing key 'd'.");
                FrameworkUnitTestAssertion.Assert(wizardPropertyGrid.IsActive(),
                  "Fail: The focus of wizardPropertyGrid control has gone, after running dataflow.");


                // 'c' sends focus to nextButton, which is why the grid is refocused before the
                // last key.
                wizardPropertyGrid.SendKey("c");
                FrameworkUnitTestAssertion.Assert(nextButton.IsActiveWithWait(),
                    "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");

                wizardPropertyGrid.SetFocus();
                FrameworkUnitTestAssertion.Assert(wizardPropertyGrid.IsActive(),
                   "Fail: wizardPropertyGrid control does not get focused, even after setting focus on it, after going to nextButton control");

                // 't' clicks nextButton through the trigger, which submits the form; success is
                // seen as a button with a different ID loading on the next form.
                wizardPropertyGrid.SendKey("t");
                runFlowPage.WaitForFormSubmit();

                nextButton = runFlowPage.GetComponentByID<SilverButton>("3caeaa5f-4e9e-4643-a177-fd80749687a4");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded,
                   "Fail: KeyTrigger - TrigerAction, SecondFormnextButton control does not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }
        /// <summary>
        /// Compares two grids on one form: one whose data is there once the form loads and one
        /// whose data arrives later from a dataflow, checked again after a loop back.
        /// </summary>
        [Test()]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "1ec394e1-dec5-11e9-97cb-902b34399dbf");

                SilverWizardPropertyGrid wizardPropertyGridWithoutDataFlow = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("8f209011-b961-40f3-8160-1624db55fe10");
                SilverWizardPropertyGrid wizardPropertyGridWithDataFlow = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("9a6a35f7-b8f9-4f0d-a7f4-9c88b7811f24");
                SilverLoopBackButton loopBackButton = runFlowPage.GetComponentByID<SilverLoopBackButton>("f7e35654-04e3-486e-8f81-b8895b930e31");

                // 2 bounds the wait for this negative check; the later check waits 7, covering
                // data that per its message arrives at 5 seconds.
                FrameworkUnitTestAssertion.Assert(!wizardPropertyGridWithDataFlow.PropertyGrid.HasEditorByPathWithWait("[Data,EntityName]", 2),
                    "Fail: On form load, expected no data on wizardPropertyGrid which takes data from auto run dataflow.");
                // No wait is used for this grid, so its data must already be present once the form
                // has loaded.
                FrameworkUnitTestAssertion.Assert(wizardPropertyGridWithoutDataFlow.PropertyGrid.HasEditorByPath("[Data,EntityName]"),
                   "Fail: On form load, data are not loaded on wizardPropertyGrid which takes data from run at startup dataflow.");

                // The loop back button reloads the same form; the grid is looked up again by the
                // same ID after the spinner is gone.
                loopBackButton.Click();
                runFlowPage.WaitUntilSpinnerGone();

                wizardPropertyGridWithDataFlow = runFlowPage.GetComponentByID<SilverWizardPropertyGrid>("9a6a35f7-b8f9-4f0d-a7f4-9c88b7811f24");           
                FrameworkUnitTestAssertion.Assert(wizardPropertyGridWithDataFlow.PropertyGrid.HasEditorByPathWithWait("[Data,EntityName]", 7),
                    "Fail: After 7 second, data are not loaded on wizardPropertyGrid which takes data from run at startup dataflow at 5 second.");
            });
        }
    }
}
