/*
 * Runs one browser test that checks advanced masked text boxes of eight value types (general,
 * number, decimal, currency, email, SSN, phone, custom) plus one box with an overridden required
 * message. Inside a single WebTestRunner callback it opens a flow page, looks up each control by
 * component ID and moves through phases in a fixed order. First it submits empty and badly
 * formatted values and asserts the validation messages. Then it enters valid text, checks that
 * validations clear and submits. Finally it re-reads the controls on the resulting page to check
 * the stored, mask-formatted values and checks that Backspace clears a filled SSN box back to its
 * placeholder.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [FrameworkUnitTestCategoryAttribute("Form Controls", "Form Input Controls")]
    //Advanced Masked TextBox : Applied Silver 
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// NUnit test that walks every value type through empty input, invalid input, valid input,
        /// submission and read-back. Each phase depends on the page state the previous phase left
        /// behind, so the steps cannot be reordered or split into separate tests without rebuilding
        /// that state.
        /// </summary>
        [Test]
        public void BasicTestOfAllValueTypes()
        {
            // All work happens inside the callback that receives the Selenium driver from
            // WebTestRunner.RunTest. Every page object and control below is built from that driver
            // and is only usable inside the callback.
            WebTestRunner.RunTest((driver) =>
            {
                // RunFlowPage opens the flow named by this identifier. The GetComponentByID calls
                // below look up controls on that page by their own component identifiers, typed as
                // the page-model class that knows how to read and drive them.
                RunFlowPage page = new RunFlowPage(driver, "c2f71517-ae4e-11e7-9c07-902b34b3f4ae");
                SilverAdvancedMaskedTextBox generalTextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("5d3e92c6-b712-40f7-90c6-cfbb7cdfcc45");
                SilverAdvancedMaskedTextBox numbertextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("10dd6067-ad74-4aba-bede-33685d510572");
                SilverAdvancedMaskedTextBox decimalTextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("b77be6df-1c9d-45a3-ad53-87cdd09a579c");
                SilverAdvancedMaskedTextBox currencyTextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("f492e9e5-c179-42d2-84bc-bcc6c0856482");
                SilverAdvancedMaskedTextBox emailAddressTextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("acf42e58-385c-49f2-8ee1-b20283838701");
                SilverAdvancedMaskedTextBox ssnTextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("1c74324e-1698-4cdb-8885-6ee9047fd4bb");
                SilverAdvancedMaskedTextBox customValueTextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("09747d4a-da65-43c0-b8eb-032d1216dcb6");
                SilverAdvancedMaskedTextBox phoneNumberTextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("73fa61ca-b675-44d5-9bf5-69cb0bb9dbbe");
                SilverButton next = page.GetComponentByID<SilverButton>("8064b96f-4c52-41c7-a7fd-d3111b318301");

                //Assertations for existance of controls 
                FrameworkUnitTestAssertion.Assert(generalTextbox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'GeneralValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(numbertextbox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'NumberValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalTextbox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'DecimalValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(currencyTextbox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'CurrencyValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(emailAddressTextbox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'EmailValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(ssnTextbox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'SSNValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(customValueTextbox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'CustomValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(phoneNumberTextbox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'PhoneNumberValueType' is not loaded on the form");
                // The Next button is needed twice: once to trigger validation on the half-filled
                // form and once to submit the valid form. The test stops early here if it is
                // missing.
                FrameworkUnitTestAssertion.Assert(next.IsLoaded, "Fail: SilverButton as 'Next' is not loaded on the form");


                //General Tests
                FrameworkUnitTestAssertion.Assert(generalTextbox.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + generalTextbox.HelpMessage + "'");

                //Validation Tests 
                emailAddressTextbox.Text = "admin.com";
                // Four digits cannot fill the SSN pattern, which the read-back later shows as nine
                // digits in 3-2-4 groups (903-92-1848). So this value must produce the SSN format
                // error rather than a required error.
                ssnTextbox.Text = "8888";
                // Likewise four digits cannot fill the ten-digit phone pattern seen later as (903)
                // 921-8485, so a format error is expected here.
                phoneNumberTextbox.Text = "9999";
                // The custom box gets the same text as the email box, but its expected error is
                // the generic "Please enter valid text". The custom mask reports failures with its
                // own wording rather than the email wording.
                customValueTextbox.Text = "admin.com";
                // General, number, decimal and currency are left empty on purpose, so this click
                // should raise their required errors. The assertions that follow read controls on
                // the same page, so the test relies on this click showing validation rather than
                // leaving the page.
                next.Click();

                // Error when no input is given for element having masked textbox of general value type
                FrameworkUnitTestAssertion.Assert(generalTextbox.HasValidationWithMessage("'GeneralValueTypeAdvancedMaskedTextBox' must be specified"), "Validation is not shown when no input is given on masked text box of general value type");

                // Error when no input is given for element having masked textbox of number value type
                FrameworkUnitTestAssertion.Assert(numbertextbox.HasValidationWithMessage("'NumberValueTypeAdvancedMaskedTextBox' must be specified"), "Validation is not shown when no input is given on masked text box of number value type");

                // Error when wrong input is given for element having masked text box of email address value type
                FrameworkUnitTestAssertion.Assert(emailAddressTextbox.HasValidationWithMessage("Please enter valid EmailAddress"), "Validation is not shown for invalid email format given on masked text box of email address value type");

                // Error when wrong input is given for element having masked text box of SSN value type
                FrameworkUnitTestAssertion.Assert(ssnTextbox.HasValidationWithMessage("Please enter valid SSN"), "Validation is not shown for invalid SSN format given on masked text box of SSN value type");

                // Error when wrong input is given for element having masked text box of Phone Number value type
                FrameworkUnitTestAssertion.Assert(phoneNumberTextbox.HasValidationWithMessage("Please enter valid PhoneNumber"), "Validation is not shown for invalid phone number format given on masked text box of phone number value type");

                // Error when wrong input is given for element having masked text box of custom value type with email address custom mask
                FrameworkUnitTestAssertion.Assert(customValueTextbox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid email address format given on masked text box of custom value type having masking for email address");

                #region OverrideValueTypeRequireMessage Test for Advanced Masked TextBox :IasG-1012
                // This extra box is fetched only here and was never filled. The Next click above
                // should therefore have raised its required error, with the configured override
                // text in place of the default "'…' must be specified" wording the other boxes
                // show.
                var overrideRequiredTextbox = page.GetComponentByID<SilverAdvancedMaskedTextBox>("34795cc0-5767-4aba-bef3-b59e4970db0e");

                //Test to check the instruction of overrided required error message 
                FrameworkUnitTestAssertion.Assert(overrideRequiredTextbox.HasValidationWithMessage("Testing Override Required Message"), 
                    "Default required Message is not getting override with given required Message ");

                //Test to check the success of overrided required message
                overrideRequiredTextbox.Text = "123456";
                // Typing six digits satisfies the required rule, so every validation on this box
                // must disappear. WaitUntilAllValidationsGone returns a boolean that the assertion
                // checks.
                FrameworkUnitTestAssertion.Assert(overrideRequiredTextbox.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on OverrideRequiredMessageMaskedTextBox ");
                #endregion

                #region "Validate validations count on tool tip when hovered on masked text box of decimal value type for no input"
                // GetAllIssues returns every message attached to the box as an array. An empty
                // decimal box is expected to carry exactly two: the required message and the
                // decimal format message. Contains from System.Linq matches whole array elements
                // exactly, so wording and quotes must match character for character.
                string[] decimalMaskedTextboxValidations = decimalTextbox.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(decimalMaskedTextboxValidations.Length == 2, $"Validation count on tool tip on masked text box of decimal value type does not match: Expected - 2, Getting - {decimalMaskedTextboxValidations.Length}");
                // Validation message when Tooltip is hovered on masked text box of decimal value type for no input
                FrameworkUnitTestAssertion.Assert(decimalMaskedTextboxValidations.Contains("'DecimalValueTypeAdvancedMaskedTextBox' must be specified"), "'DecimalValueTypeAdvancedMaskedTextBox must be specified' validation message not found on tool tip when hovered on masked text box of decimal value type for no input");
                // Validation message when Tooltip is hovered on masked text box of decimal value type for no input
                FrameworkUnitTestAssertion.Assert(decimalMaskedTextboxValidations.Contains("Please enter valid Decimal"), "'Please enter valid Decimal' validation message not found on tool tip when hovered on masked text box of decimal value type for no input");
                #endregion
                #region "Validate validations count on tool tip when hovered on masked text box of currency value type for no input"
                // Same two-message check for the empty currency box: one required message and one
                // currency format message, each matched exactly.
                string[] currencyMaskedTextboxValidations = currencyTextbox.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(currencyMaskedTextboxValidations.Length == 2, $"Validation count on tool tip on masked text box of currency value type does not match: Expected - 2, Getting - {currencyMaskedTextboxValidations.Length}");
                // Validation message when Tooltip is hovered on masked text box of currency value type for no input
                FrameworkUnitTestAssertion.Assert(currencyMaskedTextboxValidations.Contains("'CurrencyValueTypeAdvancedMaskedTextBox' must be specified"), "''CurrencyValueTypeAdvancedMaskedTextBox must be specified' validation message not found on tool tip when hovered on masked text box of currency value type for no input");
                // Validation message when Tooltip is hovered on masked text box of currency value type for no input
                FrameworkUnitTestAssertion.Assert(currencyMaskedTextboxValidations.Contains("Please enter valid Currency"), "'Please enter valid Currency' validation message not found on tool tip when hovered on masked text box of currency value type for no input");
                #endregion
        
                //Pass Mask Test
                generalTextbox.Text = "Contoso";
                // Leading and trailing letters are part of the input on purpose. The read-back
                // later expects "9039218485", so the number mask must drop the "A" and "t" and
                // keep only the ten digits.
                numbertextbox.Text = "A9039218485t";
                // "A4.4t" is expected to be stored as "4.4": the letters are removed and the
                // decimal point is kept.
                decimalTextbox.Text = "A4.4t";
                // A plain integer is used for currency, and the read-back expects it unchanged as
                // "100", with no symbol or decimal places added.
                currencyTextbox.Text = "100";
                emailAddressTextbox.Text = "admin@contoso.example";
                // Nine digits wrapped in letters. The SSN mask keeps 903921848 and groups it
                // 3-2-4, giving the expected "903-92-1848" after submit.
                ssnTextbox.Text = "A903921848t";
                // Ten digits wrapped in letters. The phone mask keeps 9039218485 and groups it
                // 3-3-4 as "(903) 921-8485".
                phoneNumberTextbox.Text = "A9039218485t";
                // A well-formed address should satisfy the custom email mask and be stored exactly
                // as typed, as checked after submit.
                customValueTextbox.Text = "admin@contoso.example";

                //Fairly Formatted Inputs
                FrameworkUnitTestAssertion.Assert(generalTextbox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on masked text box of general value type");
                // Each valid entry must clear the errors raised earlier. The wait returns false if
                // validation is still shown, which fails the assertion with the message for that
                // value type.
                FrameworkUnitTestAssertion.Assert(numbertextbox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on masked text box of number value type");
                FrameworkUnitTestAssertion.Assert(decimalTextbox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on masked text box of decimal value type");
                FrameworkUnitTestAssertion.Assert(currencyTextbox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on masked text box of currency value type");
                FrameworkUnitTestAssertion.Assert(emailAddressTextbox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on masked text box of email address value type");
                FrameworkUnitTestAssertion.Assert(ssnTextbox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on masked text box of SSN value type");
                FrameworkUnitTestAssertion.Assert(phoneNumberTextbox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on masked text box of phone number value type");
                FrameworkUnitTestAssertion.Assert(customValueTextbox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on masked text box of custom value type having email address custom mask");

                // Second Next click. With every box now valid, this click is expected to submit
                // rather than raise validation again.
                next.Click();
                // The controls are only re-read after submission has finished, so the lookups
                // below act on the page that follows the submit.
                page.WaitForFormSubmit();

                var showText = page.GetComponentByID<SilverButton>("28edc3e8-c43c-4333-afd5-b6b9642671b9");
                // Looked up again with the same component IDs as before, because the earlier
                // references belong to the page as it was before submission. The "Create" names
                // hold the controls as they appear on the page reached after the submit.
                var generalTextboxCreate = page.GetComponentByID<SilverAdvancedMaskedTextBox>("5d3e92c6-b712-40f7-90c6-cfbb7cdfcc45");
                var numbertextboxCreate = page.GetComponentByID<SilverAdvancedMaskedTextBox>("10dd6067-ad74-4aba-bede-33685d510572");
                var decimalTextboxCreate = page.GetComponentByID<SilverAdvancedMaskedTextBox>("b77be6df-1c9d-45a3-ad53-87cdd09a579c");
                var currencyTextboxCreate = page.GetComponentByID<SilverAdvancedMaskedTextBox>("f492e9e5-c179-42d2-84bc-bcc6c0856482");
                var emailAddressTextboxCreate = page.GetComponentByID<SilverAdvancedMaskedTextBox>("acf42e58-385c-49f2-8ee1-b20283838701");
                var ssnTextboxCreate = page.GetComponentByID<SilverAdvancedMaskedTextBox>("1c74324e-1698-4cdb-8885-6ee9047fd4bb");
                var customValueTextboxCreate = page.GetComponentByID<SilverAdvancedMaskedTextBox>("09747d4a-da65-43c0-b8eb-032d1216dcb6");
                var phoneNumberTextboxCreate = page.GetComponentByID<SilverAdvancedMaskedTextBox>("73fa61ca-b675-44d5-9bf5-69cb0bb9dbbe");

                //Assertations for existance of controls 
                FrameworkUnitTestAssertion.Assert(generalTextboxCreate.IsLoaded, "Fail: MaskedTextBoxCompositeControl as 'GeneralValueType' is not loaded on the form");
                // The after-submit page must load every box again before their stored values can
                // be compared.
                FrameworkUnitTestAssertion.Assert(numbertextboxCreate.IsLoaded, "Fail: MaskedTextBoxCompositeControl as 'NumberValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(decimalTextboxCreate.IsLoaded, "Fail: MaskedTextBoxCompositeControl as 'DecimalValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(currencyTextboxCreate.IsLoaded, "Fail: MaskedTextBoxCompositeControl as 'CurrencyValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(emailAddressTextboxCreate.IsLoaded, "Fail: MaskedTextBoxCompositeControl as 'EmailValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(ssnTextboxCreate.IsLoaded, "Fail: MaskedTextBoxCompositeControl as 'SSNValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(customValueTextboxCreate.IsLoaded, "Fail: MaskedTextBoxCompositeControl as 'CustomValueType' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(phoneNumberTextboxCreate.IsLoaded, "Fail: MaskedTextBoxCompositeControl as 'PhoneNumberValueType' is not loaded on the form");

                // Verify the values in masked texts boxes after updation and on Button Click
                FrameworkUnitTestAssertion.Assert(generalTextboxCreate.Text == "Contoso", $"Incorrect mapping on general value type masked text box, Expected:'Contoso', Getting:{generalTextboxCreate.Text}.");
                // The Text read here is the value as displayed through the mask, so it shows the
                // stripped or reformatted result rather than the raw characters typed earlier.
                FrameworkUnitTestAssertion.Assert(numbertextboxCreate.Text == "9039218485", $"Incorrect mapping on number value type masked text box, Expected:'9039218485', Getting:{numbertextboxCreate.Text}.");
                FrameworkUnitTestAssertion.Assert(decimalTextboxCreate.Text == "4.4", $"Incorrect mapping on decimal value type masked text box, Expected:'4.4', Getting:'{decimalTextboxCreate.Text}'.");
                FrameworkUnitTestAssertion.Assert(currencyTextboxCreate.Text == "100", $"Incorrect mapping on currency value type masked text box, Expected:'100', Getting:{currencyTextboxCreate.Text}.");
                FrameworkUnitTestAssertion.Assert(emailAddressTextboxCreate.Text == "admin@contoso.example", $"Incorrect mapping on general value type masked text box, Expected:'admin@contoso.example', Getting:{emailAddressTextboxCreate.Text}.");
                // The dashes come from the SSN mask, not from the input, which contained no
                // separators.
                FrameworkUnitTestAssertion.Assert(ssnTextboxCreate.Text == "903-92-1848", $"Incorrect mapping on SSN value type masked text box, Expected:'903-92-1848', Getting:{ssnTextboxCreate.Text}.");
                // Parentheses, space and dash are likewise added by the phone mask around the ten
                // kept digits.
                FrameworkUnitTestAssertion.Assert(phoneNumberTextboxCreate.Text == "(903) 921-8485", $"Incorrect mapping on phone number value type masked text box, Expected:'(903) 921-8485', Getting:{phoneNumberTextboxCreate.Text}.");
                FrameworkUnitTestAssertion.Assert(customValueTextboxCreate.Text == "admin@contoso.example", $"Incorrect mapping on custom value type masked text box, Expected:'admin@contoso.example', Getting:{customValueTextboxCreate.Text}.");

                //Advanced Mask Clear Test 
                ssnTextboxCreate.SetFocus();
                // The backspace below is only meaningful once the SSN box has focus, so focus is
                // confirmed with a wait first.
                FrameworkUnitTestAssertion.Assert(ssnTextboxCreate.IsActiveWithWait(), "Masked text box of SSN ValueType does not get focused");
                //IT.15837 sending BackSpace key to check that clear is working
                ssnTextboxCreate.AppendText(Keys.Backspace);
                // A single Backspace on "903-92-1848" is expected to clear the whole value, not
                // just remove the last digit (which would leave "903-92-184_"). What remains is
                // the mask placeholder: underscores in all nine digit slots with the two dashes
                // kept.
                FrameworkUnitTestAssertion.Assert(ssnTextboxCreate.Text == "___-__-____", $" Text of SSN value type masked text box does not gets clear, Getting:{ssnTextboxCreate.Text}.");
            }, null, false);
        }

    }
}
