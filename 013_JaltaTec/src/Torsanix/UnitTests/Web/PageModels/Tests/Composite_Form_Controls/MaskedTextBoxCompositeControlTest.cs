/*
 * Runs one browser session against a flow form that holds masked text boxes of several value
 * types, plus a Next and a Done button. Each control is looked up by its fixed ID and checked for
 * being loaded. The test then checks help and label text, the exit-only value-change behaviour,
 * the validation messages for missing or badly formatted input, and the values shown after a valid
 * submit. All steps share one RunFlowPage and must run in the order written, because later checks
 * depend on the text typed and the validations raised by earlier ones.
 */
#nullable disable
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;

namespace Torsanix.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// One test covers every value type in a single pass, because each phase builds on the form
        /// state left by the previous one; splitting it would mean reloading the flow and repeating
        /// the setup steps.
        /// </summary>
        [Test]
        public void BasicTestOfAllValueTypes()
        {
            // The whole scenario runs inside the callback, so the driver is only used within the
            // session that WebTestRunner sets up for it.
            WebTestRunner.RunTest(driver =>
            {
                // The string is the ID of the flow to start; it is passed through as is.
                RunFlowPage runForm = new RunFlowPage(driver, "1de95d59-3f0d-11eb-9cfd-902b34b3f4ae");
                // Waiting for the portal spinner first keeps the component lookups below from
                // running against a form that is still loading.
                runForm.WaitForPortalSpinner();

                // Each control is fetched by its designer ID and then asserted as loaded, so a
                // missing control fails here with its designer name rather than later as a
                // confusing value or validation mismatch. The same pattern repeats for every
                // control down to the GetValue box.
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlGeneralValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("d9842c66-b26c-4d75-b03e-f770ad3c2775");
                // The quoted name in each failure message is the control's name on the form, used
                // only to make the report readable.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlGeneralValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'GeneralValueType' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlNumberValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("9676b28a-0200-48db-a6dc-0544e7491e4a");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlNumberValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'NumberValueType' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlDecimalValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("7d020768-b3ff-430e-8a6e-da3aab948653");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlDecimalValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'DecimalValueType' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlCurrencyValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("e7d40b60-b861-40cf-8c93-a8161bf513fa");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlCurrencyValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'CurrencyValueType' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlEmailValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("69c383c6-e3f6-4309-a4c2-5bb2b480ab45");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlEmailValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'EmailValueType' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlSSNValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("99be2ee9-d3ac-4a2b-b167-59abb69b3f04");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlSSNValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'SSNValueType' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlCustomValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("83b6f175-47e7-48e2-a947-6a04c845b470");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlCustomValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'CustomValueType' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlPhoneNumberValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("920ad52f-dd48-4bc2-892a-a3198978a56a");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlPhoneNumberValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'PhoneNumberValueType' is not loaded on the form");
                // The Next button serves two roles below: it is the control expected to receive
                // focus after tabbing out of a masked box, and clicking it triggers validation
                // and, later, the submit.
                ButtonCompositeControl buttonCompositeControlNext = runForm.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControlNext.IsLoaded, "Fail: " + nameof(ButtonCompositeControl) + " as 'Next' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlOverrideRequiredMessage = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("a22e716a-e7d1-47cc-aef0-633117e487d0");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlOverrideRequiredMessage.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'Testing Override Required Message' is not loaded on the form");
                // This box is expected to push its value to the flow only when it loses focus, and
                // the GetValue box below is expected to display that value through a data flow, so
                // the pair lets the test see when the value change is raised.
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlFieldLossFocus = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("304bf442-508a-4bc4-9f98-2da4c0fd0e64");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlFieldLossFocus.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'RaiseValueChangeEventOnlyOnExit' is not loaded on the form");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControlGetValue = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("67de838e-1540-44bf-85f2-60acd01811ab");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlGetValue.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'MaskdTextBoxGetValue' is not loaded on the form");

                #region Common Test Cases

                // Testing help message
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlGeneralValueType.HelpMessage == WebTestConstants.HelpMessage,
                    "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" +
                    maskedTextBoxCompositeControlGeneralValueType.HelpMessage + "'");

                // The second argument describes where the expected label comes from; it feeds the
                // failure message, not the check itself. The three calls cover a label set by data
                // name, a static label and one supplied by data flow.
                maskedTextBoxCompositeControlSSNValueType.AssertLabelText("SSNValueType", "when provided via data name from flow designer level");
                maskedTextBoxCompositeControlPhoneNumberValueType.AssertLabelText("PhoneNumberValueType", "when provided as Static from form designer level");
                maskedTextBoxCompositeControlOverrideRequiredMessage.AssertLabelText("Testing Override Required Message", "when provided via data flow");

                #endregion

                #region RaiseValueChangeEventOnlyOnExit

                // Typing here must neither move focus away nor update the linked GetValue box
                // until the control is exited.
                maskedTextBoxCompositeControlFieldLossFocus.Text = "Hello";

                // Verifying that control does not loose focus after performing key action on it
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlFieldLossFocus.IsActiveWithWait(),
                    "MaskedTextBoxCompositeControl as 'RaiseValueChangeEventOnlyOnExit' looses focus after performing send keys on it");

                // Verifying value is shown on the control after providing value
                maskedTextBoxCompositeControlFieldLossFocus.AssertUntilTextMatch("Hello", 10, "Control does not gets value when providing value on it.");

                // Verifying value does not reflect via data flow when no exit event is performed
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlGetValue.Text == string.Empty,
                    "MaskedTextBox get value via data flow even when control does not looses focus, Expected:'empty value', Getting:" + maskedTextBoxCompositeControlGetValue.Text + ".");

                // Verifying value is reflected via data flow when exit event is performed

                maskedTextBoxCompositeControlFieldLossFocus.Tabout();
                // Tabbing out is expected to land on Next, which shows the exit event really
                // happened before the propagated value is checked.
                FrameworkUnitTestAssertion.Assert(buttonCompositeControlNext.IsActiveWithWait(),
                    "ButtonCompositeControl as 'Next' does not get focus after tabbing out form " + nameof(MaskedTextBoxCompositeControl) + " as 'RaiseValueChangeEventOnlyOnExit'");

                // AssertUntilTextMatch retries for up to the given limit, because the value
                // reaches the GetValue box asynchronously through the flow after the exit event.
                maskedTextBoxCompositeControlGetValue.AssertUntilTextMatch("Hello", 10, "RaiseValueChangeEventOnlyOnExit property not working correctly. " + nameof(MaskedTextBoxCompositeControl) + " as 'MaskdTextBoxGetValue' does not get value via DF after exit event.");

                #endregion

                #region Test validations

                // Setting up invalid test data for each masked text box of different value types 
                maskedTextBoxCompositeControlEmailValueType.Text = "admin.com";
                // Four digits are too few for an SSN, so the check at the SSN validation step
                // expects a format message rather than a required one. The general, number,
                // decimal, currency and override boxes are left empty on purpose so that they
                // raise required validations.
                maskedTextBoxCompositeControlSSNValueType.Text = "8888";
                // Likewise four digits cannot fill a phone number mask.
                maskedTextBoxCompositeControlPhoneNumberValueType.Text = "9999";
                // The custom box carries an email-style mask, so text without an at sign should
                // fail it.
                maskedTextBoxCompositeControlCustomValueType.Text = "admin.com";
                // Clicking Next with invalid and empty boxes is what makes the validation messages
                // checked below appear.
                buttonCompositeControlNext.Click();

                // Verifying validations for masked text boxes of different value types
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlGeneralValueType.HasValidationWithMessage("'GeneralValueType' must be specified"),
                    "Validation is not shown when no input is given on masked text box of general value type");
                // Empty boxes show the required message built from the control's name, while boxes
                // with bad text show a type-specific "Please enter valid" message instead.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlNumberValueType.HasValidationWithMessage("'NumberValueType' must be specified"),
                    "Validation is not shown when no input is given on masked text box of number value type");
                // The email box holds text with no at sign, so the email format message is
                // expected.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlEmailValueType.HasValidationWithMessage("Please enter valid EmailAddress"),
                    "Validation is not shown for invalid email format given on masked text box of email address value type");
                // The SSN box holds only four digits, so the SSN format message is expected.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlSSNValueType.HasValidationWithMessage("Please enter valid SSN"),
                    "Validation is not shown for invalid SSN format given on masked text box of SSN value type");
                // The phone box holds only four digits, so the phone number format message is
                // expected.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlPhoneNumberValueType.HasValidationWithMessage("Please enter valid PhoneNumber"),
                    "Validation is not shown for invalid phone number format given on masked text box of phone number value type");
                // The custom message differs from the email one even though the mask is
                // email-shaped, so this check tells the custom type apart from the email type.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlCustomValueType.HasValidationWithMessage("Please enter valid text"),
                    "Validation is not shown for invalid email address format given on masked text box of custom value type having masking for email address");

                // Verify required validaiton override functionality 

                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlOverrideRequiredMessage.HasValidationWithMessage("Testing Override Required Message"),
                    "Default required Message is not getting override with given required Message ");

                // Focusing and then tabbing out of the still-empty box checks that a blur on an
                // empty required control keeps the overridden message instead of clearing it.
                maskedTextBoxCompositeControlOverrideRequiredMessage.SetFocus();
                // Waiting for focus before tabbing out makes sure the following Tabout starts from
                // this box.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlOverrideRequiredMessage.IsActiveWithWait(), "MaskedTextBoxCompositeControl as 'Testing Override Required Message' does not have focus on it");
                // Focus is expected to move straight to Next after this box.
                maskedTextBoxCompositeControlOverrideRequiredMessage.Tabout();
                // Next must gain focus here, otherwise the tab-out did not leave the empty box and
                // the check below would prove nothing.
                FrameworkUnitTestAssertion.Assert(buttonCompositeControlNext.IsActiveWithWait(),
                    "ButtonCompositeControl as 'Next' does not have focus after tabbing out from the masked MaskedTextBox");

                // The overridden text must still be shown after the blur; if the box cleared its
                // validation on exit, this assertion fails.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlOverrideRequiredMessage.HasValidationWithMessage("Testing Override Required Message"),
                    "Validation gets hide when tabbing out from an empty control");

                // Assert all validations are gone by setting data
                maskedTextBoxCompositeControlOverrideRequiredMessage.Text = "123456";

                // WaitUntilAllValidationsGone is polled rather than checked once, since validation
                // clears after the typed value is processed; "123456" is treated as enough input
                // to satisfy the required rule.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlOverrideRequiredMessage.WaitUntilAllValidationsGone(),
                                                                "Fail: Fatal validation still visible on OverrideRequiredMessageMaskedTextBox ");

                // Verifying the masked text box of decimal with 2 validations
                string[] issuesArrayDecimal = maskedTextBoxCompositeControlDecimalValueType.GetAllIssues();
                // The decimal box was never given text, so it is expected to carry exactly two
                // issues at once: the required one and the decimal format one. A count other than
                // 2 means a rule is missing or an extra one appeared.
                FrameworkUnitTestAssertion.Assert(issuesArrayDecimal.Length == 2,
                    $"Validation count on tool-tip on masked text box of decimal value type does not match: Expected - 2, Getting - {issuesArrayDecimal.Length}");
                // Contains here is the LINQ array check, so the message must match an entry
                // exactly, not as a substring.
                FrameworkUnitTestAssertion.Assert(issuesArrayDecimal.Contains("'DecimalValueType' must be specified"),
                    "'DecimalValueType must be specified' validation message not found on tool-tip when hovered on masked text box of decimal value type for no input");
                // The format message is expected alongside the required one even with no input at
                // all.
                FrameworkUnitTestAssertion.Assert(issuesArrayDecimal.Contains("Please enter valid Decimal"),
                    "'Please enter valid Decimal' validation message not found on tool-tip when hovered on masked text box of decimal value type for no input");

                // Verifying masked text box of currency with 2 validations
                string[] issuesArrayCurrency = maskedTextBoxCompositeControlCurrencyValueType.GetAllIssues();
                // The currency box was never given text either, so it is expected to report the
                // same pair of required and format issues.
                FrameworkUnitTestAssertion.Assert(issuesArrayCurrency.Length == 2,
                    $"Validation count on tool-tip on masked text box of currency value type does not match: Expected - 2, Getting - {issuesArrayCurrency.Length}");
                // The exact text of this required message is also matched in full.
                FrameworkUnitTestAssertion.Assert(issuesArrayCurrency.Contains("'CurrencyValueType' must be specified"),
                    "''CurrencyValueType must be specified' validation message not found on tool-tip when hovered on masked text box of currency value type for no input");
                // As with the decimal box, the currency format message is expected alongside the
                // required one even when the box is empty.
                FrameworkUnitTestAssertion.Assert(issuesArrayCurrency.Contains("Please enter valid Currency"),
                    "'Please enter valid Currency' validation message not found on tool-tip when hovered on masked text box of currency value type for no input");

                // Assert all Validations are Gone For All Masked Text Boxes
                maskedTextBoxCompositeControlGeneralValueType.Text = "Torsanix";
                // From here each box gets valid input and must shed every validation before the
                // next one is filled, so a failure points at a single value type.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlGeneralValueType.WaitUntilAllValidationsGone(),
                    "Validation is displayed for valid input on masked text box of general value type");

                // The stray letters around the digits are expected to be dropped by the number
                // mask: the mapping check further down expects "A5555550123t" to end up as
                // "5555550123".
                maskedTextBoxCompositeControlNumberValueType.Text = "A5555550123t";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlNumberValueType.WaitUntilAllValidationsGone(),
                    "Validation is displayed for valid input on masked text box of number value type");

                // Likewise "A4.4t" is expected to be kept as "4.4", which the mapping check
                // confirms after submit.
                maskedTextBoxCompositeControlDecimalValueType.Text = "A4.4t";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlDecimalValueType.WaitUntilAllValidationsGone(),
                    "Validation is displayed for valid input on masked text box of decimal value type");

                // A plain whole number is expected to be valid currency input and to map back as
                // "100".
                maskedTextBoxCompositeControlCurrencyValueType.Text = "100";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlCurrencyValueType.WaitUntilAllValidationsGone(),
                    "Validation is displayed for valid input on masked text box of currency value type");

                // A well-formed address replaces the earlier text without an at sign, which should
                // clear the email format validation.
                maskedTextBoxCompositeControlEmailValueType.Text = "admin@sample.example";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlEmailValueType.WaitUntilAllValidationsGone(),
                    "Validation is displayed for valid input on masked text box of email address value type");

                // Only the nine digits of "A555550123t" are expected to survive; after submit the
                // SSN box is expected to show them grouped 3-2-4 as "555-55-0123".
                maskedTextBoxCompositeControlSSNValueType.Text = "A555550123t";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlSSNValueType.WaitUntilAllValidationsGone(),
                    "Validation is displayed for valid input on masked text box of SSN value type");

                // The ten digits are expected to be grouped by the phone mask; after submit
                // "A5555550123t" should read "(555) 555-0123".
                maskedTextBoxCompositeControlPhoneNumberValueType.Text = "A5555550123t";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlPhoneNumberValueType.WaitUntilAllValidationsGone(),
                    "Validation is displayed for valid input on masked text box of phone number value type");

                // The same address is expected to satisfy the custom email-style mask and map back
                // unchanged.
                maskedTextBoxCompositeControlCustomValueType.Text = "admin@sample.example";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlCustomValueType.WaitUntilAllValidationsGone(),
                    "Validation is displayed for valid input on masked text box of custom value type having email address custom mask");

                #endregion

                // With every box now valid, this second Next click is expected to submit instead
                // of only showing validations.
                buttonCompositeControlNext.Click();
                // Waiting for the submit to finish keeps the lookups below from finding controls
                // of the form that was just left.
                runForm.WaitForFormSubmit();

                // The Done button is looked up first to confirm that the follow-up form has
                // loaded.
                ButtonCompositeControl buttonCompositeControlDone = runForm.GetComponentByID<ButtonCompositeControl>("4b5fd721-d33b-4dfb-b97d-c1f6f373238b");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControlDone.IsLoaded, "Fail: " + nameof(ButtonCompositeControl) + " as 'Done' is not loaded on the form");
                // The masked boxes are looked up again by the same IDs instead of reusing the
                // earlier objects, so the checks read controls on the form shown after submit.
                maskedTextBoxCompositeControlGeneralValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("d9842c66-b26c-4d75-b03e-f770ad3c2775");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlGeneralValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'GeneralValueType' is not loaded on the form");
                maskedTextBoxCompositeControlNumberValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("9676b28a-0200-48db-a6dc-0544e7491e4a");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlNumberValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'NumberValueType' is not loaded on the form");
                maskedTextBoxCompositeControlDecimalValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("7d020768-b3ff-430e-8a6e-da3aab948653");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlDecimalValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'DecimalValueType' is not loaded on the form");
                maskedTextBoxCompositeControlCurrencyValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("e7d40b60-b861-40cf-8c93-a8161bf513fa");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlCurrencyValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'CurrencyValueType' is not loaded on the form");
                maskedTextBoxCompositeControlEmailValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("69c383c6-e3f6-4309-a4c2-5bb2b480ab45");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlEmailValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'EmailValueType' is not loaded on the form");
                maskedTextBoxCompositeControlSSNValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("99be2ee9-d3ac-4a2b-b167-59abb69b3f04");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlSSNValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'SSNValueType' is not loaded on the form");
                maskedTextBoxCompositeControlCustomValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("83b6f175-47e7-48e2-a947-6a04c845b470");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlCustomValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'CustomValueType' is not loaded on the form");
                maskedTextBoxCompositeControlPhoneNumberValueType = runForm.GetComponentByID<MaskedTextBoxCompositeControl>("920ad52f-dd48-4bc2-892a-a3198978a56a");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControlPhoneNumberValueType.IsLoaded, "Fail: " + nameof(MaskedTextBoxCompositeControl) + " as 'PhoneNumberValueType' is not loaded on the form");

                // Verify values got mapped for all the masked text boxes after Submitting Valid Data
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlGeneralValueType.Text == "Torsanix",
                    "Incorrect mapping on general value type masked text box, Expected:'Torsanix', Getting:" + maskedTextBoxCompositeControlGeneralValueType.Text + ".");
                // The number box is expected to hold digits only, with the surrounding letters
                // removed.
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlNumberValueType.Text == "5555550123",
                    "Incorrect mapping on number value type masked text box, Expected:'5555550123', Getting:" + maskedTextBoxCompositeControlNumberValueType.Text + ".");
                // The decimal value keeps its decimal point but loses the letters typed around it.
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlDecimalValueType.Text == "4.4",
                    "Incorrect mapping on decimal value type masked text box, Expected:'4.4', Getting:'" + maskedTextBoxCompositeControlDecimalValueType.Text + "'.");
                // Currency is compared as plain text, so a formatted value such as one with a
                // symbol or decimals would fail this check.
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlCurrencyValueType.Text == "100",
                    "Incorrect mapping on currency value type masked text box, Expected:'100', Getting:" + maskedTextBoxCompositeControlCurrencyValueType.Text + ".");
                // The email value must come back exactly as typed.
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlEmailValueType.Text == "admin@sample.example",
                    "Incorrect mapping on general value type masked text box, Expected:'admin@sample.example', Getting:" + maskedTextBoxCompositeControlEmailValueType.Text + ".");
                // The expected text includes the dashes, so the SSN comes back with its mask
                // formatting rather than as the bare digits that were entered.
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlSSNValueType.Text == "555-55-0123",
                    "Incorrect mapping on SSN value type masked text box, Expected:'555-55-0123', Getting:" + maskedTextBoxCompositeControlSSNValueType.Text + ".");
                // The phone expectation includes parentheses, a space and a dash, so the masked
                // format must be part of the value shown after submit.
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlPhoneNumberValueType.Text == "(555) 555-0123",
                    "Incorrect mapping on phone number value type masked text box, Expected:'(555) 555-0123', Getting:" + maskedTextBoxCompositeControlPhoneNumberValueType.Text + ".");
                // The custom-masked value is expected to come back exactly as typed.
                FrameworkUnitTestAssertion.Assert(
                    maskedTextBoxCompositeControlCustomValueType.Text == "admin@sample.example",
                    "Incorrect mapping on custom value type masked text box, Expected:'admin@sample.example', Getting:" + maskedTextBoxCompositeControlCustomValueType.Text + ".");
            });
        }
    }
}
