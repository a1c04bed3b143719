/*
 * Runs one long browser scenario through a form flow whose pages follow one another after each
 * submit, checking how validation rules behave on data repeaters. The single private method works
 * page by page. It looks up components by fixed IDs through the RunFlowPage, acts on them with
 * clicks, focus changes and typed values, and asserts the resulting row counts, validation
 * messages and totals through FrameworkUnitTestAssertion. Each page ends with a submit followed by
 * WaitForFormSubmit, and the next page's components are looked up only after that wait, so the
 * steps must run in the order written.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using NUnit.Framework;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// Expects the flow page to already show the first repeater page, and walks five repeaters
        /// across four pages. It returns nothing and reports every outcome through assertions. Each
        /// component object is bound to one ID, plus a row index for controls inside a repeater.
        /// </summary>
        private void ValidationRule(RunFlowPage flowPage)
        {
            // The first page holds a repeater of line items with product ID, quantity, price and
            // total controls. The IsLoaded check comes before any interaction, so a missing
            // repeater fails early with its own message.
            DataRepeater repeaterValidationOverrideOnRepeater1 = flowPage.GetComponentByID<DataRepeater>("785dd75e-18fd-4dd6-bdc0-fa6316e3a530");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater1.IsLoaded, "Fail: Data repeater is not loaded on form load");
            var validationOverrideRepeater1SubmitButton = flowPage.GetComponentByID<SilverButton>("6e9081c7-ee6c-4e6c-a73c-c3411271b269");
            var date = flowPage.GetComponentByID<SilverDatePicker>("57eae4f9-b933-4986-9499-144df17642a9");
            // DataName is assigned on these page-model objects here and on the product ID boxes
            // below; this method never reads it back.
            date.DataName = "Invoice.Date";
            var repeaterValidationOverrideOnRepeater1AddButton = flowPage.GetComponentByID<DataRepeaterAddButton>("3e50fe13-49ce-4eef-afa4-d574f35c8167");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater1AddButton.IsLoaded, "Fail: Data Repeater add button is not loaded on form load");
            var repeaterValidationOverrideOnRepeater1EventButton = flowPage.GetComponentByID<SilverEventButton>("3fa6ed77-4f2e-4c10-abb9-117cd0102ed8");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater1EventButton.IsLoaded, "Fail: Silver Event button is not loaded on form load");
            // Calls without a row index return the control in the first row. Later calls pass 1
            // and 2 for the second and third rows, and the repeater 4 section passes 0 for the
            // first row, so the index is zero-based.
            var productIdOnRepeater1Row1 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e");
            productIdOnRepeater1Row1.DataName = "Form Data.ProductID";
            var quantityOnRepeater1Row1 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2");
            var priceOnRepeater1Row1 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e");
            var totalOnRepeater1Row1 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("e4717d48-2b13-442c-9da4-b51ba313c343");
            // The expected counts show the repeater starts with one row: the Add button must make
            // it two and the event button three. WaitUntilSpinnerGone runs before each count
            // check, and MatchRowCountWithWait polls for up to five seconds rather than checking
            // once.
            repeaterValidationOverrideOnRepeater1AddButton.Click();
            repeaterValidationOverrideOnRepeater1.WaitUntilSpinnerGone();
            // Arguments are evaluated left to right, so the interpolated failure message reads
            // GetAllItems().Count() after MatchRowCountWithWait has returned and reports the count
            // at that moment.
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater1.MatchRowCountWithWait(2, TimeSpan.FromSeconds(5)),
                $"Data Repeater should have two items after clicking on Add Datarepeater button, expected: '2' but getting: '{repeaterValidationOverrideOnRepeater1.GetAllItems().Count()}'");
            // The event button on the form is the second way of adding a row; the row it creates
            // is checked later next to the row added by Add, so both paths are covered.
            repeaterValidationOverrideOnRepeater1EventButton.Click();
            repeaterValidationOverrideOnRepeater1.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater1.MatchRowCountWithWait(3, TimeSpan.FromSeconds(5)),
                $"Data Repeater should have three items after clicking on Event button, expected: '3' but getting: '{repeaterValidationOverrideOnRepeater1.GetAllItems().Count()}'");
            // Controls for the second and third rows are looked up only after the count reaches
            // three, because those rows are created by the two clicks above.
            var productIdOnRepeater1Row2 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 1);
            productIdOnRepeater1Row2.DataName = "Form Data.ProductID";
            var quantityOnRepeater1Row2 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2", 1);
            var priceOnRepeater1Row2 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e", 1);
            var totalOnRepeater1Row2 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("e4717d48-2b13-442c-9da4-b51ba313c343", 1);
            
            var productIdOnRepeater1Row3 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 2);
            productIdOnRepeater1Row3.DataName = "Form Data.ProductID";
            var quantityOnRepeater1Row3 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2", 2);
            var priceOnRepeater1Row3 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e", 2);
            var totalOnRepeater1Row3 = repeaterValidationOverrideOnRepeater1.GetComponentByID<SilverNumberBox>("e4717d48-2b13-442c-9da4-b51ba313c343", 2);
            // Rows 2 and 3 get zero quantity and zero price, while row 1 is left as loaded.
            // Tabbing out of each price box moves focus off it before the submit.
            quantityOnRepeater1Row2.ValueAsInt = 0;
            priceOnRepeater1Row2.ValueAsDouble = 0;
            priceOnRepeater1Row2.Tabout();
            quantityOnRepeater1Row3.ValueAsInt = 0;
            priceOnRepeater1Row3.ValueAsDouble = 0;
            priceOnRepeater1Row3.Tabout();            
            // This submit is expected to be stopped by validation, so no WaitForFormSubmit
            // follows; the assertions below read messages on the same page.
            validationOverrideRepeater1SubmitButton.Click();
            
            // The grand total box sits on the main form, outside the repeater, so it is fetched
            // from flowPage rather than from the repeater.
            var grandTotalOnRepeater1 = flowPage.GetComponentByID<SilverNumberBox>("e63a376a-99c7-4bd2-97de-6063eee45f18");
            FrameworkUnitTestAssertion.Assert(grandTotalOnRepeater1.IsLoaded, "Grand total number box present on the main form is not loaded");
            // After the stopped submit, the product ID box must report a required validation, and
            // every row's quantity and price boxes must list their message. Each box has its own
            // wording, with quantity and price in opposite order, and Contains compares whole
            // issue strings, so both texts must stay exact.
            FrameworkUnitTestAssertion.Assert(productIdOnRepeater1Row1.HasRequiredValidation(), "no required validation on product ID text box.");            
            FrameworkUnitTestAssertion.Assert(quantityOnRepeater1Row1.GetAllIssues().Contains("Quantity and Price should be more than 0"),
                "Quantity text box on data repeater does not show validation when validation source is flow");
            FrameworkUnitTestAssertion.Assert(priceOnRepeater1Row1.GetAllIssues().Contains("Price and Quantity should be more than 0"),
                "Price text box on data repeater does not show validation when validation source is flow");
            FrameworkUnitTestAssertion.Assert(quantityOnRepeater1Row2.GetAllIssues().Contains("Quantity and Price should be more than 0"),
                "Quantity text box on second row of data repeater does not show validation when row was added using Data Repeater Add button");
            FrameworkUnitTestAssertion.Assert(priceOnRepeater1Row2.GetAllIssues().Contains("Price and Quantity should be more than 0"),
                "Price text box on second row of data repeater does not show validation when row was added using Data Repeater Add button");
            FrameworkUnitTestAssertion.Assert(quantityOnRepeater1Row3.GetAllIssues().Contains("Quantity and Price should be more than 0"),
                "Quantity text box on third row of data repeater does not show validation when row was added using data Event button");
            FrameworkUnitTestAssertion.Assert(priceOnRepeater1Row3.GetAllIssues().Contains("Price and Quantity should be more than 0"),
                "Price text box on third row of data repeater does not show validation when row was added using Event button");
            // Each row gets a product ID, quantity 25 and price 60, with a tab-out after the price
            // so the values take effect before the checks below.
            productIdOnRepeater1Row1.Text = "product0";
            quantityOnRepeater1Row1.ValueAsInt = 25;
            priceOnRepeater1Row1.ValueAsDouble = 60;
            priceOnRepeater1Row1.Tabout();            
            productIdOnRepeater1Row2.Text = "product1";
            quantityOnRepeater1Row2.ValueAsInt = 25;
            priceOnRepeater1Row2.ValueAsDouble = 60;
            priceOnRepeater1Row2.Tabout();            
            productIdOnRepeater1Row3.Text = "PId From DF";
            quantityOnRepeater1Row3.ValueAsInt = 25;
            priceOnRepeater1Row3.ValueAsDouble = 60;
            priceOnRepeater1Row3.Tabout();
            // The result of each WaitUntilAllValidationsGone call is asserted. All six boxes over
            // the three rows are checked, which covers the row from the Add button and the row
            // from the event button.
            FrameworkUnitTestAssertion.Assert(quantityOnRepeater1Row1.WaitUntilAllValidationsGone(),"Validation is still visible on the Quantity text box on first row even when validation flow evaluates true");
            FrameworkUnitTestAssertion.Assert(priceOnRepeater1Row1.WaitUntilAllValidationsGone(),"Validation is still visible on the Price text box on first row even when validation flow evaluates true");
            FrameworkUnitTestAssertion.Assert(quantityOnRepeater1Row2.WaitUntilAllValidationsGone(),"Validation is still visible on the Quantity text box on second row even when validation flow evaluates true.This row was added by data repeater add button");
            FrameworkUnitTestAssertion.Assert(priceOnRepeater1Row2.WaitUntilAllValidationsGone(),"Validation is still visible on the Price text box on second row even when validation flow evaluates true.This row was added by data repeater add button");
            FrameworkUnitTestAssertion.Assert(quantityOnRepeater1Row3.WaitUntilAllValidationsGone(),"Validation is still visible on the Quantity text box on third row even when validation flow evaluates true.This row was added by event button");
            FrameworkUnitTestAssertion.Assert(priceOnRepeater1Row3.WaitUntilAllValidationsGone(),"Validation is still visible on the Price  text box on third row even when validation flow evaluates true.This row was added by event button");
            // For quantity 25 and price 60, each row's total must read 1680.00. The grand total
            // must read 5040.00, which is 3 × 1680.00 across the three rows.
            FrameworkUnitTestAssertion.Assert(totalOnRepeater1Row1.IsDecimalValueMatched(1680.00m),
                $"Number box value showing total for the first row does not matched. Expected '1680.00' and Actual: '{totalOnRepeater1Row1.ValueAsDecimal}'");
            FrameworkUnitTestAssertion.Assert(totalOnRepeater1Row2.IsDecimalValueMatched(1680.00m),
                $"Number box value showing total for the second row does not matched. Expected '1680.00' and Actual: '{totalOnRepeater1Row2.ValueAsDecimal}'");
            FrameworkUnitTestAssertion.Assert(totalOnRepeater1Row3.IsDecimalValueMatched(1680.00m),
                $"Number box value showing total for the third row does not matched. Expected '1680.00' and Actual: '{totalOnRepeater1Row3.ValueAsDecimal}'");
            FrameworkUnitTestAssertion.Assert(grandTotalOnRepeater1.IsDecimalValueMatched(5040.00m),
                $"Number box value showing grand total does not matched. Expected '5040.00' and Actual: '{grandTotalOnRepeater1.ValueAsDecimal}'");
            // With every row valid, this second submit must go through. WaitForFormSubmit runs
            // before the repeater 2 and 3 lookups so that they target the next page.
            validationOverrideRepeater1SubmitButton.Click();
            flowPage.WaitForFormSubmit();
            
            // The second page has two repeaters. Repeater 2 has three rows and a rule triggered by
            // a change of selected row; repeater 3 is checked only for having no validations.
            DataRepeater repeaterValidationOverrideOnRepeater2 = flowPage.GetComponentByID<DataRepeater>("2492fe5c-213c-4fff-92e2-9e16768cffa7");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater2.IsLoaded, "Fail: Data repeater is not loaded on form load");
            var validationOverrideRepeater2SubmitButton = flowPage.GetComponentByID<SilverButton>("eae1e388-e815-46a3-b25e-87e9521b46a5");
            var repeaterValidationOverrideOnRepeater3 = flowPage.GetComponentByID<DataRepeater>("1eca2a83-ec16-4363-b39f-36c38172d447");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater3.IsLoaded, "Fail: Data repeater is not loaded on form load");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater2.MatchRowCountWithWait(3, TimeSpan.FromSeconds(5)),
                $"Row items count does not match. Expected: '3' but getting: '{repeaterValidationOverrideOnRepeater2.GetAllItems().Count()}'");
            var emailAddressOnRepeater2Row1 = repeaterValidationOverrideOnRepeater2.GetComponentByID<SilverTextBox>("4ce447bd-fe9e-457b-b1fc-d3014e033cbb");
            var emailAddressOnRepeater2Row2 = repeaterValidationOverrideOnRepeater2.GetComponentByID<SilverTextBox>("4ce447bd-fe9e-457b-b1fc-d3014e033cbb",1);
            // No SetFocus comes before this check, because the first row's email box is expected
            // to hold focus on its own after load. IsActiveWithWait allows up to ten seconds.
            FrameworkUnitTestAssertion.Assert(emailAddressOnRepeater2Row1.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                "Email Address text box on first row of data repeater is expected to be selected as data repeater has tab index 1");
            // Focus moves to row 2, then row 1, then row 2. The rule's message must appear when
            // row 2 is selected, clear when row 1 is selected, and appear again on the return to
            // row 2, so the rule must run on each selection change and not only once.
            emailAddressOnRepeater2Row2.SetFocus();
            FrameworkUnitTestAssertion.Assert(emailAddressOnRepeater2Row2.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                "Data Repeater second row email address text box does not get focus after setting focus on the same");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater2.HasValidationWithMessage("Validation Rule Broken"),
                "Validation is not shown on Data Repeater though rule evaluates false when rule trigger is set to data repeater selection change");
            emailAddressOnRepeater2Row1.SetFocus();
            FrameworkUnitTestAssertion.Assert(emailAddressOnRepeater2Row1.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                "Data Repeater first row email address text box does not get focus after setting focus on the same");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater2.WaitUntilAllValidationsGone(),
                "Validation is displayed on Data Repeater though rule evaluates true when rule trigger is set to data repeater selection change");
            emailAddressOnRepeater2Row2.SetFocus();
            FrameworkUnitTestAssertion.Assert(emailAddressOnRepeater2Row2.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                "Data Repeater second row email address text box does not get focus after setting focus on the same");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater2.HasValidationWithMessage("Validation Rule Broken"),
                "Validation is not shown on Data Repeater for the second time though rule evaluates false when rule trigger is set to data repeater selection change");
            // This submit is made while row 2 is selected and its message shows, so
            // WaitUntilSpinnerGone follows instead of WaitForFormSubmit. The check then confirms
            // that the empty repeater 3 shows no validation of its own.
            validationOverrideRepeater2SubmitButton.Click();
            flowPage.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(!repeaterValidationOverrideOnRepeater3.HasValidations(),
                "Validation is shown on the empty Data Repeater even when Outcome Scenarios is set as Optional");
            // Selecting row 1 again clears the rule, and only then is the page submitted and the
            // next page awaited.
            emailAddressOnRepeater2Row1.SetFocus();
            FrameworkUnitTestAssertion.Assert(emailAddressOnRepeater2Row1.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                "Data Repeater first row email address textbox does not get focus after setting focus on the same");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater2.WaitUntilAllValidationsGone(),
                "Validation is displayed on Data Repeater though rule evaluates true when rule trigger is set to data repeater selection change");
            validationOverrideRepeater2SubmitButton.Click();
            flowPage.WaitForFormSubmit();
            
            // The third page's repeater 4 must start with two rows. Its age, first name, add and
            // remove controls are all fetched before any action.
            DataRepeater repeaterValidationOverrideOnRepeater4 = flowPage.GetComponentByID<DataRepeater>("975dbe8f-8710-44d6-a014-187682116320");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.IsLoaded, "Fail: Data repeater is not loaded");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.MatchRowCountWithWait(2, TimeSpan.FromSeconds(5)),
                $"Row items count does not match. Expected: '2' but getting: '{repeaterValidationOverrideOnRepeater4.GetAllItems().Count()}'");
            var validationOverrideRepeater4SubmitButton = flowPage.GetComponentByID<SilverButton>("3e864b4f-f51b-4dab-bb60-9869aee6c97a");
            var ageOnRepeater4Row1 = repeaterValidationOverrideOnRepeater4.GetComponentByID<SilverNumberBox>("8c8596a1-7732-4479-b636-c550ab958f85");
            var ageOnRepeater4Row2 = repeaterValidationOverrideOnRepeater4.GetComponentByID<SilverNumberBox>("8c8596a1-7732-4479-b636-c550ab958f85",1);
            var repeaterValidationOverrideOnRepeater4AddButton = flowPage.GetComponentByID<DataRepeaterAddButton>("6861a2ed-6800-489d-a1e6-668cfaffcc4d");
            var repeaterValidationOverrideOnRepeater4RemoveButton = flowPage.GetComponentByID<DataRepeaterRemoveButton>("38c229d8-a31e-4fb8-add1-88de98922fdb");
            var firstNameOnRepeater4Row1 = repeaterValidationOverrideOnRepeater4.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18",0);
            var firstNameOnRepeater4Row2 = repeaterValidationOverrideOnRepeater4.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18",1);
            // Right after load, with no input yet, the age rule's message must already show on the
            // repeater, while the add and remove buttons must stay free of validations.
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.HasValidationWithMessage("Age should be greater than 18"),
                "Validation rule using flow as source does not get trigger at form load when keeping 'Run Rule At Startup' is kept as true");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4AddButton.HasNoValidations(),
                "Validation is displayed on data repeater add button if validation flow is added to the form with the empty constant or null value of validations issues");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4RemoveButton.HasNoValidations(),
                "Validation is displayed on data repeater remove button if validation flow is added to the form with the empty constant or null value of validations issues");
            // Setting row 2's age to 20, above the 18 named in the message, must clear the
            // repeater's validation.
            ageOnRepeater4Row2.ValueAsInt=20;
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.WaitUntilAllValidationsGone(),
                "Validation is displayed on Data Repeater though rule evaluates true when rule trigger is set to data repeater value change and validation rule uses flow as source");
            // Typing "admin" into row 1's first name and tabbing out must bring up the first-name
            // message. The add and remove buttons are checked again so that a broken rule still
            // leaves them without validations.
            firstNameOnRepeater4Row1.Text="admin";
            firstNameOnRepeater4Row1.Tabout();
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.HasValidationWithMessage("First Name Should Not Have Admin"),
                "Validation is not displayed on data repeater when rule evaluates false, where rule source is flow and trigger event is set to data repeater value change");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4AddButton.HasNoValidations(),
                "Validation is displayed on data repeater add button if validation flow is added to the form with the empty constant or null value of validations issues when rule evaluates false");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4RemoveButton.HasNoValidations(),
                "Validation is displayed on data repeater remove button if validation flow is added to the form with the empty constant or null value of validations issues when rule evaluates false");
            // Replacing the text with "Bob" must let the rule pass and clear the repeater's
            // validation.
            firstNameOnRepeater4Row1.Text="Bob";
            firstNameOnRepeater4Row1.Tabout();
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.WaitUntilAllValidationsGone(),
                "Fail: Validation is displayed on Data Repeater though rule evaluates true when rule trigger is set to data repeater value change and validation rule uses flow as source with validation issue as empty conatant or null");
            // Row 2's first name is set to Selenium's Keys.Clear value before submitting, and the
            // submit must show the override required message on that box. No WaitForFormSubmit
            // follows because the assertions stay on this page.
            firstNameOnRepeater4Row2.Text = Keys.Clear;
            validationOverrideRepeater4SubmitButton.Click();
            FrameworkUnitTestAssertion.Assert(firstNameOnRepeater4Row2.HasValidationWithMessage("First Name is Required"), "Fail: Override Required message is not displayed on First Name textbox");
            // Focusing the box, entering "Bob Junior" and tabbing out must remove the required
            // message.
            firstNameOnRepeater4Row2.SetFocus();
            firstNameOnRepeater4Row2.Text = "Bob Junior";
            firstNameOnRepeater4Row2.Tabout();
            FrameworkUnitTestAssertion.Assert(firstNameOnRepeater4Row2.WaitUntilAllValidationsGone(), "Fail: Override Required message is displayed on First Name text box even after given some value to textbox");
            // Adding a row takes the count from 2 to 3, which breaks the row-count rule and must
            // show its message; ten seconds are allowed for the new row to appear.
            repeaterValidationOverrideOnRepeater4AddButton.Click();
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.MatchRowCountWithWait(3, TimeSpan.FromSeconds(10)),
                $"New row does not get added on data repeater when clicked on the data repeater add button, expected: '3' but getting: '{repeaterValidationOverrideOnRepeater4.GetAllItems().Count()}'");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.HasValidationWithMessage("Row count should be equal to 2"),
                "Validation is not displayed on Data Repeater though rule evaluates false when rule trigger is set to data repeater row added");
            // The third row's first name box exists only after the add, so it is fetched here. It
            // is focused and confirmed active before the remove click.
            var firstNameOnRepeater4Row3 = repeaterValidationOverrideOnRepeater4.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18",2);
            firstNameOnRepeater4Row3.SetFocus();
            FrameworkUnitTestAssertion.Assert(firstNameOnRepeater4Row3.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                "Third row FirstName text box does not get active after focusing on it");
            repeaterValidationOverrideOnRepeater4RemoveButton.Click();
            // After the remove, the count must drop from 3 back to 2, which satisfies the
            // row-count rule and must clear its message; the page is then submitted and awaited.
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)),
                $"Data repeater row count does not match when clicked on data repeater remove button, expected: '2' but getting: '{repeaterValidationOverrideOnRepeater4.GetAllItems().Count()}'");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater4.WaitUntilAllValidationsGone(),
                "Validation is displayed on Data Repeater though rule evaluates true when rule trigger is set to data repeater row removed");
            validationOverrideRepeater4SubmitButton.Click();
            flowPage.WaitForFormSubmit();
            
            // The last page's repeater 5 must load with five rows. The spinner wait comes before
            // the count check, which then polls for up to five seconds.
            DataRepeater repeaterValidationOverrideOnRepeater5 = flowPage.GetComponentByID<DataRepeater>("b17ed71f-0078-4b9d-9422-ff27eaa0f16b");
            repeaterValidationOverrideOnRepeater5.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater5.MatchRowCountWithWait(5, TimeSpan.FromSeconds(5)),
                $"Row items count does not match. Expected: '5' but getting: '{repeaterValidationOverrideOnRepeater5.GetAllItems().Count()}'");
            // The first-name ID is the same one used in repeater 4, but these lookups go through
            // repeater 5, so they bind to this page's rows.
            var firstNameOnRepeater5Row1 = repeaterValidationOverrideOnRepeater5.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18",0);
            var firstNameOnRepeater5Row2 = repeaterValidationOverrideOnRepeater5.GetComponentByID<SilverTextBox>("60b06359-40e6-4f4e-9357-f6cd65bc4b18",1);
            validationOverrideRepeater2SubmitButton = flowPage.GetComponentByID<SilverButton>("13dbe416-2078-4325-959c-4eb7de719db7");
            FrameworkUnitTestAssertion.Assert(firstNameOnRepeater5Row1.IsLoaded,
                "FirstName text box on the first row of data repeater is not loaded");
            FrameworkUnitTestAssertion.Assert(firstNameOnRepeater5Row2.IsLoaded,
                "FirstName text box on the second row of data repeater is not loaded");
            // The rule takes the repeater's input line number and must already be broken at load.
            // Selecting row 1 must keep it broken, and selecting row 2 must clear it, which is the
            // last check of the scenario.
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater5.HasValidationWithMessage("Validation Rule Broken"),
                "Validation rule does not get trigger at form load when keeping 'Run Rule At Startup' is kept as true and rule gets input from data repeater input line number");
            firstNameOnRepeater5Row1.SetFocus();
            FrameworkUnitTestAssertion.Assert(firstNameOnRepeater5Row1.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                "First row First Name text box does not get active after focusing on it");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater5.HasValidationWithMessage("Validation Rule Broken"),
                "Validation is not displayed on Data Repeater though rule evaluates false when rule trigger is set to data repeater selection change and rule gets input from data repeater input line number");
            firstNameOnRepeater5Row2.SetFocus();
            FrameworkUnitTestAssertion.Assert(firstNameOnRepeater5Row2.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                "Second row First Name text box does not get active after focusing on it");
            FrameworkUnitTestAssertion.Assert(repeaterValidationOverrideOnRepeater5.WaitUntilAllValidationsGone(),
                "Validation is displayed on Data Repeater though rule evaluates true when rule trigger is set to data repeater selection change and rule gets input from data repeater input line number");
        }
    }
}
