/*
 * Drives a browser through UI tests, each passed as a lambda to WebTestRunner.RunTest, that check
 * how form controls and entity names handle text full of punctuation and markup-like characters.
 * The first test opens a flow from a portal report grid and walks one form dialog control by
 * control. It compares each caption to an exact verbatim string and then clicks the control, so
 * later steps depend on the state earlier clicks leave behind. The next two tests open run-flow
 * pages directly to check rules, events and data bound under odd names. The last creates, opens,
 * runs, renames and deletes a form named with such characters, and deletes its registration in a
 * finally block.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Tests.Utilities;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.PageControls; 
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Decisions.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
    /// <summary>
    /// Groups the fixture under a category and subcategory pair for the test framework, alongside
    /// NUnit's own TestFixture attribute.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Text Containing Special Character")]
    [TestFixture]
    public class ControlsTextContainingSpecialCharactersTest: BaseUnitTest
    {
        /// <summary>
        /// Runs one form through all its action controls in a fixed order. Each control is looked
        /// up by its ID on the same FormDialog, its caption is checked, and then it is clicked;
        /// where a click triggers server work, the next step waits for the spinner first.
        /// </summary>
        [Test]
        public void ActionControlsTextContainingSpecialCharactersTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    var homePage = new HomePage(driver, "88261674-014b-11ea-97d8-902b34399dbf", "List");
                    // Waits up to ten seconds for the portal spinner before the report part is
                    // looked up, so the component search runs against a loaded page.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    var reportViewer =
                        homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Grid mode is set so that GridView, which the row action below goes through,
                    // is the active view. The row is found by its displayed name, and the "Run
                    // Flow" action opens the form dialog.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow(
                        "ActionControlsWithSpecialChactersFlow", "Run Flow");
                    
                    // One FormDialog model built on the home page is reused for every control
                    // below, including after sub-flows and refreshes.
                    FormDialog formDialog = new FormDialog(homePage);
                    
                    //Testing Open Url Button
                    SilverButtonOpenURL openUrlBtn = formDialog.GetComponentByID<SilverButtonOpenURL>("6d0ccb32-b462-4f1b-8a92-023cafd10d2c");
            
                    // Verbatim string, so backslashes are literal and no escapes apply. This
                    // caption has no double quote and keeps the "</" pair, unlike most of the
                    // others.
                    const string buttonText = @"~!@#$%^&*()_+=-`{12}][\|;:/?.>,</*-+.Open Url Button~!@#$%^&*()_+=-`{}][\|';:/?.>,</*-+.";
                    // AssertUntilTextMatch retries until the caption equals the whole string, so a
                    // single dropped or encoded character fails the step with the given message.
                    openUrlBtn.AssertUntilTextMatch(buttonText, "Fail: Open URL button's text is not matching when the text contains special characters in it.");
               
                    openUrlBtn.Click();
                    // The click opens a second browser window. SwitchToNextWindow moves the driver
                    // to it and returns a page model for it, which the failure message below uses
                    // to report the URL actually reached.
                    var newWindowPage = openUrlBtn.SwitchToNextWindow();
                    var expectedUrl = "https://documentation.product.example/docs";
                    FrameworkUnitTestAssertion.Assert(openUrlBtn.IsURLContains(expectedUrl),
                        $" Decision documentation's website is not opening after clicking on open URL button whose text contains special characters in it, expected URL - '{expectedUrl}', but getting - '{newWindowPage.GetCurrentURL()}'");
                    // The new window is closed and the driver switched back before any other
                    // lookup, since the remaining controls live in the original window's form
                    // dialog.
                    newWindowPage.Close();
                    openUrlBtn.SwitchBack();

                    SilverHyperLinkButtonOpenURL openUrlLink = formDialog.GetComponentByID<SilverHyperLinkButtonOpenURL>("b9d7854a-4b51-4857-a342-7d8bdd45a141");

                    // In a verbatim string a doubled quote stands for one, so the run "';"":" here
                    // must appear on screen as ';": .
                    const string linkText =@"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.Open URL HyperLink Button~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.";
                    openUrlLink.AssertUntilTextMatch(linkText, "Fail: Open URL link's text is not matching when the text contains special characters in it.");
                    openUrlLink.Click();
                    newWindowPage = openUrlLink.SwitchToNextWindow();
                    var expectedURL2 = "https://product.example/";
                    FrameworkUnitTestAssertion.Assert(openUrlLink.IsURLContains(expectedURL2),
                        $" Decision's website is not opening after clicking on open URL button whose text contains special characters in it, expected URL - '{expectedURL2}', but getting - '{newWindowPage.GetCurrentURL()}'");
                    newWindowPage.Close();
                    openUrlLink.SwitchBack();

                    //Testing Sub DataFlow button
                    var subDataFlowBtn =
                        formDialog.GetComponentByID<SilverSubDataFlowButton>("c31e8639-b8dc-451c-9960-20d92f8d9b39");

                    const string subDataflowButtonText = @"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.Sub Dialog Button~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.";
                    subDataFlowBtn.AssertUntilTextMatch(subDataflowButtonText, "Fail: SubDataFlow button's text is not matching when the text contains special characters in it.");
                    // The sub-flow button leaves the form, and the wait lets the sub dialog render
                    // before its controls are looked up.
                    subDataFlowBtn.Click();
                    formDialog.WaitUntilSpinnerGone();

                    // These controls are looked up after the sub-flow opens, and clicking the
                    // button with this ID is the step before the sub-flow link on the main form is
                    // checked.
                    var radioButtonList = formDialog.GetComponentByID<SilverRadioButtonList>("a8764215-a92f-4ade-a10e-06e7bc3668a2");
                    var dataFlowButton =
                        formDialog.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                    dataFlowButton.Click();

                    //Testing Sub DataFlow link
                    var subDataFlowLink =
                        formDialog.GetComponentByID<SilverSubDataFlowLink>("87ebc829-d614-4b20-8ec3-5a585b8c30bb");
                    // IsLoaded is asserted first, so a missing link fails with its own message
                    // instead of a text mismatch.
                    FrameworkUnitTestAssertion.Assert(subDataFlowLink.IsLoaded, "Fail: SubDataFlowLink is not loaded on the form.");
                    // Neither quotes nor '>' appear in this caption, so it differs from the
                    // sub-flow button's text in more than the label.
                    const string subDataflowLinkText = @"~!@#$%^&*()_+=-`{12}][\|';:/?.,/*-+.Sub Dialog Link Button~!@#$%^&*()_+=-`{12}][\|';:/?.,/*-+.";
                    subDataFlowLink.AssertUntilTextMatch(subDataflowLinkText, "Fail: SubDataFlow link's text is not matching when the text contains special characters in it.");
                    
                    subDataFlowLink.Click();
                    formDialog.WaitUntilSpinnerGone();
                    
                    // The same two controls are looked up again rather than reused, because this
                    // is a second entry into the sub dialog, this time through the link, followed
                    // by the same button click.
                    radioButtonList = formDialog.GetComponentByID<SilverRadioButtonList>("a8764215-a92f-4ade-a10e-06e7bc3668a2");
                    dataFlowButton =
                        formDialog.GetComponentByID<SilverButton>("ff7aaf1e-a9b4-47e3-a980-c4fca9bb7625");
                    dataFlowButton.Click();

                    //Event Button
                    var eventBtn = formDialog.GetComponentByID<SilverEventButton>("3de215be-f61d-4f6f-b6b9-6344380128f2");
                    FrameworkUnitTestAssertion.Assert(eventBtn.IsLoaded, "Fail: EventButton is not loaded on the form.");
                    
                    const string eventButtonText = @"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.Event Button~!@#$%^&*()_+=-`{}][\|';"":/?.>,/*-+.";
                    eventBtn.AssertUntilTextMatch(eventButtonText, "Fail: Event button's text is not matching when the text contains special characters in it.");
                    // After the event button is clicked, the check below waits until the text box
                    // reads "admin".
                    eventBtn.Click();
                    
                    var textBox = formDialog.GetComponentByID<SilverTextBox>("758a3207-cd9c-4f6d-8b02-476ff054df03");
                    textBox.AssertUntilTextMatch("admin", "Fail: Textbox does not gets value from dataflow after click on event button.");
                    
                    // Loop back button
                    var postBackBtn = formDialog.GetComponentByID<SilverLoopBackButton>("e5022dd5-e225-4e55-a2c2-2b2cd976ffa6");
                    
                    const string postBackButtonText = @"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.Post Back Button~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.";
                    postBackBtn.AssertUntilTextMatch(postBackButtonText, "Fail: PostBack(LoopBack) button's text is not matching when the text contains special characters in it.");
                    
                    // The loop-back click is followed by a spinner wait before the form's controls
                    // are read again.
                    postBackBtn.Click();
                    formDialog.WaitUntilSpinnerGone();
                    
                    // The text box is looked up again after the refresh and must now be empty, so
                    // the "admin" value set by the event button must not survive the loop back.
                    textBox = formDialog.GetComponentByID<SilverTextBox>("758a3207-cd9c-4f6d-8b02-476ff054df03");
                    textBox.AssertUntilTextMatch(String.Empty, "Fail: Textbox's value does not match after form refresh.");
                    
                    // Event Hyperlink
                    var eventHyperlink =
                        formDialog.GetComponentByID<SilverEventHyperlink>("65d48b3f-1b24-4fbc-a7a3-74a9383801cc");

                    const string hyperLinkButtonText = @"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.Event Hyperlink Button~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.";
                    eventHyperlink.AssertUntilTextMatch(hyperLinkButtonText, "Fail: Event link's text is not matching when the text contains special characters in it.");
                    
                    // The event hyperlink is expected to fill the same text box again, so its text
                    // goes from empty back to "admin".
                    eventHyperlink.Click();
                    textBox = formDialog.GetComponentByID<SilverTextBox>("758a3207-cd9c-4f6d-8b02-476ff054df03");
                    textBox.AssertUntilTextMatch("admin", "Fail: Textbox does not gets value from dataflow after click on event link.");

                    // Client Action Button
                    var clientActionButton =
                        formDialog.GetComponentByID<SilverButton>("b96b1dcc-59a9-4078-ac45-848a6a87b87e");

                    // Here the label is just "Button", and the second half has "{}" where others
                    // have "{12}", so these strings cannot be copied between controls.
                    const string clientActionButtonText = @"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.Button~!@#$%^&*()_+=-`{}][\|';"":/?.>,/*-+.";
                    clientActionButton.AssertUntilTextMatch(clientActionButtonText, "Fail: Button's text is not matching when the text contains special characters in it.");
                    
                    clientActionButton.Click();
                    formDialog.WaitUntilSpinnerGone();
                    
                    //Previous Button
                    var previousBtn = formDialog.GetComponentByID<SilverPreviousButton>("4692304e-d1d9-4752-bf4b-a16c2912bf89");

                    const string previousBtnText = @"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.Previous~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.";
                    previousBtn.AssertUntilTextMatch(previousBtnText,"Fail: Previous Button's text is not matching when the text contains special characters in it.");
                    
                    // Previous, the simple hyperlink button and the hyperlink previous button are
                    // each followed by a spinner wait, so the next lookup finds its control on the
                    // resulting form.
                    previousBtn.Click();
                    formDialog.WaitUntilSpinnerGone();
                    
                    //Simple hyperlink button
                    var simpleHyperlinkBtn = formDialog.GetComponentByID<SilverHyperlinkButton>("9f46db69-465a-48ae-9177-3d649ba9bd78");
                
                    // This caption also puts '<' inside the run, once after the underscore and
                    // once after the apostrophe, so a lone angle bracket must be shown as plain
                    // text.
                    const string simpleHyperLinkButtonText = @"~!@#$%^&*()_<+=-`{12}][\|';"":/?.,/*-+.HyperLink Button~!@#$%^&*()_+=-`{12}][\|'<;"":/?.,/*-+.";
                    simpleHyperlinkBtn.AssertUntilTextMatch(simpleHyperLinkButtonText, "Fail: Hyperlink button's text is not matching when the text contains special characters in it.");
                    
                    simpleHyperlinkBtn.Click();
                    formDialog.WaitUntilSpinnerGone();
                    
                    //HyperLink Previous Button
                    var hyperlinkPreviousBtn = formDialog.GetComponentByID<SilverHyperLinkPreviousButton>("c9753cde-2db0-4fd0-852a-6e6b16c91ec5");

                    const string hyperLinkPreviousBtnText = @"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.HyperLink Previous Button~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.";
                    hyperlinkPreviousBtn.AssertUntilTextMatch(hyperLinkPreviousBtnText, "Fail: HyperLink Previous Button's text is not matching when the text contains special characters in it.");
                    hyperlinkPreviousBtn.Click();
                    formDialog.WaitUntilSpinnerGone();
                    
                    var dropdownButton = formDialog.GetComponentByID<SilverDropDownButton>("2a1b7fac-5cca-432b-b1e1-716a131424e4");
                    
                    // The drop-down button gets no caption check. The outcome is chosen by its
                    // full text, so the string must match the outcome's label exactly.
                    dropdownButton.SelectOutcome(@"~!@#$%^&*()_+=-`{12}][\|';"":/?.>,/*-+.Next~!@#$%^&*()_+=-`{}][\|';"":/?.>,/*-+.");
                    formDialog.WaitUntilSpinnerGone();
                    

                    var closeButton = formDialog.GetComponentByID<SilverCloseButton>("a98f068b-ae01-4e68-ae70-8bb87cb4edee");
                    
                    // Again there is no double quote in either half.
                    const string closeButtonText = @"~!@#$%^&*()_+=-`{12}][\|';:/?.>,/*-+.Close~!@#$%^&*()_+=-`{12}][\|';:/?.>,/*-+.";
                    closeButton.AssertUntilTextMatch(closeButtonText, "Fail: Close button's text is not matching when the text contains special characters in it.");
                    
                    closeButton.Click();
                    // Clicking this button must also close the dialog itself, which IsDialogClosed
                    // checks after the click.
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Form dialog does not get closed after clicking on close button.");
                });
        }

        /// <summary>
        /// Opens a run-flow page directly by ID and checks validation rules, an event, a visibility
        /// rule, a key trigger and an event link on controls tied to special characters.
        /// </summary>
        [Test]
        public void RunningRulesAndFlowsUsingControlWithSpecialCharacters()
        {
            WebTestRunner.RunTest(driver =>
            {
                // All six controls are looked up at once on the loaded page and reused throughout,
                // so the test relies on the page not being rebuilt between steps.
                var runFlow = new RunFlowPage(driver, "13e8a33c-6aa6-11ea-9809-902b34399dbf");
                var textBox = runFlow.GetComponentByID<SilverTextBox>("f9d9d9c2-1a2d-4292-8ddd-0a921271435a");
                var button = runFlow.GetComponentByID<SilverButton>("4969be72-29d7-4f5b-a9c2-7b80f1ea914c");
                var eventBtn = runFlow.GetComponentByID<SilverEventButton>("4a4d7f16-9dbe-459a-b93c-e99783f19aaa");
                var silverList = runFlow.GetComponentByID<SilverList>("c8463c44-1241-4264-bb3f-8c9828909680");
                var eventLink = runFlow.GetComponentByID<SilverEventHyperlink>("4e6d750d-2a32-4f91-a58d-8e7683e2763f");
                var checkbox = runFlow.GetComponentByID<SilverCheckBox>("ad413529-5844-4726-a04f-fdaafdba81c3");

                // Before any interaction the text box must be empty, and neither it nor the button
                // may show a validation.
                textBox.AssertUntilTextMatch(String.Empty, "Fail: On form load, expected empty value inside textbox but it has some value,");
                FrameworkUnitTestAssertion.Assert(!textBox.HasValidations(), "Fail: On form load, textbox control has some validation expected no validation on it");
                FrameworkUnitTestAssertion.Assert(!button.HasValidations(), "Fail: On form load, button control has some validation expected no validation on it");
                // Clicking the button with an empty text box breaks a rule, and the same message
                // is expected on both controls, not only on the text box.
                button.Click();
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Validation Rule Broken: Textbox Can Not Be Empty."), "Fail: Not getting expected validation on textbox control when its empty and clicked on button");
                FrameworkUnitTestAssertion.Assert(button.HasValidationWithMessage("Validation Rule Broken: Textbox Can Not Be Empty."), "Fail: Not getting expected validation on button control when the textbox control is empty and clicked on button");

                // The event button is expected to fill the text box with "admin", which satisfies
                // the rule; WaitUntilAllValidationsGone must then return true for both controls.
                eventBtn.Click();
                textBox.AssertUntilTextMatch("admin", "Fail: Textbox does no gets value via dataflow on eventButton click.");
                FrameworkUnitTestAssertion.Assert(textBox.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed on textbox control when textbox has some value.");
                FrameworkUnitTestAssertion.Assert(button.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed on button control when textbox has some value.");

                // The checkbox must start hidden, and choosing "Second" in the list is expected to
                // show it, so the order of these two asserts matters.
                FrameworkUnitTestAssertion.Assert(checkbox.IsHiddenWithWait(), "Fail: CheckBox is visible even after passing value as false to its 'Initially Visible' property.");
                silverList.SelectItem("Second");
                FrameworkUnitTestAssertion.Assert(checkbox.IsVisible(), "Fail: CheckBox is still hidden after selecting values from list to trigger visibility rule.");
                // Focus is set on the checkbox and checked before "F" is sent to it. The assert
                // after that waits for focus to land on the button.
                checkbox.Focus();
                FrameworkUnitTestAssertion.Assert(checkbox.IsActive(), "Fail: CheckBox does not has focus after setting focus on it.");
                checkbox.SendKeys("F");
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(), "Fail: Button does not gets focus via key trigger of checBox.");

                // The event link is clicked last. After the spinner, a completion dialog is
                // modeled on the run-flow page.
                eventLink.Click();
                runFlow.WaitUntilSpinnerGone();
                var flowCompleteDialog = new FlowCompleteDialog(runFlow);
            });
        }

        /// <summary>
        /// Checks that values reach controls whose data names contain special characters, each
        /// through a different step: a constant, a converter, a flow selection and two merges.
        /// </summary>
        [Test]
        public void DataNameContainingSpecialCharacters()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlow = new RunFlowPage(driver, "6165b420-74cb-11ea-ab42-0c9d9266b5e4");
                var textBox = runFlow.GetComponentByID<SilverTextBox>("59c07173-0911-4df9-96a2-919235c9ba42");
                var dynamicDataGrid = runFlow.GetComponentByID<SilverDynamicDataGrid>("4ea8ca66-a3c6-4a4d-bb41-4a0b16ac1e93");
                var dateTimePicker = runFlow.GetComponentByID<SilverDateTimePicker>("41cc2e14-4c52-4711-809f-16e21a756dc0");
                var richTextBox = runFlow.GetComponentByID<SilverRichTextbox>("adaa81aa-cb5a-4e2b-bf08-493fb6ce0762");
                var richTextBoxDisplay = runFlow.GetComponentByID<SilverRichTextDisplay>("d2b032cc-b0d2-44b0-8b60-01c4c7073d36");

                textBox.AssertUntilTextMatch("Constant Value", "Fail: Text Box does not has given constant value to its data name containing special character.");

                // Midnight on day 1 of the current month and year, built from DateTime.Now.
                // HasDateTimeValue compares the picker against it, and the failure message prints
                // the picker's actual value.
                var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                FrameworkUnitTestAssertion.Assert(dateTimePicker.DateControl.HasDateTimeValue(now), $" Fail: DateTimePicker does not has given value via 'Run Converter' to its data name containing special character, expected:'{now}' but getting:'{dateTimePicker.DateControl.Value}'");
                // The BikeName column must hold these four values, waited for with a limit of 10.
                // On failure the message joins the column's actual cell values with commas.
                FrameworkUnitTestAssertion.Assert(dynamicDataGrid.HasCellsValueMatchedByColumnNameWithWait("BikeName",new string[]{"Ducati", "Honda", "Yamaha", "Kawasaki"},10), $"Fail: DynamicDataGrid does not has given value via 'Select From Flow' to its data name containing special character. Expected is 'Ducati, Honda, Yamaha, Kawasaki' and actual is "+ string.Join(",", dynamicDataGrid.GetCellValuesFromAllrowsByColumnName("BikeName")));
                // The expected display text has a CRLF between the two sentences, written as
                // "\r\n" in a regular string.
                richTextBoxDisplay.AssertUntilTextMatch("Decisions Automate Process\r\nDecisions provides buisness technology.", "Fail: Rich Text Display does not has given value via 'Merge HTML Text' to its data name containing special character.");
                // The rich text box is expected to hold "Wave " followed by the base URL returned
                // by Helpers, so the expected text follows the environment the tests run against.
                richTextBox.AssertUntilTextMatch("Wave " + Helpers.GetBaseUrl(), "Fail: Rich Text Box does not has given value via 'Merge Plain Text' to its data name containing special character.");
            });
        }
        
        /// <summary>
        /// Creates a form with a special-character name, then opens it in the designer, runs it,
        /// renames it and deletes it, checking the displayed name at each step.
        /// </summary>
        [Test]
        public void FormNameContainingSpecialCharacters()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Declared outside the try so the finally block can read it. It is assigned only
                // once the form exists and its ID has been looked up by name.
                string id = null;
                try
                {
                    var homePage = new HomePage(driver, "88261674-014b-11ea-97d8-902b34399dbf", "List");
                    homePage.WaitForPortalSpinner();
                    var actionBar = new PortalActionsBar(homePage);
                    // Create Form is found under the secondary actions' "All" group. The next
                    // dialogs choose "Create New" and a template before the name is entered.
                    actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");
                    
                    var createSelectTemplateDialog =
                        new EitherOrDialog(homePage, "Create Form").Create<CreateEntityDialog>("Create New");
                    createSelectTemplateDialog.SelectTemplate("Form Template");

                    var createFormDailog = new CreateEntityNameDialog(homePage, "Create Normal Form");
                    // Verbatim string, so each doubled quote is one character: the typed name
                    // begins SpecialForm"`, contains *(")_ twice, and includes the "<Test>" and
                    // "</" pieces.
                    string nameWithSpecialCharacters = @"SpecialForm""`~!@#$%^*("")_+=-`{12}][\|;:/?.'>,/*-+.~!@#$%^*("")_+=-`{0O}][\|;:/?.'<Test>,</*-+.";
                    // Name is set and Create submits the dialog, and the portal spinner wait runs
                    // before the designer is modeled.
                    createFormDailog.Name = nameWithSpecialCharacters;
                    createFormDailog.Create();
                    homePage.WaitForPortalSpinner();

                    //Checking new form which name contains special character, can be open in designer
                    var formDesigner = new FormDesigner(driver);
                    // The expected designer name is not the typed one, because the "<Test>"
                    // segment is absent. The same string is then used for the ID lookup, the grid
                    // row and the rename dialog below.
                    nameWithSpecialCharacters = @"SpecialForm""`~!@#$%^*("")_+=-`{12}][\|;:/?.'>,/*-+.~!@#$%^*("")_+=-`{0O}][\|;:/?.',</*-+.";
                    FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == nameWithSpecialCharacters, "Fail: Correct form name is not displayed on designer header when given name with special characters, expected '"+ nameWithSpecialCharacters + "' but getting '" + formDesigner.Header.DesignerEntityName + "'");
                    // The designer is closed and its closing waited for before the test returns to
                    // the report grid on the home page.
                    formDesigner.Header.ClickOnCloseIcon();
                    formDesigner.WaitUntilDesignerClosed();

                    //Checking renaming of form which name contains special characters
                    id = DataFormHelper.GetEntityIDByName("88261674-014b-11ea-97d8-902b34399dbf", nameWithSpecialCharacters);
                   
                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(nameWithSpecialCharacters),
                        $"Fail: '{nameWithSpecialCharacters}' form is not present under " + "Designer Project".ToLower() + ".");
                    // Running the form from its grid row checks that actions resolve an entity
                    // under this name.
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow(nameWithSpecialCharacters, "Run Form");

                    var formDialog = new FormDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(), "Fail: Form dialog is not displayed after executing 'Run Form' action");
                    var btn = formDesigner.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                    FrameworkUnitTestAssertion.Assert(btn.IsLoaded, "Fail: Button control is not loaded on the form dialog.");
                    formDialog.Close();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Run Form dialog does not get closed after clicking on its cross icon.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // Right-clicking the row opens the context menu, and Edit is hovered to reach
                    // its "Set Name and Description" sub action.
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity(nameWithSpecialCharacters);
                    
                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on the form.");
                    contextMenu.HoverOnAction("Edit");
                    contextMenu.ClickOnSubAction("Set Name and Description");
                    homePage.WaitForPortalSpinner();

                    var titleAndDescriptionHandler = new TitleAndDescriptionHandler(homePage, "Set Name and Description");
                    // The dialog's title must equal the expected stored name before it is changed.
                    var title = titleAndDescriptionHandler.Title;
                    FrameworkUnitTestAssertion.Assert(title == nameWithSpecialCharacters,
                        "Fail: Not getting correct name on the 'Set Name and Description' dialog of the form, expected '" + nameWithSpecialCharacters + "' but getting " + title + ".");
                    // The new name includes "</input>". After saving, the grid row is checked
                    // under the next string instead.
                    nameWithSpecialCharacters = @"SpecialForm""`~!@#$%^*("")_+=-`{12}][\|:/?.'>,/*-+.~!@#$%^*("")_+=-`{0O}][\|:/?.';</input>;Test>";
                    titleAndDescriptionHandler.Title = nameWithSpecialCharacters;
                    titleAndDescriptionHandler.ClickOnOkButton();
                    FrameworkUnitTestAssertion.Assert(titleAndDescriptionHandler.IsDialogClosed(),"Fail: 'Set Name and Description' dialog doesn't get closed after clicking on OK button");
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // The expected name after the rename is the same string without "</input>", so
                    // it ends in ";;Test>".
                    nameWithSpecialCharacters = @"SpecialForm""`~!@#$%^*("")_+=-`{12}][\|:/?.'>,/*-+.~!@#$%^*("")_+=-`{0O}][\|:/?.';;Test>";
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(nameWithSpecialCharacters), "Fail: Form with name containing special character is not renamed correctly.");


                    //Checking deleting form whose name contains special character
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // The row is deleted under its renamed name and confirmed through the "Confirm
                    // Delete" dialog, and it must then be absent from the grid.
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow(nameWithSpecialCharacters, "Delete Form");
                    var deleteDialog = new ConfirmBoxDialog(homePage,"Confirm Delete");
                    deleteDialog.ClickYes();
                    reportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.GridView.IsRowPresent(nameWithSpecialCharacters), "Fail: Form with name containing special character is not deleting.");
                }
                finally
                {
                    // Runs whether or not an assertion failed, and deletes the ElementRegistration
                    // record with the looked-up ID through the ORM.
                    new ORM<ElementRegistration>().Delete(id);
                }
            });
        }
    }
}
