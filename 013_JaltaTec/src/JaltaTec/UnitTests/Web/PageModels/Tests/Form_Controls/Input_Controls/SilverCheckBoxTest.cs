/*
 * Runs browser tests for the checkbox control through Selenium, with each test wrapped in
 * WebTestRunner.RunTest, which supplies a RemoteWebDriver. Each test opens a flow by its ID
 * through RunFlow, except the translation test, which builds its RunFlowPage directly. It then
 * looks up controls on the rendered form by ID as page-model types, sets values, clicks buttons or
 * sends keys, and checks results through FrameworkUnitTestAssertion. Checkboxes that must report
 * validation messages first get a provider from the ValidationProvider factory and a Name. Within
 * each test the order of steps matters, because clicks and value changes can run data flows, rules
 * or navigation that later lookups depend on.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Validation;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// The two category strings group this fixture under form input controls. NUnit's TestFixture
    /// attribute marks the class so each method with the Test attribute runs as a separate test,
    /// and the base class supplies shared test setup.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverCheckBoxTest : BaseUnitTest
    {
        /// <summary>
        /// Opens a flow by its ID and returns the page that results, so every test except
        /// TranslationTest starts the same way. Because the method is protected virtual, a derived
        /// fixture can override it to open flows differently while reusing every test in this class
        /// unchanged.
        /// </summary>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            // The driver passed in by WebTestRunner.RunTest is handed straight to the page, so the
            // page and the controls found on it drive the same browser session that the test body
            // receives.
            return new RunFlowPage(driver, id);
        }

        /// <summary>
        /// A factory rather than a single instance. Each time the tests call it with the parameters
        /// built by InitializeValidationParam on a checkbox, it creates a new ValidationProvider
        /// for that checkbox. Being virtual, it lets a derived fixture supply a different
        /// IValidationProvider without changing any test.
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            // The getter returns a new lambda on every read. The tests read and invoke it in one
            // expression, so each checkbox ends up with its own provider built from its own
            // parameters.
            get { return (validationParam) => new ValidationProvider(validationParam); }
        }

        [Test]
        public void BasicTest()
        {
            // Loads a form with three checkboxes and a submit button. It checks that the
            // checkboxes load, that none of them shows validations after submit, that one label is
            // rendered exactly, and that a help message is present.
            WebTestRunner.RunTest(driver =>
            {
                // The flow ID selects which form opens, and the component IDs below must belong to
                // that same form, or the lookups will not find their controls.
                var formPage = this.RunFlow(driver, "351ecc0b-3c92-11e8-9be3-902b34b816c8");
                var firstCheckBox = formPage.GetComponentByID<SilverCheckBox>("5416e811-adb2-45ea-a08e-3731ae21de56");
                var secondCheckBox = formPage.GetComponentByID<SilverCheckBox>("42a64c9b-040b-410f-8e3f-5e0e2e5e91f9");
                var checkBoxWithSpecialCharacter = formPage.GetComponentByID<SilverCheckBox>("a2091194-978a-4e7f-ad34-ab19dec965ca");
                // The IsLoaded checks come before any interaction, so a missing control fails here
                // with a clear message instead of failing later on a value or text read.
                FrameworkUnitTestAssertion.Assert(firstCheckBox.IsLoaded, "Fail: First CheckBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(secondCheckBox.IsLoaded, "Fail: Second CheckBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(checkBoxWithSpecialCharacter.IsLoaded, "Fail: CheckBoxWithSpecialCharacter is not loaded on the form.");

                // The submit click is what would trigger a required check. Both checkboxes are
                // then asserted to show no validations, whichever scenario each has.
                var submitButton = formPage.GetComponentByID<SilverButton>("27b4ff10-1c12-479b-aab9-ee951fb47674");
                submitButton.Click();
                FrameworkUnitTestAssertion.Assert(!firstCheckBox.HasValidations(), "Required Validation is showing on firstCheckBox whose outcome scenario is set to required");
                FrameworkUnitTestAssertion.Assert(!secondCheckBox.HasValidations(), "Required Validation is showing on SecondCheckBox whose outcome scenario is set to optional");
                // The comparison is exact string equality on the C# literal after escapes are
                // applied: each backslash-quote becomes a quote and each double backslash becomes
                // one backslash. The rendered label must therefore match character for character.
                FrameworkUnitTestAssertion.Assert(checkBoxWithSpecialCharacter.Text ==
                                                  "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.CheckBox",
                    "Given text with special character is not displayed on checkbox control.");

                // The failure message joins the expected and actual help text, so a mismatch shows
                // both values directly in the test output.
                FrameworkUnitTestAssertion.Assert(firstCheckBox.HelpMessage == WebTestConstants.HelpMessage,
                    "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage +
                    "' and actual is '" + firstCheckBox.HelpMessage + "'");
            });
        }

        [Test]
        public void CheckBoxDataProduceAndDataConsumeTest()
        {
            // Covers how checkbox values flow in and out of a form. It checks defaults and manual
            // toggles, including a full three-state cycle. It then checks values mapped from data
            // between two-state and three-state types, values received through data flows and
            // event buttons, a null sent through a flow, and two checkboxes that share an input
            // data name on a later form.
            WebTestRunner.RunTest(driver =>
            {
                var checkBoxForm = this.RunFlow(
                    driver,
                    "a28fa8e5-9ea4-11e7-9c1c-902b34b3b5cb");
                // Waits for the loading spinner before the first lookup, so the default values
                // read next come from the loaded form rather than from a half-rendered one.
                checkBoxForm.WaitForPortalSpinner();
                var checkBoxValueAssociateWithRavi = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "255807df-7d85-42d3-b070-fd692b2f2fc1");
                // initially
                FrameworkUnitTestAssertion.Assert(
                    checkBoxValueAssociateWithRavi.Value == false,
                    string.Format(
                        "Default value on check box with label 'Initially Unchecked Then checked by click' is expected to be 'false' but getting '{0}'",
                        checkBoxValueAssociateWithRavi.Value));
                // Sets the value through the page model and reads it back at once. This shows the
                // setter changes the control from its default false to true.
                checkBoxValueAssociateWithRavi.Value = true;
                // after value set
                FrameworkUnitTestAssertion.Assert(
                    checkBoxValueAssociateWithRavi.Value == true,
                    string.Format(
                        "Value on Check box with label 'Initially Unchecked Then checked by click' is expected to be 'true' after clicking on it but getting '{0}'",
                        checkBoxValueAssociateWithRavi.Value));

                // This checkbox starts checked, so it is the mirror of the previous one: default
                // true is asserted first, then it is set to false and read back.
                var vaueOfShardul = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "015a69bd-f806-419c-8ab5-75a34399b58d");
                FrameworkUnitTestAssertion.Assert(
                    vaueOfShardul.Value == true,
                    string.Format(
                        "Default value on check box with label 'Initially Checked Then Unchecked by click' is expected to be 'true' but getting '{0}'",
                        vaueOfShardul.Value));
                vaueOfShardul.Value = false;
                FrameworkUnitTestAssertion.Assert(
                    vaueOfShardul.Value == false,
                    string.Format(
                        "Value on Check box with label 'Initially Checked Then Unchecked by click' is expected to be 'false' after clicking on it but getting '{0}'",
                        vaueOfShardul.Value));

                var checkBoxValueAssociateWithVaishali = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "996e3d14-0ce6-422e-9978-aba43799755b");
                // IsThreeState is set on the page model before any read or write of Value. Null is
                // assigned later in this block, so the control is handled as three-state
                // throughout.
                checkBoxValueAssociateWithVaishali.IsThreeState = true;
                FrameworkUnitTestAssertion.Assert(
                    checkBoxValueAssociateWithVaishali.Value == false,
                    string.Format(
                        "Default value on check box with label 'Three State Check Box Manual Selection Testing' is expected to be 'false' but getting '{0}'",
                        checkBoxValueAssociateWithVaishali.Value));
                // Walks the three-state control through a full cycle, asserting after each step:
                // false by default, then true, then null, then false again. Each assertion message
                // names the previous value so a failure shows which step of the cycle broke.
                checkBoxValueAssociateWithVaishali.Value = true;
                FrameworkUnitTestAssertion.Assert(
                    checkBoxValueAssociateWithVaishali.Value == true,
                    string.Format(
                        "Check box with label 'Three State Check Box Manual Selection Testing' previous value was 'false' and expected value is 'true' after clicking on it but getting '{0}'",
                        checkBoxValueAssociateWithVaishali.Value));
                checkBoxValueAssociateWithVaishali.Value = null;
                FrameworkUnitTestAssertion.Assert(
                    checkBoxValueAssociateWithVaishali.Value == null,
                    string.Format(
                        "Check box with label 'Three State Check Box Manual Selection Testing' previous value was 'true' and expected value is 'null' after clicking on it but getting '{0}'",
                        checkBoxValueAssociateWithVaishali.Value));
                checkBoxValueAssociateWithVaishali.Value = false;
                FrameworkUnitTestAssertion.Assert(
                    checkBoxValueAssociateWithVaishali.Value == false,
                    string.Format(
                        "Check box with label 'Three State Check Box Manual Selection Testing' previous value was 'null' and expected value is 'false' after clicking on it but getting '{0}'",
                        checkBoxValueAssociateWithVaishali.Value));

                // Clicking this button and waiting for the spinner fills the mapping checkboxes
                // below. Their values are only read after the wait, so they reflect the mapped
                // data rather than the form's defaults.
                var dataMapWithArray = checkBoxForm.GetComponentByID<SilverButton>(
                    "b089f5d5-5978-4250-8f2e-a9c1012f9398");
                dataMapWithArray.Click();
                checkBoxForm.WaitUntilSpinnerGone();

                // non nullable boolean
                var vlaueOfShalin = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "50b19444-d2c7-46d0-829a-8c801f8f54e7");
                // This block and the next one are two-state targets, so IsThreeState is left unset
                // and only false or true are expected.
                FrameworkUnitTestAssertion.Assert(
                    vlaueOfShalin.Value == false,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Two state check box map with false value' expected is 'false' but getting '{0}'",
                        vlaueOfShalin.Value));

                // non nullable boolean
                var valueOfShalin2 = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "8fd46a3a-da53-4d10-84c7-e1dff10e342b");
                FrameworkUnitTestAssertion.Assert(
                    valueOfShalin2.Value == true,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Two state check box map with true value' expected is 'true' but getting '{0}'",
                        valueOfShalin2.Value));

                // nullable boolean
                var valueOfShalin3 = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "1c902238-b8af-46b9-9056-fee55f7e2c70");
                // Three-state targets get IsThreeState before their Value is read. Here the mapped
                // null is expected to stay null, while the next two blocks expect true and false
                // to pass through unchanged.
                valueOfShalin3.IsThreeState = true;
                FrameworkUnitTestAssertion.Assert(
                    valueOfShalin3.Value == null,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Three state check box map with three state check box with null value' expected is 'null' but getting '{0}'",
                        valueOfShalin3.Value));

                // nullable boolean
                var valueOfShalin4 = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "dbc0f4fa-8bcd-4e8f-b93f-10822071d74f");
                valueOfShalin4.IsThreeState = true;
                FrameworkUnitTestAssertion.Assert(
                    valueOfShalin4.Value == true,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Three state check box map with three state check box with true value' expected is 'true' but getting '{0}'",
                        valueOfShalin4.Value));

                // nullable boolean
                var valueOfShalin5 = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "a381911c-98cf-47fd-8f5d-19d8abc35d91");
                valueOfShalin5.IsThreeState = true;
                FrameworkUnitTestAssertion.Assert(
                    valueOfShalin5.Value == false,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Three state check box map with three state check box with false value' expected is 'false' but getting '{0}'",
                        valueOfShalin5.Value));

                var valueOfShalin6 = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "0fafbd98-eba5-45c4-a104-747fd0229def");
                // The target is three-state but the source is two-state, so only false or true can
                // arrive. IsThreeState is still set to match the control.
                valueOfShalin6.IsThreeState = true;
                FrameworkUnitTestAssertion.Assert(
                    valueOfShalin6.Value == false,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Three state check box map with two state check box with false value' expected is 'false' but getting '{0}'",
                        valueOfShalin6.Value));

                var valueOfShalin7 = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "fa42f316-f042-4041-92ac-a6bf5756336a");
                valueOfShalin7.IsThreeState = true;
                FrameworkUnitTestAssertion.Assert(
                    valueOfShalin7.Value == true,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Three state check box map with two state check box with true value' expected is 'true' but getting '{0}'",
                        valueOfShalin7.Value));

                // The reverse case: a two-state target fed from a three-state source. A null
                // source is expected to read as false, just like a false source in the next block,
                // while a true source reads as true.
                var valueOfSahil = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "7f65b278-f91a-46b7-9040-64261a90edcf");
                FrameworkUnitTestAssertion.Assert(
                    valueOfSahil.Value == false,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Two state check box map with three state check box with null value' expected is 'false' but getting '{0}'",
                        valueOfSahil.Value));

                var valueOfSahil2 = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "1420e211-f91c-443e-aa57-e5d6a797dc25");
                FrameworkUnitTestAssertion.Assert(
                    valueOfSahil2.Value == false,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Two state check box map with three state check box with false value' expected is 'false' but getting '{0}'",
                        valueOfSahil2.Value));

                var valueOfSahil3 = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "cbed6f75-21ac-4d42-93d8-07e5dfaad73a");
                FrameworkUnitTestAssertion.Assert(
                    valueOfSahil3.Value == true,
                    string.Format(
                        "Value not mapped correctly for check box with label 'Two state check box map with three state check box with true value' expected is 'true' but getting '{0}'",
                        valueOfSahil3.Value));

                /// Sending value on next form to consume
                var sendValueForm = checkBoxForm.GetComponentByID<SilverButton>(
                    "15b9ee1b-fe26-4032-9c56-6e9afbe30d54");
                // This click sends the current values on to the next form to be consumed, and the
                // spinner wait holds the test until that has finished.
                sendValueForm.Click();
                checkBoxForm.WaitUntilSpinnerGone();

                // The consume button is looked up here but not clicked until much later. The steps
                // in between still run against controls on the form that is currently shown.
                var consumeValueForm = checkBoxForm.GetComponentByID<SilverButton>(
                    "cebccd7d-031b-4ea4-a322-e5ec2affff3e");
                // Expects true from a data flow set to run at start-up. It is read directly
                // without a wait, since the flow has already run by the time the form is shown.
                var valueOfSanath = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "f826d04f-0ab8-4adb-88a3-39b6ca54af18");
                FrameworkUnitTestAssertion.Assert(
                    valueOfSanath.Value == true,
                    string.Format(
                        "Data flow not working for run at start up scenario for check box with label 'Get true value from data flow via form input (Run at start up)', expected 'true' value but getting '{0}'",
                        valueOfSanath.Value));
                var valueOfKunal = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "736a3ee8-7f5b-47b3-adf5-9727f5df88d6");
                // The value comes from a flow that runs on its own after the form loads, so the
                // check is made with a two-second window rather than a single read. That result,
                // not the Value read in the message, decides the assertion.
                var kunalCondition = valueOfKunal.IsCheckBoxValueMatchedWithWait(
                    true, TimeSpan.FromSeconds(2));
                FrameworkUnitTestAssertion.Assert(kunalCondition,
                    string.Format(
                        "Data flow not working for check box with label 'Get true value(Auto run data flow after 2 sec of form load)' when 'Auto Run' set to true, expected value is 'true' but getting '{0}'",
                        valueOfKunal.Value));

                // These two checkboxes form a sender and receiver pair. The sender starts true and
                // the receiver starts false, and both defaults are asserted before any change.
                var valueOfVishal = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "8d10597a-80b2-4af3-8baf-d1d0c7511488");
                FrameworkUnitTestAssertion.Assert(
                    valueOfVishal.Value == true,
                    string.Format(
                        "Default value on chek box with label 'Send Value' is expected to be 'true' but getting '{0}'",
                        valueOfVishal.Value));

                var valueOfArnab = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "5efc8311-e059-47a9-a639-f507f872c0f3");
                FrameworkUnitTestAssertion.Assert(
                    valueOfArnab.Value == false,
                    string.Format(
                        "Default value on chek box with label 'Received Value' is expected to be 'false' but getting '{0}'",
                        valueOfArnab.Value));
                // Changing the sender fires its value-changed flow. The receiver is checked with a
                // one-second window, first for false and then, after the sender is set back to
                // true, for true, so both directions of the change are covered.
                valueOfVishal.Value = false;
                var checkFalse = (valueOfArnab.IsCheckBoxValueMatchedWithWait(
                    false, TimeSpan.FromSeconds(1)));
                FrameworkUnitTestAssertion.Assert(checkFalse, string.Format(
                        "Data flow not working for value changed event check box with label 'Received Value' is expected to be 'false' value but getting '{0}'",
                        valueOfArnab.Value));
                valueOfVishal.Value = true;
                var checkTrue = (valueOfArnab.IsCheckBoxValueMatchedWithWait(
                    true, TimeSpan.FromSeconds(1)));
                FrameworkUnitTestAssertion.Assert(checkTrue, string.Format(
                    "Data flow not working for value changed event check box with label 'Received Value' is expected to be 'true' value but getting '{0}'",
                    valueOfArnab.Value));


                var valueSendThroughDataFow =
                    checkBoxForm.GetComponentByID<SilverCheckBox>("a36f2d25-b8cd-4cba-a9cf-7b0b9d702bd1");
                var valueReceivedThroughDataFow =
                    checkBoxForm.GetComponentByID<SilverCheckBox>("4bae4648-4b67-4d9a-8c37-a46417424939");
                // A second sender and receiver pair. Unlike the pair above, the receiver is read
                // right after the sender is set, with no wait window.
                valueSendThroughDataFow.Value = true;
                FrameworkUnitTestAssertion.Assert(valueSendThroughDataFow.Value == true, string.Format(
                    "Send Check box value does not set as true when clicking on the check box once. Expected Value: 'true' but getting '{0}'",
                    valueSendThroughDataFow.Value));
                FrameworkUnitTestAssertion.Assert(valueReceivedThroughDataFow.Value == true, string.Format(
                    "Data Flow - Trigger - ValueChanged not working. Received value check box value does not match. Expected Value: 'true' but getting '{0}'",
                    valueReceivedThroughDataFow.Value));

                // Condition Test: Get value from data flow triggered by click on event button
                var checkBoxEventButtonTrigger = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "2a9a7dd7-ea99-4d17-99ac-3ed8ffc98998");
                var valueForCheckBoxEventButtonTrigger = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "9cb4a0f2-c24c-4c6d-83b9-1441689b5e07");
                var eventButtonTrigger = checkBoxForm.GetComponentByID<SilverEventButton>(
                    "d032064b-1efd-4fae-8d17-c065de843b2b");
                var checkBoxValueFromEventButton = checkBoxForm.GetComponentByID<SilverCheckBox>(
                    "30cd66e0-d745-4924-a520-944a8b9de670");
                // IsThreeState is set before the default is read. The default is expected to be
                // false, not null, before the event button fires the flow that should make it true
                // within one second.
                checkBoxValueFromEventButton.IsThreeState = true;
                FrameworkUnitTestAssertion.Assert(
                    checkBoxValueFromEventButton.Value == false,
                    string.Format(
                        "Default value is expected to be false for check box with label 'Get value from data flow triggered by click on event button' but getting '{0}'",
                        checkBoxValueFromEventButton.Value));
                eventButtonTrigger.Click();

                var conditionForCheckBoxEventButtonTrigger =
                    checkBoxValueFromEventButton.IsCheckBoxValueMatchedWithWait(
                        true, TimeSpan.FromSeconds(1));
                FrameworkUnitTestAssertion.Assert(conditionForCheckBoxEventButtonTrigger,
                    string.Format(
                        "Data flow not working on trigger event for check box with label 'Get value from data flow triggered by click on event button' expected is 'true', but getting '{0}'",
                        checkBoxValueFromEventButton.Value));
                // Send Null Value Through Data Flow
                // Value of Check box configured To Two State 
                var dfnalableCheckBox = checkBoxForm.GetComponentByID<SilverCheckBox>("27fe099e-6fd6-46ae-aa83-ff4b5931b824");
                // Only the first of this pair is handled as three-state. Both start true, and
                // after the event button sends null through a flow, the three-state one is
                // expected to become null and the two-state one false. Each check gets a
                // three-second window.
                dfnalableCheckBox.IsThreeState = true;
                var dfnonNallableCheckBox = checkBoxForm.GetComponentByID<SilverCheckBox>("bd7050b3-5b8d-4d80-ad34-b02b0468d0c4");
                var dfvalueSentThroughEventButton = checkBoxForm.GetComponentByID<SilverEventButton>("7141f65c-8ed5-4958-bcb7-1372560b1acd");
                FrameworkUnitTestAssertion.Assert(dfnalableCheckBox.Value == true, "Fail: nallableCheckBox expected to have default true value");
                FrameworkUnitTestAssertion.Assert(dfnonNallableCheckBox.Value == true, "Fail: nonNallableCheckBox expected to have default true value");
                dfvalueSentThroughEventButton.Click();
                checkBoxForm.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(dfnalableCheckBox.IsCheckBoxValueMatchedWithWait(null, TimeSpan.FromSeconds(3)), "Fail: nallableCheckBox expected to have null value after sending null value form data flow");
                FrameworkUnitTestAssertion.Assert(dfnonNallableCheckBox.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(3)), "Fail: nonNallableCheckBox expected to have default boolean value (i.e. false) after sending null value form data flow");

                // before: send sameInputDataName1 
                consumeValueForm.Click();
                checkBoxForm.WaitUntilSpinnerGone();

                var sameInputDataName1 = checkBoxForm.GetComponentByID<SilverCheckBox>("33f0d1cf-a692-4f2a-820d-f431b0745f6f");
                var sameInputDataName2 = checkBoxForm.GetComponentByID<SilverCheckBox>("6e23af9e-d72d-428d-8b9f-4ded642f1335");
                var sameinputDataNameThreeState = checkBoxForm.GetComponentByID<SilverCheckBox>("42994ea2-20b5-4f56-b89a-1f608882e18a");
                //this shoould reach to form 4
                FrameworkUnitTestAssertion.Assert(sameInputDataName1.IsLoaded, "Fail: On Form 4: First CheckBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(sameInputDataName2.IsLoaded, "Fail: On Form 4: Second CheckBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(sameinputDataNameThreeState.IsLoaded, "Fail: On Form 4: Third CheckBox is not loaded on form load");

                // Both conditions must hold: the first checkbox is false, and the second equals
                // it. For example, first false and second true fails, and so does first true and
                // second true.
                FrameworkUnitTestAssertion.Assert(sameInputDataName1.Value == false && sameInputDataName1.Value == sameInputDataName2.Value, string.Format("Fail: On Form 4: Value on both CheckBox 1 and 2 does not match, when both control has same data name. Expected constant value: 'false', value On First CheckBox:'{0}' and Value On Second CheckBox:{1}.", sameInputDataName1.Value, sameInputDataName2.Value));
                FrameworkUnitTestAssertion.Assert(sameinputDataNameThreeState.Value == false, string.Format("Fail: On Form 4: CheckBox 3 is expected to be empty on form load, but it has value '{0}'.", sameinputDataNameThreeState.Value));
                // Checking only the first box should change the second, which shares its data
                // name, and should fire a flow that sets the third to true. Both of these are
                // checked with ten-second windows.
                sameInputDataName1.Value = true;
                FrameworkUnitTestAssertion.Assert(sameInputDataName2.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(10)), string.Format("Fail: On Form 4: CheckBox 2 does not get updated when changing value on the CheckBox 1 when both have same input data name. Expected Value: 'true' and Actual Value'{0}'.", sameInputDataName2.Value));
                FrameworkUnitTestAssertion.Assert(sameinputDataNameThreeState.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(10)), string.Format("Fail: On Form 4: CheckBox 3 does not get updated value via data flow, which gets trigger via CheckBox 1 and 2 value change event where CheckBox 1 and 2 have same input data name. Expected Value: 'true' and Actual Value'{0}'.", sameinputDataNameThreeState.Value));
            });
        }

        [Test]
        public void CheckBoxVisibilityTest()
        {
            // Checks visibility and enabled rules on checkboxes. It covers the initial state, the
            // state after a text box value flips the rules, and the state on a later form where
            // the values come from flow data.
            WebTestRunner.RunTest((driver) =>
            {
                var visibilityPage = RunFlow(driver, "67e78ada-9edd-11e7-9c1c-902b34b3b5cb");
                var textBox = visibilityPage.GetComponentByID<SilverTextBox>("cd2256b7-bcd2-4a8d-9f94-1b3c41b84431");
                var initiallyVisible = visibilityPage.GetComponentByID<SilverCheckBox>(
                    "1acf85b2-dfd9-4e86-9ab9-a90bcce1b8db");
                // The four initial states are opposites in pairs: visible and hidden, enabled and
                // disabled. Each uses a WithWait check, so the rule results have time to apply
                // after the form loads.
                FrameworkUnitTestAssertion.Assert(initiallyVisible.IsVisibleWithWait(),
                    string.Format(
                        "Check box with label 'Initially Visible then Hidden' is expected to be initially 'visible' but it is not"));
                var initiallyHidden = visibilityPage.GetComponentByID<SilverCheckBox>(
                    "5df86a11-9e64-4fbb-be31-eddc2b759fc0");
                FrameworkUnitTestAssertion.Assert(initiallyHidden.IsHiddenWithWait(),
                    string.Format(
                        "Check box with label 'Initially Hidden Then Visible' is expected to be initially 'hidden' but it is not"));
                var initiallyEnable = visibilityPage.GetComponentByID<SilverCheckBox>(
                    "4a08875b-55ac-4ab4-8772-ad275214de9f");
                FrameworkUnitTestAssertion.Assert(initiallyEnable.IsEnabledWithWait(),
                    string.Format(
                        "Check box with label 'Initially Enable Then Disable' is expected to be initially 'enable' but it is not"));
                var initiallyDisable = visibilityPage.GetComponentByID<SilverCheckBox>(
                    "3aa2925d-1261-4ebf-b8e0-c0fb6e486629");
                FrameworkUnitTestAssertion.Assert(initiallyDisable.IsDisabledWithWait(),
                    string.Format(
                        "Check box with label 'Initially Disable then Enable' is expected to be initially 'disable' but it is not"));

                // set tex is required to flip visibility behaviour of Check boxes 
                textBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(initiallyVisible.IsHiddenWithWait(),
                    string.Format(
                        "Check box with label 'Initially Visible then Hidden' is expected to be 'hidden' after visibility rule gets executed, but it is not"));
                FrameworkUnitTestAssertion.Assert(initiallyHidden.IsVisibleWithWait(),
                    string.Format(
                        "Check box with label 'Initially Hidden Then Visible' is expected to be 'visible' after visibility rule gets executed, but it is not"));
                FrameworkUnitTestAssertion.Assert(initiallyEnable.IsDisabledWithWait(),
                    string.Format(
                        "Check box with label 'Initially Enable Then Disable' is expected to be 'disable' after visibility rule gets executed, but it is not"));
                FrameworkUnitTestAssertion.Assert(initiallyDisable.IsEnabledWithWait(),
                    string.Format(
                        "Check box with label 'Initially Disable then Enable' is expected to be 'enable' after visibility rule gets executed, but it is not"));

                var goToNextPageButton = visibilityPage.GetComponentByID<SilverButton>(
                    "53d2e5ba-ee60-4c0f-97cd-cfe16f96426d");
                // The click loads a new form, and the spinner wait must finish before the
                // following lookups so that those IDs are found on that form.
                goToNextPageButton.Click();
                visibilityPage.WaitUntilSpinnerGone();

                // submit the form after clicking, new form will load
                // Validating visibility of the control whose visibility has be changed after clicking
                var enableFromFlow = visibilityPage.GetComponentByID<SilverCheckBox>(
                    "a6fc5338-987c-4ca6-b55d-04434dff2859");
                // On this form, enabled, disabled, visible and hidden are driven by the form's
                // input data rather than by rules reacting to user input. Each is checked with a
                // wait.
                FrameworkUnitTestAssertion.Assert(enableFromFlow.IsEnabledWithWait(),
                    "Check box with label 'Enable From Flow Input' not gets enable from 'form Data' value");

                var disableFromFlow = visibilityPage.GetComponentByID<SilverCheckBox>(
                    "fd1385fb-6250-4feb-85be-05ac68a2f76a");
                FrameworkUnitTestAssertion.Assert(disableFromFlow.IsDisabledWithWait(),
                    "Check box with label 'Disable From Flow Input' not gets disable from 'form Data' value");

                var visibleFromFlow = visibilityPage.GetComponentByID<SilverCheckBox>(
                    "a7e86bf5-9872-4c92-9132-6f65704ccd63");
                FrameworkUnitTestAssertion.Assert(visibleFromFlow.IsVisibleWithWait(),
                    "Check box with label 'Visible From Flow Input' not gets visible from 'form Data' value");

                var hiddenFromFlow = visibilityPage.GetComponentByID<SilverCheckBox>(
                    "096fb0a0-36fc-479b-9023-ea0d78dfef2a");
                FrameworkUnitTestAssertion.Assert(hiddenFromFlow.IsHiddenWithWait(),
                    "Check box with label 'Hidden From Flow Data' not gets hidden from 'form Data' value");
            });
        }

        [Test]
        public void CheckBoxValidationTest()
        {
            // Exercises fatal and warning validations on checkboxes. They are raised at form show,
            // on value change, from a flow, on an event button, and on all outcomes. The test also
            // checks that a form with only warnings left can still be submitted.
            WebTestRunner.RunTest((driver) =>
            {
                var checkBoxForm = RunFlow(driver, "a12c816c-9ee1-11e7-9c1c-902b34b3b5cb");

                // Every checkbox in this test follows the same setup: check it loaded, attach a
                // provider built from its own validation parameters, then set Name. Name is passed
                // to HasValidationWithMessage, so it is set before any validation check.
                var showValidationAtStartup = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "bfea529f-daf0-4e5e-b964-4698fc09e16e");
                FrameworkUnitTestAssertion.Assert(showValidationAtStartup.IsLoaded,
                    "Fail: Silver CheckBox with fatal validation on form load is not loaded on the form");
                showValidationAtStartup.Validation = this.ValidationProvider(showValidationAtStartup.InitializeValidationParam());
                showValidationAtStartup.Name = "CheckedmeToSubmit [CheckBox]";
                // The rule runs when the form is shown, so the message is expected without any
                // interaction. Checking the box then satisfies the rule, and no validations should
                // remain.
                FrameworkUnitTestAssertion.Assert(showValidationAtStartup.HasValidationWithMessage("Form will not be submitted until check box not checked",
                        null, showValidationAtStartup.Name),
                    "'Run rule on form show' not working on check box, a Fatal validation is expected on 'Checked me To Submit' check box but no validation found");
                showValidationAtStartup.Value = true;
                FrameworkUnitTestAssertion.Assert(showValidationAtStartup.HasNoValidations(),
                    "Fatal Validation is still present on the 'Checked me To Submit (Show validation at start up)' check box even after satisfying the rule");

                var warningValidationAtstartup = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "7e2cdb6a-eaff-4f86-8d55-5af02bf85442");
                FrameworkUnitTestAssertion.Assert(warningValidationAtstartup.IsLoaded,
                     "Fail: Silver CheckBox with warning validation on form load is not loaded on the form");
                warningValidationAtstartup.Validation = this.ValidationProvider(warningValidationAtstartup.InitializeValidationParam());
                warningValidationAtstartup.Name = "WarningValidationAtstartup [CheckBox]";
                FrameworkUnitTestAssertion.Assert(warningValidationAtstartup.HasValidationWithMessage("'Show warning validation on form load' check box must be checked",
                        null, warningValidationAtstartup.Name),
                    "'Run rule on form show' not working on check box, a warning validation is expected on 'Show warning validation on form load' check box but no validation found");
                warningValidationAtstartup.Value = true;
                FrameworkUnitTestAssertion.Assert(warningValidationAtstartup.HasNoValidations(),
                    "Warning Validation is still present on the 'Show warning validation on form load' check box even after satisfying the rule");

                var fatalOnValueChange = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "513c1c4e-f4c1-4b55-a0a4-971a12e00b34");
                FrameworkUnitTestAssertion.Assert(fatalOnValueChange.IsLoaded,
                    "Fail: Silver CheckBox with fatal validation on value change event is not loaded on the form");
                fatalOnValueChange.Validation = this.ValidationProvider(fatalOnValueChange.InitializeValidationParam());
                fatalOnValueChange.Name = "OnValueChanged [CheckBox]";
                // Value is set to false explicitly to produce a value change, since that is when
                // this rule runs. Setting it to true afterwards clears the message.
                fatalOnValueChange.Value = false;
                FrameworkUnitTestAssertion.Assert(fatalOnValueChange.HasValidationWithMessage("'Run validation on value changed' check box must be checked",
                        null, fatalOnValueChange.Name),
                    "Validation not working on value changed, a fatal validation is expected on 'Run validation on value changed' check box but no validation found");
                fatalOnValueChange.Value = true;
                FrameworkUnitTestAssertion.Assert(fatalOnValueChange.HasNoValidations(),
                    "Fatal Validation is still present on the 'Run validation on value changed' check box even after satisfying the rule");

                var warningOnValueChange = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "20c56e2f-ca23-4423-a54b-22f9c7045cef");
                FrameworkUnitTestAssertion.Assert(warningOnValueChange.IsLoaded,
                     "Fail: Silver CheckBox with warning validation on value change event is not loaded on the form");
                warningOnValueChange.Validation = this.ValidationProvider(warningOnValueChange.InitializeValidationParam());
                warningOnValueChange.Name = "WarningValidationOnValueChanged [CheckBox]";
                warningOnValueChange.Value = false;
                FrameworkUnitTestAssertion.Assert(warningOnValueChange.HasValidationWithMessage("'Show warning validation on value changed' check box must be checked", null,
                    warningOnValueChange.Name), "Validation not working on value changed, a warning validation is expected on 'Show warning validation on value changed' check box but no validation found");
                warningOnValueChange.Value = true;
                FrameworkUnitTestAssertion.Assert(warningOnValueChange.HasNoValidations(),
                    "Warning Validation is still present on the 'Show warning validation on value changed' check box even after satisfying the rule");

                var validationFromFlow = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "577c78e3-3237-4d6b-9bb9-d6e0c9bb6ac9");
                FrameworkUnitTestAssertion.Assert(validationFromFlow.IsLoaded,
                    "Fail: Silver CheckBox with fatal validation from flow is not loaded on the form");
                validationFromFlow.Validation = this.ValidationProvider(validationFromFlow.InitializeValidationParam());
                validationFromFlow.Name = "ValidationFromFlow [CheckBox]";
                // IsThreeState lets null be assigned. The flow-based rule reports null values, and
                // setting true then clears the message. The warning variant below repeats the same
                // steps.
                validationFromFlow.IsThreeState = true;
                validationFromFlow.Value = null;
                FrameworkUnitTestAssertion.Assert(validationFromFlow.HasValidationWithMessage(
                        "Check box value should not be null", null, validationFromFlow.Name),
                    "Validation is not working from flow, a fatal validation is expected on 'Run validation from flow' check box but no validation found");
                validationFromFlow.Value = true;
                FrameworkUnitTestAssertion.Assert(validationFromFlow.HasNoValidations(),
                    "Fatal Validation is still present on the 'Run validation on value changed' check box even after satisfying the rule");

                var warningFromFlow = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "78fa62af-0d8c-4c53-bb86-1a7f1779dad5");
                FrameworkUnitTestAssertion.Assert(warningFromFlow.IsLoaded,
                     "Fail: Silver CheckBox with warning validation from flow is not loaded on the form");
                warningFromFlow.Validation = this.ValidationProvider(warningFromFlow.InitializeValidationParam());
                warningFromFlow.Name = "Warning validation from flow [CheckBox]";
                warningFromFlow.IsThreeState = true;
                warningFromFlow.Value = null;
                FrameworkUnitTestAssertion.Assert(warningFromFlow.HasValidationWithMessage(
                        "Check box value should not be null", null, warningFromFlow.Name),
                    "Validation not working from flow, a warning validation is expected on 'Show warning validation from flow' check box but no validation found");
                warningFromFlow.Value = true;
                FrameworkUnitTestAssertion.Assert(warningFromFlow.HasNoValidations(),
                    "Warning Validation is still present on the 'Show warning validation from flow' check box even after satisfying the rule");

                var validationOnEventTrigger = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "b14f1249-2a61-4183-be8c-014b59f53996");
                FrameworkUnitTestAssertion.Assert(validationOnEventTrigger.IsLoaded,
                    "Fail: Silver CheckBox with fatal validation on trigger event is not loaded on the form");
                validationOnEventTrigger.Validation = this.ValidationProvider(validationOnEventTrigger.InitializeValidationParam());
                validationOnEventTrigger.Name = "ValidationOnEventTriggered [CheckBox]";
                validationOnEventTrigger.IsThreeState = true;
                var triggerFatalValidation = checkBoxForm.GetComponentByID<SilverEventButton>(
            "d17c9a64-5064-44a2-8b38-5b2fa8744536");
                // This validation only runs when the event button is clicked, so the button is
                // clicked again after the box is checked. Without that second click, the check for
                // no validations would not reflect the new value.
                triggerFatalValidation.Click();
                FrameworkUnitTestAssertion.Assert(validationOnEventTrigger.HasValidationWithMessage(
                        "'Run validation on event-triggered' check box must be checked", null,
                        validationOnEventTrigger.Name),
                    "Validation is not working on triggered, a fatal validation is expected on 'Run validation on event triggered' check box but no validation found");
                validationOnEventTrigger.Value = true;
                triggerFatalValidation.Click();
                FrameworkUnitTestAssertion.Assert(validationOnEventTrigger.HasNoValidations(),
                    "Fatal Validation is still present on the 'Run validation on event triggered' check box even after satisfying the rule");

                var warningOnEventTriggered = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "0b4aba93-3295-495a-ab41-336ceec30d12");
                FrameworkUnitTestAssertion.Assert(warningOnEventTriggered.IsLoaded,
                     "Fail: Silver CheckBox with warning validation on trigger event is not loaded on the form");
                warningOnEventTriggered.Validation = this.ValidationProvider(warningOnEventTriggered.InitializeValidationParam());
                warningOnEventTriggered.Name = "WarningValidationOnTriggered [CheckBox]";
                warningOnEventTriggered.IsThreeState = true;
                var warningOnTrigger = checkBoxForm.GetComponentByID<SilverEventButton>(
            "6a7e482c-4901-4963-ad33-96f1e534e5cb");
                warningOnTrigger.Click();
                FrameworkUnitTestAssertion.Assert(warningOnEventTriggered.HasValidationWithMessage(
                        "'Show warning validation from triggered event' check box must be checked", null,
                        warningOnEventTriggered.Name),
                    "Validation not working from flow, a warning validation is expected on 'Show warning validation from flow' check box but no validation found");
                warningOnEventTriggered.Value = true;
                warningOnTrigger.Click();
                FrameworkUnitTestAssertion.Assert(warningOnEventTriggered.HasNoValidations(),
                    "Warning Validation is still present on the 'Show warning validation from triggered event' check box even after satisfying the rule");

                var validationOnAllOutCome = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "81194e46-ac4b-47da-a469-f08cf1018a14");
                FrameworkUnitTestAssertion.Assert(validationOnAllOutCome.IsLoaded,
                    "Fail: Silver CheckBox with fatal validation on all outcome is not loaded on the form");
                validationOnAllOutCome.Validation = this.ValidationProvider(validationOnAllOutCome.InitializeValidationParam());
                validationOnAllOutCome.Name = "IsFormSubmit [CheckBox]";
                validationOnAllOutCome.IsThreeState = true;
                // Before any outcome is taken, neither of the all-outcomes checkboxes shows a
                // validation. For the warning one, the test waits until all validations are gone.
                FrameworkUnitTestAssertion.Assert(validationOnAllOutCome.HasNoValidations(),
                    "Validations is present on check box with label 'Is Form Submit (Show validation on all outcomes)' without executing any outcome path");
                var warningOnAllOutCome = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "b9d2f953-31b5-452e-95bf-efce234797dd");
                FrameworkUnitTestAssertion.Assert(warningOnAllOutCome.IsLoaded,
                    "Fail: Silver CheckBox with warning validation on all outcome is not loaded on the form");
                warningOnAllOutCome.Validation = this.ValidationProvider(warningOnAllOutCome.InitializeValidationParam());
                warningOnAllOutCome.Name = "WarningValidationOnAllOutcomes [CheckBox]";
                FrameworkUnitTestAssertion.Assert(warningOnAllOutCome.WaitUntilAllValidationsGone(),
                    "Validations is present on check box with label 'Show warning validation on all outcomes' without executing any outcome path");
                var submitForm = checkBoxForm.GetComponentByID<SilverButton>(
            "457b71a3-b991-4453-94fe-e4a635a4dcdc");
                // Submitting takes an outcome, which raises the fatal message on one box and the
                // warning message on the other.
                submitForm.Click();
                FrameworkUnitTestAssertion.Assert(validationOnAllOutCome.HasValidationWithMessage(
                        "'Is submit form' check box must be checked", null, validationOnAllOutCome.Name),
                    "Validation is not working on triggered, a fatal validation is expected on 'Is Form Submit (Show validation on all outcomes)' check box but no validation found");
                FrameworkUnitTestAssertion.Assert(warningOnAllOutCome.HasValidationWithMessage(
                        "'Show warning validation on all outcomes' check box must be checked", null,
                        warningOnAllOutCome.Name),
                    "Validation is not working on triggered, a warning validation is expected on 'Show warning validation on all outcomes' check box but no validation found");
                // Only the fatal box is checked. The warning box stays unchecked, so the final
                // submit goes ahead with a warning still present.
                validationOnAllOutCome.Value = true;
                var noValidationcheckbox = checkBoxForm.GetComponentByID<SilverCheckBox>(
            "9b292eb0-b596-4ed5-bc1b-70866e5a1bad");
                // This checkbox is set up like the others but is only asserted to be hidden. The
                // hidden text box beside it is filled before the form is submitted again.
                noValidationcheckbox.Validation = this.ValidationProvider(noValidationcheckbox.InitializeValidationParam());
                noValidationcheckbox.Name = "hiddenCheckbox [CheckBox]";
                var hiddenTexBox = checkBoxForm.GetComponentByID<SilverTextBox>(
            "a3a57439-24e1-43d6-882f-4afb17a7901b");
                FrameworkUnitTestAssertion.Assert(noValidationcheckbox.IsHiddenWithWait(),
                    "Calendar does not obey the initially visible false on form.");
                hiddenTexBox.Text = "decisions";
                submitForm.Click();
                checkBoxForm.WaitUntilSpinnerGone();
                var label = checkBoxForm.GetComponentByID<SilverLabel>
                    ("ef12e3ed-f06d-4681-9cc6-424817f65be2");
                FrameworkUnitTestAssertion.Assert(label.IsLoaded,
                    "Fail: Silver label is not loaded on the form");
                // The label on the form that follows must show the success text, which confirms
                // that an outstanding warning did not block submission.
                label.AssertUntilTextMatch("Form successfully submitted with warning validation",
                    "Fail: Form is not submitted with warning validation, label does not has expected text.");
            });
        }

        [Test]
        public void CheckBoxKeyTriggersTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Checks four key triggers on checkboxes, one per key. 'A' moves focus to the
                // submit button, 'B' runs a validation, 'D' runs a data flow that checks the box,
                // and 'C' fires an action that submits the form.
                var checkBoxKeyTriggersPage = this.RunFlow(driver, "16a1916b-a518-11e7-9c20-902b34b3b5cb");
                var goToThisControl = checkBoxKeyTriggersPage.GetComponentByID<SilverCheckBox>("b52f3f40-df67-4709-b063-450472f97c47");
                FrameworkUnitTestAssertion.Assert(goToThisControl.IsLoaded,
                         "Fail: Silver check box control is not loaded on form ");
                goToThisControl.SendKeys("A");
                var submitButton = checkBoxKeyTriggersPage.GetComponentByID<SilverButton>("366c01af-5e74-49bc-ace2-84b142f5fbfe");
                // IsActive on the button is the evidence that focus moved away from the checkbox
                // that received the key.
                FrameworkUnitTestAssertion.Assert(submitButton.IsActive(),
                    "Key triggers not working for 'Go To Control' option, Expected behaviour is focus needs to be shift from 'Go To Control' check box to 'Submit' button after sending keys 'A' to 'Go To Control' check box");

                var runValidation = checkBoxKeyTriggersPage.GetComponentByID<SilverCheckBox>("d7abe98f-2dbd-4a59-9f21-737fdf30a115");
                runValidation.Validation = this.ValidationProvider(runValidation.InitializeValidationParam());
                runValidation.Name = "RunValidation [CheckBox]";
                // The provider and Name are attached before the key is sent, so the validation
                // that the key triggers can be matched by message and name.
                runValidation.SendKeys("B");
                FrameworkUnitTestAssertion.Assert(runValidation.HasValidationWithMessage(
                    "Check box must be checked", null, runValidation.Name),
                    "Key triggers not working for 'Run Validation' option, Expected behaviour is validation should get run after sending keys 'B' to 'Run Validation' check box");

                // The box is checked after its validation is confirmed, and it stays checked for
                // the rest of the test.
                runValidation.Value = true;
                var checkBoxDataFlow = checkBoxKeyTriggersPage.GetComponentByID<SilverCheckBox>("2f946172-fe7f-4db7-b916-e7a395545ea5");
                FrameworkUnitTestAssertion.Assert(checkBoxDataFlow.Value == false,
                         string.Format("Default value is expected to be false but getting {0}", checkBoxDataFlow.Value));
                checkBoxDataFlow.SendKeys("D");
                // The flow started by 'D' may finish after the key is sent, so the checked state
                // is checked with a one-second window.
                FrameworkUnitTestAssertion.Assert(checkBoxDataFlow.IsCheckBoxValueMatchedWithWait(true,
                        TimeSpan.FromSeconds(1)),
                    "Key triggers not working for 'Run Data Flow' option, Expected behavior is 'Run Data Flow' check box is gets checked after sending keys 'D' to 'Run Data Flow' check box");

                var checkBoxTriggerAction = checkBoxKeyTriggersPage.GetComponentByID<SilverCheckBox>("5ed98abd-67c1-456d-8ee5-877cc951d3b6");
                // 'C' submits the form. The label is looked up afterwards because it belongs to
                // the next form, and its text is asserted until it matches.
                checkBoxTriggerAction.SendKeys("C");
                var labelFiredOnNext = checkBoxKeyTriggersPage.GetComponentByID<SilverLabel>("eec6b06a-4a30-444e-8439-3f46345a5c62");
                FrameworkUnitTestAssertion.Assert(labelFiredOnNext.IsLoaded,
                    "Fail:" +
                    " label is not loaded on the form, Key triggers not working for 'Trigger action' option," +
                    " Expected behaviour is form gets submitted after sending keys 'C' to 'Trigger Action' check box, but form is not submitted");

                labelFiredOnNext.AssertUntilTextMatch(
                    "From Is Submitted Successfully",
                    "Fail: label text is not matching on the next form.");
            });
        }

        [Test]
        public void CheckBoxDisplayAttributeTest()
        {
            // Checks styling of checkbox labels from custom fonts, a CSS class and form styles. It
            // also checks that custom validation styles change the container colours between a
            // fatal and a warning validation.
            WebTestRunner.RunTest((driver) =>
            {
                var outcomeRulePage = RunFlow(driver, "37f53759-a784-11e7-9c20-902b34b3b5cb");
                var checkBoxCustomFontStyle = outcomeRulePage.GetComponentByID<SilverCheckBox>(
                    "55a60b79-8235-4f3e-97ae-eee1a4be5310");
                FrameworkUnitTestAssertion.Assert(checkBoxCustomFontStyle.HasFontFamily("verdana"),
                    "Font family is not applied correctly on 'Custom Fonts Styles' check box");
                // The expected values are computed CSS values, such as rgba colours, numeric font
                // weights and pixel sizes, so the strings must match that form exactly.
                checkBoxCustomFontStyle.AssertLabelStyle("color",
                    "rgba(191, 0, 0, 1)",
                    "Font color is not applied correctly on 'Custom Fonts Styles' check box");
                checkBoxCustomFontStyle.AssertLabelStyle("font-weight",
                    "700",
                    "Font weight is not applied correctly on 'Custom Fonts Styles' check box");

                var checkBoxWithCssClass = outcomeRulePage.GetComponentByID<SilverCheckBox>(
                    "7a802ee8-2167-4ad6-bd21-61211a9a2dfa");
                // The CSS class and form style checks read the italic element inside the checkbox
                // rather than its label, using a separate assertion helper from the one above.
                checkBoxWithCssClass.AssertItalicElementStyle("font-weight",
                    "700",
                    "Css class not working on check box, Font weight is not applied correctly on 'From Css Class' check box");
                checkBoxWithCssClass.AssertItalicElementStyle("color",
                    "rgba(0, 0, 255, 1)",
                    "Css class not working on check box, Font color is not applied correctly on 'From Css Class' check box");
                checkBoxWithCssClass.AssertItalicElementStyle("font-size",
                    "14px",
                    "Css class not working on check box, Font size is not applied correctly on 'From Css Class' check box");

                var checkBoxWithFormCssStyle = outcomeRulePage.GetComponentByID<SilverCheckBox>(
                    "fc0ae360-527c-45ef-9dbb-ea29770c54e7");
                checkBoxWithFormCssStyle.AssertItalicElementStyle("font-style",
                    "italic",
                    "Form styles not working on check box, Font style is not applied correctly on 'Form Custom Styles' check box");
                checkBoxWithFormCssStyle.AssertItalicElementStyle("color",
                    "rgba(171, 116, 213, 1)",
                    "Form styles not working on check box, Font color is not applied correctly on 'Form Custom Styles' check box");
                checkBoxWithFormCssStyle.AssertItalicElementStyle("font-size",
                    "10px",
                    "Form styles not working on check box, Font size is not applied correctly on 'Form Custom Styles' check box");

                var customValidationStyle = outcomeRulePage.GetComponentByID<SilverCheckBox>(
                    "ab0f6ac8-b459-459d-8e5c-0b29a270ed29");
                customValidationStyle.Validation = this.ValidationProvider(customValidationStyle.InitializeValidationParam());
                customValidationStyle.Name = "customValidationStyles [CheckBox]";
                // A fatal validation is present at load and sets one background and border colour.
                // Checking the box swaps it for a warning, whose colours are asserted next, so the
                // container style is tied to which validation is showing.
                FrameworkUnitTestAssertion.Assert(customValidationStyle.HasValidationWithMessage(
                    "Check box must be checked", null, customValidationStyle.Name),
                    "Fatal validation is expected on check box with label 'Custom validation styles' at form load");
                customValidationStyle.AssertCheckBoxContainerStyle("background-color", "rgba(255, 255, 204, 1)",
                    "Custom validation style not working on check box for fatal validation, background color not applied correctly on 'Custom Validation Style' check box");
                customValidationStyle.AssertCheckBoxContainerStyle("border-color", "rgba(0, 132, 180, 255)",
                    "Custom validation style not working on check box for fatal validation, border color not applied correctly on 'Custom Validation Style' check box");
                customValidationStyle.Value = true;
                FrameworkUnitTestAssertion.Assert(customValidationStyle.HasValidationWithMessage(
                        "Check box must be unchecked", null, customValidationStyle.Name),
                    "warning validation is expected on check box with label 'Custom validation styles' after click on it");
                customValidationStyle.AssertCheckBoxContainerStyle("background-color", "rgba(191, 228, 255, 1)",
                    "Custom validation style not working on check box for warning validation, background color not applied correctly on 'Custom Validation Style' check box");
                customValidationStyle.AssertCheckBoxContainerStyle("border-color", "rgba(0, 132, 60, 255)",
                    "Custom validation style not working on check box for warning validation, border color not applied correctly on 'Custom Validation Style' check box");
            });
        }

        [Test]
        public void CheckBoxOutcomeRuleTest()
        {
            // Checks outcome rules on checkboxes. Setting one box to true submits the first form.
            // A second box is set to false then true on the same form, and the value it produces
            // is expected on the next form.
            WebTestRunner.RunTest((driver) =>
            {
                var checkBoxOutcomeRulePage = RunFlow(
                    driver, "91b56b71-a825-11e7-9c20-902b34b3b5cb");

                var runOutcomeRuleRunOnValueChanged = checkBoxOutcomeRulePage.GetComponentByID<SilverCheckBox>(
                    "11eb0cd9-48e8-4a01-ac0e-99e55e2f1d44");
                FrameworkUnitTestAssertion.Assert(runOutcomeRuleRunOnValueChanged.IsLoaded,
                    "Fail: runOutcomeRuleRunOnValueChanged CheckBox is not loaded on form load");
                // The value change itself fires the outcome, so the test waits for the spinner
                // rather than clicking any button.
                runOutcomeRuleRunOnValueChanged.Value = true;
                checkBoxOutcomeRulePage.WaitUntilSpinnerGone();
                // This previous button belongs to the form reached by the outcome, and clicking it
                // further down returns to the first form.
                var checkBoxOutcomeRuleFirstForm = checkBoxOutcomeRulePage.GetComponentByID<SilverPreviousButton>(
                   "ab4ae48b-97ba-4613-90f9-29c443489e83");
                var labelFiredOnCheckboxOutcomeRuleFirstForm = checkBoxOutcomeRulePage.GetComponentByID<SilverLabel>(
                    "eec6b06a-4a30-444e-8439-3f46345a5c62");
                FrameworkUnitTestAssertion.Assert(labelFiredOnCheckboxOutcomeRuleFirstForm.IsLoaded,
                    "Fail: label control is not loaded on the next form");
                labelFiredOnCheckboxOutcomeRuleFirstForm.AssertUntilTextMatch("From Is Submitted Successfully",
                    "Outcome rule is not working for check box, expected behavior is form is gets submitted if check box value is true, but form is not submitted");

                checkBoxOutcomeRuleFirstForm.Click();
                checkBoxOutcomeRulePage.WaitUntilSpinnerGone();

                var runOutcomeRuleTriggerOnValueChanged = checkBoxOutcomeRulePage.GetComponentByID<SilverCheckBox>(
                    "f6a0499e-a72f-4b7f-8361-d6736d618924");
                FrameworkUnitTestAssertion.Assert(runOutcomeRuleTriggerOnValueChanged.IsLoaded,
                    "Fail: runOutcomeRuleTriggerOnValueChanged CheckBox is not loaded on form load");
                // Setting false before true makes sure there is a change to true, even if the box
                // already held true, so the value-changed trigger fires.
                runOutcomeRuleTriggerOnValueChanged.Value = false;
                runOutcomeRuleTriggerOnValueChanged.Value = true;
                checkBoxOutcomeRulePage.WaitUntilSpinnerGone();

                var checkBoxDataFlowRulesOutcomeRule = checkBoxOutcomeRulePage.GetComponentByID<SilverCheckBox>(
                    "e174b521-0fd5-44d3-adaa-b3d9a6d983b2");
                FrameworkUnitTestAssertion.Assert(checkBoxDataFlowRulesOutcomeRule.IsLoaded,
                    "Fail: CheckBox is not loaded on form load");
                // The checkbox on the next form must read true, the value carried over from the
                // previous form.
                FrameworkUnitTestAssertion.Assert(
                    checkBoxDataFlowRulesOutcomeRule.Value == true,
                    string.Format(
                        "Fail : Checkbox does not gets the value from first form, expected 'true', but getting '{0}'",
                        checkBoxDataFlowRulesOutcomeRule.Value));
            });
        }

        [Test]
        public void TranslationTest()
        {
            // Checks that a checkbox label with a translation expression shows the translated
            // text, while one without it keeps its own text.
            WebTestRunner.RunTest((driver) =>
            {
                // Builds the page directly with account arguments instead of calling RunFlow, so
                // an override of RunFlow in a derived fixture does not apply to this test.
                var runFlowPage = new RunFlowPage(driver, "37f53759-a784-11e7-9c20-902b34b3b5cb", "TRANSLATION ACCOUNT", "decisions");
                var buttonWithTranslationExpression = runFlowPage.GetComponentByID<SilverCheckBox>("872f63ca-b69d-4864-8dac-b3c90fd7b090");
                var buttonWithoutTranslationExpression = runFlowPage.GetComponentByID<SilverCheckBox>("99d9f6c4-da94-4d8e-9901-72d949d5ce66");

                FrameworkUnitTestAssertion.Assert(buttonWithTranslationExpression.IsLoaded,
                    "Fail: silverCheck with translated text is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(buttonWithoutTranslationExpression.IsLoaded,
                    "Fail: silverCheck without translated text  is not loaded on form load");
                // Both checks compare exact strings: 'knopka' for the translated label and
                // 'Button' for the untranslated one.
                FrameworkUnitTestAssertion.Assert(buttonWithTranslationExpression.Text == "knopka",
                    "Fail: Control 'SilverTextArea' is expected to have translated text, Expected: 'knopka', Actual: " + buttonWithTranslationExpression.Text);
                FrameworkUnitTestAssertion.Assert(buttonWithoutTranslationExpression.Text == "Button",
                    "Fail: Control 'SilverTextArea' is not expected to have translated text, Expected: 'Button', Actual: " + buttonWithoutTranslationExpression.Text + " ");
            });
        }
    }
}
