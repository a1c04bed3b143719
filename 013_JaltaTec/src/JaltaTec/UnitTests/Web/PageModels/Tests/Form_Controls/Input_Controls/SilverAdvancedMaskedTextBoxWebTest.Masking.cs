/*
 * Browser tests for the advanced masked text box. Each test runs inside WebTestRunner.RunTest,
 * which hands it a driver; the test opens a RunFlowPage by flow ID and finds every control by its
 * component ID. MaskingTest puts eleven masked boxes through rounds of invalid input, valid input
 * and submit clicks. It asserts that validation messages appear or clear, that override display
 * masks reformat typed text, and that submitted values reach plain text boxes on the next form.
 * DataFlowTestForCustomValueType checks which masked boxes get values from data flows fired on
 * exit, on value change, at startup and by auto-run.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks validation for eight regex-masked boxes and required-field checks for three
        /// custom-masked boxes, then checks the override display mask. It finishes by checking the
        /// values the next form receives. The steps share one page, so each round starts from
        /// whatever text the previous round left in the boxes.
        /// </summary>
        [Test]
        public void MaskingTest()
        {
            // Everything below runs against the single driver this runner supplies, so all page
            // and control objects are valid only inside this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow whose first form holds all masked boxes; later lookups after
                // WaitForFormSubmit reuse this page object for the following form.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "4485d7a8-b7ef-11e7-9c09-902b34b3f4ae");
                // The boxes are grouped by mask: the first eight use fixed regex masks, and the
                // last three use custom numeric, alphanumeric and alphabetical masks with an
                // override display mask.
                SilverAdvancedMaskedTextBox silAdvancedMaskedUserName = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("8d646fd8-161f-4fc1-9e86-4eeb116bc58f");
                SilverAdvancedMaskedTextBox silAdvancedMaskedHexValue = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("54569c99-c1e6-450c-bd58-8188d42c19ec");
                SilverAdvancedMaskedTextBox silAdvancedMaskedPassword = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("6f845913-637b-42e3-b4aa-dbf38ddfcdd6");
                SilverAdvancedMaskedTextBox silAdvancedMaskedEmailAddress = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("cb84a415-ac2b-4666-8c76-987d0bd30e57");
                SilverAdvancedMaskedTextBox silAdvancedMaskedURL = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("0f220ffc-d51d-44ca-b77c-f8c2993205c1");
                SilverAdvancedMaskedTextBox silAdvancedMaskedDF = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("b92ec9df-8074-455c-afc2-3eb9e30e3936");
                SilverAdvancedMaskedTextBox silAdvancedMaskedIPAddress = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("d4b99c56-5d97-4a44-a82e-12c7c9472d89");
                SilverAdvancedMaskedTextBox silAdvancedMaskedHTML = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("3700ec18-6dcc-4778-9cb5-6f4b294450cd");
                SilverAdvancedMaskedTextBox silAdvancedMaskedNumeric = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("a659bb3d-ee07-4665-bb43-81f822b70de1");
                SilverAdvancedMaskedTextBox silAdvancedMaskedAlphaNumeric = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("2ebf5b30-b503-4dec-98ec-b41cede658b5");
                SilverAdvancedMaskedTextBox silAdvancedMaskedAlphabetical = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("3a3d7144-c063-474f-aae9-4ea7dd54126f");
                // One submit button drives every validation round; its clicks are what make the
                // form re-evaluate the masks.
                SilverButton silBtnSubmit = runFlowPage.GetComponentByID<SilverButton>("e11709c1-1932-47df-8311-8209bb6612f1");

                // Load checks come first so that a missing control fails with a clear message
                // rather than a later text or validation error.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedUserName.IsLoaded, "Fail: MaskedTextBox with UserName masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedHexValue.IsLoaded, "Fail: MaskedTextBox with HEX Value masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedPassword.IsLoaded, "Fail: MaskedTextBox with Password masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedEmailAddress.IsLoaded, "Fail: MaskedTextBox with Email Address masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedURL.IsLoaded, "Fail: MaskedTextBox with URL masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedDF.IsLoaded, "Fail: MaskedTextBox with Date Format masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedIPAddress.IsLoaded, "Fail: MaskedTextBox with IP Address masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedHTML.IsLoaded, "Fail: MaskedTextBox with HTML masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedNumeric.IsLoaded, "Fail: MaskedTextBox with numeric custom masking is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedAlphaNumeric.IsLoaded, "Fail: MaskedTextBox with alphanumeric custom masking is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedAlphabetical.IsLoaded, "Fail: MaskedTextBox with alphabetical custom masking is not loaded on form.");

                // Validation shows up scenario
                silAdvancedMaskedUserName.Text = "A9s";
                // Compared with the valid value set later, this hex value lacks only the leading
                // '#', so this pair pins that character as required.
                silAdvancedMaskedHexValue.Text = "FF0000";
                silAdvancedMaskedPassword.Text = "a0F";
                // Each invalid value here has a valid counterpart below. Here the email lacks its
                // '@' part, the URL has a '*' and no scheme, the IP has letters in an octet, and
                // the HTML has no closing tag.
                silAdvancedMaskedEmailAddress.Text = "admin.com";
                silAdvancedMaskedURL.Text = "google*.com";
                silAdvancedMaskedIPAddress.Text = "192.asd.59.123";
                silAdvancedMaskedHTML.Text = "<html>";
                // This date fails against its valid counterpart below, which has a two-digit day
                // and a capitalised month name.
                silAdvancedMaskedDF.Text = "3-may-2018";
                // The three custom-masked boxes are left empty here, so they take no part in this
                // round's assertions.
                silBtnSubmit.Click();

                // Every invalid box must show the same generic message; the check reads the
                // message text, so any change to that wording breaks all these asserts.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedUserName.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on user name masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedHexValue.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on hex value masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedPassword.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on password masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedEmailAddress.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on email address masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedURL.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on url masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedIPAddress.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on ip address masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedHTML.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on html tag masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedDF.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid input on date format masked text box having custom mask on it");

                // Validations gets gone scenario
                silAdvancedMaskedUserName.Text = "a9@";
                // Each valid value overwrites the invalid one typed earlier. The boxes keep their
                // text between rounds, so this replaces rather than appends.
                silAdvancedMaskedHexValue.Text = "#FF0000";
                silAdvancedMaskedPassword.Text = "A9F";
                silAdvancedMaskedEmailAddress.Text = "admin@vendor.example";
                silAdvancedMaskedURL.Text = "https://www.google.co.in/";
                silAdvancedMaskedIPAddress.Text = "192.168.59.123";
                silAdvancedMaskedHTML.Text = "<html></html>";
                silAdvancedMaskedDF.Text = "03-May-2018";
                // This click re-runs validation, but the three custom boxes are still empty, so
                // the form cannot leave this page yet.
                silBtnSubmit.Click();

                // WaitUntilAllValidationsGone returns a boolean after waiting, so a message that
                // clears slowly still passes while one that stays fails.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedUserName.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on user name masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedHexValue.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on hex value masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedPassword.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on password masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedEmailAddress.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on email address masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedURL.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on url masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedIPAddress.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on ip address masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedHTML.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on html tag masked text box having custom mask on it");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedDF.WaitUntilAllValidationsGone(), "Validation is displayed for valid input on date format masked text box having custom mask on it");

                // Custom masking types: numeric, alphanumeric and alphabetical with override display mask
                silBtnSubmit.Click();

                // After the extra click, the still-empty custom boxes must show the required-field
                // message, which proves empty input is rejected for all three mask types.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedNumeric.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for null value on custom masked textbox 'numeric type' which has override display mask and required outcome scenario as true");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedAlphaNumeric.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for null value on custom masked textbox 'alphanumeric type' which has override display mask and required outcome scenario as true");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedAlphabetical.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for null value on custom masked textbox 'alphabetical type' which has override display mask and required outcome scenario as true");

                // Each value here is one character short of the accepted form below. Nine digits
                // against ten, and five characters against six, so the numeric and alphanumeric
                // masks enforce exact lengths.
                silAdvancedMaskedNumeric.Text = "903921848";
                silAdvancedMaskedAlphaNumeric.Text = "A1ZZ9";
                silAdvancedMaskedAlphabetical.Text = "John";
                silBtnSubmit.Click();

                // These asserts follow a submit click, so the message shown is for the short
                // values just typed, not left over from the empty round.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedNumeric.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid value on custom masked text box 'numeric type' when clicked on next button");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedAlphaNumeric.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid value on custom masked text box 'alphanumeric type' when clicked on next button");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedAlphabetical.HasValidationWithMessage("Please enter valid text"), "Validation is not shown for invalid value on custom masked text box 'alphabetical type' when clicked on next button");

                // With ten digits the numeric mask can fill a 3-3-4 pattern, and six characters
                // fill a 2-2-2 pattern; the digit inside the alphabetical value is expected to be
                // dropped.
                silAdvancedMaskedNumeric.Text = "9039218485";
                silAdvancedMaskedAlphaNumeric.Text = "a1zz99";
                silAdvancedMaskedAlphabetical.Text = "joh1nny";
                // The display mask is checked with no click, so it must be applied as the text is
                // set. For example, 9039218485 shows as 903-921-8485, a1zz99 as a1-zz-99, and
                // joh1nny as @johnny, losing the '1' and gaining a leading '@'.
                silAdvancedMaskedNumeric.AssertUntilTextMatch("903-921-8485", "Override display mask for numeric type does not match.", TimeSpan.FromSeconds(5));
                silAdvancedMaskedAlphaNumeric.AssertUntilTextMatch("a1-zz-99", "Override display mask for alphanumeric type does not match.", TimeSpan.FromSeconds(5));
                silAdvancedMaskedAlphabetical.AssertUntilTextMatch("@johnny", "Override display mask for alphabetical type does not match.", TimeSpan.FromSeconds(5));

                // No submit happens between typing and these checks, so the old validation
                // messages must clear on valid input alone.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedNumeric.WaitUntilAllValidationsGone(), "Validation is still visible on the custom masked textbox 'numeric type' which has override display mask set as true ");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedAlphaNumeric.WaitUntilAllValidationsGone(), "Validation is still visible on the custom masked textbox 'alphanumeric type' which has override display mask set as true ");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskedAlphabetical.WaitUntilAllValidationsGone(), "Validation is still visible on the custom masked textbox 'alphabetical type' which has override display mask set as true ");
                // With every box valid, this click submits, and the wait keeps the lookups below
                // from running against the old page.
                silBtnSubmit.Click();
                runFlowPage.WaitForFormSubmit();

                // Data Mapping at front end to back end
                SilverTextBox silTextBoxUserName = runFlowPage.GetComponentByID<SilverTextBox>("94cf48a3-6237-4b18-ae4b-73fe9b57d006");
                // These plain text boxes sit on the form shown after submit and receive the masked
                // values entered above.
                SilverTextBox silTextBoxHex = runFlowPage.GetComponentByID<SilverTextBox>("6793d765-15cf-4a2a-a794-fdd1140aedc1");
                SilverTextBox silTextBoxPassword = runFlowPage.GetComponentByID<SilverTextBox>("8d214814-4bad-49d4-b180-5cba15247d98");
                SilverTextBox silTextBoxEmail = runFlowPage.GetComponentByID<SilverTextBox>("08f4ae05-5309-4b5a-9429-f2dca835f067");
                SilverTextBox silTextBoxURL = runFlowPage.GetComponentByID<SilverTextBox>("b6eafcc0-5e75-42a1-b542-fba64caa54a2");
                SilverTextBox silTextBoxDF = runFlowPage.GetComponentByID<SilverTextBox>("c9167343-50e6-4897-879e-903d8a295e41");
                SilverTextBox silTextBoxIPAddress = runFlowPage.GetComponentByID<SilverTextBox>("9667b2dc-d621-45ae-a660-512106332c69");
                SilverTextBox silTextBoxHTML = runFlowPage.GetComponentByID<SilverTextBox>("36b75ba8-c290-42ea-a58f-72fdb83cd9a4");
                SilverTextBox silTextBoxNumeric = runFlowPage.GetComponentByID<SilverTextBox>("b1400b48-5d3b-4ca9-80d6-26a8b290b979");
                SilverTextBox silTextBoxAlphaNumeric = runFlowPage.GetComponentByID<SilverTextBox>("54c25f76-149c-4aff-ba07-da4457102877");
                SilverTextBox silTextBoxAlphabetical = runFlowPage.GetComponentByID<SilverTextBox>("ce94823f-0dc8-4531-972f-fe30663f8763");
                silBtnSubmit = runFlowPage.GetComponentByID<SilverButton>("e11709c1-1932-47df-8311-8209bb6612f1");

                // Each mapped box must load before its text is read, otherwise the text
                // comparisons below would fail with a misleading message.
                FrameworkUnitTestAssertion.Assert(silTextBoxUserName.IsLoaded, "Fail: SilverTextBox mapped with UserName masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxHex.IsLoaded, "Fail: SilverTextBox mapped with HEX Value masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxPassword.IsLoaded, "Fail: SilverTextBox mapped with Password masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxEmail.IsLoaded, "Fail: SilverTextBox mapped with Email Address masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxURL.IsLoaded, "Fail: SilverTextBox mapped with URL masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxDF.IsLoaded, "Fail: SilverTextBox mapped with Date Format masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxIPAddress.IsLoaded, "Fail: SilverTextBox mapped with IP Address masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxHTML.IsLoaded, "Fail: SilverTextBox mapped with HTML masking regex is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxNumeric.IsLoaded, "Fail: SilverTextBox mapped with numeric custom masking is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxAlphaNumeric.IsLoaded, "Fail: SilverTextBox mapped with alphanumeric custom masking is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silTextBoxAlphabetical.IsLoaded, "Fail: SilverTextBox mapped with alphabetical custom masking is not loaded on form.");

                // The regex-masked values must arrive exactly as typed, so the mapping applies no
                // change to them.
                FrameworkUnitTestAssertion.Assert(silTextBoxUserName.Text == "a9@", $"Incorrect mapping between 'custom masked text box of user name regex' and 'simple text box', Expected:'a9@', Getting:{silTextBoxUserName.Text}.");
                FrameworkUnitTestAssertion.Assert(silTextBoxHex.Text == "#FF0000", $"Incorrect mapping between 'custom masked text box of hex value regex' and 'simple text box', Expected:'#FF0000', Getting:{silTextBoxHex.Text}.");
                FrameworkUnitTestAssertion.Assert(silTextBoxPassword.Text == "A9F", $"Incorrect mapping between 'custom masked text box of password regex' and 'simple text box', Expected:'A9F', Getting:'{silTextBoxPassword.Text}'.");
                FrameworkUnitTestAssertion.Assert(silTextBoxEmail.Text == "admin@vendor.example", $"Incorrect mapping between 'custom masked text box of email address regex' and 'simple text box', Expected:'admin@vendor.example', Getting:{silTextBoxEmail.Text}.");
                FrameworkUnitTestAssertion.Assert(silTextBoxURL.Text == "https://www.google.co.in/", $"Incorrect mapping between 'custom masked text box of URL regex' and 'simple text box', Expected:'https://www.google.co.in/', Getting:{silTextBoxURL.Text}.");
                FrameworkUnitTestAssertion.Assert(silTextBoxDF.Text == "03-May-2018", $"Incorrect mapping between 'custom masked text box of date format regex' and 'simple text box', Expected:'03-May-2018', Getting:{silTextBoxDF.Text}.");
                FrameworkUnitTestAssertion.Assert(silTextBoxIPAddress.Text == "192.168.59.123", $"Incorrect mapping between 'custom masked text box of IP address regex' and 'simple text box', Expected:'192.168.59.123', Getting:{silTextBoxIPAddress.Text}.");
                FrameworkUnitTestAssertion.Assert(silTextBoxHTML.Text == "<html></html>", $"Incorrect mapping between 'custom masked text box of HTML tag regex' and 'simple text box', Expected:'<html></html>', Getting:{silTextBoxHTML.Text}.");
                // The custom-masked values arrive in their display form, for example 903-921-8485
                // rather than the ten typed digits, so the value passed on is the masked text.
                FrameworkUnitTestAssertion.Assert(silTextBoxNumeric.Text == "903-921-8485", $"Incorrect mapping between 'custom masked text box with numeric regex' and 'simple text box', Expected:'903-921-8485', Getting:{silTextBoxNumeric.Text}.");
                FrameworkUnitTestAssertion.Assert(silTextBoxAlphaNumeric.Text == "a1-zz-99", $"Incorrect mapping between 'custom masked text box of alphanumeric regex' and 'simple text box', Expected:'a1-zz-99', Getting:{silTextBoxAlphaNumeric.Text}.");
                FrameworkUnitTestAssertion.Assert(silTextBoxAlphabetical.Text == "@johnny", $"Incorrect mapping between 'custom masked text box of alphabetical regex' and 'simple text box', Expected:'@johnny', Getting:{silTextBoxAlphabetical.Text}.");
            });
        }

        /// <summary>
        /// Checks data flows that fill masked boxes on exit, on value change and by
        /// run-on-value-change triggers, then after submit checks the flows run at startup and by
        /// auto-run on the next form.
        /// </summary>
        [Test]
        public void DataFlowTestForCustomValueType()
        {
            // All steps, including the second form's checks, share this one driver and page.
            WebTestRunner.RunTest(driver =>
            {
                // Opens a different flow from MaskingTest; its first form has one source box and
                // three target boxes, each fed by a differently triggered data flow.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c0dc7f8f-b7eb-11e7-9c09-902b34b3f4ae");
                SilverAdvancedMaskedTextBox silAdvancedMaskDF = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("cf5a6750-df9f-4330-b69b-31f6037003aa");
                SilverAdvancedMaskedTextBox silAdvancedMaskDFOnValueChange = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("27b4c95d-d44c-44ef-a11f-a1bc2507f10c");
                SilverAdvancedMaskedTextBox silAdvancedMaskDFAtValueChange = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("59fc00b7-f3c9-4dd0-be1b-a83c5d9b4434");
                SilverAdvancedMaskedTextBox silAdvancedMaskDFOnExit = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("31166847-f56b-4bc5-91d6-2ef3cb7680af");
                SilverButton silButtonEnd = runFlowPage.GetComponentByID<SilverButton>("a24dfbdd-f644-4536-a90d-ec69163d81bd");

                // Each of the four boxes must load before focus, tab-out or text checks run
                // against it.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskDF.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskDFOnValueChange.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskDFAtValueChange.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskDFOnExit.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                // This direct read, with no wait, asserts the exit-fed box starts empty, so any
                // value it shows later must come from the exit trigger.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskDFOnExit.Text == string.Empty, $"Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '{silAdvancedMaskDFOnExit.Text}'");

                // Focus must be confirmed active before tabbing out, or the tab-out might not fire
                // an exit event on this box.
                silAdvancedMaskDF.SetFocus();
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskDF.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does not get active after setting focus on it.");
                // Leaving the box without changing its text fires only the exit trigger, so this
                // step keeps the exit flow apart from the value-change flows.
                silAdvancedMaskDF.Tabout();
                // The exit-fed box must now show the fixed value the exit data flow supplies, not
                // any text typed into the source box.
                silAdvancedMaskDFOnExit.AssertUntilTextMatch("user@company.example", "Data flow not working when Trigger is Exit only.");
                // The value-change targets must still be empty, which shows that an exit alone
                // does not fire their flows.
                silAdvancedMaskDFOnValueChange.AssertUntilTextMatch(string.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on value change event gets value via DF which triggered on exit event.");
                silAdvancedMaskDFAtValueChange.AssertUntilTextMatch(string.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on run on value change event gets value via DF which triggered on exit event.");

                // Setting text counts as a value change, which should fire both value-change flows
                // but not the exit flow.
                silAdvancedMaskDF.Text = "tester@mail.example";
                // Both value-change targets must copy the exact text just entered into the source
                // box.
                silAdvancedMaskDFOnValueChange.AssertUntilTextMatch("tester@mail.example", "Data Flow - Trigger At Value Change not working on Masked Text Box.");
                silAdvancedMaskDFAtValueChange.AssertUntilTextMatch("tester@mail.example", "Run On Value Change data flow not working on Masked Text Box.");
                // The exit-fed box must keep the value set at tab-out, which shows the value
                // change did not re-run or overwrite the exit flow.
                silAdvancedMaskDFOnExit.AssertUntilTextMatch("user@company.example", "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on exit event gets value via DF which triggered by other event."); 

                // Submitting moves the flow to its next form; the wait keeps the lookups below
                // from finding the previous page's controls.
                silButtonEnd.Click();
                runFlowPage.WaitForFormSubmit();

                // These two boxes sit on the next form, one filled by a startup data flow and one
                // by an auto-run flow.
                SilverAdvancedMaskedTextBox silAdvancedMaskEmail = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("d067fbc2-e9e0-4cc0-b439-98a10b195c9f");
                SilverAdvancedMaskedTextBox silAdvancedMaskDFAutoRunOnValueChange = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("c6d72013-be48-4b7f-a1c5-d43a5eb962c1");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskEmail.IsLoaded, "Fail: MaskedTextBox which gets value at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskDFAutoRunOnValueChange.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");
                // The startup value is read once with no retry, so it must already be present once
                // the control has loaded.
                FrameworkUnitTestAssertion.Assert(silAdvancedMaskEmail.Text == "user@company.example", $"Run At Startup data flow not working on masked text box, Expected:'user@company.example', Getting:{silAdvancedMaskEmail.Text}.");
                // The auto-run value may arrive after load, so this check retries for up to five
                // seconds before failing.
                silAdvancedMaskDFAutoRunOnValueChange.AssertUntilTextMatch("user@company.example", "AutoRun data flow not working on Masked Text Box", TimeSpan.FromSeconds(5));

            });
        }
    }
}
