using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    /// <summary>
    /// The category attribute places this fixture under the form user-control group that the
    /// framework test runner filters on.
    /// </summary>
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // All steps run inside one delegate handed to WebTestRunner, so they share a single
            // browser session. Each block depends on the form state that the block before it left
            // behind.
            Action<RemoteWebDriver> testLogic = (driver) =>
            {
                // The flow ID picks the flow whose forms this test walks through in order: the
                // invoice repeater form, then the date picker repeater form, then the event-button
                // form, then the mapping form, and finally completion.
                RunFlowPage page03 = new RunFlowPage(driver, "f53d32ab-9485-11e7-9c78-fcaa149e83d6");

                /************************** On Form Load *****************************/
                DataRepeater firstDataRepeater = page03.GetComponentByID<DataRepeater>("785dd75e-18fd-4dd6-bdc0-fa6316e3a530");

                // Verify that data repeater is loaded or not with one row by default
                FrameworkUnitTestAssertion.Assert(firstDataRepeater.IsLoaded, "Fail: Data repeater with default one row is not loaded on form load");
                // The repeater starts with exactly one default row. Every later row count in this
                // block (4, then 2, then 3) is counted from that starting row.
                FrameworkUnitTestAssertion.Assert(firstDataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)),
                $"Row items count does not match. Expected: '1' but getting: '{firstDataRepeater.GetAllItems().Count()}'");

                // verify that text box exit on first row
                SilverTextBox firstTextBoxOnFirstRow = firstDataRepeater.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 0);
                // Row index 0 is passed to GetComponentByID because the same control ID repeats in
                // every row. The index picks the row.
                FrameworkUnitTestAssertion.Assert(firstTextBoxOnFirstRow.IsLoaded, "Fail: ProductId textbox is not loaded on data repeater first row");

                // Verify that data repeater's first textbox gets the focus on form load when 'TabOrder' property of data repeater is set to 1
                FrameworkUnitTestAssertion.Assert(firstTextBoxOnFirstRow.IsActiveWithWait(), "First row - Product Id textbox does not have focus on form load when data repeater has tab order set to 1.");

                //Verify that help message of data repeater
                FrameworkUnitTestAssertion.Assert(firstDataRepeater.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" +
                    WebTestConstants.HelpMessage + "' and actual is '" + firstDataRepeater.HelpMessage + "'");

                // set value on textbox inside data repeater
                firstTextBoxOnFirstRow.Text = "DRToSubDialog";

                // Verify that sub data flow button exists in the first row of data repeater
                SilverSubDataFlowLink openSubDialog = firstDataRepeater.GetComponentByID<SilverSubDataFlowLink>("9978ce21-497c-4226-a88e-617044067410", 0);
                // The sub-flow link sits inside the row, so the sub-dialog receives that row's
                // data, including the text typed just above.
                FrameworkUnitTestAssertion.Assert(openSubDialog.IsLoaded, "Fail: Sub data flow link button is not loaded on data repeater first row");

                // Click on Sub Data Flow Link button
                openSubDialog.Click();
                // Clicking the link submits the form. Waiting here stops the sub-dialog lookups
                // from running against the old page.
                page03.WaitForFormSubmit();

                // Verify that sub dialog is open by verift the presence of textbox in the sub dialog
                SilverTextBox subTextBox = page03.GetComponentByID<SilverTextBox>("fb187d41-f3f2-484f-bcde-ff0834948b59");
                // The sub-dialog controls are looked up on the page, not the repeater, because the
                // dialog replaces the repeater form while it is open.
                FrameworkUnitTestAssertion.Assert(subTextBox.IsLoaded, "Fail: Textbox on sub-dialog is not loaded");

                // Verify that Done button exists on sub-dialog
                SilverButton subDialogDoneButton = page03.GetComponentByID<SilverButton>("fb268402-ef70-49af-9cec-046cb6285977");
                // The Done button is what sends the edited sub-dialog value back into the same
                // repeater row.
                FrameworkUnitTestAssertion.Assert(subDialogDoneButton.IsLoaded, "Fail: Done button on sub-dialog is not loaded");

                // verify whether the textbox on sub-dialog has the value that is being assigned to the data repeater on form load
                subTextBox.AssertUntilTextMatch("DRToSubDialog", "Mapping between data repeater to sub-dialog is not working");

                // Change the value of the textbox on sub dialog and click on done button
                subTextBox.Text = "SubDialogToDR";
                // The new text must be set before Done is clicked. Done returns the sub-dialog
                // value to the row, and the check after the return expects "SubDialogToDR".
                subDialogDoneButton.Click();

                // Wait for form to submit
                page03.WaitUntilSpinnerGone();


                /************************** Validate that mapping is working properly after coming back from sub dialog 03 *****************************/
                firstDataRepeater = page03.GetComponentByID<DataRepeater>("785dd75e-18fd-4dd6-bdc0-fa6316e3a530");
                // The form is rebuilt after the sub-dialog returns, so the repeater and its
                // controls are fetched again rather than reused from before.
                FrameworkUnitTestAssertion.Assert(firstDataRepeater.IsLoaded, "Fail: Data repeater is not loaded again after clicking on the silver button");
                // Row 0 again, since the sub-dialog was opened from the first row and writes back
                // to that row.
                firstTextBoxOnFirstRow = firstDataRepeater.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 0);
                // This has to be checked before the text assertion below so that a missing control
                // fails with a clear message.
                FrameworkUnitTestAssertion.Assert(firstTextBoxOnFirstRow.IsLoaded, "Fail: Textbox inside data repeater is not loaded");

                // Verify again that mapping is still continued after data round-trips between data repeater and main form.
                firstTextBoxOnFirstRow.AssertUntilTextMatch("SubDialogToDR",
                "Mapping between sub-dialog to data repeater is not working. PrcoductID textbox value on data repeater does not match.", TimeSpan.FromSeconds(2));

                // Blank out the value in textbox and press tab so that require validation message get appear
                firstTextBoxOnFirstRow.Text = "";
                // Tabbing out commits the empty value, so the required validation on the textbox
                // is raised at the next save.
                firstTextBoxOnFirstRow.Tabout();

                /************************** Make form to submit in order to get issues populated **********************************/
                SilverButton saveButton = page03.GetComponentByID<SilverButton>("6e9081c7-ee6c-4e6c-a73c-c3411271b269");
                // Save is clicked with the textbox empty and no date, quantity or price set. This
                // is what fills in the required and custom issues checked below.
                FrameworkUnitTestAssertion.Assert(saveButton.IsLoaded, "Fail: Save Button is not loaded");
                // The same Save button is clicked again further down, and the reference stays
                // valid across those saves.
                saveButton.Click();

                /**************************** Verify required validation on textbox of data repeater *********************************/
                SilverDatePicker mainFormDatePicker = page03.GetComponentByID<SilverDatePicker>("57eae4f9-b933-4986-9499-144df17642a9");
                // The main form date picker is still empty at this point. Its required validation
                // comes from the save above.
                FrameworkUnitTestAssertion.Assert(mainFormDatePicker.IsLoaded, "Fail: SilverDatePicker is not loaded");
                // DataName is set before the validation check, which works from that data name.
                mainFormDatePicker.DataName = "Invoice.Date";
                // Focus is moved to the date picker before its validation is read.
                mainFormDatePicker.SetFocus();
                // This check holds only while the date is empty. The date is filled in further
                // down.
                FrameworkUnitTestAssertion.Assert(mainFormDatePicker.HasRequiredValidation(), "no required validation on Date Picker.");

                // The row 0 textbox is fetched again from the same repeater after the save, then
                // given a data name for its validation check.
                firstTextBoxOnFirstRow = firstDataRepeater.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 0);
                // The row 0 ProductID binds to "Form Data.ProductID". Rows 1 and 2 get the same
                // data name further down.
                firstTextBoxOnFirstRow.DataName = "Form Data.ProductID";

                // Quantity, price and line total share IDs across rows. Only the row index
                // changes, here 0.
                SilverNumberBox firstQuantityEditboxOnFirstRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2", 0);
                SilverNumberBox firstPriceEditboxOnFirstRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e", 0);
                // The line total is read-only output of the form's calculation. The test never
                // types into it.
                SilverNumberBox firstInvoiceLinetotalOnFirstRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("e4717d48-2b13-442c-9da4-b51ba313c343", 0);

                // Verify that required and custom validation should come up on all the controls
                FrameworkUnitTestAssertion.Assert(firstTextBoxOnFirstRow.IsLoaded, "On 1st row: ProductId TextBox is not loaded and enable.");
                // Quantity and price were never filled in, so both carry the custom rule message
                // "QTY and PRICE should be more than 0".
                FrameworkUnitTestAssertion.Assert(firstQuantityEditboxOnFirstRow.IsLoaded, "On 1st row: Quantity NumberBox is not loaded and enabled.");
                // Price is checked on its own because the custom rule is reported on each of the
                // two fields separately.
                FrameworkUnitTestAssertion.Assert(firstPriceEditboxOnFirstRow.IsLoaded, "On 1st row: Price NumberBox is not loaded and enable.");
                // The line total only has to be present here. Its value is checked after quantity
                // and price are entered.
                FrameworkUnitTestAssertion.Assert(firstInvoiceLinetotalOnFirstRow.IsLoaded, "On 1st row: InvoiceLinetotal TextBox is not loaded and enable.");

                //Required Validation
                FrameworkUnitTestAssertion.Assert(firstTextBoxOnFirstRow.HasRequiredValidation(), "no required validation on Date Picker.");

                // Custom Validation
                FrameworkUnitTestAssertion.Assert(firstQuantityEditboxOnFirstRow.GetAllIssues().Contains("QTY and PRICE should be more than 0"),
                    "custom validation for value should be more then 0 is not there");
                // The same message text must appear on price as on quantity. Both assertions
                // compare against the exact string.
                FrameworkUnitTestAssertion.Assert(firstPriceEditboxOnFirstRow.GetAllIssues().Contains("QTY and PRICE should be more than 0"),
                    "custom validation for value should be more then 0 is not there");

                /********************* Make form to enter the valid data and let flow run and populate/fill the values on the form *********************/
                mainFormDatePicker.Text = DateTime.Now.ToString("M/d/yyyy");
                // Tabbing out commits the date so the required issue on the picker clears before
                // the rows are filled.
                mainFormDatePicker.Tabout();

                // "product0" is the value that later appears in the second row after the save maps
                // the form data back into the repeater.
                firstTextBoxOnFirstRow.Text = "product0";
                // Quantity 25 and price 60 give 1,500 as a plain product. The form's line total
                // for these inputs is expected to be 1,680.00, so the calculation adds 180 on top
                // of that product.
                firstQuantityEditboxOnFirstRow.ValueAsInt = 25;
                // The price is set as a double and the quantity as an int, which matches the
                // number boxes' own value types.
                firstPriceEditboxOnFirstRow.ValueAsDouble = 60;
                // Tabbing out of price is what triggers the line total and grand total to
                // recalculate. Without it the 5 second waits below would time out.
                firstPriceEditboxOnFirstRow.Tabout();

                // Verify whether firstInvoiceLinetotal TextBox on data repeater has 1680.00 value or not
                firstInvoiceLinetotalOnFirstRow.AssertUntilTextMatch("1,680.00", "Invoice Line 1 expected total 1,680.00", TimeSpan.FromSeconds(5));

                // Verify whether grand total on main form does populated properly or not
                SilverNumberBox grandTotalNumberBox = page03.GetComponentByID<SilverNumberBox>("e63a376a-99c7-4bd2-97de-6063eee45f18");
                // With one row, the grand total equals the single line total: 1,680.00.
                grandTotalNumberBox.AssertUntilTextMatch("1,680.00", "expected grand total 1,680.00", TimeSpan.FromSeconds(5));

                /************************* Add more rows via repeater add button in order to verify that event do work *******************************/
                DataRepeaterAddButton addButton = page03.GetComponentByID<DataRepeaterAddButton>("3e50fe13-49ce-4eef-afa4-d574f35c8167");
                // The add and remove buttons sit on the form, not inside a row, so they are looked
                // up on the page.
                DataRepeaterRemoveButton removeButton = page03.GetComponentByID<DataRepeaterRemoveButton>("ebf91e11-e30c-4a67-9304-c5587ce4b455");

                // Both buttons are checked before any click so that a missing button fails here
                // and not as a row-count mismatch.
                FrameworkUnitTestAssertion.Assert(addButton.IsLoaded, "DataRepeaterAddButton is not loaded.");
                // The remove button is only used after the rows added below exist.
                FrameworkUnitTestAssertion.Assert(removeButton.IsLoaded, "DataRepeaterRemoveButton is not loaded.");

                // Three clicks take the row count from 1 to 4.
                addButton.Click();
                // Each click adds one row. The count is only checked once, after all three clicks.
                addButton.Click();
                // The 10 second wait below covers all three additions.
                addButton.Click();

                // VErify that total rows on data repeater is 4 where one row is default and other three rows is being get added via 'DataRepeaterAddButton'
                FrameworkUnitTestAssertion.Assert(firstDataRepeater.MatchRowCountWithWait(4, TimeSpan.FromSeconds(10)),
                    "Data Repeater should have 4 items row after clicking on Data Repeater Add button");

                //Second Row
                SilverTextBox secondTextBoxOnSecondRow = firstDataRepeater.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 1);
                // Index 1 is the second row. It only exists because of the clicks above.
                SilverNumberBox secondQuantityEditboxOnSecondRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2", 1);
                // The price box on the new row is checked for loaded and enabled only. No value is
                // expected yet.
                SilverNumberBox secondPriceEditboxOnSecondRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e", 1);
                // The CGST and LGST labels only appear on added rows in these checks. Row 0 is not
                // checked for them.
                SilverLabel secondCGSTLabel = firstDataRepeater.GetComponentByID<SilverLabel>("b3bc6436-513d-4bf2-8846-7b3d85830315", 1);
                // The LGST label shares one ID across rows, as the other row controls do.
                SilverLabel secondLGSTLabel = firstDataRepeater.GetComponentByID<SilverLabel>("e9941883-088d-478c-94dc-34c5df0c9ddb", 1);

                // Verify that secondTextBoxExist
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnSecondRow.IsLoaded && secondTextBoxOnSecondRow.IsEnabledWithWait(),
                    "On 2nd row: ProductId TextBox is not loaded and enable.");

                // Verify that quantity On SecondRow Exist
                FrameworkUnitTestAssertion.Assert(secondQuantityEditboxOnSecondRow.IsLoaded && secondQuantityEditboxOnSecondRow.IsEnabledWithWait(),
                    "On 2nd row: Quantity NumberBox is not loaded and enabled.");

                // Verify that price On SecondRow Exist
                FrameworkUnitTestAssertion.Assert(secondPriceEditboxOnSecondRow.IsLoaded && secondPriceEditboxOnSecondRow.IsEnabledWithWait(),
                    "On 2nd row: Price NumberBox is not loaded and enable.");

                // Verify that CGST Label On SecondRow Exist
                FrameworkUnitTestAssertion.Assert(secondCGSTLabel.IsLoaded && secondCGSTLabel.IsEnabledWithWait(),
                    "On 2nd row: CGST Label is not loaded and enable.");

                // Verify that LGST Label On SecondRow Exist
                FrameworkUnitTestAssertion.Assert(secondLGSTLabel.IsLoaded && secondLGSTLabel.IsEnabledWithWait(),
                    "On 2nd row: LGST Label is not loaded and enable.");

                //Third
                SilverTextBox TextBoxOnThirdRow = firstDataRepeater.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 2);
                // Index 2 is the third row, the second of the three added ones.
                SilverNumberBox QuantityEditboxOnThirdRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2", 2);
                // The same price box ID, now with row index 2.
                SilverNumberBox PriceEditboxOnThirdRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e", 2);
                // The same CGST label ID, now with row index 2.
                SilverLabel CGSTLabelOnThirdRow = firstDataRepeater.GetComponentByID<SilverLabel>("b3bc6436-513d-4bf2-8846-7b3d85830315", 2);
                // The same LGST label ID, now with row index 2.
                SilverLabel LGSTLabelOnThirdRow = firstDataRepeater.GetComponentByID<SilverLabel>("e9941883-088d-478c-94dc-34c5df0c9ddb", 2);

                // Verify that textbox On ThirdRow Exist
                FrameworkUnitTestAssertion.Assert(TextBoxOnThirdRow.IsLoaded && TextBoxOnThirdRow.IsEnabledWithWait(),
                    "On 3rd row: ProductId TextBox is not loaded and enable.");

                // Verify that quantity On ThirdRow Exist
                FrameworkUnitTestAssertion.Assert(QuantityEditboxOnThirdRow.IsLoaded && QuantityEditboxOnThirdRow.IsEnabledWithWait(),
                    "On 3rd row: Quantity NumberBox is not loaded and enabled.");

                // Verify that price On ThirdRow Exist
                FrameworkUnitTestAssertion.Assert(PriceEditboxOnThirdRow.IsLoaded && PriceEditboxOnThirdRow.IsEnabledWithWait(),
                    "On 3rd row: Price NumberBox is not loaded and enable.");

                // Verify that CGST Label On ThirdRow Exist
                FrameworkUnitTestAssertion.Assert(CGSTLabelOnThirdRow.IsLoaded && CGSTLabelOnThirdRow.IsEnabledWithWait(),
                    "On 3rd row: CGST Label is not loaded and enable.");

                // Each check needs both IsLoaded and IsEnabledWithWait, because a new row can
                // render before its controls become enabled.
                FrameworkUnitTestAssertion.Assert(LGSTLabelOnThirdRow.IsLoaded && LGSTLabelOnThirdRow.IsEnabledWithWait(),
                    "On 3rd row: LGST Label is not loaded and enable.");

                //Fourth
                SilverTextBox textboxOnFourthRow = firstDataRepeater.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 3);
                // Index 3 is the fourth and last row, the one added by the third click.
                SilverNumberBox quantityEditboxOnFourthRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2", 3);
                // The same price box ID, now with row index 3.
                SilverNumberBox priceEditboxOnFourthRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e", 3);
                // The same CGST label ID, now with row index 3.
                SilverLabel cgstLabelOnFourthRow = firstDataRepeater.GetComponentByID<SilverLabel>("b3bc6436-513d-4bf2-8846-7b3d85830315", 3);
                // The same LGST label ID, now with row index 3.
                SilverLabel lgstLabelOnFourthRow = firstDataRepeater.GetComponentByID<SilverLabel>("e9941883-088d-478c-94dc-34c5df0c9ddb", 3);

                // Verify that textbox On FourthRow Exist
                FrameworkUnitTestAssertion.Assert(textboxOnFourthRow.IsLoaded && textboxOnFourthRow.IsEnabledWithWait(),
                    "On 4th row: ProductId TextBox is not loaded and enable.");

                // Verify that quantity On FourthRow Exist
                FrameworkUnitTestAssertion.Assert(quantityEditboxOnFourthRow.IsLoaded && quantityEditboxOnFourthRow.IsEnabledWithWait(),
                    "On 4th row: Quantity NumberBox is not loaded and enabled.");

                // Verify that price On FourthRow Exist
                FrameworkUnitTestAssertion.Assert(priceEditboxOnFourthRow.IsLoaded && priceEditboxOnFourthRow.IsEnabledWithWait(),
                    "On 4th row: Price NumberBox is not loaded and enable.");

                // Verify that CGST Label On FourthRow Exist
                FrameworkUnitTestAssertion.Assert(cgstLabelOnFourthRow.IsLoaded && cgstLabelOnFourthRow.IsEnabledWithWait(),
                    "On 4th row: CGST Label is not loaded and enable.");

                // Verify that LGST Label On FourthRow Exist
                FrameworkUnitTestAssertion.Assert(lgstLabelOnFourthRow.IsLoaded && lgstLabelOnFourthRow.IsEnabledWithWait(),
                    "On 4th row: LGST Label is not loaded and enable.");

                // make two of the added rows to get removed via 'DataRepeaterRemoveButton'
                removeButton.Click();
                // Two removes take the count from 4 to 2. Row 0, which holds product0, stays, so
                // the grand total later is built on its 1,680.00.
                removeButton.Click();

                // A 10 second wait gives both removals time to finish before the count is
                // compared.
                FrameworkUnitTestAssertion.Assert(firstDataRepeater.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)),
                    "Data Repeater should have 2 items row after clicking on Data Repeater Remove button");

                /****************************** Mapping to the data repeater from main form ************************************************/
                saveButton.Click();

                // Assert that value is mapper in second row from main form
                secondTextBoxOnSecondRow = firstDataRepeater.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 1);
                // The data name must be set before the checks that depend on it. ProductID is
                // mapped to this row because it is the last row at save time.
                secondTextBoxOnSecondRow.DataName = "Form Data.ProductID";   // Key Assertion: ProductId value mapping to the second row which is last row flow is mapped.

                // The row 1 controls are fetched again after the save, since the save rebuilds the
                // repeater.
                secondQuantityEditboxOnSecondRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2", 1);
                // The price box is fetched again for the same reason.
                secondPriceEditboxOnSecondRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e", 1);
                // This line total is new here. Row 1 had no total lookup before the save.
                SilverNumberBox InvoiceLinetotalOnSecondRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("e4717d48-2b13-442c-9da4-b51ba313c343", 1);

                // Verify that secondTextBoxExist
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnSecondRow.IsLoaded && secondTextBoxOnSecondRow.IsEnabledWithWait(),
                    "On 2nd row: ProductId TextBox is not loaded and enable.");

                // Verify that quantity On SecondRow Exist
                FrameworkUnitTestAssertion.Assert(secondQuantityEditboxOnSecondRow.IsLoaded && secondQuantityEditboxOnSecondRow.IsEnabledWithWait(),
                    "On 2nd row: Quantity NumberBox is not loaded and enabled.");

                // Verify that price On SecondRow Exist
                FrameworkUnitTestAssertion.Assert(secondPriceEditboxOnSecondRow.IsLoaded && secondPriceEditboxOnSecondRow.IsEnabledWithWait(),
                    "On 2nd row: Price NumberBox is not loaded and enable.");

                /****************************** Assert the auto tab feature **********************************************************/
                // set focus to first textbox
                secondTextBoxOnSecondRow.SetFocus();
                // Focus is confirmed first so that the tab-order check below starts from a known
                // control.
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnSecondRow.IsActiveWithWait(), "On 2nd row: ProductId TextBox does not get active when focusing on it.");

                //tabout
                secondTextBoxOnSecondRow.Tabout();   //Assertion Point: Second TextBox is focuses when tab out from first textBox which gets filled from the flow.
                // Tab order inside a row runs from ProductID to Quantity. Changing the row's
                // control order breaks this check.
                FrameworkUnitTestAssertion.Assert(secondQuantityEditboxOnSecondRow.IsActiveWithWait(),
                    "On 2nd row: Quantity NumberBox does not get active when tabbing out from the ProductId TextBox.");

                // Verify that 'product0' text get populated into second row after filling data repeater and mapping it to main form.
                secondTextBoxOnSecondRow.AssertUntilTextMatch("product0", "Fail: Second row does not update via data flow. Expected value of textbox is 'product0' " +
                    "but getting " + secondTextBoxOnSecondRow.Text);

                // verify that custom validation on data repeater second row
                FrameworkUnitTestAssertion.Assert(secondQuantityEditboxOnSecondRow.GetAllIssues().Contains("QTY and PRICE should be more than 0"),
                    "custom validation for value should be more then 0 is not there for second row");
                // Row 1 has product0 but no quantity or price yet, so the same custom rule message
                // is expected on both fields.
                FrameworkUnitTestAssertion.Assert(secondPriceEditboxOnSecondRow.GetAllIssues().Contains("QTY and PRICE should be more than 0"),
                    "custom validation for value should be more then 0 is not there for second row");

                /*********************** Let flow run on data repeater from main form and verify that grand total is getting updated *************************************/
                // Fill value in all empty text boxes on Data Repeater
                secondTextBoxOnSecondRow.Text = "product1";
                // The same inputs as row 0, 25 and 60, so this row's total also comes to 1,680.00.
                secondQuantityEditboxOnSecondRow.ValueAsInt = 25;
                // The price is set as a double, as on row 0.
                secondPriceEditboxOnSecondRow.ValueAsDouble = 60;
                // Tabbing out of price triggers the recalculation checked below.
                secondPriceEditboxOnSecondRow.Tabout();


                // Verify that Invoice Line total on second row is 1680.00 
                InvoiceLinetotalOnSecondRow.AssertUntilTextMatch("1,680.00", "Invoice Line 2 expected total 1,680.00", TimeSpan.FromSeconds(5));

                // assert that grand total should be 3360.00 now
                grandTotalNumberBox.AssertUntilTextMatch("3,360.00", "expected grand total 3,360.00", TimeSpan.FromSeconds(5));


                /*************************** Make data repeater to add the row with different type of controls via event button ********************************/
                SilverEventButton addRowEventButton = page03.GetComponentByID<SilverEventButton>("3fa6ed77-4f2e-4c10-abb9-117cd0102ed8");
                // The event button adds a row already filled in by the flow. No values are typed
                // into the third row before its total is checked.
                addRowEventButton.Click();

                // The count goes from 2 to 3 with this one added row.
                FrameworkUnitTestAssertion.Assert(firstDataRepeater.MatchRowCountWithWait(3, TimeSpan.FromSeconds(10)),
                    "Data Repeater should have three items after clicking on 'Add Row' event button");

                // Third 
                TextBoxOnThirdRow = firstDataRepeater.GetComponentByID<SilverTextBox>("9204c34e-d59d-4674-8d73-e92a0832cf0e", 2);
                // The third row is now the last row, so ProductID mapping moves to it.
                TextBoxOnThirdRow.DataName = "Form Data.ProductID";   // Key Assertion: ProductId value mapping to the third row which is last row flow is mapped.

                // The row 2 quantity box is fetched again after the event button rebuilt the rows.
                QuantityEditboxOnThirdRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("474b3a5b-7aba-4f45-be77-044a3edc9dd2", 2);
                // The row 2 price box is fetched again for the same reason.
                PriceEditboxOnThirdRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("95468f0c-aba6-46b7-b833-db5c63f2e25e", 2);
                // The row 2 line total is fetched so its value can be checked below.
                SilverNumberBox invoiceLinetotalOnThirdRow = firstDataRepeater.GetComponentByID<SilverNumberBox>("e4717d48-2b13-442c-9da4-b51ba313c343", 2);

                // Verify that all the controls on third row are loaded
                FrameworkUnitTestAssertion.Assert(TextBoxOnThirdRow.IsLoaded, "On 3rd row: ProductId TextBox is not loaded and enable.");
                // The quantity box only has to be loaded here. Its value comes from the flow.
                FrameworkUnitTestAssertion.Assert(QuantityEditboxOnThirdRow.IsLoaded, "On 3rd row: Quantity NumberBox is not loaded and enabled.");
                // The price box only has to be loaded here. Its value comes from the flow.
                FrameworkUnitTestAssertion.Assert(PriceEditboxOnThirdRow.IsLoaded, "On 3rd row: Price NumberBox is not loaded and enable.");
                // The line total only has to be loaded here. Its value is checked below.
                FrameworkUnitTestAssertion.Assert(invoiceLinetotalOnThirdRow.IsLoaded, "On 3rd row: InvoiceLinetotal TextBox is not loaded and enable.");

                // Tabbing out of price with no typed value still triggers the recalculation of the
                // flow-supplied row.
                PriceEditboxOnThirdRow.Tabout();
                // Verify that invoiceLineTotal is getting calculated correctly or not
                invoiceLinetotalOnThirdRow.AssertUntilTextMatch("448.00", "Invoice Line 3 expected total 448.00", TimeSpan.FromSeconds(5));
                // The grand total is 1,680.00 + 1,680.00 + 448.00 = 3,808.00.
                grandTotalNumberBox.AssertUntilTextMatch("3,808.00", "expected grand total 3,808.00", TimeSpan.FromSeconds(5));

                /**************************** Open sub dialog from the last row and verify that last row fills from the sub dialog properly ****************************************/
                SilverSubDataFlowLink openSubDialog3rdRow = firstDataRepeater.GetComponentByID<SilverSubDataFlowLink>("9978ce21-497c-4226-a88e-617044067410", 2);
                // Row index 2 makes the sub-dialog edit the third row. Rows 0 and 1 must keep
                // their values.
                FrameworkUnitTestAssertion.Assert(openSubDialog3rdRow.IsLoaded, "Fail: Sub data flow link button is not loaded on data repeater third row");
                // Clicking the link submits the form and opens the sub-dialog for the third row.
                openSubDialog3rdRow.Click();
                // The wait must finish before the sub-dialog controls are looked up.
                page03.WaitForFormSubmit();
                
                // The sub-dialog controls are fetched again because the dialog is a new page
                // instance.
                subTextBox = page03.GetComponentByID<SilverTextBox>("fb187d41-f3f2-484f-bcde-ff0834948b59");
                // The textbox must be present before its value is changed.
                FrameworkUnitTestAssertion.Assert(subTextBox.IsLoaded, "Fail: Textbox on sub-dialog is not loaded");

                // The Done button is fetched again from the new sub-dialog.
                subDialogDoneButton = page03.GetComponentByID<SilverButton>("fb268402-ef70-49af-9cec-046cb6285977");
                // The Done button must be present before it is clicked.
                FrameworkUnitTestAssertion.Assert(subDialogDoneButton.IsLoaded, "Fail: Done button on sub-dialog is not loaded");

                // "Third" is written back only into row 2 when Done is clicked.
                subTextBox.Text = "Third";
                // Clicking Done returns the sub-dialog value to the third row.
                subDialogDoneButton.Click();

                // The spinner wait stands in for the return to the repeater form before the row
                // checks.
                page03.WaitUntilSpinnerGone();

                // Verify that data repeater has three rows with values in each textbox
                FrameworkUnitTestAssertion.Assert(firstDataRepeater.MatchRowCountWithWait(3, TimeSpan.FromSeconds(10)), 
                    "Data Repeater should have three items after changing value of third row text box from the sub dialog form");
                // Row 0 reads "product0" and row 1 reads "product1", the values typed into them
                // before the third row was added.
                firstTextBoxOnFirstRow.AssertUntilTextMatch("product0", "Fail: First row text box value does not match.");
                // Row 1 keeps the "product1" typed into it.
                secondTextBoxOnSecondRow.AssertUntilTextMatch("product1", "Fail: Second row text box value does not match.");
                // Only the row the sub-dialog was opened from changes.
                TextBoxOnThirdRow.AssertUntilTextMatch("Third", "Fail: Third row text box value does not match.");

                /***************************** After sub dialog assert that row move up and down works fine using shortcut keys ***********************************/
                // Get focus into second row
                secondTextBoxOnSecondRow.SetFocus();
                // Setting focus can start a postback, so the spinner wait comes before the focus
                // check.
                page03.WaitUntilSpinnerGone();
                // A 4 second wait is used for this check and each keyboard navigation check below.
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnSecondRow.IsActiveWithWait(TimeSpan.FromSeconds(4)), "Second row ProductID textbox does not get active after focusing on it");

                // Move current row up via shortcut
                secondTextBoxOnSecondRow.SendKey(Keys.ArrowUp);
                // ArrowUp moves focus to the same column in the row above, from row 1 to row 0.
                FrameworkUnitTestAssertion.Assert(firstTextBoxOnFirstRow.IsActiveWithWait(TimeSpan.FromSeconds(4)),
                    "First row ProductID textbox does not get active after up using Move Up shortcut key 'ArrowUp'.");

                // AppendText sends ArrowDown as a key into the focused textbox. It should move
                // focus back to row 1, not edit the text.
                firstTextBoxOnFirstRow.AppendText(Keys.ArrowDown);
                // Focus returning to row 1 confirms that up and down navigation works in both
                // directions.
                FrameworkUnitTestAssertion.Assert(secondTextBoxOnSecondRow.IsActiveWithWait(TimeSpan.FromSeconds(4)),
                    "Second row ProductID textbox does not get active after up using Move Down shortcut key 'ArrowDown'.");

                /************************************* Save the form to verify that setFocus gets saved properly *****************************************/
                saveButton.Click();
                // The save moves the flow on to the next form, so every control below belongs to
                // that form.
                page03.WaitForFormSubmit();

                /************************************ Mapping with multiple controls from main form *********************************************/
                DataRepeater dataRepeaterMapping = page03.GetComponentByID<DataRepeater>("0249c02a-88d3-420e-b767-64465521ae0e");
                // This repeater is filled from the previous form's data and must not start empty.
                FrameworkUnitTestAssertion.Assert(dataRepeaterMapping.IsLoaded, "Fail: Data repeater with mapped values from first form is not loaded on form load");
                // Three rows on load match the three invoice rows saved just before.
                FrameworkUnitTestAssertion.Assert(dataRepeaterMapping.MatchRowCountWithWait(3, TimeSpan.FromSeconds(5)),
                $"Preview Form Data Repeater should have three items on Load, expected: '3' but getting: '{dataRepeaterMapping.GetAllItems().Count()}'");

                // Row 0 is used for the clearing and tooltip checks. The add button later appends
                // a row at index 3.
                SilverDateTimePicker DateTimePicker = dataRepeaterMapping.GetComponentByID<SilverDateTimePicker>("55650b80-bcf7-46c5-bd8a-0ba21e77b598", 0);
                // The date picker on row 0 is used alongside the date-time picker above.
                SilverDatePicker DatePicker = dataRepeaterMapping.GetComponentByID<SilverDatePicker>("e987cc1b-8510-4f20-a853-b161d7219204", 0);
                // The date-time picker must be present before its culture and value are changed.
                FrameworkUnitTestAssertion.Assert(DateTimePicker.IsLoaded, "DateTime picker is not loaded inside Data Repeater.");
                // The date picker must be present before it is cleared.
                FrameworkUnitTestAssertion.Assert(DatePicker.IsLoaded, "Date picker is not loaded inside Data Repeater.");

                // This button submits the form with the date controls cleared, which raises their
                // required validation.
                SilverButton clearAllDateTimePicker = page03.GetComponentByID<SilverButton>("c6463445-9a9e-4f15-8733-0a3c79237524");
                // The add button on this form has a different ID from the one on the invoice form.
                addButton = page03.GetComponentByID<DataRepeaterAddButton>("a71f0ddf-99ee-42ed-8ce3-df696ce3ab18");

                /******************* Destroy a controlled value using calendar button and verify that required message appear and form should not get submit *************************/
                DateTimePicker.DateControl.Culture = Default_Culture;
                // The culture is set before any calendar or tooltip input so the date strings
                // below are read in that culture.
                DateTimePicker.ClearUsingCalendar();
                // The date picker is cleared through its text rather than its calendar.
                DatePicker.Text = "";
                // Submitting with both date controls empty is what makes the required validation
                // appear.
                clearAllDateTimePicker.Click();

                // Both date controls share the "Form Data.DateTest" data name for their validation
                // lookup.
                DatePicker.DataName = "Form Data.DateTest";
                // The required validation must be present on the date picker inside the repeater.
                FrameworkUnitTestAssertion.Assert(DatePicker.HasRequiredValidation(), "Required validation is not displayed on DatePicker which is taken on data repeater.");

                // The date-time picker uses the same data name as the date picker.
                DateTimePicker.DataName = "Form Data.DateTest";
                // The required validation must be present on the date-time picker as well.
                FrameworkUnitTestAssertion.Assert(DateTimePicker.HasRequiredValidation(), "Required validation is not displayed on DateTimePicker which is taken on data repeater.");

                /*************************** Test case for open tool tip and change value using tooltip text *************************/

                DateTimePicker.DateControl.OpenToolTipForText("04/25/2018 20:20:20");
                // Tabbing out commits the tooltip text. The expected value below includes the
                // typed time of 20:20:20.
                DateTimePicker.Tabout();  // if control is loose its focus on tool tip open it gets picked the date with current Time
                // The parts match the tooltip text "04/25/2018 20:20:20" entered above.
                DateTime dateTimeExpected = new DateTime(2018, 4, 25, 20, 20, 20);
                FrameworkUnitTestAssertion.Assert(DateTimePicker.DateControl.HasDateTimeValue(dateTimeExpected),
                    $"Date Time picker value does not match with the entered date after clicking on tab. expected:'{dateTimeExpected}' " +
                    $"Getting:'{DateTimePicker.DateControl.Value}'");

                // The date picker has no time part, so the tooltip text holds only the date.
                DatePicker.DateControl.OpenToolTipForText("04/25/2018");
                // Tabbing out commits the date.
                DatePicker.Tabout();
                // Midnight of the date entered in the tooltip text.
                DateTime dateExpected = new DateTime(2018, 4, 25);
                FrameworkUnitTestAssertion.Assert(DatePicker.DateControl.HasDateTimeValue(dateExpected),
                    $"Date picker value does not match with the entered date after clicking on tab. expected:'{dateExpected}' " +
                    $"Getting:'{DatePicker.DateControl.Value}'");

                // Vefify auto add new row functionality
                addButton = page03.GetComponentByID<DataRepeaterAddButton>("a71f0ddf-99ee-42ed-8ce3-df696ce3ab18");

                // One click takes the count from 3 to 4. The new row is at index 3.
                addButton.Click();

                // The repeater is fetched again after the add, since the rows were rebuilt.
                dataRepeaterMapping = page03.GetComponentByID<DataRepeater>("0249c02a-88d3-420e-b767-64465521ae0e");
                // A 5 second wait covers the row being added.
                FrameworkUnitTestAssertion.Assert(dataRepeaterMapping.MatchRowCountWithWait(4, TimeSpan.FromSeconds(5)),
                $"Data Repeater should have two items after clicking on Add Datarepeater button, expected: '4' but getting: '{dataRepeaterMapping.GetAllItems().Count()}'");

                #region Second Row
                // A new row's date-time picker defaults to the current time. DateTime.Now is read
                // just before the lookup so that the comparison uses a time close to the default.
                DateTime timeExpectedOnRow2 = DateTime.Now;
                // Index 3 is the row the add button just appended.
                SilverDateTimePicker dateTimePickerOnSecondRow = dataRepeaterMapping.GetComponentByID<SilverDateTimePicker>("55650b80-bcf7-46c5-bd8a-0ba21e77b598", 3);
                FrameworkUnitTestAssertion.Assert(dateTimePickerOnSecondRow.DateControl.HasDateTimeValue(timeExpectedOnRow2),
                    $"Date Time picker on the new added row does not show the current value . Expected DateTime:'{timeExpectedOnRow2}' " +
                    $"Getting:'{dateTimePickerOnSecondRow.DateControl.Value}'");

                // The date picker on that same appended row.
                SilverDatePicker datePickerOnSecondRow = dataRepeaterMapping.GetComponentByID<SilverDatePicker>("e987cc1b-8510-4f20-a853-b161d7219204", 3);
                // The total cost textbox on that row is the last control in its tab order.
                SilverTextBox totalCostonSecondRow = dataRepeaterMapping.GetComponentByID<SilverTextBox>("3441c977-0d5e-4df6-b505-659b4b095ab4", 3);
                // Focus has to be in the picker before the calendar is opened.
                dateTimePickerOnSecondRow.SetFocus();
              
                // Enter or select date from calendar on date time picker
                dateTimePickerOnSecondRow.SelectDateTimeFromCalendar(new DateTime(2018, 4, 25, 20, 20, 20), true);
                // Tabbing out commits the calendar choice. It is compared with dateTimeExpected,
                // which was built from the same parts.
                dateTimePickerOnSecondRow.Tabout();  // if control is loosing its focus on selection of date tooltip will open it get picked the date with current Time
                FrameworkUnitTestAssertion.Assert(dateTimePickerOnSecondRow.DateControl.HasDateTimeValue(dateTimeExpected),
                    $"On data repeater form unable to select date form calendar on DateTimePicker. " +
                    $"Expected DateTime:'{dateTimeExpected}' Getting:'{dateTimePickerOnSecondRow.DateControl.Value}'");

                // The same date text as on row 0, so the value is compared against dateExpected.
                datePickerOnSecondRow.DateControl.OpenToolTipForText("04/25/2018");
                // Tabbing out commits the tooltip date.
                datePickerOnSecondRow.Tabout();
                FrameworkUnitTestAssertion.Assert(datePickerOnSecondRow.DateControl.HasDateTimeValue(dateExpected),
                    $"On data repeater form unable to select date form tooltip on DateTime control. " +
                    $"expected:'{dateExpected}' Getting:'{datePickerOnSecondRow.DateControl.Value}'");


                // Now set focus on date Time picker control and press tab to get auto add new row property out.
                dateTimePickerOnSecondRow.SetFocus();
                // Focus must start in the date-time picker for the tab chain below to be checked
                // from a known control.
                FrameworkUnitTestAssertion.Assert(dateTimePickerOnSecondRow.IsActiveWithWait(), "Fail: Date Time Picker does get active when setting focus on it.");

                // Now tab out from date Time picker control
                dateTimePickerOnSecondRow.Tabout();
                // The tab order within the row runs from date-time picker to date picker to total
                // cost.
                FrameworkUnitTestAssertion.Assert(datePickerOnSecondRow.IsActiveWithWait(), "Fail: Date Picker control does not get focused after tabbing out from Date Time Picker control.");

                // Now tab out from Date picker to verify that last text box is auto added and gets focus
                datePickerOnSecondRow.Tabout();
                // Total cost must get focus, since tabbing out of it is what triggers the
                // automatic new row.
                FrameworkUnitTestAssertion.Assert(totalCostonSecondRow.IsActiveWithWait(), "Fail: Total text box control does not get focused after tabbing out from Date Picker control.");
                // And again tab out from textbox to veriy that new row gets add
                totalCostonSecondRow.Tabout();

                // Tabbing out of the last control in the last row adds a row automatically, taking
                // the count from 4 to 5.
                FrameworkUnitTestAssertion.Assert(dataRepeaterMapping.MatchRowCountWithWait(5, TimeSpan.FromSeconds(5)),
                    $"'AutoAddNewRow' property does not work. New row was expected to get added after tabbing out from Total textbox, expected row count: '5' but getting: '{dataRepeaterMapping.GetAllItems().Count()}'");
                #endregion
                #region New Third Row
                // Index 4 is the row added automatically by tabbing out.
                SilverDateTimePicker dateTimePickerOnThirdRow = dataRepeaterMapping.GetComponentByID<SilverDateTimePicker>("55650b80-bcf7-46c5-bd8a-0ba21e77b598", 4);
                // The date picker on the automatically added row.
                SilverDatePicker datePickerOnThirdRow = dataRepeaterMapping.GetComponentByID<SilverDatePicker>("e987cc1b-8510-4f20-a853-b161d7219204", 4);
                // The total cost textbox on the automatically added row.
                SilverTextBox totalCostOnThirdRow = dataRepeaterMapping.GetComponentByID<SilverTextBox>("3441c977-0d5e-4df6-b505-659b4b095ab4", 4);


                // The automatic add moves focus into the first control of the new row.
                FrameworkUnitTestAssertion.Assert(dateTimePickerOnThirdRow.IsActiveWithWait(), "Fail: Date Picker control does not get focused after tabbing out from textbox control which adds new row on tabbing.");

                // Now tab out from Date Time picker to verify that focus is getting passed to Date picker.
                dateTimePickerOnThirdRow.Tabout();
                // The tab order on the new row matches the previous one.
                FrameworkUnitTestAssertion.Assert(datePickerOnThirdRow.IsActiveWithWait(), "Fail: Date Picker control does not get focused after tabbing out from Date Time Picker control on the new added row.");

                // Now tab out from Date picker to verify that focus is getting passed to Total cost text box.
                datePickerOnThirdRow.Tabout();
                // Focus must reach the last control on the new row as well.
                FrameworkUnitTestAssertion.Assert(totalCostOnThirdRow.IsActiveWithWait(), "Fail: Total text box control does not get focused after tabbing out from Date Picker control on the new added row.");
                #endregion

                /************** Verify that no error message come up while submit the form **************/
                // focus out any control
                DateTimePicker.SetFocus();

                // The submit runs while focus is still inside a date-time picker. An error dialog
                // here would mean the focused control broke the submit.
                clearAllDateTimePicker.Click();
                // GetErrorDialog is called a second time only to build the failure message, and
                // the null-conditional keeps it safe when no dialog exists.
                FrameworkUnitTestAssertion.Assert(DateTimePicker.GetErrorDialog() == null,
                    $"Getting error while focus is in DateTimePicker and trying to submit the form. " +
                    $"Error: '{DateTimePicker.GetErrorDialog()?.GetErrorDetails()}'");

                // The wait must complete before the next form's controls are looked up.
                page03.WaitForFormSubmit();
               
                /*************************** Make forms which takes value from flow and performs add/remove functionality using event button *******************/
                // Get all Data repeater page controls
                DataRepeaterAddButton dataRepeaterAddButton = page03.GetComponentByID<DataRepeaterAddButton>("4ac2ebb8-dc55-4f2d-a061-31e953972f95");
                // The add button must be present before rows are added.
                FrameworkUnitTestAssertion.Assert(dataRepeaterAddButton.IsLoaded, "Fail: DataRepeaterAddButton not loaded");

                // The remove button is only checked for presence on this form.
                DataRepeaterRemoveButton dataRepeaterRemoveButton = page03.GetComponentByID<DataRepeaterRemoveButton>("b8503ae7-bccf-43a2-830c-d8ab089323e5");
                // It must be loaded like the other controls on this form.
                FrameworkUnitTestAssertion.Assert(dataRepeaterRemoveButton.IsLoaded, "Fail: DataRepeaterRemoveButton not loaded");

                // This repeater starts with no rows. The add click below brings it to one row.
                DataRepeater MappingDataRepeaterEventButtonsDataRepeater = page03.GetComponentByID<DataRepeater>("262cceca-8588-4957-8fb0-d860331f5194");
                // The repeater must be present before rows are added.
                FrameworkUnitTestAssertion.Assert(MappingDataRepeaterEventButtonsDataRepeater.IsLoaded, "Fail: Data repeater not loaded");

                // This button submits the chosen values to the next form, where the mapping is
                // checked.
                SilverButton assertDataRepeaterButton = page03.GetComponentByID<SilverButton>("47af690c-b3fd-494e-ab10-4125cfbe8b52");
                // The button must be present before it is clicked.
                FrameworkUnitTestAssertion.Assert(assertDataRepeaterButton.IsLoaded, "Fail: SilverButton not loaded");

                // Click on add data repeater row via button
                dataRepeaterAddButton.Click();

                // Assert that item is get added
                FrameworkUnitTestAssertion.Assert(MappingDataRepeaterEventButtonsDataRepeater.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Item does not get add in the data repeater after clicked on the DataRepeater add button. " +
                    $"Total item count does not match, expected: '2' but getting: '{MappingDataRepeaterEventButtonsDataRepeater.GetAllItems().Count()}'");

                // Row 0 is the row just added. Its combo gets its list from a value assigned on
                // the form, not from the repeater data.
                SilverCombo bottleSizeListSilverCombo = MappingDataRepeaterEventButtonsDataRepeater.GetComponentByID<SilverCombo>("16b4d3d2-b611-44d9-95e5-8f30ede524f7", 0);
                // The list items are only counted after the drop-down is opened.
                bottleSizeListSilverCombo.Click();
                // Four items are expected, matching the four names checked below.
                FrameworkUnitTestAssertion.Assert(bottleSizeListSilverCombo.TotalItemsInListWithWait(4, TimeSpan.FromSeconds(10)),
                    $"Fail: 'bottleSizeListSilverCombo' list is empty after adding data repeater via 'DataRepeaterAddButton' even value is assigned to it and no value to data repeater. " +
                    $"Expected list count is '4', getting '{bottleSizeListSilverCombo.TotalItemsInList}'");
                // "ExtraLarge" must be in the list, since it is selected next and checked on the
                // next form.
                FrameworkUnitTestAssertion.Assert(bottleSizeListSilverCombo.IsInList("Small", "Medium", "Large", "ExtraLarge"),
                    "Fail: 'bottleSizeListSilverCombo' list does not populate even value is assigned to it.");
                // The selected value must reach the next form as "ExtraLarge".
                bottleSizeListSilverCombo.SelectItem("ExtraLarge");

                // Verify combo drop-down value mapping, is it taking value from flow or not
                SilverCombo DropDownListType = MappingDataRepeaterEventButtonsDataRepeater.GetComponentByID<SilverCombo>("79898392-acb4-4b52-ba23-109b9fd604d3", 0);
                // This combo takes its items from the flow.
                FrameworkUnitTestAssertion.Assert(DropDownListType.IsLoaded, "Fail: SilverCombo not loaded");

                SilverMultiSelectDropdown CategoriesDropDown = MappingDataRepeaterEventButtonsDataRepeater.GetComponentByID<SilverMultiSelectDropdown>("6d8a8294-a6d4-4fa6-ad1f-ef6ee885cfa1", 0);
                // The multi-select also takes its items from the flow.
                FrameworkUnitTestAssertion.Assert(CategoriesDropDown.IsLoaded, "Fail: SilverMultiSelectDropdown not loaded");

                // The list only loads once the combo is opened, so the click comes before the
                // count.
                DropDownListType.Click();

                // Two items are expected from the flow.
                FrameworkUnitTestAssertion.Assert(DropDownListType.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(10)),
                    $"Fail: 'Drop-down list' which gets value from flow is empty. Expected list count is '2', getting '{DropDownListType.TotalItemsInList}'");
                // "Cello" must be present, since it is selected below and appears on the next
                // form.
                FrameworkUnitTestAssertion.Assert(DropDownListType.IsInList("Cello", "Milton"),
                    "Fail: 'Drop-down list' list does not populate when it gets input from the flow");
                // "Cello" drives the "Cello1" label value checked on the next form.
                DropDownListType.SelectItem("Cello");

                // The multi-select is opened so its items become visible.
                CategoriesDropDown.Click();
                // The three items must be present before one is selected.
                FrameworkUnitTestAssertion.Assert(CategoriesDropDown.IsInList("Small", "Medium", "Large"),
                    "Fail: 'Small, Medium, Large' items does not visible in the list of multi select drop-down when it gets value from flow.");
                // Only "Medium" is selected, and the next form checks for exactly that item.
                CategoriesDropDown.SelectItems("Medium");

                // Click on assert data repeater button
                assertDataRepeaterButton.Click();

                // verify values got mapp to data repeater or not

                SilverLabel testLabel = page03.GetComponentByID<SilverLabel>("65a32296-a68a-44e1-b8d4-29872116fe26");
                // The label on the next form confirms that the form changed after the submit.
                FrameworkUnitTestAssertion.Assert(testLabel.IsLoaded, "Fail: SilverLabel not loaded");

                // The next form's repeater reuses the control IDs of the previous one for the
                // combos and the multi-select.
                DataRepeater MappingDataRepeaterForAllTypeOfControls = page03.GetComponentByID<DataRepeater>("a13cd5f8-7527-4cd7-9119-e51603de45b8");
                // The repeater must be present before its rows are read.
                FrameworkUnitTestAssertion.Assert(MappingDataRepeaterForAllTypeOfControls.IsLoaded, "Fail: DataRepeater not loaded");

                // The label value is produced by a data extension from the selected list type.
                // "Cello" gives "Cello1".
                SilverLabel Column9Label = MappingDataRepeaterForAllTypeOfControls.GetComponentByID<SilverLabel>("384fdc80-a1bf-48bd-935d-daca578c66b0", 0);
                // This button completes the flow at the end.
                SilverButton AssertButton = page03.GetComponentByID<SilverButton>("164d5cf4-2ba2-4375-9411-b6f23b8eae35");
                // It must be loaded before it is clicked.
                FrameworkUnitTestAssertion.Assert(AssertButton.IsLoaded, "Fail: SilverButton not loaded");

                // Verify that data repeater has one row where textbox must be mapped before adding first row of data repeater.
                FrameworkUnitTestAssertion.Assert(MappingDataRepeaterForAllTypeOfControls.MatchRowCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Fail: Mapping form should have one row on form load. Expected row count: '1' but Getting: '{MappingDataRepeaterForAllTypeOfControls.GetAllItems().Count()}'");

                // The same control ID as on the previous form, now inside the mapping repeater.
                SilverCombo DropDownListTypeOnMappingDataRepeater = MappingDataRepeaterForAllTypeOfControls.GetComponentByID<SilverCombo>("79898392-acb4-4b52-ba23-109b9fd604d3", 0);
                // The same multi-select ID, now inside the mapping repeater.
                SilverMultiSelectDropdown CategoriesDropDownOnMappingDataRepeater = MappingDataRepeaterForAllTypeOfControls.GetComponentByID<SilverMultiSelectDropdown>("6d8a8294-a6d4-4fa6-ad1f-ef6ee885cfa1", 0);
                // The same bottle size combo ID, now inside the mapping repeater.
                SilverCombo bottleSizeListSilverComboOnMappingDataRepeater = MappingDataRepeaterForAllTypeOfControls.GetComponentByID<SilverCombo>("16b4d3d2-b611-44d9-95e5-8f30ede524f7", 0);

                // Assert all events are working fine as expected and validation is getting populated properly
                FrameworkUnitTestAssertion.Assert(DropDownListTypeOnMappingDataRepeater.HasValueWithWait("Cello", TimeSpan.FromSeconds(10)),
                    $"Fail: Mapping from the drop-down list which gets value from the flow is not correct. Actual value: '{DropDownListTypeOnMappingDataRepeater.Text}' & Expected value: 'Cello'.");
                // This must match the "ExtraLarge" item selected on the previous form.
                FrameworkUnitTestAssertion.Assert(bottleSizeListSilverComboOnMappingDataRepeater.HasValueWithWait("ExtraLarge", TimeSpan.FromSeconds(10)),
                    $"Fail: Mapping from the drop-down list is not correct. Actual value: '{bottleSizeListSilverComboOnMappingDataRepeater.Text}' & Expected value: 'ExtraLarge'.");
                // This must match the single "Medium" selection made on the previous form.
                FrameworkUnitTestAssertion.Assert(CategoriesDropDownOnMappingDataRepeater.IsItemsSelected("Medium"),
                    "Fail: Mapping from the mulit-select drop-down list which gets value from the flow is not correct.");
                // The label must show "Cello1", derived from the "Cello" selection.
                Column9Label.AssertUntilTextMatch(
                    "Cello1", "Data Extension in data repeater is not working, Expected: Cello1 and Actual: " + Column9Label.Text);

                // This last click completes the flow. The completion dialog is checked after the
                // submit wait.
                AssertButton.Click();
                // Wait for page to complete
                page03.WaitForFormSubmit();

                // Verify that flow complete dialog comes up
                FlowCompleteDialog flowCompleteDialog = new FlowCompleteDialog(page03);
                // The dialog must be shown before its message is read.
                FrameworkUnitTestAssertion.Assert(flowCompleteDialog.IsDialogDisplayed(), "Fail: Flow complete dialog not displayed.");
                // The message must be exactly "Flow Completed".
                FrameworkUnitTestAssertion.Assert(flowCompleteDialog.Message == "Flow Completed", $"Flow complete message does not matched. Expected 'Flow Completed' and actual is '" + flowCompleteDialog.Message + "'");
            };

            // The test delegate is handed to the runner, which supplies the browser driver.
            WebTestRunner.RunTest(testLogic, null, false);
        }

    }
}
