/*
 * Browser-driven NUnit tests check how a password-box control behaves on prepared forms: basic
 * properties and styles, data flows, outcome rules, triggers, visibility and enable rules, and
 * validation styling. Each test passes a lambda to WebTestRunner.RunTest, which hands it a driver.
 * A RunFlowPage built on that driver opens a form by a fixed GUID, and GetComponentByID returns
 * page models for that form's controls. The tests type, append, tab out or click, then read back
 * text, focus, visibility, validation messages and computed CSS. Checks wrapped in an
 * ExceptionHolder's Execute are settled by its Assert call; bare FrameworkUnitTestAssertion.Assert
 * calls stand outside it.
 */
using System;
using System.Drawing;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// The framework attribute files these tests under a category and a subcategory, and
    /// TestFixture lets NUnit find the class; every test method inherits its setup from
    /// BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverPasswordBoxWebTest : BaseUnitTest
    {
        #region Go to folder "Form Controls > Input Controls > Password Box" for each test method and follow below steps

        /// <summary>
        /// Checks basic properties on one form: help text, tab order, typed values, startup state,
        /// length limits, required rules and custom CSS. It then submits the form and compares what
        /// arrives on the post-back form.
        /// </summary>
        [Test]
        /// 1. Open "Basic Tests Form" form.
        public void BasicPropertyTest()
        {
            // All steps run inside the lambda given to RunTest, and the page model below is built
            // from the driver that RunTest passes in.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the basic-tests form by its GUID; every control ID looked up below refers
                // to a control on this form, until the submit near the end moves to the post-back
                // form.
                RunFlowPage page = new RunFlowPage(driver, "734afb21-aced-11e7-9c06-902b34b3f4ae");

                // Controls are found by fixed GUIDs and then used only through these variables, so
                // if the form's design gives a control a new ID, only its lookup line needs
                // changing.
                SilverPasswordBox alphabetsOnlyPasswordBox = page.GetComponentByID<SilverPasswordBox>("1357144e-7ca8-4d75-89aa-3307668edf21");
                SilverPasswordBox passwordBoxForNumericInput = page.GetComponentByID<SilverPasswordBox>("527eed31-e5ff-4fe3-a0e2-9dc6e07d83d4");
                SilverPasswordBox specialCharactersPasswordBox = page.GetComponentByID<SilverPasswordBox>("8a25577d-fe41-41af-ad24-48e10d4ba3ff");
                SilverPasswordBox passwordBoxForCombinationInput = page.GetComponentByID<SilverPasswordBox>("64f4c351-d42f-4be7-9cb3-c24ca7c4f4e5");
                SilverPasswordBox passwordBoxWithStaticInput = page.GetComponentByID<SilverPasswordBox>("76fb34b1-2459-40bc-a92f-d21c19a78199");
                SilverPasswordBox passwordBoxOutcomeAsRequired = page.GetComponentByID<SilverPasswordBox>("da2efe41-3453-4525-83dc-781698668c19");
                // DataName is assigned on the page model right after lookup and before
                // HasRequiredValidation is called on this box further down; the string is used
                // exactly as written.
                passwordBoxOutcomeAsRequired.DataName = "PasswordBox-WithOutcomeAsRequried";
                SilverPasswordBox initiallyDisabledPasswordBox = page.GetComponentByID<SilverPasswordBox>("25c765e7-0cda-4e43-93af-45c0dce045b3");
                SilverPasswordBox initiallyHiddenPasswordBox = page.GetComponentByID<SilverPasswordBox>("d6376d99-ba56-4aa4-86f5-59cbfc168e63");
                // Used for both length checks: one character must trip the minimum, and seven
                // typed characters must be cut to six.
                SilverPasswordBox minMaxLengthPasswordBox = page.GetComponentByID<SilverPasswordBox>("8a61d38e-7d0e-4ea9-b2d6-984d0f02f2c2");
                // This box and the next one take their required state from data. The true one must
                // show a named required message until it is filled, and the false one must show
                // none.
                SilverPasswordBox passwordBoxWithGetRequiredFromDataAsTrue = page.GetComponentByID<SilverPasswordBox>("26fc52ad-4acc-43a4-a1e9-269b4ac125c4");
                SilverPasswordBox passwordBoxWithGetRequiredFromDataAsFalse = page.GetComponentByID<SilverPasswordBox>("0d26ccb4-5a33-4b78-880c-10d7a105a571");
                // This box is the starting point for the tab-order checks and the target of every
                // custom CSS check.
                SilverPasswordBox passwordBoxWithCSS = page.GetComponentByID<SilverPasswordBox>("7bcf4637-4cde-4404-b024-7a660921d10f");
                // The done button has three roles here: the expected tab stop after
                // passwordBoxWithCSS, the click that must raise the length validation, and the
                // final submit.
                SilverButton doneButton = page.GetComponentByID<SilverButton>("53f01bca-d864-40bd-8352-974cf6af5398");

                // Checks passed to Execute go through this holder, and its Assert call closes the
                // verifications. The help-message check just below is a bare assert and is not
                // routed through it.
                var throwErrors = new ExceptionHolder();
                #region Verifications

                // 1. Verify data type and help message.
                FrameworkUnitTestAssertion.Assert(alphabetsOnlyPasswordBox.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + alphabetsOnlyPasswordBox.HelpMessage + "'");
                // 2. Lose focus on Input control by clicking outside focus: PasswordBox - passwordBoxWithCSS.
                passwordBoxWithCSS.SetFocus();
                // SetFocus comes first so the tab starts from a known control. The next two checks
                // expect focus to land on the done button, which pins down the tab order between
                // these two controls.
                passwordBoxWithCSS.Tabout();
                // 3. Verify the focus.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(!passwordBoxWithCSS.IsActive(), "Focus should be lost from passwordBoxWithCSS when clicked on tab."));
                // Both sides of the move are checked: the box must have lost focus and the button
                // must have gained it.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(doneButton.IsActive(), "Done button is not focused after tabbing out from PasswordBox 'passwordBoxWithCSS'."));

                // 4. Lose focus on Input control by clicking on next control without focus: Button - doneButton.
                doneButton.Tabout();
                // 5. Verify the focus.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(!doneButton.IsActive(), "Done button is still focused after tabbing out from it"));
                // From the done button, the next tab stop must be the numeric-input box. The
                // expected order is therefore passwordBoxWithCSS, doneButton,
                // passwordBoxForNumericInput.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxForNumericInput.IsActive(), "PasswordBox 'passwordBoxWithCSS' is not focused after tabbing out from button control."));
                // 6. Enter data.
                alphabetsOnlyPasswordBox.Text = "Wave";
                // Each typed value is compared by exact match on the post-back form after submit,
                // so changing one here means changing its expected value there as well.
                passwordBoxForNumericInput.Text = "9039218485";
                // In this regular C# literal, each escaped quote and escaped backslash stands for
                // one character. The identical literal appears in the post-back comparison and its
                // message, so all copies must be edited together.
                specialCharactersPasswordBox.Text = "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Mixed letters, digits and symbols, expected unchanged in the post-back text box
                // for combination input.
                passwordBoxForCombinationInput.Text = "A9*p@/h89";

                // 7. Verify static input, dependent properties on run at startup and property - initially visible and initially enabled.
                throwErrors.Execute(() => passwordBoxWithStaticInput.AssertUntilTextMatch("Torsanix", "Incorrect static input.", TimeSpan.FromSeconds(2)));
                // The static text above gets up to two seconds to appear. The startup enabled and
                // visible states are then read at once, with no wait.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyDisabledPasswordBox.IsDisabled(), "Initially disabled password box is enabled."));
                // This check is negated: it passes only when IsVisible returns false for the box
                // configured as initially hidden.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(!initiallyHiddenPasswordBox.IsVisible(), "Initially hidden password box is visible."));

                // 8. Verify enforce max length and required property.
                minMaxLengthPasswordBox.AppendText("1");
                // One appended character is below the minimum of 2 given in the expected message,
                // so after this click the box must carry exactly that message.
                doneButton.Click();
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(minMaxLengthPasswordBox.HasValidationWithMessage("Password length cannot be less than 2"), "No validation is shown on password box when providing input less than min length."));
                // Seven characters are typed against a limit of six. The validation must clear,
                // and the text read back must be 6 characters long, not 7.
                minMaxLengthPasswordBox.Text = "1234567";
                // WaitUntilAllValidationsGone yields a condition for the assert, so a validation
                // that never clears shows up as this assertion's failure.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(minMaxLengthPasswordBox.WaitUntilAllValidationsGone(), "Vaidation was expected to get hidden when providing correct length of input but it is still visible."));
                // Text is read back from the control, so this checks the length the control kept,
                // not the length the test sent.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(minMaxLengthPasswordBox.Text.Length == 6, "Max length on password box not working, Expected length:'6', Getting:" + minMaxLengthPasswordBox.Text.Length + "."));

                // Checked while the box is still empty, before any value is entered into it.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxOutcomeAsRequired.HasRequiredValidation(), "No required validation on password box which has required outcome scenarios as true."));
                // Filled right after its required check, so that this empty required box is not
                // left unfilled for the final submit.
                passwordBoxOutcomeAsRequired.Text = "123";

                // 9. Verify password box whihc gets value via overridden required from here expression.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxWithGetRequiredFromDataAsTrue.HasValidationWithMessage("PasswordBox-GetRequiredFromDataAsTrue required"), "No validation is shown on password box when 'Get requried from data name' is true and required."));
                // Filled right after its required message is confirmed, for the same reason as the
                // required box above.
                passwordBoxWithGetRequiredFromDataAsTrue.Text = "123";
                // This check is negated: the box whose data-driven required flag is false must
                // show no required validation, even while empty.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(!passwordBoxWithGetRequiredFromDataAsFalse.HasRequiredValidation(), "Validation is shown on password box when 'Get requried from data name' is true and optional."));

                // 10. Verify the style changes on CSS properties.
                throwErrors.Execute(() => passwordBoxWithCSS.AssertTextInputStyle("border-left-color", "rgba(255, 192, 203, 1)", "Custom CSS - Border Left Color applied on password box does not match"));
                // This and the following style checks compare exact strings. Colors are written as
                // rgba with spaces and an alpha of 1, and sizes in px, so a value written any
                // other way will not match.
                throwErrors.Execute(() => passwordBoxWithCSS.AssertTextInputStyle("border-left-width", "2px", "Custom CSS - Border Left Width applied on password box does not match"));
                throwErrors.Execute(() => passwordBoxWithCSS.AssertTextInputStyle("border-top-color", "rgba(0, 128, 0, 1)", "Custom CSS - Border Top Color applied on password box does not match"));
                throwErrors.Execute(() => passwordBoxWithCSS.AssertTextInputStyle("border-top-width", "5px", "Custom CSS - Border Top Width applied on password box does not match"));
                throwErrors.Execute(() => passwordBoxWithCSS.AssertTextInputStyle("font-size", "15px", "Custom CSS - Font Size applied on password box does not match"));
                throwErrors.Execute(() => passwordBoxWithCSS.AssertTextInputStyle("background-color", "rgba(128, 128, 128, 1)", "Custom CSS - Background Color applied on password box does not match"));
                throwErrors.Execute(() => passwordBoxWithCSS.AssertTextInputStyle("color", "rgba(255, 192, 203, 1)", "Custom CSS - Color applied to input on password box does not match"));

                // 13. Click on OK button and verify the form is submitted without any errors.
                doneButton.Click();
                // The post-back form must have loaded before the lookups below, because those text
                // boxes live on that next form, not on the one just submitted.
                page.WaitForFormSubmit();

                // 14. Verify data on post back form.
                SilverTextBox alphabetTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("e8cb2ad7-96ed-4fb5-9010-476430f72f35");
                SilverTextBox numericValueTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("da1553a2-6e55-4087-9d9f-c8a5b5ef261a");
                SilverTextBox specialCharacterTextBoxAfterFormSubmit = page.GetComponentByID<SilverTextBox>("c1f1047f-a913-4d7e-94cb-81bb7fa1c6cc");
                // Despite its name, this box receives the combination-input value typed into
                // passwordBoxForCombinationInput.
                SilverTextBox textBoxWithDifferentInputType = page.GetComponentByID<SilverTextBox>("4c5d2672-9a5b-4088-b64d-869dab8df4b4");

                // Verifications
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(alphabetTextBoxAfterFormSubmit.Text == "Wave", "Incorrect mapping when passing only alphabets on password box, Expected:'Wave', Getting:" + alphabetTextBoxAfterFormSubmit.Text + "."));
                // Exact string equality, so any trimming, escaping or reformatting of the value
                // during submit would fail these mapping checks.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(numericValueTextBoxAfterFormSubmit.Text == "9039218485", "Incorrect mapping when passing only numeric values on password box, Expected:'9039218485', Getting:" + numericValueTextBoxAfterFormSubmit.Text + "."));
                // Compares against the same literal typed into specialCharactersPasswordBox, which
                // is repeated again inside the failure message.
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(specialCharacterTextBoxAfterFormSubmit.Text == "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Incorrect mapping when passing alphabets on password box, Expected:'\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.', Getting:'" + specialCharacterTextBoxAfterFormSubmit.Text + "'."));
                throwErrors.Execute(() => FrameworkUnitTestAssertion.Assert(textBoxWithDifferentInputType.Text == "A9*p@/h89", "Incorrect mapping when passing combination of alphabet numeric and special characters on password box, Expected:'A9*p@/h89', Getting:" + textBoxWithDifferentInputType.Text + "."));

                // Settles every check routed through the holder in this test. It comes after the
                // last wrapped check so that all of them have run first.
                throwErrors.Assert();
                #endregion
            });
        }

        /// <summary>
        /// Checks data flows that run on startup, auto run, value change and exit, plus one fed by
        /// a saved value. It then moves to a second form where two boxes share an input data name.
        /// </summary>
        [Test]
        /// 1. Open "Data Flow Tests Form" form.
        public void DataFlowTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Only the checks wrapped in Execute use this holder. The load checks and the
                // empty-state checks below are bare asserts.
                ExceptionHolder throwError = new ExceptionHolder();
                // Opens the data-flow form; every lookup before the done click targets this form.
                RunFlowPage formWithPasswordBox = new RunFlowPage(driver, "23b06070-acdf-11e7-9c06-902b34b3f4ae");

                SilverPasswordBox pwdBoxWithDataFlowTriggerAtStart = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("0d54dcfd-8fe6-437a-a247-7ec4f27868ca");
                // Each lookup is followed by an IsLoaded check, so a missing control is reported
                // by name before any data-flow step touches it.
                FrameworkUnitTestAssertion.Assert(pwdBoxWithDataFlowTriggerAtStart.IsLoaded, "Fail: SilverPasswordBox which triggers data flow is not loaded on the form");

                SilverPasswordBox pwdBoxGetsValueByDataFlowAtStartUp = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("ef4befd8-1f05-4e8b-a64e-d2e50da5f87b");
                FrameworkUnitTestAssertion.Assert(pwdBoxGetsValueByDataFlowAtStartUp.IsLoaded, "Fail: SilverPasswordBox which triggers data flow at startup is not loaded on the form");

                SilverPasswordBox updatedPwdBoxOnAutoRun = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("a56b2649-c50e-4be9-b833-d4ac4b1079f5");
                FrameworkUnitTestAssertion.Assert(updatedPwdBoxOnAutoRun.IsLoaded, "Fail: SilverPasswordBox which triggers data flow on auto run trigger is not loaded on the form");

                SilverPasswordBox pwdBoxGetsValueViaDataFlowWhenTriggersIsValueChange = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("4d1b7ad1-0e58-4efd-9484-072574f4b306");
                FrameworkUnitTestAssertion.Assert(pwdBoxGetsValueViaDataFlowWhenTriggersIsValueChange.IsLoaded, "Fail: SilverPasswordBox which triggers data flow on value change is not loaded on the form");

                // Despite its name, this variable holds a password box; it is one of the two boxes
                // expected to follow the value change.
                SilverPasswordBox updatedTextAreaByDataFlowTriggeredOnValueChange = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("c6eb3d59-8c44-4d79-9e4b-3fc214c7a2b0");
                FrameworkUnitTestAssertion.Assert(updatedTextAreaByDataFlowTriggeredOnValueChange.IsLoaded, "Fail: SilverPasswordBox which triggers data flow on run on value change event is not loaded on the form");

                SilverPasswordBox pwdBoxUpdatedByValueChangeOfPwdBoxTriggersDataFlow = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("8479543f-234a-456b-9e93-e972f048619b");
                FrameworkUnitTestAssertion.Assert(pwdBoxUpdatedByValueChangeOfPwdBoxTriggersDataFlow.IsLoaded, "Fail: SilverPasswordBox which triggers data flow on exit is not loaded on the form");

                SilverPasswordBox pwdBoxToTriggerDataFlowViaSavedValueFromFormControl = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("51d36b18-ef16-40d9-bf11-312f7ad5e2fa");
                FrameworkUnitTestAssertion.Assert(pwdBoxToTriggerDataFlowViaSavedValueFromFormControl.IsLoaded, "Fail: SilverPasswordBox is not loaded on the form");

                // Label that must show the value produced by the data flow tied to the saved-value
                // box.
                SilverLabel labelDisplaysValueOfDataFlowAttachedWithControl = formWithPasswordBox.GetComponentByID<SilverLabel>("2bcba316-96b8-4e32-8e4c-6f933ba9758f");

                SilverButton doneButton = formWithPasswordBox.GetComponentByID<SilverButton>("638f4948-963b-4d06-8b83-9235d8383db6");

                //7. Verify behaviour of PasswordBox for all Trigger type.
                // On startup(run at startup)
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxGetsValueByDataFlowAtStartUp.Text == "Wave", "Run At Startup data flow not working on Password Box, Expected:'Wave', Getting:" + pwdBoxGetsValueByDataFlowAtStartUp.Text + "."));

                //Auto run on value change i.e. run on value change setting of PasswordBox when text and numeric input properties are empty.
                updatedPwdBoxOnAutoRun.AssertUntilTextMatch("Wave", "AutoRun data flow not working on Password Box, Expected:Wave", TimeSpan.FromSeconds(7));

                // Initial state of password box and updated password boxes
                pwdBoxWithDataFlowTriggerAtStart.AssertUntilTextMatch("Wave", "Fail: numberSpinnerToTriggerDataFlow not have initial value, expected:'Wave' Getting:'" + pwdBoxWithDataFlowTriggerAtStart.Text + "'");
                // The start box above is matched with the method's default timeout. These two
                // boxes are read without waiting and must still be empty before the value change
                // starts their data flows.
                FrameworkUnitTestAssertion.Assert(pwdBoxGetsValueViaDataFlowWhenTriggersIsValueChange.Text == "", "Fail: expected pwdBoxGetsValueViaDataFlowWhenTriggersIsValueChange should be empty, but it has value '" + pwdBoxGetsValueViaDataFlowWhenTriggersIsValueChange.Text + "'");
                FrameworkUnitTestAssertion.Assert(updatedTextAreaByDataFlowTriggeredOnValueChange.Text == "", "Fail: expected updatedTextAreaByDataFlowTriggeredOnValueChange should be empty, but it has value '" + updatedTextAreaByDataFlowTriggeredOnValueChange.Text + "'");

                // Data flow attached with pwdBoxWithDataFlowTriggerAtStart get trigger(trigger type is Run At Value Change) and update pwdBoxGetsValueViaDataFlowWhenTriggersIsValueChange and updatedTextAreaByDataFlowTriggeredOnValueChange.
                pwdBoxWithDataFlowTriggerAtStart.Text = "Hi";
                // Setting Text to Hi is the value change, and both dependent boxes get up to two
                // seconds to show Hi.
                pwdBoxGetsValueViaDataFlowWhenTriggersIsValueChange.AssertUntilTextMatch("Hi", "Data Flow - Trigger At Value Change not working on Password Box, Expected:Hi", TimeSpan.FromSeconds(2));
                updatedTextAreaByDataFlowTriggeredOnValueChange.AssertUntilTextMatch("Hi", "Run On Value Change data flow not working on Password Box, Expected:Hi", TimeSpan.FromSeconds(2));

                //Data flow attached with pwdBoxWithDataFlowTriggerAtStart get trigger (trigger type is Exit) and update pwdBoxUpdatedByValueChangeOfPwdBoxTriggersDataFlow.
                pwdBoxWithDataFlowTriggerAtStart.Tabout();
                // Tabout produces the exit event, and the exit-triggered box must then show the
                // same Hi as the value-change boxes.
                pwdBoxUpdatedByValueChangeOfPwdBoxTriggersDataFlow.AssertUntilTextMatch("Hi", "Data flow not working when Trigger is Exit only, Expected:Hi", TimeSpan.FromSeconds(2));

                //data flow get executed on saved value of PasswordBox control when the control which executes data flow is other than PasswordBox control.
                pwdBoxToTriggerDataFlowViaSavedValueFromFormControl.Text = "Torsanix";
                // The value is typed and then left with Tabout before the label is checked.
                pwdBoxToTriggerDataFlowViaSavedValueFromFormControl.Tabout();
                // No timeout argument is passed here, so the wait uses whatever default
                // AssertUntilTextMatch applies.
                labelDisplaysValueOfDataFlowAttachedWithControl.AssertUntilTextMatch("Torsanix", "Value does not update on label via data flow.");
                // Submits the first form. The wait that follows uses the spinner rather than
                // WaitForFormSubmit before form 2's controls are looked up.
                doneButton.Click();
                formWithPasswordBox.WaitUntilSpinnerGone();

                // Controls on form 2: the first two share an input data name, and the third is
                // filled by a data flow.
                SilverPasswordBox firstPasswordTextBoxWithSameDataName = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("5de6770d-7354-473f-8086-cd91c002aa50");
                SilverPasswordBox secondPasswordTextBoxWithSameDataName = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("24612f8d-e426-47e2-833b-7a3a3be24b1b");
                SilverPasswordBox thirdPasswordTextBoxWhichUpdatesViaDataFlow = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("445e200b-a920-4030-8fa3-b3b7a584c0ee");

                #region Verifications
                // On form 2
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(firstPasswordTextBoxWithSameDataName.IsLoaded, "Fail: On Form 2: First password text box is not loaded on form load"));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(secondPasswordTextBoxWithSameDataName.IsLoaded, "Fail: On Form 2: Second password text box is not loaded on form load"));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(thirdPasswordTextBoxWhichUpdatesViaDataFlow.IsLoaded, "Fail: On Form 2: Third password text box is not loaded on form load"));
                // Both conditions must hold: the first box holds the constant Hello, and the
                // second box equals it.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(firstPasswordTextBoxWithSameDataName.Text == "Hello" && firstPasswordTextBoxWithSameDataName.Text == secondPasswordTextBoxWithSameDataName.Text, "Fail: On Form 2: Value on both PasswordTextBox 1 and 2 does not match, when both control has same data name. Expected constant value: 'Hello', value On First PasswordTextBox:'" + firstPasswordTextBoxWithSameDataName.Text + "' and Value On Second PasswordTextBox:" + secondPasswordTextBoxWithSameDataName.Text + "."));
                // The third box must start empty, so that its later Hi can only come from the data
                // flow.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(thirdPasswordTextBoxWhichUpdatesViaDataFlow.Text == "", "Fail: On Form 2: PasswordTextBox 3 is expected to be empty on form load, but it has value '" + thirdPasswordTextBoxWhichUpdatesViaDataFlow.Text + "'."));

                // A single edit on the first box must reach both the twin box and the data-flow
                // box below.
                firstPasswordTextBoxWithSameDataName.Text = "Hi";
                throwError.Execute(() => secondPasswordTextBoxWithSameDataName.AssertUntilTextMatch("Hi", "Fail: On Form 2: PasswordTextBox 2 does not get updated when changing value on the PasswordTextBox 1 when both have same input data name."));
                throwError.Execute(() => thirdPasswordTextBoxWhichUpdatesViaDataFlow.AssertUntilTextMatch("Hi", "Fail: On Form 2: PasswordTextBox 3 does not get updated value via data flow, which gets trigger via PasswordTextBox 1 and 2 value change event where PasswordTextBox 1 and 2 have same input data name"));
                #endregion Verifications 
                // Settles the wrapped checks gathered on both forms.
                throwError.Assert();
            });
        }

        /// <summary>
        /// Three boxes each fire a navigation outcome on a different event: value change, exit, and
        /// run on value change. After each navigation, the test returns through the target form's
        /// previous button.
        /// </summary>
        [Test]
        /// 1. Open "Outcome Rule Tests" form.
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This test creates no ExceptionHolder. Every check is a bare assert, and each
                // step depends on the navigation before it.
                RunFlowPage formWithPasswordBox = new RunFlowPage(driver, "3305d3cc-acdd-11e7-9c06-902b34b3f4ae");

                SilverButton doneButton = formWithPasswordBox.GetComponentByID<SilverButton>("e0c56f7c-5dae-43a4-91b3-d86e1b163520");

                SilverPasswordBox passwordBoxWhichTriggersFormNavigationOnCodeChange = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("ae5fc76d-ddd1-4f03-ae2c-f18c0917265b");
                // The load check runs before typing, so a missing box fails here rather than later
                // inside the navigation wait.
                FrameworkUnitTestAssertion.Assert(passwordBoxWhichTriggersFormNavigationOnCodeChange.IsLoaded, "Fail: Password Box which triggers rule on 'Value Change' event is not loaded on form");

                //8. Enter value which will trigger matched scenario rule 
                passwordBoxWhichTriggersFormNavigationOnCodeChange.Text = "admin";
                // Typing admin is the value expected to match the rule. The wait covers the
                // navigation that this value change causes.
                formWithPasswordBox.WaitForFormSubmit();

                // The previous button belongs to the target form, so it can only be looked up
                // after the wait.
                SilverPreviousButton previousButtonOnTargetForm = formWithPasswordBox.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
                FrameworkUnitTestAssertion.Assert(previousButtonOnTargetForm.IsLoaded, "Fail: Previous Button is not loaded on the form");
                // Going back returns to the rule form for the next case.
                previousButtonOnTargetForm.Click();
                formWithPasswordBox.WaitForFormSubmit();

                //11. Enter value which will trigger unmatched scenario rule and matched scenario default rule 
                SilverPasswordBox passwordBoxWhichTriggersFormNavigationOnFocusOut = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("bc862d9d-58e6-46fc-9e2b-5466647d3ebe");
                FrameworkUnitTestAssertion.Assert(passwordBoxWhichTriggersFormNavigationOnFocusOut.IsLoaded, "Fail: Password Box which triggers rule on 'Exit' event is not loaded on form");

                passwordBoxWhichTriggersFormNavigationOnFocusOut.Text = "admin";
                // This box reacts on exit, so Tabout is needed after typing before the navigation
                // can happen.
                passwordBoxWhichTriggersFormNavigationOnFocusOut.Tabout();
                formWithPasswordBox.WaitForFormSubmit();
                // The button is looked up again after each navigation, so the assert checks the
                // button on the form now shown rather than reusing the earlier lookup.
                previousButtonOnTargetForm = formWithPasswordBox.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
                FrameworkUnitTestAssertion.Assert(previousButtonOnTargetForm.IsLoaded, "Fail: Previous Button is not loaded on the form");
                previousButtonOnTargetForm.Click();
                formWithPasswordBox.WaitForFormSubmit();

                //14. Enter value which will trigger unmatched scenario rule and matched scenario default rule 
                SilverPasswordBox passwordBoxWhichExecutesFormNavigationOnCodeChange = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("0a090f90-c825-4022-9ce0-ee5f1cd88074");
                FrameworkUnitTestAssertion.Assert(passwordBoxWhichExecutesFormNavigationOnCodeChange.IsLoaded, "Fail: Password Box which triggers rule on 'Run On Value Change' event is not loaded on form");

                // On this box, the value change alone must navigate, with no Tabout.
                passwordBoxWhichExecutesFormNavigationOnCodeChange.Text = "admin";
                formWithPasswordBox.WaitForFormSubmit();

                previousButtonOnTargetForm = formWithPasswordBox.GetComponentByID<SilverPreviousButton>("064bcf51-98cc-4a44-be05-dc56a96350ee");
                // The final step leaves the test on the target form and does not go back.
                FrameworkUnitTestAssertion.Assert(previousButtonOnTargetForm.IsLoaded, "Fail: Previous Button is not loaded on the form. Outcome rule does not execute when Run Rule On Value Change is true.");
            });
        }

        /// <summary>
        /// Checks that one password box fires four trigger types in turn: run validation, go to
        /// control, run data flow and trigger action.
        /// </summary>
        [Test]
        /// 1. Open "Triggers Tests" form.
        public void TriggersTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage formWithPasswordBox = new RunFlowPage(driver, "43a32b5f-acda-11e7-9c06-902b34b3f4ae");
                ExceptionHolder throwError = new ExceptionHolder();

                SilverPasswordBox passwordBoxWithTrigger = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("41be7e6a-adb3-45a6-b134-78e09695cc36");
                // DataName is assigned on the page model right after lookup, as in the basic test.
                passwordBoxWithTrigger.DataName = "TriggersAppliedPasswordBox";
                FrameworkUnitTestAssertion.Assert(passwordBoxWithTrigger.IsLoaded, "Fail: SilverPasswordBox is not loaded on the form");

                SilverPasswordBox passwordBoxGetUpdatedByDataFlowTriggeredOnRunValidation = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("8d0ce5d3-6c5f-4998-8707-3d3943ca1b8e");
                FrameworkUnitTestAssertion.Assert(passwordBoxGetUpdatedByDataFlowTriggeredOnRunValidation.IsLoaded, "Fail: SilverPasswordBox is not loaded on the form");

                // Box 3: it must first show a fatal validation and later receive a data-flow
                // value.
                SilverPasswordBox passwordBoxWhichValidatesFormAndNavigatesToDoneButtonOnSuccessfulValidation = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("a4795462-289e-4c52-8ea5-3ee6852ac2d3");
                FrameworkUnitTestAssertion.Assert(passwordBoxWhichValidatesFormAndNavigatesToDoneButtonOnSuccessfulValidation.IsLoaded, "Fail: SilverPasswordBox is not loaded on the form");


                // The event button is looked up and checked for load.
                SilverEventButton buttonWhichTriggersDataFlow = formWithPasswordBox.GetComponentByID<SilverEventButton>("536f8860-67bc-4a81-8b00-6fba181491eb");
                FrameworkUnitTestAssertion.Assert(buttonWhichTriggersDataFlow.IsLoaded, "Fail: SilverEventButton is not loaded on the form");

                SilverButton doneButton = formWithPasswordBox.GetComponentByID<SilverButton>("da54c338-5bbc-486b-a083-ad7196cf4f49");

                //5. Verify data flow triggers when value changes in passwordbox with trigger.
                passwordBoxWithTrigger.SetFocus();
                // Focus is placed on the trigger box before each append so the keystrokes reach
                // it; here SetFocus is called twice in a row.
                passwordBoxWithTrigger.SetFocus();
                // Each step appends one letter and then checks a different outcome. J gives a
                // fatal message on box 3, L moves focus to the done button, K after Text set to
                // Test feeds box 2, and H feeds box 3.
                passwordBoxWithTrigger.AppendText("J");
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxWhichValidatesFormAndNavigatesToDoneButtonOnSuccessfulValidation.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidation not working. Fatal validation was expected on Password Box 3 but no validation found."));

                passwordBoxWithTrigger.SetFocus();
                passwordBoxWithTrigger.AppendText("L");
                // The result of WaitUntil is not used. The assert below repeats the focus test, so
                // a timeout surfaces as that assert's failure.
                formWithPasswordBox.WaitUntil(() => doneButton.IsActive(), TimeSpan.FromSeconds(2));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(doneButton.IsActive(), "Trigger Type - GoToControl not working. Done button is expected to get focus."));

                //7. Verify if data calculate and update text of passwordbox PasswordBox 2.
                passwordBoxWithTrigger.SetFocus();
                // Text is replaced with Test before K is appended. The data flow is expected to
                // deliver Test, not the appended letter.
                passwordBoxWithTrigger.Text = "Test";
                passwordBoxWithTrigger.AppendText("K");
                throwError.Execute(() => passwordBoxGetUpdatedByDataFlowTriggeredOnRunValidation.AssertUntilTextMatch("Test", "Trigger Type - RunDataFlow not working on Password Box. Expected data from DataFlow is :'Test' but ", TimeSpan.FromSeconds(2)));

                //9. Verify data flow execution on trigger action of passwordbox with trigger.
                passwordBoxWithTrigger.SetFocus();
                passwordBoxWithTrigger.AppendText("H");
                // Box 3, which carried the fatal validation earlier, must now receive Test through
                // the trigger action within two seconds.
                throwError.Execute(() => passwordBoxWhichValidatesFormAndNavigatesToDoneButtonOnSuccessfulValidation.AssertUntilTextMatch("Test", "Trigger Type - TriggerAction not working. Expected data from DataFlow is :'Test' but ", TimeSpan.FromSeconds(2)));

                // Settles all trigger checks wrapped in Execute.
                throwError.Assert();
            });
        }

        /// <summary>
        /// Checks that visibility and enable rules respond to startup, value change and exit, first
        /// with a true result and then with a false one. It then checks boxes driven by data flow.
        /// </summary>
        [Test]
        /// 1. Open "Visibility Rule Tests" form.
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                ExceptionHolder throwError = new ExceptionHolder();
                RunFlowPage page = new RunFlowPage(driver, "a7418024-ace1-11e7-9c06-902b34b3f4ae");

                // One source box drives every rule. The other boxes differ by which event runs
                // their rule and whether it toggles visibility or enablement.
                SilverPasswordBox passwordBoxWhichTriggersRuleOnValueChange = page.GetComponentByID<SilverPasswordBox>("95571c9c-337a-42a0-ade7-6ff4eb547026");
                SilverPasswordBox passwordBoxGetEnableDisableWhenTriggerIsValueChange = page.GetComponentByID<SilverPasswordBox>("bdbdba44-f103-4510-a81b-dc111fc51da7");
                SilverPasswordBox passwordBoxGetEnableDisableWhenTriggerWhenExit = page.GetComponentByID<SilverPasswordBox>("24ba7e47-3394-46fe-a68e-0e1f16e464c6");
                SilverPasswordBox passwordBoxGetEnableDisableForRunOnValueChange = page.GetComponentByID<SilverPasswordBox>("99d94230-c258-4d35-9c65-9fe4f2e9b9ac");
                SilverPasswordBox initiallyDisabledPasswordBox = page.GetComponentByID<SilverPasswordBox>("a441e564-f3a5-4cb5-813b-132fdf0a4a25");
                SilverPasswordBox passwordBoxGetHideShowWhenTriggerIsValueChange = page.GetComponentByID<SilverPasswordBox>("1c1d8417-f83e-4961-8cf9-41f2dd5e741c");
                SilverPasswordBox passwordBoxGetHideShowWhenTriggerWhenExit = page.GetComponentByID<SilverPasswordBox>("4d8469c4-e3be-499a-a325-f4129315ae4c");
                SilverPasswordBox passwordBoxGetHideShowWhenForRunOnValueChange = page.GetComponentByID<SilverPasswordBox>("859b51a0-40d3-4fee-b60d-8299c6ab6536");
                SilverPasswordBox initiallyHiddenPasswordBox = page.GetComponentByID<SilverPasswordBox>("ba9fa1a0-6d9d-4641-8add-1bd58ece23a5");

                // Verify password bo which executes rule on startup.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetHideShowWhenTriggerWhenExit.IsHiddenWithWait(), "Password Box is expected to hidden when Run rule at start up is true"));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetEnableDisableWhenTriggerIsValueChange.IsDisabledWithWait(), "Password Box is execpted to be disabled when Run rule at start up is true"));

                // Trigger visibility and enable disable rule with trigger type as value changed.
                passwordBoxWhichTriggersRuleOnValueChange.Text = "admin";

                // Typing admin makes the rules true, and each target gets up to ten seconds to
                // become visible or enabled.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetHideShowWhenTriggerIsValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get visible when rule gets trigger on value change, but it is hidden."));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetEnableDisableWhenTriggerIsValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get enable when rule gets trigger on value change, but it is disabled"));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetHideShowWhenForRunOnValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get visible when rule run on value change, but it is hidden."));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetEnableDisableForRunOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get enable when rule run on value change, but it is disabled"));
                // The initially hidden and initially disabled boxes must also follow the true
                // rule.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyHiddenPasswordBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Initially  hidden Password Box is expected to get visible when rule gets trigger on value change, but it is hidden."));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyDisabledPasswordBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Initially disabled Password Box is expected to get enable when rule gets trigger on value change, but it is disabled"));

                // Trigger visibility and enable disable rule with trigger type as Exit.                
                passwordBoxWhichTriggersRuleOnValueChange.Tabout();
                // Tabout from the source box is the exit event, so the exit-driven boxes are
                // expected to change only at this point.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetHideShowWhenTriggerWhenExit.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden."));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetEnableDisableWhenTriggerWhenExit.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled"));
                // Trigger visibility and enable disable rule with trigger type as value changed when result of rule is false.
                passwordBoxWhichTriggersRuleOnValueChange.Text = Keys.Backspace;
                // The value just assigned is Selenium's Backspace key code rather than text. The
                // checks below expect every value-change rule to evaluate false and reverse the
                // earlier state.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetHideShowWhenTriggerIsValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible."));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetEnableDisableWhenTriggerIsValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable"));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetHideShowWhenForRunOnValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible."));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetEnableDisableForRunOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable"));
                // Both initially configured boxes must return to hidden and disabled when the rule
                // turns false.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyHiddenPasswordBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Initially hidden Password Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible."));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyDisabledPasswordBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Initially disabled Password Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable"));

                // A second Tabout lets the exit-driven rules run on the changed value.
                passwordBoxWhichTriggersRuleOnValueChange.Tabout();

                // Trigger visibility and enable disable rule with trigger type as Exit when result of rule is false.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetHideShowWhenTriggerWhenExit.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible."));
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(passwordBoxGetEnableDisableWhenTriggerWhenExit.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Password Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable"));

                // Settles the rule checks before the data-flow section; the checks after this call
                // are bare asserts.
                throwError.Assert();

                // Verify password boxes with visibility and enable disable metode calling from DF.
                SilverPasswordBox passwordBoxWhichBecomesVisibleOnDataFlow = page.GetComponentByID<SilverPasswordBox>("922428e4-43b7-46b5-a325-2e52e1cfc0f8");
                // These boxes get their state from a data flow through flow inputs and are read
                // with the waiting variants at their default timeouts.
                SilverPasswordBox passwordBoxWhichBecomesEnabledOnDataFlow = page.GetComponentByID<SilverPasswordBox>("c074ed31-fa87-41d5-b23b-1ef881999bcc");
                SilverPasswordBox passwordBoxWhichHidesOnDataFlow = page.GetComponentByID<SilverPasswordBox>("7616c090-42fa-4803-a978-44531f6e0d5e");
                SilverPasswordBox passwordBoxWhichBecomesDisableOnDataFlow = page.GetComponentByID<SilverPasswordBox>("46695c7f-52fc-4281-a6e2-2377139b9a27");

                // Two boxes given true must end enabled and visible, and two given false must end
                // hidden and disabled.
                FrameworkUnitTestAssertion.Assert(passwordBoxWhichBecomesEnabledOnDataFlow.IsEnabledWithWait(), "Fail : Given true to its FlowInput then also passwordBoxEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(passwordBoxWhichHidesOnDataFlow.IsHiddenWithWait(), "Fail : Given false to its FlowInput then also passwordBoxHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(passwordBoxWhichBecomesDisableOnDataFlow.IsDisabledWithWait(), "Fail : Given false to its FlowInput then also passwordBoxDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(passwordBoxWhichBecomesVisibleOnDataFlow.IsVisibleWithWait(), "Fail : Given true to its FlowInput then also passwordBoxVisibleFromFlowData is not visible on form ");

            });
        }

        /// <summary>
        /// Checks validation rules with custom styles on three trigger events and at startup, then
        /// an overridden required message, initially hidden boxes and form-level validation on the
        /// next form. It ends with a navigation to a further form.
        /// </summary>
        [Test]
        /// 1. Open "Validation Rule With Custom Style Tests" form.
        public void ValidationRuleWithCustomStyleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage formWithPasswordBox = new RunFlowPage(driver, "451ec9b7-ad8a-11e7-9c06-902b34b3f4ae");
                ExceptionHolder throwError = new ExceptionHolder();

                // The navigation button is used twice: first to raise the overridden required
                // message, then to submit after the checkbox is set.
                SilverButton formNavigationButton = formWithPasswordBox.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");
                FrameworkUnitTestAssertion.Assert(formNavigationButton.IsLoaded, "Fail: SilverButton is not loaded on the form");

                SilverPasswordBox pwdBoxExecutesRuleOnValueChange = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("552e6948-b99c-4456-a558-3905fcea7e67");
                FrameworkUnitTestAssertion.Assert(pwdBoxExecutesRuleOnValueChange.IsLoaded, "Fail: SilverPasswordBox which trigger rule on value change event is not loaded on the form");

                SilverPasswordBox pwdBoxWhichTriggersRuleOnValueChange = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("3c115165-8484-4e09-8e1f-540f2efd628a");
                FrameworkUnitTestAssertion.Assert(pwdBoxWhichTriggersRuleOnValueChange.IsLoaded, "Fail: SilverPasswordBox which trigger rule on value change event is not loaded on the form");

                SilverPasswordBox pwdBoxWhichTriggersRuleOnFocusOut = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("397cb515-81c3-4587-a9c7-6ecba7cadb0d");
                FrameworkUnitTestAssertion.Assert(pwdBoxWhichTriggersRuleOnFocusOut.IsLoaded, "Fail: SilverPasswordBox which trigger rule on exit event is not loaded on the form");

                // This box has a warning-level rule that runs at startup, so it must show a
                // warning as soon as the form loads.
                SilverPasswordBox pwdBoxWithWarningValidationAndRuleRunOnStartup = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("bf35e035-fd04-4d15-88d1-8073bb15520a");
                FrameworkUnitTestAssertion.Assert(pwdBoxWithWarningValidationAndRuleRunOnStartup.IsLoaded, "Fail: SilverPasswordBox which trigger rule on startup is not loaded on the form");

                #region Verifications

                // 1. Verify border and background color when fatal validations is shown because of validation rule executing on perticular event and input value is wrong.
                pwdBoxExecutesRuleOnValueChange.Text = "ad";
                // In this box and the next two, ad must break the rule and admin must satisfy it.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxExecutesRuleOnValueChange.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change"));
                // Surrounded-border style: all four sides are expected in one color, with a
                // separate background color on the text input.
                throwError.Execute(() => pwdBoxExecutesRuleOnValueChange.AssertBorderStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on password box does not match for break level as fatal"));
                throwError.Execute(() => pwdBoxExecutesRuleOnValueChange.AssertBorderStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on password box does not match for break level as fatal"));
                throwError.Execute(() => pwdBoxExecutesRuleOnValueChange.AssertBorderStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on password box does not match for break level as fatal"));
                throwError.Execute(() => pwdBoxExecutesRuleOnValueChange.AssertBorderStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on password box does not match for break level as fatal"));
                throwError.Execute(() => pwdBoxExecutesRuleOnValueChange.AssertTextInputStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as fatal background color does not match"));

                // Setting the passing value must clear every validation on this box.
                pwdBoxExecutesRuleOnValueChange.Text = "admin";
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxExecutesRuleOnValueChange.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change"));

                // 2. Verify border and background color when fatal validations is shown because of validation rule executing on perticular event and input value is wrong.
                pwdBoxWhichTriggersRuleOnValueChange.Text = "ad";
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxWhichTriggersRuleOnValueChange.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed"));
                // Underline style while the box has focus: left, top and right share one color,
                // and the bottom has its own.
                throwError.Execute(() => pwdBoxWhichTriggersRuleOnValueChange.AssertBorderStyle("border-left-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on password box"));
                throwError.Execute(() => pwdBoxWhichTriggersRuleOnValueChange.AssertBorderStyle("border-top-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on password box"));
                throwError.Execute(() => pwdBoxWhichTriggersRuleOnValueChange.AssertBorderStyle("border-right-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on password box"));
                throwError.Execute(() => pwdBoxWhichTriggersRuleOnValueChange.AssertBorderStyle("border-bottom-color", "rgba(230, 0, 0, 1)", "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on password box"));

                // Verify Border style when focus moves out from password box
                pwdBoxWithWarningValidationAndRuleRunOnStartup.AppendText("as");
                // Appending to another box and hovering it moves attention away from the underline
                // box. Its three non-bottom sides must then change color, while the bottom keeps
                // its color.
                pwdBoxWithWarningValidationAndRuleRunOnStartup.Hover();
                throwError.Execute(() => pwdBoxWhichTriggersRuleOnValueChange.AssertBorderStyle("border-left-color", "rgba(128, 128, 128, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is not on password box"));
                throwError.Execute(() => pwdBoxWhichTriggersRuleOnValueChange.AssertBorderStyle("border-top-color", "rgba(128, 128, 128, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is not on password box"));
                throwError.Execute(() => pwdBoxWhichTriggersRuleOnValueChange.AssertBorderStyle("border-right-color", "rgba(128, 128, 128, 1)", "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is not on password box"));
                throwError.Execute(() => pwdBoxWhichTriggersRuleOnValueChange.AssertBorderStyle("border-bottom-color", "rgba(230, 0, 0, 1)", "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is not on password box"));
                // Verify that validation gets remove on passing correct value on password box.
                pwdBoxWhichTriggersRuleOnValueChange.Text = "admin";
                // Setting the passing value must clear every validation on this box.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxWhichTriggersRuleOnValueChange.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed"));

                // 3. Verify border and background color when fatal validations is shown because of validation rule executing on perticular event and input value is wrong.
                pwdBoxWhichTriggersRuleOnFocusOut.Text = "ad";
                // This box reacts on exit, so Tabout is needed both for the failing value and for
                // the passing one.
                pwdBoxWhichTriggersRuleOnFocusOut.Tabout();
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxWhichTriggersRuleOnFocusOut.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to is Exit"));
                // Verify that validation gets remove on passing correct value on password box.
                pwdBoxWhichTriggersRuleOnFocusOut.Text = "admin";
                pwdBoxWhichTriggersRuleOnFocusOut.Tabout();
                // The exit-triggered validation must clear after the passing value is left with
                // Tabout.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxWhichTriggersRuleOnFocusOut.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Exit"));

                // 4. Verify if warning validaation is shown on form load.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxWithWarningValidationAndRuleRunOnStartup.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"), "Warning Validation is not shown on form load, when run rule at startup is true."));
                // The warning is found by searching all warning messages for the exact text. The
                // border and background expectations match the fatal surround style above.
                throwError.Execute(() => pwdBoxWithWarningValidationAndRuleRunOnStartup.AssertBorderStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on password box does not match for break level as warning"));
                throwError.Execute(() => pwdBoxWithWarningValidationAndRuleRunOnStartup.AssertBorderStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on password box does not match for break level as warning"));
                throwError.Execute(() => pwdBoxWithWarningValidationAndRuleRunOnStartup.AssertBorderStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on password box does not match for break level as warning"));
                throwError.Execute(() => pwdBoxWithWarningValidationAndRuleRunOnStartup.AssertBorderStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on password box does not match for break level as warning"));
                throwError.Execute(() => pwdBoxWithWarningValidationAndRuleRunOnStartup.AssertTextInputStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as warning background color does not match"));
                // Verify that validation gets remove on passing correct value on password area.
                pwdBoxWithWarningValidationAndRuleRunOnStartup.Text = "admin";
                // The box had as appended earlier; setting admin replaces that value and must
                // clear the startup warning.
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxWithWarningValidationAndRuleRunOnStartup.WaitUntilAllValidationsGone(), "Warning Validation is displayed though rule evaluates true, when rule run at startup"));

                #endregion Verify Custom style for validation

                #region Verify override of required validation message
                // 13. Verify that the provided overridden required message on PasswordBox is being used.
                SilverPasswordBox pwdBoxWithOverrideRequiredMessageProperty = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("0f847e01-6f02-4f66-a493-3bbce35d5957");
                // Clicking navigation while this box is empty must show the overridden required
                // message instead of the default one.
                formNavigationButton.Click();
                throwError.Execute(() => FrameworkUnitTestAssertion.Assert(pwdBoxWithOverrideRequiredMessageProperty.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message "));
                pwdBoxWithOverrideRequiredMessageProperty.Text = "admin";
                // Bare assert outside the holder; the box must lose its required message once
                // admin is entered.
                FrameworkUnitTestAssertion.Assert(pwdBoxWithOverrideRequiredMessageProperty.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on pwdBoxWithOverrideRequiredMessageProperty ");
                #endregion Verify override of required validation message

                // Two boxes that must be hidden on load, checked before the checkbox changes
                // anything.
                SilverPasswordBox secondary_pwdBoxForTestingInitiallyHiddenAsTrue = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("1f463749-2048-4be7-b57f-fb1a4e242d3e");
                SilverPasswordBox secondary_pwdBoxForTestingInitiallyHiddenAsFalse = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("addb02d0-d40a-41eb-9946-99f42cc0b322");
                SilverCheckBox chkVisibilityAndEnableOrDisableOfPwdBoxes = formWithPasswordBox.GetComponentByID<SilverCheckBox>("50b508fe-ca2c-401a-a291-0bbfa8a4cac7");

                FrameworkUnitTestAssertion.Assert(secondary_pwdBoxForTestingInitiallyHiddenAsTrue.IsHiddenWithWait(), "PasswordTextbox control with required outcome does not obey the initially visible false on form.");
                FrameworkUnitTestAssertion.Assert(secondary_pwdBoxForTestingInitiallyHiddenAsFalse.IsHiddenWithWait(), "PasswordTextbox control with validation applied on it by rule does not obey the initially visible false on form.");
                // The checkbox is set and the navigation button clicked, and the wait covers the
                // submit. The form-level controls below belong to the next form.
                chkVisibilityAndEnableOrDisableOfPwdBoxes.Value = true;
                formNavigationButton.Click();
                formWithPasswordBox.WaitForFormSubmit();

                SilverPasswordBox passwordBoxWith_FatalValidation_OnFormLevel = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("0055c7c5-e17d-4c43-8d74-c7ad0d265e9c");
                SilverPasswordBox pwdBoxWith_WarningValidation_OnFormLevel = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("608222be-4699-4af0-bbc3-d56c9fa48880");
                SilverButton doneButton = formWithPasswordBox.GetComponentByID<SilverButton>("0b643976-1599-4660-9783-326ee1a5bb6c");
                // Clicking done on the next form must raise the rule message at both the fatal and
                // the warning level.
                doneButton.Click();
                FrameworkUnitTestAssertion.Assert(passwordBoxWith_FatalValidation_OnFormLevel.HasValidationWithMessage("Validation Rule Broken"), "Fail: Validation on Password Box labelled as 'Fatal Level Password Box At Form Level' does not appear when validation rule failed");
                FrameworkUnitTestAssertion.Assert(pwdBoxWith_WarningValidation_OnFormLevel.HasValidationWithMessage("Validation Rule Broken"), "Fail: Validation on Password Box labelled as 'Warning Level Password Box At Form Level' does not appear when validation rule failed");

                // Each call takes an outline, a display mode and two colors for the broken state;
                // the valid state below is checked with other colors.
                passwordBoxWith_FatalValidation_OnFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                pwdBoxWith_WarningValidation_OnFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 64, 64, 1)", "rgba(128, 202, 255, 1)");
                // Both boxes get admin, but only the warning box is left with Tabout before the
                // checks.
                passwordBoxWith_FatalValidation_OnFormLevel.Text = "admin";

                pwdBoxWith_WarningValidation_OnFormLevel.Text = "admin";
                pwdBoxWith_WarningValidation_OnFormLevel.Tabout();
                FrameworkUnitTestAssertion.Assert(passwordBoxWith_FatalValidation_OnFormLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textarea if rule run with correct input value.");
                // Passing rules also show a valid message, which is checked after the failing
                // messages are gone.
                FrameworkUnitTestAssertion.Assert(passwordBoxWith_FatalValidation_OnFormLevel.HasValidMessage("PasswordBox value is valid"), "Fail: Valid validation message on PasswordBox labelled as 'Fatal Level PasswordBox At Form Level' does not found after sending valid value to it.");
                FrameworkUnitTestAssertion.Assert(pwdBoxWith_WarningValidation_OnFormLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textarea if rule run with correct input value.");
                FrameworkUnitTestAssertion.Assert(pwdBoxWith_WarningValidation_OnFormLevel.HasValidMessage("PasswordBox value is valid"), "Fail: Valid validation message on PasswordBox labelled as 'Warning Level PasswordBox At Form Level' does not found after sending valid value to it.");

                // Both levels must show the same valid-state colors.
                passwordBoxWith_FatalValidation_OnFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(112, 48, 160, 1)", "rgba(55, 255, 146, 1)");
                pwdBoxWith_WarningValidation_OnFormLevel.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(112, 48, 160, 1)", "rgba(55, 255, 146, 1)");
                doneButton.Click();
                formWithPasswordBox.WaitForFormSubmit();
                // This GUID matches the alphabets-only box in BasicPropertyTest, so finding it
                // loaded shows the navigation reached that form.
                SilverPasswordBox pwdBoxTakesInput_WithNoDataName_OnFormNavFormCtrl = formWithPasswordBox.GetComponentByID<SilverPasswordBox>("1357144e-7ca8-4d75-89aa-3307668edf21");
                FrameworkUnitTestAssertion.Assert(pwdBoxTakesInput_WithNoDataName_OnFormNavFormCtrl.IsLoaded, "PasswordTextbox for alphabates only is not loaded on 'Basic Test Form' inside 'SilverPasswordTextbox' folder");

                // Settles the checks wrapped in Execute; the form-level checks above it are bare
                // asserts.
                throwError.Assert();

            });
        }
        #endregion
    }
}
