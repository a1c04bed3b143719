/*
 * Runs two browser tests against flow pages through a remote web driver, using page-model wrappers
 * that look up form components by ID. One test types invalid and then valid values into eight
 * masked text boxes, checks that a validation message appears and then clears, submits, and checks
 * that the valid values carry over to the next form. The other test opens a flow with account
 * credentials and compares label and watermark text on two masked text boxes, one translated and
 * one not. Each test follows the same order: open the page, fetch components, assert they loaded,
 * act, then assert results.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests.Web;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Runs in three phases that depend on each other: invalid input must raise validation,
        /// valid input must clear it, and the submitted values must reappear on the next form. A
        /// failure in an early phase stops the later ones.
        /// </summary>
        [Test]
        public void MaskingTest()
        {
            // flow to run masked text box control page
            string flowId = "7b30f4ae-67a2-11eb-9d0a-902b34b3f4ae"; // Test/tests/Decisions/User Interface/Controls/Composite Controls/Simple Form Controls/MaskedTextBoxCompositeControlPage
            // All page work runs inside the delegate, which gets the remote web driver from the
            // runner. The flow ID is declared outside the delegate and captured from the enclosing
            // method.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, flowId);
                // Components are looked up only after the spinner wait, so the lookups query the
                // page once it has finished loading.
                runFlowPage.WaitForPortalSpinner();

                //to fetch working components on page
                MaskedTextBoxCompositeControl userNameMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("25a91a67-adc9-4006-8acb-8f1323dc73aa");
                // These component IDs are looked up again after submission, so changing an ID here
                // means changing it in that block too.
                MaskedTextBoxCompositeControl hexValueMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("785322f4-8350-4018-8032-2edf62739474");
                MaskedTextBoxCompositeControl passwordMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("482bf2f0-1c62-4ff4-b4fa-2e2115a997f1");
                MaskedTextBoxCompositeControl emailAddressMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("967f6cf5-60ff-4fdd-b484-97057082fee6");
                MaskedTextBoxCompositeControl urlMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("967034ee-ed6a-460b-b8d4-657187b4acb9");
                MaskedTextBoxCompositeControl dateFormatMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("0b18a5c0-9c02-47c8-84d3-efa84262cd4b");
                MaskedTextBoxCompositeControl ipAddressMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e2e990ef-cbb1-4779-9e13-5bd26ac615d5");
                MaskedTextBoxCompositeControl htmlMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("8e741339-a0e1-4a11-a53f-9ecb7f79a4b4");
                // This is the button ID before submission; after submission the test looks up a
                // button with a different ID.
                ButtonCompositeControl validateFormButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("0a5b1194-8365-4eec-906a-173107108356");

                // Loaded checks come before any typing, so a missing component fails with its own
                // message instead of failing later when its text is set.
                FrameworkUnitTestAssertion.Assert(userNameMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with UserName masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(hexValueMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with HEX Value masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(passwordMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with Password masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(emailAddressMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with Email Address masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(urlMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with URL masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(dateFormatMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with Date Format masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(ipAddressMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with IP Address masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(htmlMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with HTML masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(validateFormButton.IsLoaded, "Fail: ButtonCompositeControl is not loaded on form.");

                #region To check masked text box shows validation on invalid input
                // The invalid and valid values differ in small ways, and the test expects the mask
                // to tell them apart. For example, hex "FF0000" lacks the leading "#" of the valid
                // "#FF0000". The date "3-may-2018" has a one-digit day and a lower-case month,
                // unlike "03-May-2018". The email has no "@", and the IP address has letters in
                // its second part.
                userNameMaskedTextBox.Text = "A9s";
                hexValueMaskedTextBox.Text = "FF0000";
                passwordMaskedTextBox.Text = "a0F";
                emailAddressMaskedTextBox.Text = "admin.com";
                urlMaskedTextBox.Text = "google*.com";
                ipAddressMaskedTextBox.Text = "192.asd.59.123";
                htmlMaskedTextBox.Text = "<html>";
                // The date box is filled last, but order does not matter for the checks because
                // each box is asserted on its own.
                dateFormatMaskedTextBox.Text = "3-may-2018";
                //click to submit form
                validateFormButton.Click();

                //assert that all masked text box has validation as their input is not according to custom masking regex
                FrameworkUnitTestAssertion.Assert(userNameMaskedTextBox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on user name masked text box having custom mask on it");
                // All eight boxes expect the same message text. If the form's message changes,
                // every one of these assertions needs the new text.
                FrameworkUnitTestAssertion.Assert(hexValueMaskedTextBox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on hex value masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(passwordMaskedTextBox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on password masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(emailAddressMaskedTextBox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on email address masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(urlMaskedTextBox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on URL masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(ipAddressMaskedTextBox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on IP address masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(htmlMaskedTextBox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on HTML tag masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(dateFormatMaskedTextBox.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on date format masked text box having custom mask on it");


                #endregion

                #region To check masked text box don't show validation on valid input
                // The values typed here are reused word for word as expected values after
                // submission, so any change here must be made in both places.
                userNameMaskedTextBox.Text = "a9@";
                hexValueMaskedTextBox.Text = "#FF0000";
                passwordMaskedTextBox.Text = "A9F";
                emailAddressMaskedTextBox.Text = "admin@example.com";
                urlMaskedTextBox.Text = "https://www.google.co.in/";
                ipAddressMaskedTextBox.Text = "192.168.59.123";
                htmlMaskedTextBox.Text = "<html></html>";
                dateFormatMaskedTextBox.Text = "03-May-2018";

                //assert that all masked text box don't have validation as their input is according to custom masking regex
                FrameworkUnitTestAssertion.Assert(userNameMaskedTextBox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on user name masked text box having custom mask on it");
                // No click happens between typing the valid values and these waits, so the test
                // expects validation to clear on input alone. Each wait returns a boolean, which
                // is then asserted.
                FrameworkUnitTestAssertion.Assert(hexValueMaskedTextBox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on hex value masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(passwordMaskedTextBox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on password masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(emailAddressMaskedTextBox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on email address masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(urlMaskedTextBox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on URL masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(ipAddressMaskedTextBox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on IP address masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(htmlMaskedTextBox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on HTML tag masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(dateFormatMaskedTextBox.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on date format masked text box having custom mask on it");


                //validate form with button change component 
                validateFormButton.Click();
                #endregion

                #region To check all masked text box are mapped correctly on valid form submission
                // The click just above submits the form. Waiting for the submit before any lookup
                // keeps the lookups from finding components of the form being left.
                runFlowPage.WaitForFormSubmit();

                //to fetch changed button component on page
                validateFormButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("96ebfadf-6003-4e7a-862b-b989a1b173fa");
                // The new button ID is how the test reaches the component on the form shown after
                // submission.
                FrameworkUnitTestAssertion.Assert(validateFormButton.IsLoaded, "Fail: ButtonCompositeControl is not loaded on form.");

                //to fetch changed controls on page
                userNameMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("25a91a67-adc9-4006-8acb-8f1323dc73aa");
                // The text boxes are fetched again because the earlier references belong to the
                // form before submission. Reusing the same IDs means the next form must carry text
                // boxes with these exact IDs.
                hexValueMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("785322f4-8350-4018-8032-2edf62739474");
                passwordMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("482bf2f0-1c62-4ff4-b4fa-2e2115a997f1");
                emailAddressMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("967f6cf5-60ff-4fdd-b484-97057082fee6");
                urlMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("967034ee-ed6a-460b-b8d4-657187b4acb9");
                dateFormatMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("0b18a5c0-9c02-47c8-84d3-efa84262cd4b");
                ipAddressMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e2e990ef-cbb1-4779-9e13-5bd26ac615d5");
                htmlMaskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("8e741339-a0e1-4a11-a53f-9ecb7f79a4b4");

                // Loaded checks run before the text is read, so a missing control is reported as
                // missing rather than as a wrong value.
                FrameworkUnitTestAssertion.Assert(userNameMaskedTextBox.IsLoaded, "Fail: MaskedTextBoxCompositeControl mapped with UserName masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(hexValueMaskedTextBox.IsLoaded, "Fail: MaskedTextBoxCompositeControl mapped with HEX Value masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(passwordMaskedTextBox.IsLoaded, "Fail: MaskedTextBoxCompositeControl mapped with Password masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(emailAddressMaskedTextBox.IsLoaded, "Fail: MaskedTextBoxCompositeControl mapped with Email Address masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(urlMaskedTextBox.IsLoaded, "Fail: MaskedTextBoxCompositeControl mapped with URL masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(dateFormatMaskedTextBox.IsLoaded, "Fail: MaskedTextBoxCompositeControl mapped with Date Format masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(ipAddressMaskedTextBox.IsLoaded, "Fail: MaskedTextBoxCompositeControl mapped with IP Address masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(htmlMaskedTextBox.IsLoaded, "Fail: MaskedTextBoxCompositeControl mapped with HTML masking regex is not loaded on form.");

                //assert that all masked text box are mapped on form submission
                FrameworkUnitTestAssertion.Assert(userNameMaskedTextBox.Text == "a9@", "Incorrect mapping for custom masked text box of user name regex, Expected:'a9@' but Getting:'" + userNameMaskedTextBox.Text + "'.");
                // The comparison is exact string equality, so any change of case, padding or
                // format made by the mask fails the check. The message includes the actual text to
                // show the difference.
                FrameworkUnitTestAssertion.Assert(hexValueMaskedTextBox.Text == "#FF0000", "Incorrect mapping for custom masked text box of hex value regex, Expected:'#FF0000' but Getting:'" + hexValueMaskedTextBox.Text + "'.");
                FrameworkUnitTestAssertion.Assert(passwordMaskedTextBox.Text == "A9F", "Incorrect mapping for custom masked text box of password regex, Expected:'A9F' but Getting:'" + passwordMaskedTextBox.Text + "'.");
                FrameworkUnitTestAssertion.Assert(emailAddressMaskedTextBox.Text == "admin@example.com", "Incorrect mapping for custom masked text box of email address regex, Expected:'admin@example.com' but Getting: '" + emailAddressMaskedTextBox.Text + "'.");
                FrameworkUnitTestAssertion.Assert(urlMaskedTextBox.Text == "https://www.google.co.in/", "Incorrect mapping for custom masked text box of URL regex, Expected:'https://www.google.co.in/' but Getting:'" + urlMaskedTextBox.Text + "'.");
                FrameworkUnitTestAssertion.Assert(dateFormatMaskedTextBox.Text == "03-May-2018", "Incorrect mapping for custom masked text box of date format regex, Expected:'03-May-2018' but Getting:'" + dateFormatMaskedTextBox.Text + "'.");
                FrameworkUnitTestAssertion.Assert(ipAddressMaskedTextBox.Text == "192.168.59.123", "Incorrect mapping for custom masked text box of IP address regex, Expected:'192.168.59.123' but Getting:'" + ipAddressMaskedTextBox.Text + "'.");
                FrameworkUnitTestAssertion.Assert(htmlMaskedTextBox.Text == "<html></html>", "Incorrect mapping for custom masked text box of HTML tag regex, Expected:'<html></html>' but Getting:'" + htmlMaskedTextBox.Text + "'.");
                #endregion

            }, null, false);

        }

        /// <summary>
        /// Checks that the translate-text setting works on a masked text box. It compares a control
        /// with translation on against one with translation off, both expected to start from the
        /// same source text.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // flow to run masked text box control page
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // The flow ID is declared inside the delegate here. It is used only there, so this
                // behaves the same as the other test.
                string flowId = "b5e2a372-9e04-11eb-9d14-902b34b3f4ae"; // Service/Microsoft Translator Service/Tests/Portal_Controls/Composite_Form_Controls/MaskedTextBoxTranslationTest/MaskedTextBoxTranslationTest
                // This constructor overload also takes an account name and a password string,
                // which the translation flow is opened with.
                RunFlowPage runFlowPage = new RunFlowPage(driver, flowId, "TRANSLATION ACCOUNT", "PASSWORD_PLACEHOLDER");

                MaskedTextBoxCompositeControl translatedInput = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("3d79b399-86e0-4085-a552-0bfaf80a4208");
                // Each control is checked for loading right after its lookup, so a failure names
                // the exact control that is missing.
                FrameworkUnitTestAssertion.Assert(translatedInput.IsLoaded, "Fail: MaskedTextBoxCompositeControl with Translate Text property as true is not loaded on form.");

                MaskedTextBoxCompositeControl nonTranslatedInput = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("8ee8d54c-d97a-4ddd-81a3-24e8ffa368bc");
                // This control serves as the control case: it should show the source text
                // unchanged.
                FrameworkUnitTestAssertion.Assert(nonTranslatedInput.IsLoaded, "Fail: MaskedTextBoxCompositeControl with Translate Text property as false is not loaded on form.");

                // Excpecting that label and watermarks is in russian
               translatedInput.AssertLabelText("Perevod", "Translate Text property as true does not work");
               // The watermark is expected to match the same translated string as the label. This
               // call passes no failure message, unlike the label assertion.
               translatedInput.AssertWatermark("Perevod");

                // Excpecting that label and watermarks is in english
               nonTranslatedInput.AssertLabelText("Translation", "Translate Text property as false does not work");
               // If both this check and the translated control's checks pass, translation is shown
               // to follow the per-control property rather than a setting for the whole page.
               nonTranslatedInput.AssertWatermark("Translation");
            }, null, false);

        }
    }
}
