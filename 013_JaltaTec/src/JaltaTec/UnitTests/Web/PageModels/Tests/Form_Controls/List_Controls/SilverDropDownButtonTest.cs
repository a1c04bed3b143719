using System;
using System.Drawing;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    public class SilverDropDownButtonTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Test context set up.
                //Navigate to form
                RunFlowPage page = new RunFlowPage(driver, "28df943e-ae54-11e7-8933-08002783ec23");//Save the form before running test. FlowID - d3a2bdc2-b3e6-11e7-9bb6-e8b1fc946be0, Form ID- 28df943e-ae54-11e7-8933-08002783ec23
                #endregion

                #region Test basic properties.
                SilverDropDownButton dropDownButton = page.GetComponentByID<SilverDropDownButton>("3e0066db-2526-4714-8424-67a35e2de09e");//Drop down button id
                // Each control is checked as loaded before it is used. A missing ID then fails
                // with a clear message instead of a later driver error.
                FrameworkUnitTestAssertion.Assert(dropDownButton.IsLoaded,
                                                  "Fail: SilverDropDownButton control named as dropdownButton is not loaded on form");

                //Assert help message
                FrameworkUnitTestAssertion.Assert(dropDownButton.HelpMessage == WebTestConstants.HelpMessage,
                                                  "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + dropDownButton.HelpMessage + "'");

                //Assert outcomes
                string[] expectedOutcomesList = { "Submit", "Cancel", "Automation" };
                // HasOutcomes takes the three expected outcome names. The failure message joins
                // both the expected names and OutcomePaths with commas, so the two lists can be
                // compared straight from the test log.
                FrameworkUnitTestAssertion.Assert(dropDownButton.HasOutcomes(expectedOutcomesList),
                                                  "Fail: Items are populated correctly, expected - '" + string.Join(",", expectedOutcomesList) + "', actual - '" + string.Join(",", dropDownButton.OutcomePaths) + "'");
                // The button must already have focus when the form loads. The Arrow Down press
                // that follows relies on that focus, so this check has to come before the press.
                FrameworkUnitTestAssertion.Assert(dropDownButton.IsActive(),
                                                      "DropDown Button is not  focused/active");
                #endregion
                #region Basic SilverDropDownButton stuff
                /* Testing behaviors of silverDropDownButton:
                 * Drop down button page navigates to page selected from dropdown, when click on submit button and 2 param of page is passed correctly. (Navigate to another page test)
                 * Drop down button should open dropdown list options when press down arrow key after out focus on it and item whose text contains special characters should be in the list (Behavior test)
                 * Outcome rules should workds fine, dropdown button has access to submit. (Form outcome rule test)
                 * Drop down button should close dropdown suggestion list when focus on control after pressing escape key. (Closer of dropdown suggestion list)
                 */

                /*Textually Blue tests
                 1. Button's dropdown suggestion list does not display, it displays when control get focus and down arrow key pressed.
                 Note - Do not move these two blocks downward, Drop down button should be focused/active on first condition check of this point,
                 else it will not work correctly and test will flicker.
                Status - Stable*/
                dropDownButton.SendKey(Keys.ArrowDown);

                // The Arrow Down sent just above only opens the list while the button still has
                // the focus confirmed at line 43. Keep the focus check, the key press and this
                // assertion together and in this order; if another action moves focus between
                // them, the list stays closed and this check fails.
                FrameworkUnitTestAssertion.Assert(dropDownButton.IsSuggestionListDisplayed(),
                 "Suggestion list of dropdownButton does not displayed, after pressing arrow down key .");
                /*2. Special characters (Outcome path/names) are not correctly handled.
                 * Status - Flaky*/
                FrameworkUnitTestAssertion.Assert(dropDownButton.HasOutcomeInTheList("Automation\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,/*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,/*-+."),
                                          "Fail: DropdownButton control's list does not has outcome whose text contains special characters.");
                /*3. Drop down button does not closes its dropdown list options, when control get blurred(It's a standard behavior) await before press escape key, because after down arrow key pressed, suggestion list takes time appear and
                 * select outcome takes time to open suggestion list again.
                 Status - Flaky*/
                dropDownButton.CloseSuggestionList();
                // The two-second wait gives the list time to close after CloseSuggestionList. A
                // shorter wait can see the list still on screen while it is closing and fail here.
                FrameworkUnitTestAssertion.Assert(!dropDownButton.IsSuggestionListDisplayed(TimeSpan.FromSeconds(2)),
                                  "Suggestion list of dropdownButton is still displayed,even after pressing enter key .");
                /*
                 * Used TextAtTop by default "Select Outcome" , but "Outcome" text is also present with other BR.
                 * But Norma type BR has no top element, so NA in this case
                 * Status - Stable
                 */
                FrameworkUnitTestAssertion.Assert(dropDownButton.TextAtTop == "Outcome",
                                  "Fail: Incorrect text at top, expected - 'Outcome', actual - '" + dropDownButton.TextAtTop + "'");
                /*
                 * 4. Drop down button has two outcome named step1 and step2, It takes to step1 page, when we submit page and param containing name - 'admin'
                 * There was a deliberate typo in label, to make sure that it does not work based on label.
                 * Status - Flaky
                 */
                SilverTextBox userNameTextBox = page.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                FrameworkUnitTestAssertion.Assert(userNameTextBox.IsLoaded,
                                                  "Fail: SilverTextBox is not loaded on form.");
                // Setting Text alone is enough here, with no tab-out, because the submit reads the
                // current value.
                userNameTextBox.Text = "admin";
                // Choosing "Submit" only leads to the next form because the text box was set to
                // "admin" first. The output check at line 96 expects that same value, so change
                // both lines together.
                dropDownButton.SelectOutcome("Submit");
                // Wait for the submit to finish before looking up components. Otherwise the lookup
                // at the next line can still find the first form.
                page.WaitForFormSubmit();

                /*
                 *5. Page param set from form is not coming , means it returns null.
                 *Status- Stable*/
                SilverTextBox outputTextBox = page.GetComponentByID<SilverTextBox>("a76de661-ec32-422b-951a-c5dac5d5dff1");
                // The second form must show the exact "admin" typed on the first form. This proves
                // the value reached the flow through the outcome path rather than through the
                // button label.
                FrameworkUnitTestAssertion.Assert(outputTextBox.Text == "admin",
                                                  "Fail: Incorrect value submitted, output textbox expected value - 'admin' actual value - " + outputTextBox.Text);
                #endregion
            });
        }

        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Test context set up.
                //Navigate to form
                RunFlowPage page = new RunFlowPage(driver, "23360793-ae57-11e7-8933-08002783ec23");//Save the form before running test. FlowID - a9c39324-b3e8-11e7-9bb6-e8b1fc946be0, formID -23360793-ae57-11e7-8933-08002783ec23
                #endregion

                #region Test visibility rule of silverDropDownButton stuff
                /*Testing behaviors of silverDropDownButton:
                 * Form silverDropDownButton control should be hidden ,when visibility rule hide element decision boolean path set to initially hidden.
                 * Flow silverDropDownButton control should be hidden ,when visibility rule hide element decision boolean path set to InitiallyHiddenFromFlow.
                 * Form silverDropDownButton control should be disable ,when visibility rule disable element decision boolean path set to InitiallyDisabledFromForm.
                 * Flow silverDropDownButton control should be disable ,when visibility rule disable element decision boolean path set to InitiallyDisabledFromFlow.
                 * Visibility rule should set silverDropDownButton control value, when decision boolean path set to textbox container external value.(Assert form hide/unhide rule)
                 * Visibility rule should set silverDropDownButton control value, when decision boolean path set to DropDownButton container external value.(Assert form disable/enable rule)
                 * Visibility rule should set silverDropDownButton control value, when decision boolean path set to constant textbox container value.(Assert initial visibility rule)
                 */

                //Grabbing page elements which are required to test.
                SilverDropDownButton initiallyHiddenFromFormConstantValue = page.GetComponentByID<SilverDropDownButton>("3e0066db-2526-4714-8424-67a35e2de09e");
                // These IDs belong to the form opened above. The first ID also appears in the
                // other tests on their own forms, so each lookup only holds for the page built in
                // its own test.
                SilverDropDownButton initiallyHiddenFromFlow = page.GetComponentByID<SilverDropDownButton>("02dd75b1-962a-47f5-bc22-fe5bd2717936");
                SilverDropDownButton initiallyDisableFromFormConstantValue = page.GetComponentByID<SilverDropDownButton>("5dd15c4c-783c-4926-bb69-a88509057904");
                SilverDropDownButton initiallyDisableFromFlow = page.GetComponentByID<SilverDropDownButton>("d09f5cb3-302e-4f17-8106-3ec941f1a963");
                SilverDropDownButton initiallyEnableFromConstantValue = page.GetComponentByID<SilverDropDownButton>("6331a2ab-429c-4dd5-8820-61fcbeb0ceca");

                // This text box drives the show and hide rule; the one on the next line drives the
                // enable and disable rule. The form's rules react only to the exact words "show",
                // "hide", "enable" and "disable".
                SilverTextBox showHideTextbox = page.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                SilverTextBox enableDisableTextbox = page.GetComponentByID<SilverTextBox>("0a4ddc48-a432-4e81-8513-48f248b33be5");

                FrameworkUnitTestAssertion.Assert(showHideTextbox.IsLoaded,
                                                  "Fail: TextBox which triggers hide/show visibility rule is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableDisableTextbox.IsLoaded,
                                                  "Fail: TextBox which triggers enable/disable visibility rule is not loaded on form.");

                //Assertion on initial visibility rule.
                FrameworkUnitTestAssertion.Assert(initiallyHiddenFromFormConstantValue.IsHiddenWithWait(),
                                                  "Fail: Drop down is visible when initially visible is set to false from form.");
                // The same GUID-based lookups appear again in TabbingTest, which runs against the
                // same form. If a control ID changes on the form, both tests need the same update.
                FrameworkUnitTestAssertion.Assert(initiallyHiddenFromFlow.IsHiddenWithWait(),
                                                  "Fail: Drop down is visible when initially visible is set to false from flow.");
                // IsDisabledWithWait is used here, so a disabled state that is only applied after
                // load still passes.
                FrameworkUnitTestAssertion.Assert(initiallyDisableFromFormConstantValue.IsDisabledWithWait(),
                                                  "Fail: Drop down is enable when initially disable is set to false from form.");
                FrameworkUnitTestAssertion.Assert(initiallyDisableFromFlow.IsDisabledWithWait(),
                                                  "Fail: Drop down is enable when initially disable is set to false from flow.");

                //Testing current state with visibility rule trigger textbox.
                showHideTextbox.Text = "show";
                FrameworkUnitTestAssertion.Assert(initiallyHiddenFromFormConstantValue.IsVisibleWithWait(),
                                                  "Fail: Visibility rule not working, drop down button 1 should be visible.");
                FrameworkUnitTestAssertion.Assert(initiallyHiddenFromFlow.IsVisibleWithWait(),
                                                  "Fail: Visibility rule not working, drop down button 2 should be visible.");

                // Typing "hide" after "show" checks that the rule can switch back, not just apply
                // once. Each assertion waits because the rule runs asynchronously after the text
                // changes.
                showHideTextbox.Text = "hide";
                FrameworkUnitTestAssertion.Assert(initiallyHiddenFromFormConstantValue.IsHiddenWithWait(),
                                                  "Fail: Visibility rule not working, drop down button 1 should be hidden.");
                FrameworkUnitTestAssertion.Assert(initiallyHiddenFromFlow.IsHiddenWithWait(),
                                                  "Fail: Visibility rule not working, drop down button 2 should be hidden.");

                enableDisableTextbox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(initiallyDisableFromFormConstantValue.IsEnabledWithWait(),
                                                  "Fail: Visibility rule not working, drop down button 3 should be enabled.");
                FrameworkUnitTestAssertion.Assert(initiallyDisableFromFlow.IsEnabledWithWait(),
                                                  "Fail: Visibility rule not working, drop down button 4 should be enabled.");
                // This button has no disabled state from either the form or the flow. It is
                // checked here so the tab checks below can rely on it being enabled.
                FrameworkUnitTestAssertion.Assert(initiallyEnableFromConstantValue.IsEnabledWithWait(),
                                                  "initiallyEnableFromConstantValue drop down button is not enable when Initially Enable is set to true.");

                // Focus goes back to the trigger text box so that Tabout starts from a known
                // control, whatever focus was left on after the text was typed.
                enableDisableTextbox.SetFocus();
                FrameworkUnitTestAssertion.Assert(enableDisableTextbox.IsActiveWithWait(),
                                                  "Fail: enableDisableTextbox is not active after setting focus on it.");
                enableDisableTextbox.Tabout();
                // IsActive is checked with no wait, right after Tabout. By this point the enable
                // rule has already been confirmed with waits at lines 162–166, so the button is
                // enabled before the tab lands on it.
                FrameworkUnitTestAssertion.Assert(initiallyEnableFromConstantValue.IsActive(),
                                            "Fail: disabinitiallyEnableFromConstantValue drop down button  does not get focus when its enable after tabbing out from enableDisableTextbox.");

                enableDisableTextbox.Text = "disable";
                FrameworkUnitTestAssertion.Assert(initiallyDisableFromFormConstantValue.IsDisabledWithWait(),
                                                  "Fail: Visibility rule not working, drop down button 3 should be disabled.");
                FrameworkUnitTestAssertion.Assert(initiallyDisableFromFlow.IsDisabledWithWait(),
                                                  "Fail: Visibility rule not working, drop down button 4 should be disabled.");
                // Focus is set again because typing "disable" can leave focus wherever the rule
                // update left it. The tab check below needs the same starting point as the enable
                // case.
                enableDisableTextbox.SetFocus();
                FrameworkUnitTestAssertion.Assert(enableDisableTextbox.IsActiveWithWait(),
                                                  "Fail: enableDisableTextbox is not active after setting focus on it.");
                enableDisableTextbox.Tabout();
                // With the rule back on "disable", tabbing out of enableDisableTextbox must skip
                // this button. The next assertion then expects focus on showHideTextbox, so the
                // tab order wraps or moves on to that text box.
                FrameworkUnitTestAssertion.Assert(!initiallyEnableFromConstantValue.IsActive(),
                                            "Fail: initiallyEnableFromConstantValue drop down button get focus when its disable after tabbing out from enableDisableTextbox.");
                // This check depends on the tab order in the form layout: showHideTextbox is the
                // next stop once the disabled button is skipped.
                FrameworkUnitTestAssertion.Assert(showHideTextbox.IsActiveWithWait(),
                                            "Fail: hideShowTextbox is not get focus after tabbing out from enableDisableTextbox.");

                #endregion
            });
        }

        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Test context set up.
                //Navigate to form
                RunFlowPage page = new RunFlowPage(driver, "54969836-ae5b-11e7-8933-08002783ec23");//Save the form before running test. FlowID - d900585a-af44-11e7-8933-08002783ec23, formID -54969836-ae5b-11e7-8933-08002783ec23
                #endregion

                #region Test validation rule of silverDropDownButton stuff.
                /*Testing behaviors of silverDropDownButton:
                 * Binding Date+Time - Form Data control should show error message on form, when binding data flow is invalid.
                 * Required value error message on dropDownButton .(If user specified no value for dropDownButton)
                 * When there are no other FATAL errors , and value is required, form should successfully transit to next form. (Next form working stuff)*/

                /*Test Context: There is no invalid data binding which can be achieved via builder.
                 *Status - Stable*/
                SilverDropDownButton initialTest = page.GetComponentByID<SilverDropDownButton>("3e0066db-2526-4714-8424-67a35e2de09e");
                FrameworkUnitTestAssertion.Assert(initialTest.IsLoaded,
                                                  "Fail: SilverDropDownButton is not loaded on form.");

                // This text box is the required field. It is the one named in the submit message
                // "'TextBox' must be specified".
                SilverTextBox textBoxToTriggerValidation = page.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                FrameworkUnitTestAssertion.Assert(textBoxToTriggerValidation.IsLoaded,
                                 "Fail: SilverTextBox is not loaded on form.");

                // This box feeds the load-time rule "Textbox should contain admin", which stays
                // until it holds "admin".
                SilverTextBox textBoxToSetValidationData = page.GetComponentByID<SilverTextBox>("d8390862-6dcc-4e11-8918-963b3b35d87d");
                FrameworkUnitTestAssertion.Assert(textBoxToSetValidationData.IsLoaded,
                                 "Fail: SilverTextBox as 'validationRuleInputTextBox' is not loaded on form.");

                string[] expectedValidationOnFormLoad = {"Textbox should contain admin." };
                // SequenceEqual needs both the same messages and the same order, and the load-time
                // list must hold exactly this one message. Any extra fatal validation fails the
                // check.
                FrameworkUnitTestAssertion.Assert(initialTest.GetAllFatalValidations().SequenceEqual(expectedValidationOnFormLoad),
                                                  "Fail: Validation rule on form load not working, expected validation - '" + string.Join(",", expectedValidationOnFormLoad) + "', actual validation - '" + string.Join(",", initialTest.GetAllFatalValidations()) + "'");

                textBoxToSetValidationData.Text = "admin";
                // Setting "admin" meets the load-time rule. The button must lose all its
                // validations before Submit, or the required-field check below would see two
                // messages.
                FrameworkUnitTestAssertion.Assert(initialTest.WaitUntilAllValidationsGone(),
                                              "Validation rule: Validations must go away when condition is satisfied, expected - No Validations");

                initialTest.SelectOutcome("Submit");
                string[] expectedValidationOnSubmit = { "'TextBox' must be specified" };

                // Submitting with the required text box empty has to produce only the
                // required-field message. This also shows the form did not move on, because the
                // button is still readable on the same page.
                FrameworkUnitTestAssertion.Assert(initialTest.GetAllFatalValidations().SequenceEqual(expectedValidationOnSubmit),
                                               "Fail: Required validation not working, expected validation - " + string.Join(",", expectedValidationOnSubmit) + ", actual validation - '" + string.Join(",", initialTest.GetAllFatalValidations()) + "'");

                /*
                 * Test Context: Required validation working fine with flow outcome rule.
                 * Status - Stable
                 */
                string output = textBoxToTriggerValidation.Text = "DropDown Button Test";
                // Setting the required box lets the same "Submit" outcome go through. The assigned
                // text is kept in output so the second form can be compared against exactly what
                // was typed.
                initialTest.SelectOutcome("Submit");
                page.WaitForFormSubmit();
                // This ID belongs to a control on the next form and can only be found after
                // WaitForFormSubmit returns.
                SilverTextBox outputTextBox = page.GetComponentByID<SilverTextBox>("a76de661-ec32-422b-951a-c5dac5d5dff1");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded,
                                                  "Fail: SilverTextBox is not loaded on the second form.");
                // The value typed on the first form must come through unchanged on the second,
                // which shows the outcome rule passed the data on.
                FrameworkUnitTestAssertion.Assert(outputTextBox.Text == output,
                                                  "Incorrect output text box value, expected - " + output + ", actual - " + outputTextBox.Text);
            #endregion
            });
        }

        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Test context set up.
                //Navigate to form
                RunFlowPage page = new RunFlowPage(driver, "e903dccf-ae5c-11e7-8933-08002783ec23");//Save the form before running test. FlowID - 5cd56d07-b3e9-11e7-8de8-5a202e32d5dc, formID -e903dccf-ae5c-11e7-8933-08002783ec23
                #endregion
                // Wait for the portal spinner so the focus check below runs once the form has
                // loaded. Without this wait, the focus check can run before the form has loaded.
                page.WaitForPortalSpinner();

                #region Test key behaviors of silverDropDownButton stuff
                /*Testing behaviors of silverDropDownButton:
                 * When silverDropDownButton control has focus on form load, it should Execute Go To Control Trigger.
                 * Should execute Validation behavior.
                 * Form silverDropDownButton control should have 'admin' value after working , 'Data Flow Action' trigger.
                 * Form silverDropDownButton should transit to "admin" sub flow after working 'Trigger Action' trigger.
                 */

                SilverDropDownButton initialDropDownButton = page.GetComponentByID<SilverDropDownButton>("3e0066db-2526-4714-8424-67a35e2de09e");
                FrameworkUnitTestAssertion.Assert(initialDropDownButton.IsLoaded,
                                                 "Fail: Drop down button is not loaded on form");
                SilverTextBox triggerCheckTextBox = page.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                FrameworkUnitTestAssertion.Assert(triggerCheckTextBox.IsLoaded,
                                                 "Fail:Text box is not loaded on form");

                // The key triggers below are sent to the button, so they only work when the button
                // has focus at load. This check guards every key press that follows.
                FrameworkUnitTestAssertion.Assert(initialDropDownButton.IsActiveWithWait(),
                                                  "Fail: drop down button does not have focus on form load");

                FrameworkUnitTestAssertion.Assert(initialDropDownButton.IsLoaded,
                                                  "Fail: SilverDropDownButton is not loaded on form load");
                // The key "1" is bound to Go To Control. After it runs, focus is on the text box,
                // yet the later keys are still sent through the button's own SendKey.
                initialDropDownButton.SendKey("1");
                FrameworkUnitTestAssertion.Assert(triggerCheckTextBox.IsActiveWithWait(),
                                                  "Go to Control trigger not working, expected - textbox should get focus.");

                initialDropDownButton.SendKey("2");
                // The key "2" runs validation. The ten-second timeout allows for the validation
                // rule to round-trip before the message shows.
                FrameworkUnitTestAssertion.Assert(triggerCheckTextBox.HasValidationWithMessage("Textbox should contain admin",TimeSpan.FromSeconds(10)),
                                                  "Validation rule does not get trigger");
                initialDropDownButton.SendKey("3");
                // The key "3" runs a data flow that writes "admin" into the text box.
                // AssertUntilTextMatch retries until the value arrives. The failure message reads
                // Text as soon as this line starts, before any retry, so it can show the old
                // value.
                triggerCheckTextBox.AssertUntilTextMatch("admin", "Data flow trigger not working, expected textbox value - 'admin', actual value - " + triggerCheckTextBox.Text);
                // The key "4" triggers the action that moves to the sub flow. It has to come last,
                // because after it runs the first form's controls are gone.
                initialDropDownButton.SendKey("4");
                page.WaitForFormSubmit();//Wait until flow redirect to sub flow.
                SilverTextBox outputCheckTextBox = page.GetComponentByID<SilverTextBox>("a76de661-ec32-422b-951a-c5dac5d5dff1");
                FrameworkUnitTestAssertion.Assert(outputCheckTextBox.IsLoaded,
                                                  "Fail:Text box is not loaded on second form");
                // The sub flow must receive "admin", the value set by the key "3" data flow, so
                // keys "3" and "4" must keep this order.
                outputCheckTextBox.AssertUntilTextMatch("admin", "Key trigger for 'Trigger action' not working, output expected textbox value - 'admin', actual value - " + outputCheckTextBox.Text);
                #endregion
            });
        }


        [Test]
        public void DisplayAttributesTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Test context set up.
                //Navigate to form
                RunFlowPage page = new RunFlowPage(driver, "f4801009-ae5d-11e7-8933-08002783ec23");//Save the form before running test. FlowID - 5cd56d07-b3e9-11e7-8de8-5a202e32d5dc, formID -f4801009-ae5d-11e7-8933-08002783ec23
                #endregion

                #region Test display attributes of silverDropDownButton stuff
                /*Testing behaviors of silverDropDownButton:
                 * silverDropDownButton with form font - This control should have bells and whistles font, only for first character, it should come from first.
                 * silverDropDownButton with custom font - This control should inherit style from its DisplayAttributes model.(Attribute inheritance check)
                 * silverDropDownButton with adding css class - this control should apply css properties from 'Button Style' and 'List style' css classes.
                 */

                SilverDropDownButton DropDownButtonWithFormFont = page.GetComponentByID<SilverDropDownButton>("3e0066db-2526-4714-8424-67a35e2de09e");
                FrameworkUnitTestAssertion.Assert(DropDownButtonWithFormFont.IsLoaded,
                                                  "Fail: Drop down button with form font is not loaded on form");
                SilverDropDownButton DropDownButtonWithCustomStyle = page.GetComponentByID<SilverDropDownButton>("b2d90b01-f39f-4e46-9757-fcd129734fa5");
                FrameworkUnitTestAssertion.Assert(DropDownButtonWithCustomStyle.IsLoaded,
                                                  "Fail: Drop down button with custom style is not loaded on form");
                SilverDropDownButton DropDownButtonWithFormStyle = page.GetComponentByID<SilverDropDownButton>("dd91dcf6-c987-46f0-a436-815f37bff96b");
                FrameworkUnitTestAssertion.Assert(DropDownButtonWithFormStyle.IsLoaded,
                                                  "Fail: Drop down button with css is not loaded on form");

                //Asserting form font of first element
                DropDownButtonWithFormFont.AssertLabelStyle("font-family", "Trebuchet MS", "Fail: Invalid Font-Family is applied on dropDownButtonWithFormFont.");
                // Computed styles come back as browser-normalized strings, such as "14px", "700"
                // for bold, and rgba(...) for colours. Expected values must use that form, not the
                // values entered in the designer.
                DropDownButtonWithFormFont.AssertLabelStyle("font-size", "14px", "Fail: Invalid Font-Size is applied on dropDownButtonWithFormFont.");
                DropDownButtonWithFormFont.AssertLabelStyle("color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on dropDownButtonWithFormFont.");
                DropDownButtonWithFormFont.AssertLabelStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on dropDownButtonWithFormFont.");
                DropDownButtonWithFormFont.AssertLabelStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on dropDownButtonWithFormFont.");

                //Asserting custom font style of second element
                DropDownButtonWithCustomStyle.AssertLabelStyle("font-family", "Trebuchet MS", "Fail: Invalid Font-Family is applied on dropDownButtonWithCustomStyle.");
                DropDownButtonWithCustomStyle.AssertLabelStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on dropDownButtonWithCustomStyle.");
                // The custom style must override the form font: size 15px instead of 14px, a
                // different colour, italic, and underline. Only the font family matches the first
                // button.
                DropDownButtonWithCustomStyle.AssertLabelStyle("color", "rgba(0, 67, 200, 1)", "Fail: Invalid Font-Color is applied on dropDownButtonWithCustomStyle.");
                DropDownButtonWithCustomStyle.AssertLabelStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on dropDownButtonWithCustomStyle.");
                DropDownButtonWithCustomStyle.AssertLabelStyle("font-style", "italic", "Fail: Invalid Font-Style is applied on dropDownButtonWithCustomStyle.");
                DropDownButtonWithCustomStyle.AssertLabelStyle("text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on dropDownButtonWithCustomStyle.");


                //Asserting 'Css Class' attribute of third element.
                // Asserting css class is applied on form
                FrameworkUnitTestAssertion.Assert(DropDownButtonWithFormStyle.ButtonHasClass("dropdownbutton-button"),
                                                  "on button of dropDownButtonWithCssClass css class not applied.");
                // The css class is checked separately on the button, the list and the label,
                // because each part gets its own class name.
                FrameworkUnitTestAssertion.Assert(DropDownButtonWithFormStyle.OutcomeListHasClass("dropdownbutton-list"),
                                                  "on list of dropDownButtonWithCssClass css class not applied.");
                FrameworkUnitTestAssertion.Assert(DropDownButtonWithFormStyle.LabelHasClass("dropdownbutton-label"),
                                                 "on label of dropDownButtonWithCssClass css class not applied.");

                //From css class 'Button Style'
                DropDownButtonWithFormStyle.AssertButtonStylesAppliedByCssClass("border-bottom-color", "rgba(0, 0, 255, 1)", "Fail: border-bottom-color - Color is applied on dropDownButtonWithCssClass.");
                // All four border sides are checked one by one, because computed style reports
                // each side separately and has no single border colour.
                DropDownButtonWithFormStyle.AssertButtonStylesAppliedByCssClass("border-top-color", "rgba(0, 0, 255, 1)", "Fail: border-top-color - Color is applied on dropDownButtonWithCssClass.");
                DropDownButtonWithFormStyle.AssertButtonStylesAppliedByCssClass("border-left-color", "rgba(0, 0, 255, 1)", "Fail: border-left-color - Color is applied on dropDownButtonWithCssClass.");
                DropDownButtonWithFormStyle.AssertButtonStylesAppliedByCssClass("border-right-color", "rgba(0, 0, 255, 1)", "Fail: border-right-color - Color is applied on dropDownButtonWithCssClass.");

                //From css class 'List Style'
                DropDownButtonWithFormStyle.AssertListItemStylesAppliedByCssClass("color", "rgba(255, 0, 0, 1)", "Fail: Invalid Font-Color is applied on dropDownButtonWithCssClass.");
                // List item styles are read from an item in the outcome list, so the list must
                // render items for this check to find one.
                DropDownButtonWithFormStyle.AssertListItemStylesAppliedByCssClass("background-color", "rgba(255, 228, 196, 1)", "Fail: Invalid background color is applied on dropDownButtonWithCssClass.");
                #endregion
            });
        }

        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Test context set up.
                //Navigate to form
                RunFlowPage page = new RunFlowPage(driver, "23360793-ae57-11e7-8933-08002783ec23");//Save the form before running test. FlowID - a9c39324-b3e8-11e7-9bb6-e8b1fc946be0, formID -23360793-ae57-11e7-8933-08002783ec23
                #endregion

                #region Test tab of silverDropDownButton stuff
                /*Testing tab behaviors of silverDropDownButton for form in which it is at top (near to control which has focus on form load/ control whose decision boolean path is set to textbox/dropdown button container external after)
                 *state of checkboxes:
                 * form silverDropDownButton before queued for hidden - it should be hidden when visibility rule is triggered.
                 * flow silverDropDownButton before queued for hidden - it should be hidden when visibility rule is triggered.
                 * form silverDropDownButton before queued for disable - it should be hidden when visibility rule is triggered.
                 * flow silverDropDownButton before queued for disable - it should be hidden when visibility rule is triggered.
                 * 2 silverRadioButton queued for show and enable - one of them gets disable and another gets hidden silverTextBox is down below to silverDropDownButton control.
                 * 2 silverRadioButton queued for show and enable - one of them gets disable and another gets hidden silverTextBox is down above to silverDropDownButton control.
                 * These tests are working fine is portal.
                 */

                SilverDropDownButton beforeHiddenFromFormVisibility = page.GetComponentByID<SilverDropDownButton>("3e0066db-2526-4714-8424-67a35e2de09e");
                SilverDropDownButton beforeHiddenFromFlowVisibility = page.GetComponentByID<SilverDropDownButton>("02dd75b1-962a-47f5-bc22-fe5bd2717936");
                SilverDropDownButton beforeDisableFromFormVisibility = page.GetComponentByID<SilverDropDownButton>("5dd15c4c-783c-4926-bb69-a88509057904");
                SilverDropDownButton beforeDisableFromFlowVisibility = page.GetComponentByID<SilverDropDownButton>("d09f5cb3-302e-4f17-8106-3ec941f1a963");
                SilverDropDownButton beforeEnableFromFormVisibility = page.GetComponentByID<SilverDropDownButton>("6331a2ab-429c-4dd5-8820-61fcbeb0ceca");

                SilverTextBox showHideTextbox = page.GetComponentByID<SilverTextBox>("09eb5ffe-7233-40e1-8863-bea61e14006a");
                SilverTextBox enableDisableTextbox = page.GetComponentByID<SilverTextBox>("0a4ddc48-a432-4e81-8513-48f248b33be5");

                // TabbingTest reuses the VisibilityTest form and rule texts. The states are
                // switched on first so every button is in the tab order before the walk begins.
                FrameworkUnitTestAssertion.Assert(showHideTextbox.IsLoaded, "Fail: text box for hide show is not loaded on form");
                FrameworkUnitTestAssertion.Assert(enableDisableTextbox.IsLoaded, "Fail: text box for enable disable is not loaded on form");

                showHideTextbox.Text = "show";
                enableDisableTextbox.Text = "enable";
                //Assertion before visibility triggered.
                FrameworkUnitTestAssertion.Assert(beforeHiddenFromFormVisibility.IsVisibleWithWait(),
                                                 "Fail: Visibility rule not working, 'initiallyHiddenFromConstantValue' should be visible.");
                FrameworkUnitTestAssertion.Assert(beforeHiddenFromFlowVisibility.IsVisibleWithWait(),
                                "Fail: Visibility rule not working, 'initiallyHiddenFromFlow' should be visible.");
                FrameworkUnitTestAssertion.Assert(beforeDisableFromFormVisibility.IsEnabledWithWait(),
                                "Fail: Visibility rule not working, 'initiallyDisableFromConstantValue' should be enabled.");
                FrameworkUnitTestAssertion.Assert(beforeDisableFromFlowVisibility.IsEnabledWithWait(),
                              "Fail: Visibility rule not working, 'initiallyDisableFromFlow' should be enabled.");


                //Test for tab navigations after visibility rule triggers.
                showHideTextbox.SetFocus();
                                FrameworkUnitTestAssertion.Assert(showHideTextbox.IsActiveWithWait(),
                                   "Fail: hideShowTextbox control does not have focus on it.");
                showHideTextbox.Tabout();
                // This is the expected tab sequence on the form: the form-hidden button, then the
                // form-disabled one, then the flow-disabled one, then the flow-hidden one, then
                // enableDisableTextbox. It follows the form layout, so moving a control on the
                // form changes this order.
                FrameworkUnitTestAssertion.Assert(beforeHiddenFromFormVisibility.IsActiveWithWait(),
                                  "Fail: 'initiallyHiddenFromConstantValue' DropDownButton control does not get focused .");
                beforeHiddenFromFormVisibility.Tabout();

                FrameworkUnitTestAssertion.Assert(beforeDisableFromFormVisibility.IsActiveWithWait(),
                                 "Fail: 'initiallyDisableFromConstantValue' DropDownButton control does not get focused.");
                beforeDisableFromFormVisibility.Tabout();

                FrameworkUnitTestAssertion.Assert(beforeDisableFromFlowVisibility.IsActiveWithWait(),
                                "Fail: 'initiallyDisableFromFlow' DropDownButton control does not get focused .");
                beforeDisableFromFlowVisibility.Tabout();

                FrameworkUnitTestAssertion.Assert(beforeHiddenFromFlowVisibility.IsActiveWithWait(),
                                   "Fail: 'initiallyHiddenFromFlow' control does not get focused .");
                beforeHiddenFromFlowVisibility.Tabout();

                // IsActive is checked with no wait here, unlike the steps around it. Focus is read
                // right after the preceding Tabout.
                FrameworkUnitTestAssertion.Assert(enableDisableTextbox.IsActive(),
                               "Fail: 'enableDisableTextbox' DropDownButton control does not get focused .");
                enableDisableTextbox.Tabout();

                // The enabled-by-constant button is the last stop. It comes after
                // enableDisableTextbox in the tab order, matching the check at line 173.
                FrameworkUnitTestAssertion.Assert(beforeEnableFromFormVisibility.IsActiveWithWait(),
                                                 "Fail: 'initiallyEnableFromConstantValue' DropDownButton control does not get focused .");
                #endregion
            });
        }

        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                #region Test context set up.
                //Navigate to form
                RunFlowPage page = new RunFlowPage(driver, "aa88db8e-7414-11ea-b21b-e8b1fc946be0");//Save the form before running test. FlowID - a85dc8de-7414-11ea-b21b-e8b1fc946be0, formID -aa88db8e-7414-11ea-b21b-e8b1fc946be0
                #endregion

                #region Test outcome rule of silverDropDownButton stuff
                /*Testing behaviors of silverDropDownButton:
                 * 'Go to control' rule test- When condition is invalid, cursor remains on control with invalid data and vice-versa.
                 * 'Set Outcome' rule test- When ok button is pressed, silver button outcome obtained from DropDownButton for valid input, else button outcome is null for invalid input.
                 */

                SilverTextBox userName = page.GetComponentByID<SilverTextBox>("a3078274-3968-447b-8f5b-c68d239b99b6");
                SilverDropDownButton initialDropDownButton = page.GetComponentByID<SilverDropDownButton>("89038701-ee37-4c9f-a49e-420c7ee44cab");

                FrameworkUnitTestAssertion.Assert(initialDropDownButton.IsLoaded,
                                                  "Fail: DropDownButton is not present on form.");
                FrameworkUnitTestAssertion.Assert(userName.IsLoaded,
                                                  "Fail: TextBox is not present on form.");

                userName.Text = "not";
                // Typing "not" fires the outcome rule, but the condition fails, so the form must
                // stay where it is. The button still being loaded afterwards is what shows the
                // form did not move on.
                page.WaitForFormSubmit();
                // Check the first form's button after the wait. If the rule had moved the flow on,
                // this lookup would fail.
                FrameworkUnitTestAssertion.Assert(initialDropDownButton.IsLoaded,
                                                  "Fail: Unable to find DropDownButton on first form as outcome rule gets triggered for invalid value ");

                userName.Text = "admin";
                // Typing "admin" meets the outcome rule and moves to the second form. No outcome
                // is picked by hand; the rule alone causes the move.
                page.WaitForFormSubmit();
                SilverButton silverButton = page.GetComponentByID<SilverButton>("9ef7b9f4-44ac-4bda-b507-f7b8d585a44f");
                // This button exists only on the second form, so finding it shows the outcome rule
                // sent the flow forward.
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded,
                                                  "Fail: Unable to find silver button on second form. Outcome rule does not get triggered for valid value");
                #endregion
            });
        }
    }
}
