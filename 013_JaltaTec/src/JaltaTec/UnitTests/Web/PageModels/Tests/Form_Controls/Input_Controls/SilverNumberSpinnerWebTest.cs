/*
 * Browser tests for the number spinner form control. Each NUnit test opens a flow page through
 * WebTestRunner.RunTest and looks up spinner, button, textbox and other wrappers by component ID.
 * It then drives them with value setters, raw text, key presses, arrow clicks, focus and tab-out,
 * and asserts the state the form reports back. The class has no fields, so state is shared only
 * within one test: its RunFlowPage and the wrappers taken from it, which are fetched again after
 * each WaitForFormSubmit because a new form is rendered. Several checks use wait-style helpers or
 * explicit timeouts, since rules and flows update the page after the triggering action.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Places the fixture under the "Form Controls" / "Form Input Controls" category and marks it
    /// for NUnit. Nothing is set up at class level, so each test starts from its own flow page and
    /// can be run alone.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverNumberSpinnerWebTest : BaseUnitTest
    {       
        /// <summary>
        /// Checks the basic spinner form end to end. The three spinners must load with their
        /// configured values, the read-only one must report IsReadOnly, and values entered into the
        /// two editable spinners must survive a submit. Worked through: 10 is changed to 15 and
        /// comes back as 15, 9.123 entered into the two-decimal spinner comes back as 9.12, and the
        /// untouched read-only 90 stays 90.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest hands the lambda the driver that RunFlowPage is built on; every lookup and
            // action in this test goes through that one driver.
            WebTestRunner.RunTest(driver =>
            {      
                // Opens the flow by its ID string. SpecialCharacterTest and
                // ChangeNumberSpinnerValueByUpDownKey open the same flow and use the same
                // component IDs, so a change to this form affects all three tests.
                var runFlowPage = new RunFlowPage(driver, "8c9ea4bc-a8e3-11e7-9c0e-902b34b80ee3");

               
                // Each component ID ties its wrapper to one control on the form. If the form no
                // longer has a control with that ID, the IsLoaded checks below are where the test
                // fails.
                var numberSpinnerWithNoDecimal = runFlowPage.GetComponentByID<SilverNumberSpinner>("6c663903-71e6-458d-bd83-c5096bd61744");
                var numberSpinnerWithDecimal = runFlowPage.GetComponentByID<SilverNumberSpinner>("12625334-0759-44b1-a762-ea83aa2346bd");
                var nonEditableNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("01c7bd5c-e813-4c01-914c-e87ad905ffd4");

                // The done button is the only way this test submits the form, and it is clicked
                // once, after the two editable values have been changed.
                var doneButton = runFlowPage.GetComponentByID<SilverButton>("24f641af-08fb-4ffa-9a6d-b68d0624a860");

                // The load checks run before any value is read, so a missing control fails with a
                // message naming it instead of failing later inside a value comparison.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithNoDecimal' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithDecimal' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(nonEditableNumberSpinner.IsLoaded, "Fail: SilverNumberSpinner as 'nonEditableNumberSpinner' is not loaded on the form");

                // The failure message prints Text rather than ValueAsInt, so the report shows the
                // string the spinner actually displays.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.ValueAsInt == 10, "numberSpinnerWithNoDecimal Expected 10 recieved " + numberSpinnerWithNoDecimal.Text);
                // Value and DecimalCount are checked in one condition. A spinner holding 10 but
                // set up with no decimals would match 10.00M on value and still fail here on
                // DecimalCount == 2.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.ValueAsDecimal == 10.00M && numberSpinnerWithDecimal.DecimalCount == 2, "numberSpinnerWithDecimal Expected 10.00 recieved " + numberSpinnerWithDecimal.Text);
                FrameworkUnitTestAssertion.Assert(nonEditableNumberSpinner.ValueAsInt == 90, "nonEditableNumberSpinner Expected 90 recieved " + nonEditableNumberSpinner.Text);
                // IsReadOnly is checked separately from the value, so a control that shows 90 but
                // still accepts typing fails on this line and not on the value check above.
                FrameworkUnitTestAssertion.Assert(nonEditableNumberSpinner.IsReadOnly, "The number spinnel labelled as 'Non Editable Number Spinner' not in read only mode even 'Is Editable' property set to false.");
                // Only the no-decimal spinner's help message is compared, and only against the
                // shared WebTestConstants.HelpMessage value; the message prints both the expected
                // and the actual text.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + numberSpinnerWithNoDecimal.HelpMessage + "'");

                // Only the two editable spinners are changed. The read-only one is left alone so
                // the post-submit check can confirm it still holds 90.
                numberSpinnerWithNoDecimal.ValueAsInt = 15;
                // 9.123M has three decimal places, while this spinner reports DecimalCount 2. The
                // test therefore expects 9.12M after submit, not the 9.123M that was set.
                numberSpinnerWithDecimal.ValueAsDecimal = 9.123M;

                doneButton.Click();
                // The test waits for the submit to finish before reading anything, because the
                // spinners are read again from the form rendered after it.
                runFlowPage.WaitForFormSubmit();

                // The same three IDs are looked up again instead of reusing the earlier wrappers,
                // because the submit renders the form anew and the old wrappers belong to the page
                // from before it.
                var numberSpinnerWithNoDecimalAfterSubmit = runFlowPage.GetComponentByID<SilverNumberSpinner>("6c663903-71e6-458d-bd83-c5096bd61744");
                var numberSpinnerWithDecimalAfterSubmit = runFlowPage.GetComponentByID<SilverNumberSpinner>("12625334-0759-44b1-a762-ea83aa2346bd");
                var nonEditableNumberSpinnerAfterSubmit = runFlowPage.GetComponentByID<SilverNumberSpinner>("01c7bd5c-e813-4c01-914c-e87ad905ffd4");

                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimalAfterSubmit.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithNoDecimalAfterSubmit' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimalAfterSubmit.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithDecimalAfterSubmit' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(nonEditableNumberSpinnerAfterSubmit.IsLoaded, "Fail: SilverNumberSpinner as 'nonEditableNumberSpinnerAfterSubmit' is not loaded on the form");

                // 15 was set as an int, and it is expected to come back unchanged after the round
                // trip.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimalAfterSubmit.ValueAsInt == 15, "numberSpinnerWithNoDecimalAfterSubmit Expected 15 recieved " + numberSpinnerWithNoDecimalAfterSubmit.Text);
                // Worked example: 9.123 entered, two decimal places kept, 9.12M expected. A value
                // of 9.123M coming back would fail this equality check.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimalAfterSubmit.ValueAsDecimal == 9.12M, "numberSpinnerWithDecimalAfterSubmit Expected 9.12 recieved " + numberSpinnerWithDecimalAfterSubmit.Text);
                // The read-only spinner was never written to, so it is expected to keep its
                // initial 90 through the submit.
                FrameworkUnitTestAssertion.Assert(nonEditableNumberSpinnerAfterSubmit.ValueAsInt == 90, "nonEditableNumberSpinner Expected 90 recieved " + nonEditableNumberSpinnerAfterSubmit.Text);
            });
        }

        /// <summary>
        /// Checks the enabled and visible state of spinners. The state comes from initial
        /// properties, from rules run at startup, on value change and on exit, and from flow input.
        /// The test also checks that a disabled spinner still receives data and passes it on to
        /// another spinner.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "0f56a69b-a8e6-11e7-9c0e-902b34b80ee3");

                var initiallyEnableAndVisibleNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("79d2d09e-56f3-42b3-a746-7ebe564b34e5");
                var initiallyDisableAndVisibleNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("92a47cd7-85c1-4a3d-976f-ff59bbc5d779");
                var initiallyEnableAndHiddenNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("e2a00f2c-3c41-47ed-8818-adc6fdce174c");
                // This producer spinner is the control whose value changes drive the
                // rule-controlled spinners checked below.
                var dataProducerNumberBox = runFlowPage.GetComponentByID<SilverNumberSpinner>("1b5a4485-3485-4618-ae62-55aa554e81ac");
                var hideNumberSpinnerTriggerByValueChange = runFlowPage.GetComponentByID<SilverNumberSpinner>("6bb339db-14e5-4ede-a34f-67e9a8a78c73");
                var hideNumberSpinnerTriggerByExit = runFlowPage.GetComponentByID<SilverNumberSpinner>("e4e71ffd-4081-43ee-b1c7-6fb6a8f2ad7b");
                var hideNumberSpinnerRunOnValueChange = runFlowPage.GetComponentByID<SilverNumberSpinner>("5670ce0b-fb9d-4710-9cd9-62127c405ca7");
                var disableNumberSpinnerTriggerByValueChange = runFlowPage.GetComponentByID<SilverNumberSpinner>("ff5b6912-f809-4f64-8844-c5bd942a3607");
                var disableNumberSpinnerTriggerByExit = runFlowPage.GetComponentByID<SilverNumberSpinner>("b7e73b75-3cc2-4ec8-882c-708d7fed28ff");
                var disableNumberSpinnerRunOnValueChange = runFlowPage.GetComponentByID<SilverNumberSpinner>("e3f8706b-56b5-4800-82a9-cc5973fb5049");
                var hideNumberSpinnerByRuleRunAtStartUp = runFlowPage.GetComponentByID<SilverNumberSpinner>("fc7a7b44-4d04-4fc9-a482-fdd63f4ffd67");
                var disableNumberSpinnerByRuleRunAtStartUp = runFlowPage.GetComponentByID<SilverNumberSpinner>("925ef7ff-f9e4-409b-baa6-4d5b1b495cac");
                // The test sets dataSourceNumberSpinner later and expects both
                // disableNumberSpinnerTriggerByValueChange and dataConsumerNumberBox to receive
                // the same 11.00.
                var dataSourceNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("59db07ff-e6bc-4ce5-b85a-a65e279eaca2");
                var dataConsumerNumberBox = runFlowPage.GetComponentByID<SilverNumberSpinner>("446b5cb5-87df-4751-98c5-7b40940fa598");
                var doneButton = runFlowPage.GetComponentByID<SilverButton>("01507d66-a827-42d1-9795-8ede24b464cb");

                #region Initial Visibility Test

                // Each state check uses a WithWait method. The expected state may therefore be
                // reached some time after the lookup instead of having to hold at the instant of
                // the call.
                FrameworkUnitTestAssertion.Assert(initiallyEnableAndVisibleNumberSpinner.IsEnabledWithWait(), "Fail: Number spinner labelled as 'Initially Visible And Enable Number Spinner' expected to be enable but it is disabled.");
                FrameworkUnitTestAssertion.Assert(initiallyEnableAndVisibleNumberSpinner.IsVisibleWithWait(), "Fail: Number spinner labelled as 'Initially Visible And Enable Number Spinner' expected to be visible but it is hidden.");
                FrameworkUnitTestAssertion.Assert(initiallyDisableAndVisibleNumberSpinner.IsDisabledWithWait(), "Fail: Number spinner labelled as 'Initially Disable and Visible Number Spinner' expected to be disable but it is enabled.");
                FrameworkUnitTestAssertion.Assert(initiallyDisableAndVisibleNumberSpinner.IsVisibleWithWait(), "Fail: Number spinner labelled as 'Initially Disable and Visible Number Spinner' expected to be visible but it is hidden.");
                FrameworkUnitTestAssertion.Assert(initiallyEnableAndHiddenNumberSpinner.IsEnabledWithWait(), "Fail: Number spinner labelled as 'Initially Enable and Hidden Number Spinner' expected to be enable but it is disabled.");
                FrameworkUnitTestAssertion.Assert(initiallyEnableAndHiddenNumberSpinner.IsHiddenWithWait(), "Fail: Number spinner labelled as 'Initially Enable and Hidden Number Spinner' expected to be hidden but it is visible.");
                // The two startup-rule spinners must already be disabled and hidden before any
                // value has been entered. This separates them from the value-change and exit rules
                // tested next.
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerByRuleRunAtStartUp.IsDisabledWithWait(), "Fail: Number spinner labelled as 'Disable Number Spinner By Rule (Run At StartUp)' expected to be disable but it is enable.");
                FrameworkUnitTestAssertion.Assert(hideNumberSpinnerByRuleRunAtStartUp.IsHiddenWithWait(), "Fail: Number spinner labelled as 'Hide Number Spinner By Rule (Run At StartUp)' expected to be hidden but it is visible.");

                #endregion

                #region Visibility On Basis Of Rule

                // Setting 9 is expected to disable and hide the value-change and
                // run-on-value-change spinners while focus is still in the producer. The
                // exit-triggered pair is checked only after Tabout.
                dataProducerNumberBox.ValueAsInt = 9;
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerTriggerByValueChange.IsDisabledWithWait(), "Fail: Number spinner labelled as 'Disable Number Spinner By Rule (Trigger - Value Change)' expected to be disable but it is enable.");
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerRunOnValueChange.IsDisabledWithWait(), "Fail: Number spinner labelled as 'Disable Number Spinner By Rule (Run On Value Change)' expected to be disable but it is enable.");
                FrameworkUnitTestAssertion.Assert(hideNumberSpinnerTriggerByValueChange.IsHiddenWithWait(), "Fail: Number spinner labelled as 'Hide Number Spinner By Rule (Trigger - Value Change)' expected to be hidden but it is visible.");
                FrameworkUnitTestAssertion.Assert(hideNumberSpinnerRunOnValueChange.IsHiddenWithWait(), "Fail: Number spinner labelled as 'Hide Number Spinner By Rule (Run On Value Change)' expected to be hidden but it is visible.");

                // Tabout moves focus out of the producer so the exit-triggered rules run. They are
                // expected to disable and hide their spinners for the value 9 that is still in the
                // box.
                dataProducerNumberBox.Tabout();
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerTriggerByExit.IsDisabledWithWait(), "Fail: Number spinner labelled as 'Disable Number Spinner By Rule (Trigger - Exit)' expected to be disable but it is enable.");
                FrameworkUnitTestAssertion.Assert(hideNumberSpinnerTriggerByExit.IsHiddenWithWait(), "Fail: Number spinner labelled as 'Hide Number Spinner By Rule (Trigger - Exit)' expected to be hidden but it is visible.");

                // Focus is put back first because Tabout moved it away. The new value 12 is then
                // expected to reverse the value-change rules.
                dataProducerNumberBox.SetFocus();
                dataProducerNumberBox.ValueAsInt = 12;
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerTriggerByValueChange.IsEnabledWithWait(), "Fail: Number spinner labelled as 'Disable Number Spinner By Rule (Trigger - Value Change)' expected to be enable but it is disable.");
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerRunOnValueChange.IsEnabledWithWait(), "Fail: Number spinner labelled as 'Disable Number Spinner By Rule (Run On Value Change)' expected to be enable but it is disable.");
                FrameworkUnitTestAssertion.Assert(hideNumberSpinnerTriggerByValueChange.IsVisibleWithWait(), "Fail: Number spinner labelled as 'Hide Number Spinner By Rule (Trigger - Value Change)' expected to be visible but it is hidden.");
                FrameworkUnitTestAssertion.Assert(hideNumberSpinnerRunOnValueChange.IsVisibleWithWait(), "Fail: Number spinner labelled as 'Hide Number Spinner By Rule (Run On Value Change)' expected to be visible but it is hidden.");
                // The startup-rule spinners, disabled and hidden since load, are also expected to
                // become enabled and visible at 12. Per these assertions, those rules respond to
                // later changes of the producer as well.
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerByRuleRunAtStartUp.IsEnabledWithWait(), "Fail: Number spinner labelled as 'Disable Number Spinner By Rule (Run At StartUp)' expected to be enable but it is disabled.");
                FrameworkUnitTestAssertion.Assert(hideNumberSpinnerByRuleRunAtStartUp.IsVisibleWithWait(), "Fail: Number spinner labelled as 'Hide Number Spinner By Rule (Run At StartUp)' expected to be visible but it is hidden."); 

                #endregion

                #region Possibility Of Letting User Update Disable Or Hidden Number Spinner Via Data Flow TextboxTest

                // With 10.00 the value-change spinner is expected to be disabled again. Per the
                // assertions in this test, 9 and 10 disable it, while 12 enables it.
                dataProducerNumberBox.ValueAsDecimal = 10.00M;
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerTriggerByValueChange.IsDisabledWithWait(), "Fail: Number spinner labelled as 'Disable Number Spinner By Rule (Trigger - Value Change)' expected to be disable but it is enable.");
                // A disabled spinner is expected to render its text as rgba(255, 255, 255, 0).
                // This is the visual side of the disabled state checked above.
                disableNumberSpinnerTriggerByValueChange.AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of disableNumberSpinnerTriggerByValueChange as transparent(rgba(255, 255, 255, 0))");
                // Writing 11.00 into the source spinner tests the chain while the middle spinner
                // is disabled. Data must still reach that disabled spinner and pass on to
                // dataConsumerNumberBox, and both are expected to read 11.00.
                dataSourceNumberSpinner.ValueAsDecimal = 11.00M;
                // The message reads ValueAsDecimal again when it is built, so it shows what the
                // disabled spinner held when the match was checked.
                FrameworkUnitTestAssertion.Assert(disableNumberSpinnerTriggerByValueChange.IsDecimalValueMatched(11.00M), $"disableNumberSpinnerTriggerByValueChange does not have expected value when it is disabled, after passing from dataProducerNumberBox .Expected value as: '11.00M' Getting:'{ disableNumberSpinnerTriggerByValueChange.ValueAsDecimal}'");
                FrameworkUnitTestAssertion.Assert(dataConsumerNumberBox.IsDecimalValueMatched(11.00M), "dataConsumerrNumberBox does not have expected value, after passing from disableNumberSpinnerTriggerByValueChange which is disabled. Expected value as: '11.00M' Getting:'" + dataConsumerNumberBox.Text + "'");

                #endregion

                #region Possibility Of LetUpdate Disable Number Spinner Update By Rule When It Is Visible

                // The startup-disabled spinner was re-enabled by the value 12 above. It is now
                // expected to show opaque rgba(0, 0, 0, 1) text, the contrast case to the disabled
                // spinner's transparent text.
                disableNumberSpinnerByRuleRunAtStartUp.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of disableNumberSpinnerByRuleRunAtStartUp as rgba(0, 0, 0, 1))");

                #endregion

                #region Visibility And Availability From Flow  Input

                // These four spinners are looked up only when their region is reached. Their state
                // comes from flow input values, not from the producer spinner.
                var numberSpinnerWithFlowInputForVisibility = runFlowPage.GetComponentByID<SilverNumberSpinner>("6be9a5ae-1ad9-4975-98af-fbd8839cdf1a");
                var numberSpinnerWithFlowInputForAvailability = runFlowPage.GetComponentByID<SilverNumberSpinner>("f953cb7c-d58c-454e-8835-dd3ca80fcf0f");
                var numberSpinnerWithoutFlowInputForVisibility = runFlowPage.GetComponentByID<SilverNumberSpinner>("f3bdea15-dc3a-475b-bd26-436926345b21");
                var numberSpinnerWithoutFlowInputForAvailablity = runFlowPage.GetComponentByID<SilverNumberSpinner>("dc362532-06df-4706-a8af-82cb585af08f");

                // Per the messages, the "with" spinners get true as flow input and the "without"
                // ones get false. True is expected to give enabled and visible, and false to give
                // disabled and hidden.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithFlowInputForAvailability.IsEnabledWithWait(), "Fail : Given true to its FlowInput then also numberSpinnerEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithoutFlowInputForVisibility.IsHiddenWithWait(), "Fail : Given false to its FlowInput then also numberSpinnerHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithoutFlowInputForAvailablity.IsDisabledWithWait(), "Fail : Given false to its FlowInput then also numberSpinnerDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithFlowInputForVisibility.IsVisibleWithWait(), "Fail : Given true to its FlowInput then also numberSpinnerVisibleFromFlowData is not visible on form ");

                #endregion
            });
        }

        /// <summary>
        /// Checks validation rules on spinners: run at startup, on value change, on rule change, on
        /// exit, from a validation flow, as a warning, and not run on all outcomes. It then submits
        /// the form to move to the next one. The rules share the message "Value should be greater
        /// than 10", which the test raises with 8 and clears with 11.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "82f690c3-a8ed-11e7-9c0e-902b34b80ee3");
                // This is the only test that calls WaitForPortalSpinner, and it does so before any
                // component lookup, so the form is read only after that wait returns.
                runFlowPage.WaitForPortalSpinner();

                // Each lookup is followed directly by its IsLoaded check, so a missing control is
                // reported before any of the spinners is used.
                var numberSpinnerWithValidationTriggerByValueChange = runFlowPage.GetComponentByID<SilverNumberSpinner>("0a7c77bc-a493-4267-86fa-8177ca3f95ac");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationTriggerByValueChange.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithValidationRuleTriggerByValueChange' is not loaded on the form");
                var numberSpinnerWithValidationTriggerByExit = runFlowPage.GetComponentByID<SilverNumberSpinner>("8cf6ea8d-eae1-49a9-b40d-8b17091245ea");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationTriggerByExit.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithValidationRuleTriggerByExit' is not loaded on the form");
                var numberSpinnerWithValidationRunOnValueChange = runFlowPage.GetComponentByID<SilverNumberSpinner>("93c70cb8-8277-40a2-80a8-0514fe98e51b");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationRunOnValueChange.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithValidationRuleRunOnValueChange' is not loaded on the form");
                var numberSpinnerWithValidationSourceFlow = runFlowPage.GetComponentByID<SilverNumberSpinner>("dd13839e-25c4-4dbd-ab47-09d336c33aed");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationSourceFlow.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithValidationRuleSourceAsFlow' is not loaded on the form");
                var numberSpinnerWithValidationAsWarning = runFlowPage.GetComponentByID<SilverNumberSpinner>("e20c1224-c2a5-4a29-b6b8-91c5639f1eb3");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationAsWarning.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithWarningValidation' is not loaded on the form");
                var numberSpinnerWithValidationDoNotRunOnAllOutcome = runFlowPage.GetComponentByID<SilverNumberSpinner>("709461f8-6605-44aa-b1f7-46a57a1c6000");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationDoNotRunOnAllOutcome.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithValidationRuleDoNotRunOnAllOutcome' is not loaded on the form");
                var numberSpinnerWithValidationRunAtStartUp = runFlowPage.GetComponentByID<SilverNumberSpinner>("7f9e43f4-0051-4fd6-a7e0-8dfaceb558ca");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationRunAtStartUp.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithValidationRuleRunAtStartup' is not loaded on the form");
                var doneButton = runFlowPage.GetComponentByID<SilverButton>("63ff4488-8884-4483-859e-3cc52785e548");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: SilverButton as 'doneButton' is not loaded on the form");

                #region When Validation Rule Run At StartUp = True

                // No value has been entered yet, so the message can only come from the rule
                // running at startup. Setting 11 must then clear it.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationRunAtStartUp.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number spinner labelled as 'Validation Rule Run At Startup' does not appear even rule run on startup set to true.");
                numberSpinnerWithValidationRunAtStartUp.ValueAsInt = 11;
                // WaitUntilAllValidationsGone returns a bool that is asserted, so a validation
                // that stays on the control fails the test at this line.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationRunAtStartUp.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number spinner labelled as 'Validation Rule Run At Startup' if rule run with correct input value.");

                #endregion

                #region Test Validation Trigger OnValueChanged

                // The value is set with ValueAsInt for 8 and with ValueAsDecimal for 11, so both
                // setters are run against the same value-change rule.
                numberSpinnerWithValidationTriggerByValueChange.ValueAsInt = 8;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationTriggerByValueChange.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number spinner labelled as 'Number Spinner With Validation Rule (Trigger - Value Change)' does not appear even rule triggered on value change.");
                numberSpinnerWithValidationTriggerByValueChange.ValueAsDecimal = 11;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationTriggerByValueChange.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number spinner labelled as 'Number Spinner With Validation Rule (Trigger - Value Change)' if value passed to it's rule is correct.");
                // Keys.Clear is a Selenium special-key string that is assigned as the text. The
                // test expects the resulting empty field to fail the same rule again.
                numberSpinnerWithValidationTriggerByValueChange.Text = Keys.Clear;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationTriggerByValueChange.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation does not appear on number spinner labelled as 'Number Spinner With Validation Rule (Trigger - Value Change)' after clearing number spinner value.");
                // After the cleared state, 11 is set once more, and the validation must go away a
                // second time. This shows the rule recovers from an empty value as well as from 8.
                numberSpinnerWithValidationTriggerByValueChange.ValueAsDecimal = 11;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationTriggerByValueChange.WaitUntilAllValidationsGone(), "Fail: Validation is still appear on number spinner after passing valid value to it.");

                #endregion

                #region Test Validation Trigger OnRuleChanged

                // No Tabout is used here. The message is expected right after the value is set,
                // and it must go once the value is 11.
                numberSpinnerWithValidationRunOnValueChange.ValueAsInt = 8;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationRunOnValueChange.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number spinner labelled as 'Number Spinner With Validation Rule (Run On Value Change)' does not appear even rule run on value changed.");
                numberSpinnerWithValidationRunOnValueChange.ValueAsInt = 11;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationRunOnValueChange.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number spinner labelled as 'Number Spinner With Validation Rule (Run On Value Change)' if value passed to it's rule is correct.");

                #endregion

                #region Validation Trigger OnExit

                // The validation is checked only after Tabout, as the rule fires on exit.
                numberSpinnerWithValidationTriggerByExit.ValueAsInt = 8;
                numberSpinnerWithValidationTriggerByExit.Tabout();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationTriggerByExit.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number box does not appear even rule triggered on exit(focus out) of number box.");
                // Focus returns to the spinner before the new value, so the following Tabout is an
                // exit from this spinner and runs the rule again with 11.
                numberSpinnerWithValidationTriggerByExit.SetFocus();
                numberSpinnerWithValidationTriggerByExit.ValueAsInt = 11;
                numberSpinnerWithValidationTriggerByExit.Tabout();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationTriggerByExit.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number box labelled as 'Validation On Number Box (Trigger - Exit)' if value passed to it's rule is correct.");

                #endregion

                #region Validation Run When Do Not Run On All Outcome = False

                // The button is clicked without WaitForFormSubmit, and the same wrappers are used
                // afterwards, so this click is expected not to leave the form. This spinner must
                // show no fatal validation caused by the click.
                doneButton.Click();
                FrameworkUnitTestAssertion.Assert(!numberSpinnerWithValidationDoNotRunOnAllOutcome.HasFatalValidations(), "Fail : Validation on number spinner labelled as 'Validation Rule Do Not Run On All Outcome' appear on button click even 'Run on all outcome' proerty for validation rule set to false.");
                // Setting 8 afterwards shows that the rule still runs on value change, even though
                // it did not fire on the button click.
                numberSpinnerWithValidationDoNotRunOnAllOutcome.ValueAsInt = 8;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationDoNotRunOnAllOutcome.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number spinner labelled as 'Validation Rule Do Not Run On All Outcome' does not appear even rule run on value change of number spinner.");
                numberSpinnerWithValidationDoNotRunOnAllOutcome.ValueAsInt = 11;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationDoNotRunOnAllOutcome.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number spinner labelled as 'Validation Rule Do Not Run On All Outcome' if value passed to it's rule is correct.");

                #endregion

                #region Validation Source Is Flow

                // Here the validation comes from a flow rather than a rule, and it is expected on
                // the same 8 / 11 pair without any Tabout.
                numberSpinnerWithValidationSourceFlow.ValueAsInt = 8;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationSourceFlow.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number box labelled as 'Validation On Number Box (Run On Value Change + Validation Source = Flow)' does not appear even validation flow on number box value change event.");
                numberSpinnerWithValidationSourceFlow.ValueAsInt = 11;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationSourceFlow.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number box labelled as 'Validation On Number Box (Run On Value Change + Validation Source = Flow)' if value passed to it's validation flow is correct.");
                #endregion

                #region Validation As Warning

                numberSpinnerWithValidationAsWarning.ValueAsInt = 8;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationAsWarning.HasValidationWithMessage("Value should be greater than 10"), "Fail : Warning validation on number spinner labelled as 'Validation As Warning' does not appear even rule triggered on value change.");
                // The message is checked a second time in GetAllWarningValidations, with LINQ Any
                // for an exact string match. It must therefore appear in the warning list and not
                // just somewhere on the control.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationAsWarning.GetAllWarningValidations().Any(a => a == "Value should be greater than 10"), "Fail : Warning validation on number spinner labelled as 'Validation As Warning' does not appear even rule triggered on value change.");
                numberSpinnerWithValidationAsWarning.ValueAsDecimal = 11;
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationAsWarning.WaitUntilAllValidationsGone(), "Fail: Warning validation should get remove from number spinner labelled as 'Validation As Warning' if value passed to it's rule is correct.");
                #endregion

                #region Validation From Flow On Basis OF FlowInput And Data Producer

                // This spinner must start hidden. After that, checking the box and clicking done
                // submits the form; the test does not assert this spinner's validation, only that
                // the flow moves on.
                var numberSpinnerWithHiddenFlowInput = runFlowPage.GetComponentByID<SilverNumberSpinner>("c3a06576-2e87-47a5-aeb2-716ba7808261");
                var checkBoxToHideNumberSpinnerWithValidation = runFlowPage.GetComponentByID<SilverCheckBox>("32d8dbf1-f3ff-4f5e-a861-fd36552afcce");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithHiddenFlowInput.IsHiddenWithWait(), "Number spinner does not obey the initially visible false on form.");
                checkBoxToHideNumberSpinnerWithValidation.Value = true;
                doneButton.Click();
                runFlowPage.WaitForFormSubmit();
                // The ID looked up here is the one BasicTest uses for its no-decimal spinner. This
                // check passes only if the submit leads to a form that holds that component.
                var numberSpinnerWithNoDecimalFirstLoad = runFlowPage.GetComponentByID<SilverNumberSpinner>("6c663903-71e6-458d-bd83-c5096bd61744");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimalFirstLoad.IsLoaded, "Number box of int type is not loaded on 'Basic Test Form' inside 'SilverNumberSpinner' folder");

                #endregion
            });
        }

        /// <summary>
        /// Checks data flows into and out of spinners. A textbox drives two spinners, and a startup
        /// flow fills a third. A spinner drives a textbox, a textarea and an auto-run spinner on
        /// value change, plus another textbox on exit, and a second spinner updates a label. On a
        /// second form, two spinners that share data feed a third.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "90a84dfa-adb4-11e7-9c0e-902b34b80ee3");

                var textboxToTriggerDataFlow = runFlowPage.GetComponentByID<SilverTextBox>("1c651263-10c2-43f9-baac-cb45707007ca");
                FrameworkUnitTestAssertion.Assert(textboxToTriggerDataFlow.IsLoaded, "Fail: SilverTextBox as 'textboxToTriggerDataFlow' is not loaded on the form");

                var updatedTextboxByDataFlow = runFlowPage.GetComponentByID<SilverTextBox>("73f94bbe-87c4-40c7-8426-ceb955082e34");
                FrameworkUnitTestAssertion.Assert(updatedTextboxByDataFlow.IsLoaded, "Fail: SilverTextBox as 'updatedTextboxByDataFlow' is not loaded on the form");

                var updatedTextboxByDataFlowTriggerByExit = runFlowPage.GetComponentByID<SilverTextBox>("2ec10b1c-d69c-4c71-bce0-f1ce62f4dda8");
                FrameworkUnitTestAssertion.Assert(updatedTextboxByDataFlowTriggerByExit.IsLoaded, "Fail: SilverTextBox as 'updatedTextboxByDataFlowTriggerByExit' is not loaded on the form");

                var updatedNumberSpinnerByDataFlowRunAtStartUp = runFlowPage.GetComponentByID<SilverNumberSpinner>("0af82d0f-2c5c-4a4a-af36-c93929b2490a");
                FrameworkUnitTestAssertion.Assert(updatedNumberSpinnerByDataFlowRunAtStartUp.IsLoaded, "Fail: SilverNumberSpinner as 'updatedNumberSpinnerByDataFlowRunAtStartUp' is not loaded on the form");

                var updatedTextAreaByDataFlowTriggeredOnValueChange = runFlowPage.GetComponentByID<SilverTextArea>("bf943e1f-d987-4f53-86be-3a49e1a249f3");
                FrameworkUnitTestAssertion.Assert(updatedTextAreaByDataFlowTriggeredOnValueChange.IsLoaded, "Fail: SilverTextArea as 'updatedTextAreaByDataFlowTriggeredOnValueChange' is not loaded on the form");

                var updatedNumberSpinnerByDataFlow = runFlowPage.GetComponentByID<SilverNumberSpinner>("2b4183de-8757-4bb8-a264-189520fa334c");
                FrameworkUnitTestAssertion.Assert(updatedNumberSpinnerByDataFlow.IsLoaded, "Fail: SilverNumberSpinner as 'updatedNumberSpinnerByDataFlow' is not loaded on the form");

                var numberSpinnerToTriggerDataFlow = runFlowPage.GetComponentByID<SilverNumberSpinner>("e3407604-94ca-4bd5-9982-586ea1246fed");
                FrameworkUnitTestAssertion.Assert(numberSpinnerToTriggerDataFlow.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerToTriggerDataFlow' is not loaded on the form");

                var updatedNumberSpinnerWithNoDecimalByDataFlow = runFlowPage.GetComponentByID<SilverNumberSpinner>("f01c6ee4-9bfc-431c-9c7f-b78e383f3556");
                FrameworkUnitTestAssertion.Assert(updatedNumberSpinnerWithNoDecimalByDataFlow.IsLoaded, "Fail: SilverNumberSpinner as 'updatedNumberSpinnerWithNoDecimalByDataFlow' is not loaded on the form");

                var numberSpinnerWithAutoRunDataFlow = runFlowPage.GetComponentByID<SilverNumberSpinner>("3d6d3e10-c9b7-4e99-86ac-0143cd0a5001");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithAutoRunDataFlow.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithAutoRunDataFlow' is not loaded on the form");

                var numberSpinnerWhichUpdateLabelOnValueChangeButOnlyOnExit = runFlowPage.GetComponentByID<SilverNumberSpinner>("cfd34b4e-f8c8-40a7-af3d-4bdd3198c648");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichUpdateLabelOnValueChangeButOnlyOnExit.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWhichUpdateLabelOnValueChangeButOnlyOnExit' is not loaded on the form");
                var updatedLabelByNumberSpinner = runFlowPage.GetComponentByID<SilverLabel>("52dbc3a6-9a67-4db4-9c62-5d82fa6ab641");
                var doneButton = runFlowPage.GetComponentByID<SilverButton>("6e10edb4-23f0-41ac-b5af-aeaa69f3bb77");

                // Typing "Decisions" is expected to fill the two target spinners with 123456 and
                // 123. Typing "admin" afterwards is expected to set both back to 0.
                textboxToTriggerDataFlow.Text = "Decisions";

                string message = "Value of number spinner labelled as 'Update Number Spinner By Data Flow' does not matched.";
                // AssertUntilTextMatch compares the displayed text, so expected values are written
                // as strings. This call passes no timeout, while several later calls pass two
                // seconds.
                updatedNumberSpinnerByDataFlow.AssertUntilTextMatch("123456", message);

                message = "Value of number spinner labelled as 'Updated Number Spinner (Decimal Places - 0) With Decimal Value By Data Flow' does not matched.";
                // The expected text is "123" for this spinner, against "123456" for the other one,
                // after the same "Decisions" input.
                updatedNumberSpinnerWithNoDecimalByDataFlow.AssertUntilTextMatch("123", message, TimeSpan.FromSeconds(2));
                textboxToTriggerDataFlow.Text = "admin";

                message = "Value of number spinner labelled as 'Update Number Spinner By Data Flow' does not matched.";
                updatedNumberSpinnerByDataFlow.AssertUntilTextMatch("0", message, TimeSpan.FromSeconds(2));

                message = "Value of number spinner labelled as 'Updated Number Spinner (Decimal Places - 0) With Decimal Value By Data Flow' does not matched.";
                updatedNumberSpinnerWithNoDecimalByDataFlow.AssertUntilTextMatch("0", message, TimeSpan.FromSeconds(2));

                message = "Value of textbox labelled as 'Number spinner updated by data flow (Run at start up + Input Type -> Form Input Data)' does not matched.";
                // Nothing in this test writes to this spinner, so its 100 must come from the flow
                // that runs at startup.
                updatedNumberSpinnerByDataFlowRunAtStartUp.AssertUntilTextMatch("100", message);

                // The trigger spinner must read 0 before it is changed, and the two targets below
                // must be empty. The later matches can then only come from the change to 11.
                FrameworkUnitTestAssertion.Assert(numberSpinnerToTriggerDataFlow.IsIntValueMatched(0, TimeSpan.FromSeconds(2)), $"Fail: numberSpinnerToTriggerDataFlow not have initial value, expected:'0' Getting:'{numberSpinnerToTriggerDataFlow.ValueAsInt}'");

                FrameworkUnitTestAssertion.Assert(updatedTextboxByDataFlow.Text == "", "Fail: expected updatedTextboxByDataFlow should be empty, but it has value '" + updatedTextboxByDataFlow.Text + "'");
                FrameworkUnitTestAssertion.Assert(updatedTextAreaByDataFlowTriggeredOnValueChange.Text == "", "Fail: expected updatedTextAreaByDataFlowTriggeredOnValueChange should be empty, but it has value '" + updatedTextAreaByDataFlowTriggeredOnValueChange.Text + "'");

                // Setting 11 is expected to fill the value-change textbox and textarea with
                // "Decisions". The exit-triggered textbox is read only after Tabout.
                numberSpinnerToTriggerDataFlow.ValueAsInt = 11;

                message = "Value of textbox labelled as 'Updated Textbox By Data Flow (Run On Value Change)' does not matched.";
                updatedTextboxByDataFlow.AssertUntilTextMatch("Decisions", message);

                message = "Value of textarea labelled as 'Updated Textarea By Data Flow (Trigger - Value Change)' does not matched.";
                updatedTextAreaByDataFlowTriggeredOnValueChange.AssertUntilTextMatch("Decisions", message);

                // Tabout runs the exit-triggered flow, and its textbox is read only after this.
                numberSpinnerToTriggerDataFlow.Tabout();

                message = "Value of textbox labelled as 'Updated textbox By Data Flow (Trigger - Exit)' does not matched.";
                updatedTextboxByDataFlowTriggerByExit.AssertUntilTextMatch("Decisions", message);

                message = "Value of number spinner labelled as 'NumberSpinner Update After 5 Seconds (Auto Run)' does not matched.";
                // Six seconds is the longest timeout in the file. The auto-run spinner is expected
                // to show the trigger spinner's 11, and then 18 after the next change.
                numberSpinnerWithAutoRunDataFlow.AssertUntilTextMatch("11", message, TimeSpan.FromSeconds(6));

                numberSpinnerToTriggerDataFlow.ValueAsInt = 18;

                message = "Value of number spinner labelled as 'NumberSpinner Update After 5 Seconds (Auto Run)' does not matched.";
                numberSpinnerWithAutoRunDataFlow.AssertUntilTextMatch("18", message, TimeSpan.FromSeconds(6));


                // The value is set through ValueAsDouble and followed by Tabout before the label
                // is read. The label must then match the expected string exactly as shown.
                numberSpinnerWhichUpdateLabelOnValueChangeButOnlyOnExit.ValueAsDouble = 123.43;
                numberSpinnerWhichUpdateLabelOnValueChangeButOnlyOnExit.Tabout();
                updatedLabelByNumberSpinner.AssertUntilTextMatch("1231656615.32", "Value does not update on textbox via data flow.");

                // This submit leads to a second form, and its three spinners are looked up fresh
                // by their own IDs.
                doneButton.Click();
                runFlowPage.WaitForFormSubmit();

                var numberSpinnerWhichUpdateOtherNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("18a933d0-c64a-4d65-bafd-108ec6bcbcc1");
                var numberSpinnerWhichIsBeingUpdatedTwice = runFlowPage.GetComponentByID<SilverNumberSpinner>("fac3bcb0-cbc8-474e-9d9a-b55e52650f0a");
                var numberSpinnerWhichGetsUpdatedByNumberSpinnerTwice = runFlowPage.GetComponentByID<SilverNumberSpinner>("94124ab1-964c-4105-a8c3-c830134b27ae");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichUpdateOtherNumberSpinner.IsLoaded, "Fail: On Form 2: First NumberSpinner is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichIsBeingUpdatedTwice.IsLoaded, "Fail: On Form 2: Second NumberSpinner is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichGetsUpdatedByNumberSpinnerTwice.IsLoaded, "Fail: On Form 2: Third NumberSpinner is not loaded on form load");
                // Spinners 1 and 2 must both read 10.0 and equal each other, and spinner 3 must
                // start at 0.0. The messages state that 1 and 2 share an input data name.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichUpdateOtherNumberSpinner.ValueAsDouble == 10.0 && numberSpinnerWhichUpdateOtherNumberSpinner.ValueAsDouble == numberSpinnerWhichIsBeingUpdatedTwice.ValueAsDouble, $"Fail: On Form 2: Value on both NumberSpinner 1 and 2 does not match, when both control has same data name. Expected constant value: 'Hello', value On First NumberSpinner:'{numberSpinnerWhichUpdateOtherNumberSpinner.ValueAsInt}' and Value On Second NumberSpinner:{numberSpinnerWhichIsBeingUpdatedTwice.ValueAsDouble}.");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichGetsUpdatedByNumberSpinnerTwice.ValueAsDouble == 0.0, $"Fail: On Form 2: NumberSpinner 3 is expected to be empty on form load, but it has value '{numberSpinnerWhichGetsUpdatedByNumberSpinnerTwice.ValueAsDouble}'.");
                // One up-arrow click on spinner 1 is expected to take it from 10 to 11. The same
                // 11 must then appear on spinner 2 and, through the flow, on spinner 3.
                numberSpinnerWhichUpdateOtherNumberSpinner.ClickOnUpArrow();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichUpdateOtherNumberSpinner.IsDoubleValueMatched(11.0), $"Fail: On Form 2: NumberSpinner 1 value not when clicked on up arrow. Expected value: '11' but recieved: '{numberSpinnerWhichUpdateOtherNumberSpinner.ValueAsDouble}'.");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichIsBeingUpdatedTwice.IsDoubleValueMatched(11.0), $"Fail: On Form 2: NumberSpinner 2 does not get updated when changing value on the NumberSpinner 1 when both have same input data name. Expected value: '11' but recieved: '{numberSpinnerWhichIsBeingUpdatedTwice.ValueAsDouble}'.");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWhichGetsUpdatedByNumberSpinnerTwice.IsDoubleValueMatched(11.0), $"Fail: On Form 2: NumberSpinner 3 does not get updated value via data flow, which gets trigger via NumberSpinner 1 and 2 value change event where NumberSpinner 1 and 2 have same input data name. Expected value: '11' but recieved: '{numberSpinnerWhichGetsUpdatedByNumberSpinnerTwice.ValueAsDouble}'.");
            });
        }

        /// <summary>
        /// Checks outcome rules that submit the form from a spinner: run on value change, trigger
        /// on value change, and trigger on exit. Each section fills the textbox, sets the spinner
        /// and waits for the submit. It then confirms the next form by two of its controls and,
        /// except in the last section, goes back with the previous button.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "ba8400b7-a901-11e7-9c0e-902b34b80ee3");

                #region Fire Outcome Rule OnValueChanged

                //Provide value on all other controls so that to observe only outcome triggered bahaviour- Value CHanged
                var textboxWithValiadation = runFlowPage.GetComponentByID<SilverTextBox>("2b4eb870-e8c7-493b-a7a3-346a06a4a187");
                FrameworkUnitTestAssertion.Assert(textboxWithValiadation.IsLoaded, "Fail: SilverTextBox as 'textboxWithValiadation' is not loaded on the form");
                textboxWithValiadation.Text = "admin";

                var numberSpinnerRunOnValueChanged = runFlowPage.GetComponentByID<SilverNumberSpinner>("1fd4586a-eb9a-4170-8453-1b3afb65a0dd");
                FrameworkUnitTestAssertion.Assert(numberSpinnerRunOnValueChanged.IsLoaded, "Fail: SilverNumberSpinner as 'NumberSpinnerRunOnValueChanged' is not loaded on the form");

                // Setting 20 is expected to submit the form. No button is clicked, so only the
                // outcome rule firing on value change can move the flow on.
                numberSpinnerRunOnValueChanged.ValueAsInt = 20;
                runFlowPage.WaitForFormSubmit();

                // The arrival form is confirmed by a control ID that differs in each of the three
                // sections, while the back button ID stays the same.
                var labelOnTriggerOnValueChanged = runFlowPage.GetComponentByID<SilverTextBox>("3f108900-f9a3-4558-944e-f9165d92740c");
                var bcakButtonForRunOnValueChanged = runFlowPage.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");

                FrameworkUnitTestAssertion.Assert(labelOnTriggerOnValueChanged.IsLoaded, "Fail: SilverTextBox as 'silverTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(bcakButtonForRunOnValueChanged.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form. 'OutCome Rule Run on Value Changed' does not work");

                // Clicking back and waiting for the submit returns to the first form. The controls
                // used next are looked up again there.
                bcakButtonForRunOnValueChanged.Click();
                runFlowPage.WaitForFormSubmit();

                #endregion

                #region Trigger Outcome On Value Change

                // The textbox is fetched again and given "admin" again after the return, rather
                // than relying on the earlier wrapper or value.
                textboxWithValiadation = runFlowPage.GetComponentByID<SilverTextBox>("2b4eb870-e8c7-493b-a7a3-346a06a4a187");
                FrameworkUnitTestAssertion.Assert(textboxWithValiadation.IsLoaded, "Fail: SilverTextBox as 'textboxWithValiadation' is not loaded on the form");
                textboxWithValiadation.Text = "admin";

                var numberSpinnerTriggerByValueChange = runFlowPage.GetComponentByID<SilverNumberSpinner>("b630c7d4-0391-4d16-a26b-67f40e723118");
                // 30 is set for the trigger-on-value-change variant. As in the first section, no
                // button is clicked before waiting for the submit.
                numberSpinnerTriggerByValueChange.ValueAsInt = 30;
                runFlowPage.WaitForFormSubmit();

                labelOnTriggerOnValueChanged = runFlowPage.GetComponentByID<SilverTextBox>("a76b94bc-435e-4bc0-b2ba-0e11ffe75818");
                bcakButtonForRunOnValueChanged = runFlowPage.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");

                FrameworkUnitTestAssertion.Assert(labelOnTriggerOnValueChanged.IsLoaded, "Fail: SilverTextBox as 'silverTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(bcakButtonForRunOnValueChanged.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form. OutCome Rule Trigger on Value Changed does not work");

                bcakButtonForRunOnValueChanged.Click();
                runFlowPage.WaitForFormSubmit();

                #endregion

                #region Trigger Outcome On Trigger OnExit

                textboxWithValiadation = runFlowPage.GetComponentByID<SilverTextBox>("2b4eb870-e8c7-493b-a7a3-346a06a4a187");
                FrameworkUnitTestAssertion.Assert(textboxWithValiadation.IsLoaded, "Fail: SilverTextBox as 'textboxWithValiadation' is not loaded on the form");
                textboxWithValiadation.Text = "admin";

                var numberSpinnerTriggerOnExit = runFlowPage.GetComponentByID<SilverNumberSpinner>("1d707a23-3979-4866-8360-7d04f825ab16");
                FrameworkUnitTestAssertion.Assert(numberSpinnerTriggerOnExit.IsLoaded, "Fail: SilverNumberSpinner as 'NumberSpinnerTriggerOnExit' is not loaded on the form");
                // This spinner's value is followed by Tabout before the wait for the submit, so
                // the outcome is reached through the exit.
                numberSpinnerTriggerOnExit.ValueAsDouble = 46.00;
                numberSpinnerTriggerOnExit.Tabout();
                runFlowPage.WaitForFormSubmit();

                // The last section checks the arrival form but does not click back, so the test
                // ends on that form.
                labelOnTriggerOnValueChanged = runFlowPage.GetComponentByID<SilverTextBox>("8fc3655c-1fec-4433-af0f-86656bdf8858");
                bcakButtonForRunOnValueChanged = runFlowPage.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");

                FrameworkUnitTestAssertion.Assert(labelOnTriggerOnValueChanged.IsLoaded, "Fail: SilverTextBox as 'silverTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(bcakButtonForRunOnValueChanged.IsLoaded, "Fail: SilverPreviousButton is not loaded on the form. 'OutCome Rule trigger on Exit' does not work");

                #endregion
            });
        }

        /// <summary>
        /// Checks key triggers on a spinner. Per the assertions, 'C' moves focus to the textbox,
        /// 'R' raises a rule on another spinner, 'T' raises validations on the textbox and the done
        /// button, and 'D' runs a data flow that fills a third spinner.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The flow ID and the textbox ID are the same as in OutcomeRuleTest, so both tests
                // depend on this form.
                var runFlowPage = new RunFlowPage(driver, "ba8400b7-a901-11e7-9c0e-902b34b80ee3");

                var keyTriggerNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("ba4d36ca-0886-4610-9f09-e567312838c1");
                FrameworkUnitTestAssertion.Assert(keyTriggerNumberSpinner.IsLoaded, "Fail: SilverNumberSpinner as 'keyTriggerNumberSpinner' is not loaded on the form");
                var numberSpinnerWithValidationRule = runFlowPage.GetComponentByID<SilverNumberSpinner>("94add92c-1717-4bd4-b816-9104f006e560");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationRule.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithValidationRule' is not loaded on the form");
                var updatedNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("bc2d9a7a-608e-4a12-80e6-17d2b96ec469");
                FrameworkUnitTestAssertion.Assert(updatedNumberSpinner.IsLoaded, "Fail: SilverNumberSpinner as 'updatedNumberSpinner' is not loaded on the form");
                var txtboxToTriggerRule = runFlowPage.GetComponentByID<SilverTextBox>("2b4eb870-e8c7-493b-a7a3-346a06a4a187");
                FrameworkUnitTestAssertion.Assert(txtboxToTriggerRule.IsLoaded, "Fail: TextBox as 'txtboxToTriggerRule' is not loaded on the form");

                var triggerEventButton = runFlowPage.GetComponentByID<SilverEventButton>("b873748e-fd73-4475-bb76-4f77c3464274");
                FrameworkUnitTestAssertion.Assert(triggerEventButton.IsLoaded, "Fail: SilverEventButton as 'runDataFlowEventButton' is not loaded on the form");
                var doneButton = runFlowPage.GetComponentByID<SilverButton>("4b5285a6-f5c3-4ecb-9e22-8de16b112b58");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: SilverButton as 'Done' is not loaded on the form");

                // Focus is set before appending so the key press reaches this spinner. 'C' is then
                // expected to leave the textbox active.
                keyTriggerNumberSpinner.SetFocus();
                keyTriggerNumberSpinner.AppendText("C");
                FrameworkUnitTestAssertion.Assert(txtboxToTriggerRule.IsActive(), "Fail: Textbox control labelled as 'Textbox to trigger validation rule' does not get focused after key triggered 'C' from numberspinner.");

                // Focus is set again because 'C' left it on the textbox. 'R' is then expected to
                // raise the 'admin' rule on the other spinner, and 'T' and 'D' follow without
                // refocusing.
                keyTriggerNumberSpinner.SetFocus();
                keyTriggerNumberSpinner.AppendText("R");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithValidationRule.HasValidationWithMessage("Textbox value should be 'admin'"), "Fail: Validation on numberspinner control labelled as 'Number Spinner With Validation Rule (Expected: Above Textbox Value Should Be 'admin')' does not appear.");

                keyTriggerNumberSpinner.AppendText("T");
                // 'T' is expected to raise a required-field message on the textbox and the 'admin'
                // message on the done button, both from the same key.
                FrameworkUnitTestAssertion.Assert(txtboxToTriggerRule.HasValidationWithMessage("'txtboxToTriggerRule' must be specified"), "Fail: Validation on textbox control labelled as 'Textbox to trigger validation rule' does not appear.");
                FrameworkUnitTestAssertion.Assert(doneButton.HasValidationWithMessage("Textbox value should be 'admin'"), "Fail: Validation on button control does not appear.");

                // 'D' is expected to run the data flow that fills updatedNumberSpinner with 100.
                keyTriggerNumberSpinner.AppendText("D");
                string message = "Value of number spinner labelled as 'Updated Number Spinner By Data Flow Trigger On Event Button' does not matched.";
                updatedNumberSpinner.AssertUntilTextMatch("100", message);

            });
        }

        /// <summary>
        /// Types non-numeric text into both spinners of the basic form and tabs out. The test
        /// expects them to hold 5 and 5.00 afterwards, not the 10 and 10.00 that BasicTest sees on
        /// load.
        /// </summary>
        [Test]
        public void SpecialCharacterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "8c9ea4bc-a8e3-11e7-9c0e-902b34b80ee3");



                var numberSpinnerWithNoDecimal = runFlowPage.GetComponentByID<SilverNumberSpinner>("6c663903-71e6-458d-bd83-c5096bd61744");
                var numberSpinnerWithDecimal = runFlowPage.GetComponentByID<SilverNumberSpinner>("12625334-0759-44b1-a762-ea83aa2346bd");
                var doneButton = runFlowPage.GetComponentByID<SilverButton>("24f641af-08fb-4ffa-9a6d-b68d0624a860");

                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithNoDecimal' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithDecimal' is not loaded on the form");

                // Text is assigned as raw characters instead of through ValueAsInt, so the spinner
                // receives input that the numeric setters cannot express.
                numberSpinnerWithNoDecimal.Text = "Deci$ions";
                // Each entry is followed by Tabout before the next spinner is edited and before
                // either value is read.
                numberSpinnerWithNoDecimal.Tabout();
                numberSpinnerWithDecimal.Text = "@dmin";
                numberSpinnerWithDecimal.Tabout();


                // No wait is used, so both values must be settled by the time the second Tabout
                // returns.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.ValueAsInt == 5, "numberSpinnerWithNoDecimal Expected 5 recieved " + numberSpinnerWithNoDecimal.Text);
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.ValueAsDecimal == 5.00M, "numberSpinnerWithDecimal Expected 5.00 recieved " + numberSpinnerWithDecimal.Text);
            });
        }

        /// <summary>
        /// Steps the basic form's spinners with arrow keys and with arrow-button clicks. Per the
        /// expected values, the no-decimal spinner moves by 1 (10 to 11 and back) and the
        /// two-decimal one by 2 (10.00 to 12.00 and back). The read-only spinner still moves from
        /// 90 to 91 and back with its arrow buttons.
        /// </summary>
        [Test]
        public void ChangeNumberSpinnerValueByUpDownKey()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "8c9ea4bc-a8e3-11e7-9c0e-902b34b80ee3");

                var numberSpinnerWithNoDecimal = runFlowPage.GetComponentByID<SilverNumberSpinner>("6c663903-71e6-458d-bd83-c5096bd61744");
                var numberSpinnerWithDecimal = runFlowPage.GetComponentByID<SilverNumberSpinner>("12625334-0759-44b1-a762-ea83aa2346bd");
                var nonEditableNumberSpinner = runFlowPage.GetComponentByID<SilverNumberSpinner>("01c7bd5c-e813-4c01-914c-e87ad905ffd4");
                var doneButton = runFlowPage.GetComponentByID<SilverButton>("24f641af-08fb-4ffa-9a6d-b68d0624a860");

                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithNoDecimal' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithDecimal' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(nonEditableNumberSpinner.IsLoaded, "Fail: SilverNumberSpinner as 'nonEditableNumberSpinner' is not loaded on the form");


                // SetFocus comes before the key presses. The arrow-button clicks further down are
                // done without it.
                numberSpinnerWithNoDecimal.SetFocus();
                numberSpinnerWithNoDecimal.KeyUp();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.ValueAsInt == 11, "numberSpinnerWithNoDecimal Expected 11 recieved " + numberSpinnerWithNoDecimal.Text);
                numberSpinnerWithNoDecimal.KeyDown();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.ValueAsInt == 10, "numberSpinnerWithNoDecimal Expected 10 recieved " + numberSpinnerWithNoDecimal.Text);

                numberSpinnerWithDecimal.SetFocus();
                numberSpinnerWithDecimal.KeyUp();
                // 10.00 up to 12.00 is a step of 2, not 1, so the two-decimal spinner is expected
                // to step differently from the no-decimal one.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.ValueAsDecimal == 12.00M, "numberSpinnerWithDecimal Expected 12.00 recieved " + numberSpinnerWithDecimal.Text);
                numberSpinnerWithDecimal.KeyDown();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.ValueAsDecimal == 10.00M, "numberSpinnerWithDecimal Expected 10.00 recieved " + numberSpinnerWithDecimal.Text);

                // The arrow buttons are expected to give the same results as the keys: +1 and -1
                // for the no-decimal spinner, and +2 and -2 for the two-decimal one.
                numberSpinnerWithNoDecimal.ClickOnUpArrow();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.ValueAsInt == 11, "numberSpinnerWithNoDecimal Expected 11 recieved " + numberSpinnerWithNoDecimal.Text);
                numberSpinnerWithNoDecimal.ClickOnDownArrow();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithNoDecimal.ValueAsInt == 10, "numberSpinnerWithNoDecimal Expected 10 recieved " + numberSpinnerWithNoDecimal.Text);

                numberSpinnerWithDecimal.ClickOnUpArrow();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.ValueAsDecimal == 12.00M, "numberSpinnerWithDecimal Expected 12.00 recieved " + numberSpinnerWithDecimal.Text);
                numberSpinnerWithDecimal.ClickOnDownArrow();
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithDecimal.ValueAsDecimal == 10.00M, "numberSpinnerWithDecimal Expected 10.00 recieved " + numberSpinnerWithDecimal.Text);

                // BasicTest expects this spinner to be read-only, yet here its arrow buttons are
                // expected to change it, going 90 to 91 and back to 90.
                nonEditableNumberSpinner.ClickOnUpArrow();
                FrameworkUnitTestAssertion.Assert(nonEditableNumberSpinner.ValueAsInt == 91, "nonEditableNumberSpinner Expected 91 recieved " + nonEditableNumberSpinner.Text);
                nonEditableNumberSpinner.ClickOnDownArrow();
                FrameworkUnitTestAssertion.Assert(nonEditableNumberSpinner.ValueAsInt == 90, "nonEditableNumberSpinner Expected 90 recieved " + nonEditableNumberSpinner.Text);
            });
        }

        /// <summary>
        /// Checks font and color styling on spinners styled at control level, at form level and by
        /// a CSS document, including the colors of the up and down arrows.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "53f4b90c-a9c0-11e7-9c0e-902b34b80ee3");

                var numberSpinnerWithStyleAppliedOnControlLevel = runFlowPage.GetComponentByID<SilverNumberSpinner>("2206e3d1-eccd-44c1-9dcd-2d000ce76b40");
                var numberSpinnerWithStyleAppliedOnFormLevel = runFlowPage.GetComponentByID<SilverNumberSpinner>("1b6b34ce-06ae-4d06-8fe1-e9dd8c60c6c5");
                var numberSpinnerWithStyleAppliedByCssDocument = runFlowPage.GetComponentByID<SilverNumberSpinner>("f76384a2-295e-4091-bf5d-d30b4755d3da");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithStyleAppliedOnControlLevel.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithStyleAppliedOnControlLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithStyleAppliedOnFormLevel.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithStyleAppliedOnFormLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithStyleAppliedByCssDocument.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithStyleAppliedByCssDocument' is not loaded on the form");

                var doneButton = runFlowPage.GetComponentByID<SilverButton>("85a7375d-ca91-4c01-9976-5ddeb82d228a");

                #region Test Number Spinner On Whom Style Applied On Control Level

                // Font family goes through HasFontFamily rather than AssertTextInputStyle, and it
                // is matched as "times new roman" in lower case.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithStyleAppliedOnControlLevel.HasFontFamily("times new roman"), "Fail : 'TimesNewRoman'Font family does not matched on number spinner labellled as 'Number Spinner With Style Applied On Control Level'.");
                // Style values are given in the forms compared here: font-weight as "700", size in
                // px and colors as rgba(r, g, b, a) strings.
                numberSpinnerWithStyleAppliedOnControlLevel.AssertTextInputStyle("font-size", "14px", "Font size does not matched.");
                numberSpinnerWithStyleAppliedOnControlLevel.AssertTextInputStyle("font-style", "italic", "Font style does not matched.");
                numberSpinnerWithStyleAppliedOnControlLevel.AssertTextInputStyle("font-weight", "700", "Font weight does not matched.");
                numberSpinnerWithStyleAppliedOnControlLevel.AssertTextInputStyle("text-decoration", "underline", "Text decoration does not matched.");
                // Only the color differs between the control-level and the form-level spinners;
                // the other five style checks expect the same values in both sections.
                numberSpinnerWithStyleAppliedOnControlLevel.AssertTextInputStyle("color", "rgba(255, 0, 0, 1)", "Color value does not matched.");

                #endregion

                #region  Test Number Spinner On Whom Style Applied On Form Level

                FrameworkUnitTestAssertion.Assert(numberSpinnerWithStyleAppliedOnFormLevel.HasFontFamily("times new roman"), "Fail : 'TimesNewRoman'Font family does not matched on number spinner labellled as 'Number Spinner With Style Applied On Form Level'.");
                numberSpinnerWithStyleAppliedOnFormLevel.AssertTextInputStyle("font-size", "14px", "Font size does not matched.");
                numberSpinnerWithStyleAppliedOnFormLevel.AssertTextInputStyle("font-style", "italic", "Font style does not matched.");
                numberSpinnerWithStyleAppliedOnFormLevel.AssertTextInputStyle("font-weight", "700", "Font weight does not matched.");
                numberSpinnerWithStyleAppliedOnFormLevel.AssertTextInputStyle("text-decoration", "underline", "Text decoration does not matched.");
                numberSpinnerWithStyleAppliedOnFormLevel.AssertTextInputStyle("color", "rgba(0, 176, 80, 1)", "Color value does not matched.");
                #endregion

                #region Test Color Of TextBox And  up And down arrow For Data Applied By Css Document

                numberSpinnerWithStyleAppliedByCssDocument.AssertTextInputStyle("color", "rgba(0, 0, 255, 1)", "Color value does not matched.");
                // The arrows are checked through border colors, border-bottom for the up arrow and
                // border-top for the down arrow. A CSS change that draws the arrows another way
                // would fail these checks.
                numberSpinnerWithStyleAppliedByCssDocument.AssertUpArrowStyle("border-bottom-color", "rgba(0, 128, 0, 1)", "Border bottom color does not matched.");
                numberSpinnerWithStyleAppliedByCssDocument.AssertDownArrowStyle("border-top-color", "rgba(255, 255, 0, 1)", "Border top color does not matched.");

                #endregion
            });
        }

        /// <summary>
        /// Checks the initial value and the min/max limits on the display form's three spinners.
        /// Per the assertions, the limits are 500 and 1000: 200 becomes 500, 300.22 becomes 500.00,
        /// 1100 becomes 1000 and 1100.22 becomes 1000.00, each after Tabout.
        /// </summary>
        [Test]
        public void OtherFeaturesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Uses the same flow and the same three component IDs as DisplayAttributeTest,
                // under names for the initial value, minimum and maximum checks; the load messages
                // keep the names from the style test.
                var runFlowPage = new RunFlowPage(driver, "53f4b90c-a9c0-11e7-9c0e-902b34b80ee3");

                var numberSpinnerWithInitialValue = runFlowPage.GetComponentByID<SilverNumberSpinner>("2206e3d1-eccd-44c1-9dcd-2d000ce76b40");
                var numberSpinnerWithMinimumValue = runFlowPage.GetComponentByID<SilverNumberSpinner>("1b6b34ce-06ae-4d06-8fe1-e9dd8c60c6c5");
                var numberSpinnerWithMaximumValue = runFlowPage.GetComponentByID<SilverNumberSpinner>("f76384a2-295e-4091-bf5d-d30b4755d3da");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithInitialValue.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithStyleAppliedOnControlLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithMinimumValue.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithStyleAppliedOnFormLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithMaximumValue.IsLoaded, "Fail: SilverNumberSpinner as 'numberSpinnerWithStyleAppliedByCssDocument' is not loaded on the form");

                #region Test Inital Value Of Number Spinner As 500
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithInitialValue.ValueAsInt == 500, $"Number Spinner is not obeying the 'Initial Value' property.Expected:'500' Getting:'{numberSpinnerWithInitialValue.ValueAsInt}'");
                #endregion

                #region Test Number Spinner Value Can't Be Set Lower Than Minimum Value

                // The minimum spinner is also expected to read 500 before any input.
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithMinimumValue.ValueAsInt == 500, $"Number Spinner is not obeying the 'Minimum' value property.Expected:'500' Getting:'{numberSpinnerWithMinimumValue.ValueAsInt}'");
                // Each out-of-range value is followed by Tabout, and the values are read only
                // after both spinners have been edited.
                numberSpinnerWithMinimumValue.ValueAsInt = 200;
                numberSpinnerWithMinimumValue.Tabout();

                // 300.22 is entered with a fraction and is expected to come back as exactly
                // 500.00.
                numberSpinnerWithMaximumValue.ValueAsDecimal = 300.22M;
                numberSpinnerWithMaximumValue.Tabout();

                FrameworkUnitTestAssertion.Assert(numberSpinnerWithMinimumValue.ValueAsInt == 500, "numberSpinnerWithNoDecimal Expected 500 received " + numberSpinnerWithMinimumValue.Text);
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithMaximumValue.ValueAsDecimal == 500.00M, "numberSpinnerWithDecimal Expected 500.00 received " + numberSpinnerWithMaximumValue.Text);
                #endregion

                #region Test Number Spinner Value Can't Be Set Highter Than Maximum
                // The same two spinners are then pushed above the range. Both are expected to
                // settle at 1000, whatever their earlier limited value was.
                numberSpinnerWithMinimumValue.ValueAsInt = 1100;
                numberSpinnerWithMinimumValue.Tabout();

                numberSpinnerWithMaximumValue.ValueAsDecimal = 1100.22M;
                numberSpinnerWithMaximumValue.Tabout();

                FrameworkUnitTestAssertion.Assert(numberSpinnerWithMinimumValue.ValueAsInt == 1000, "numberSpinnerWithNoDecimal Expected 1000 received " + numberSpinnerWithMinimumValue.Text);
                FrameworkUnitTestAssertion.Assert(numberSpinnerWithMaximumValue.ValueAsDecimal == 1000.00M, "numberSpinnerWithDecimal Expected 1000.00 received " + numberSpinnerWithMaximumValue.Text);

                #endregion
            });
        }

        /// <summary>
        /// Checks custom validation styling. A failed rule must show its message on break-level and
        /// warning-level spinners and on the button, and each spinner's outline, display and colors
        /// must match its settings. After valid input, the break-level spinners must clear, show a
        /// valid message and switch to new colors.
        /// </summary>
        [Test]
        public void CustomValidationSettings()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "6c29f184-1573-11e8-9c1c-902b34b80ee3");

                var breakLevelNumberSpinnerAtControlLevel = runFlowPage.GetComponentByID<SilverNumberSpinner>("1b87e573-ce89-4963-8ee6-bfc1b3469a91");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberSpinnerAtControlLevel.IsLoaded, "Fail: SilverNumberSpinner as 'breakLevelNumberSpinnerAtControlLevel' is not loaded on the form");
                var warningLevelNumberSpinnerAtControlLevel = runFlowPage.GetComponentByID<SilverNumberSpinner>("13d4fb42-5a1e-4c4d-8fe1-c525972be7be");
                FrameworkUnitTestAssertion.Assert(warningLevelNumberSpinnerAtControlLevel.IsLoaded, "Fail: SilverNumberSpinner as 'warningLevelNumberSpinnerAtControlLevel' is not loaded on the form");
                var validationSurroundingOffNumberSpinnerAtControlLevel = runFlowPage.GetComponentByID<SilverNumberSpinner>("0b6f9ba4-562e-4dd1-a647-7eabd5a2454c");
                FrameworkUnitTestAssertion.Assert(validationSurroundingOffNumberSpinnerAtControlLevel.IsLoaded, "Fail: SilverNumberSpinner as 'validationSurroundingOffNumberSpinnerAtControlLevel' is not loaded on the form");
                var breakLevelNumberSpinnerAtFormLevel = runFlowPage.GetComponentByID<SilverNumberSpinner>("2bf40444-d5ab-43e0-860f-d534b86164ba");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberSpinnerAtFormLevel.IsLoaded, "Fail: SilverNumberSpinner as 'breakLevelNumberSpinnerAtFormLevel' is not loaded on the form");
                var warningLevelNumberSpinnerAtFormLevel = runFlowPage.GetComponentByID<SilverNumberSpinner>("6bcc23df-c8f1-41d6-8376-37d00b019772");
                FrameworkUnitTestAssertion.Assert(warningLevelNumberSpinnerAtFormLevel.IsLoaded, "Fail: SilverNumberSpinner as 'warningLevelNumberSpinnerAtFormLevel' is not loaded on the form");
                var doneButton = runFlowPage.GetComponentByID<SilverButton>("e93686d9-6202-4e33-b22b-e0be846f9065");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: SilverButton as 'doneButton' is not loaded on the form");

                #region Assert Visibility Of Validation

                // The validations are checked only after the done button is clicked; no value is
                // entered before the click.
                doneButton.Click();
                FrameworkUnitTestAssertion.Assert(breakLevelNumberSpinnerAtControlLevel.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number spinner labelled as 'Break Level Validation On Number Spinner (Outline - Surround & Display - IconText)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(validationSurroundingOffNumberSpinnerAtControlLevel.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number spinner labelled as 'Breal Level Validation On Number Spinner (Outline - Off & Display - Text)' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberSpinnerAtFormLevel.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number spinner labelled as 'Break Level Validation On Number Spinner' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(warningLevelNumberSpinnerAtFormLevel.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on number spinner labelled as 'Warning Level Validation On Number Spinner' does not appear even validation rule failed.");
                FrameworkUnitTestAssertion.Assert(doneButton.HasValidationWithMessage("Value should be greater than 10"), "Fail : Validation on button control does not appear even validation rule failed.");

                #endregion

                #region Assert Custom Designing On Validation

                // AssertCustomValidation takes the outline, the display mode and two rgba colors.
                // The two form-level cases share the surround and icon-and-text settings, while
                // the control-level cases vary them.
                breakLevelNumberSpinnerAtControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                validationSurroundingOffNumberSpinnerAtControlLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(0, 0, 0, 1)", "rgba(93, 212, 255, 1)");
                breakLevelNumberSpinnerAtFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                // This spinner's message was not asserted above, but its styling is checked here,
                // expecting an underline and the icon only.
                warningLevelNumberSpinnerAtControlLevel.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");
                warningLevelNumberSpinnerAtFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");

                #endregion

                // Only the two break-level spinners are given 15; the warning-level ones are left
                // as they are.
                breakLevelNumberSpinnerAtControlLevel.ValueAsInt = 15;
                breakLevelNumberSpinnerAtFormLevel.ValueAsInt = 15;
                FrameworkUnitTestAssertion.Assert(breakLevelNumberSpinnerAtControlLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number spinner if rule run with correct input value.");
                // Besides the error clearing, a "Number spinner value is valid." message is
                // expected on the control.
                FrameworkUnitTestAssertion.Assert(breakLevelNumberSpinnerAtControlLevel.HasValidMessage("Number spinner value is valid."), "Fail : Valid validation message on number spinner labelled as 'Break Level Number Spinner At Control Level' does not found after sending valid value to it.");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberSpinnerAtFormLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from number spinner if rule run with correct input value.");
                FrameworkUnitTestAssertion.Assert(breakLevelNumberSpinnerAtFormLevel.HasValidMessage("Number spinner value is valid."), "Fail : Valid validation message on number spinner labelled as 'Break Level Number Spinner At Form Level' does not found after sending valid value to it.");

                #region Reset To Default Color And Assert

                // After valid input the colors change. The control-level and the form-level
                // spinners expect different color pairs, while both keep surround and
                // icon-and-text.
                breakLevelNumberSpinnerAtControlLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 132, 180, 1)", "rgba(190, 227, 150, 1)");
                breakLevelNumberSpinnerAtFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(128, 0, 0, 1)", "rgba(255, 242, 204, 1)");

                #endregion
            });
        }
    }
}
