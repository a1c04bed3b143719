/*
 * Browser tests for data repeaters that hold user controls, run against stored flows opened
 * through RunFlowPage and WebTestRunner. The custom-validation tests and the data-flow tests each
 * come as a pair: the two entry methods differ only in the flow ID they open. Both validation
 * entries hand the page to the shared CustomValidationTest helper, and both data-flow entries call
 * DataFlow. The legacy data-flow test then goes on to check a drop-down list refresh inside a
 * repeater, row-by-row value propagation, and the values carried onto the next form after submit.
 * Every check goes through FrameworkUnitTestAssertion.Assert with a failure message.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        /// <summary>
        /// A test to test validation rules on form level in user control on data repeater
        /// </summary>
        [Test]
        public void CustomValidationTestWithLegacyFormRules()
        {
            // The lambda receives the driver that WebTestRunner.RunTest supplies; every page model
            // below is built on that driver.
            WebTestRunner.RunTest(driver =>
            {
                // The string is the ID of the flow to open; it is the only thing that separates
                // this test from CustomValidationWithActiveFormFlows.
                RunFlowPage flowPage = new RunFlowPage(driver, "c9bc7d4c-e903-11e9-9ec8-902b34b80ee3");
                // Waiting for the portal spinner before handing over keeps the helper's component
                // lookups from running against a page that is still loading.
                flowPage.WaitForPortalSpinner();
                CustomValidationTest(flowPage);
            });
        }

        /// <summary>
        /// Same checks as CustomValidationTestWithLegacyFormRules, run against a different flow ID.
        /// </summary>
        [Test]
        public void CustomValidationWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Only this flow ID differs from the legacy variant; the helper expects this flow
                // to contain the same component IDs.
                RunFlowPage flowPage = new RunFlowPage(driver, "832014fa-b6e4-11ea-9cda-902b34b3f4ae");
                flowPage.WaitForPortalSpinner();
                CustomValidationTest(flowPage);
            });
        }


        /// <summary>
        /// Shared body of both custom-validation tests; it needs a RunFlowPage whose flow has the
        /// component IDs looked up below. The order of steps matters: start-up validation is
        /// checked and cleared, then the live valid and fatal messages, then the submit button
        /// raises the form-level rules, and each is cleared by typing "admin". Every
        /// AssertCustomValidation call passes the outline style, the display mode and two rgba
        /// color strings that the control's styling must match.
        /// </summary>
        private void CustomValidationTest(RunFlowPage flowPage)
        {
            // The callers have already waited once, so this is a second wait before the component
            // lookups start.
            flowPage.WaitForPortalSpinner();

            // 1. DR Components
            DataRepeater dr =
                flowPage.GetComponentByID<DataRepeater>("4f83cb20-5c9d-4c78-b808-4814e54799ea");
           
            // CEO section
            SilverTextBox txtBoxValidation =
                dr.GetComponentByID<SilverTextBox>("b75384c1-bd5b-46fa-acfd-06a82acbf72e");
            SilverTextBox txtBoxInvalidValidation =
                dr.GetComponentByID<SilverTextBox>("caff2ef7-975e-4f92-b885-9bbc03f89735");
            SilverTextBox txtBoxValidMessageWhenFilled =
                dr.GetComponentByID<SilverTextBox>("febfd623-d85f-4db2-8c0d-b5e8c481ffe9");
            // The number spinner is expected to show a fatal validation as soon as the form loads,
            // before any input.
            SilverNumberSpinner numberSpinner = dr.GetComponentByID<SilverNumberSpinner>("f57fe714-525f-4c85-baf0-2add1a970ce9");
          
            // CFO section
            DataRepeater drDataRepeater = flowPage.GetComponentByID<DataRepeater>("7bf0cc07-2596-472a-bcd4-bd33746a9d14");
            // This is the same component ID as txtBoxInvalidValidation, but resolved through
            // drDataRepeater, so it points to that repeater's copy of the control.
            SilverTextBox txtBoxValidMessageCFO = drDataRepeater.GetComponentByID<SilverTextBox>("caff2ef7-975e-4f92-b885-9bbc03f89735");
            

            //HR manager section
            DataRepeater innerDataRepeater = flowPage.GetComponentByID<DataRepeater>("6ebb2d03-1ef7-4264-a9e1-3169697041fb");
            // The three HR manager controls are resolved through innerDataRepeater and are checked
            // only after the submit click.
            SilverTextBox txtBoxFatalValidationHrManager = innerDataRepeater.GetComponentByID<SilverTextBox>("4139b03a-a640-4d8e-9a5c-026653c0225b");
            SilverTextBox txtBoxWarningValidationHrManager = innerDataRepeater.GetComponentByID<SilverTextBox>("89b1313b-c671-4313-9c09-f6109a4a30a0");
            SilverTextBox txtBoxValidMessage = innerDataRepeater.GetComponentByID<SilverTextBox>("dec51849-bdab-4b82-99e3-55194e772841");

            // Submit button
            SilverButton buttonSumit = flowPage.GetComponentByID<SilverButton>("b6ec4c22-d9f4-4353-b780-164a863f8fa6");

            // The submit button must be loaded before the test goes on, because the form-level
            // checks later depend on clicking it.
            FrameworkUnitTestAssertion.Assert(buttonSumit.IsLoaded,
                "Fail : Submit button control is not loaded on the form.");


            // The fatal rule fires at start-up, so validations must be present here without any
            // interaction.
            FrameworkUnitTestAssertion.Assert(numberSpinner.HasValidations(),
                "Fail: control labeled 'Fatal At Start Up [Age]' expected to have fatal validation at start up");
            // Checks the exact start-up message text, not just that some validation exists.
            FrameworkUnitTestAssertion.Assert(numberSpinner.HasValidationWithMessage(
                "Age should be less than 25 [At Start Up]"),
                "Fail: control labeled 'Fatal At Start Up [Age]' does not show expected to have fatal validation message at start up");

            // Styling of the fatal start-up validation: surround outline, icon plus text, and the
            // two given colors.
            numberSpinner.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                    "rgba(112, 48, 160, 1)", "rgba(255, 204, 204, 1)");
            
            // To get rid of validation message at start
            numberSpinner.ValueAsInt = 24;
            // The value 24 satisfies the "less than 25" rule, so the wait must end with no
            // validations left on the spinner.
            FrameworkUnitTestAssertion.Assert(numberSpinner.WaitUntilAllValidationsGone(),
                "Fail: control labeled 'Fatal At Start Up [Age]' expected to have no validation after providing valid value");

            // For CTO 2nd level valid message validation
            FrameworkUnitTestAssertion.Assert(txtBoxValidMessageCFO.HasValidMessage("This is valid"),
              "Fail: Valid validation message on user control labeled as 'Valid Message' does not found after sending valid value to it.");
            txtBoxValidMessageCFO.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                "rgba(0, 176, 80, 1)", "rgba(121, 255, 182, 1)");

            // Typing "admin" breaks the rule behind "Value cant be admin", so the valid message
            // should be replaced by a fatal validation.
            txtBoxValidMessageCFO.Text = "admin";

            // For  CTO 2nd level fatal validation
            FrameworkUnitTestAssertion.Assert(txtBoxValidMessageCFO.HasValidationWithMessage("Value cant be admin"),
                "Fail: Fatal Validation message on user control labeled as 'Valid Message' does not found after sending invalid value to it.");
            txtBoxValidMessageCFO.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                "rgba(255, 0, 0, 1)", "rgba(255, 204, 204, 1)");

            // For CEO 2nd level valid message validation
            FrameworkUnitTestAssertion.Assert(!txtBoxValidMessageWhenFilled.HasValidMessage("This is valid"),
               "Fail: Valid validation message on user control labeled as 'Only Show Valid Message When FilledIn : ON' does show valid message eve when it is not filled yet.");
            FrameworkUnitTestAssertion.Assert(txtBoxValidMessage.HasValidMessage("This is valid"),
                "Fail: Valid validation message on user control labeled as 'Valid Message' does not found after sending valid value to it.");
            // Same green valid style as the CFO control, but here it applies to the HR manager
            // repeater's control.
            txtBoxValidMessage.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                "rgba(0, 176, 80, 1)", "rgba(121, 255, 182, 1)");

            // "admin" makes the rule fail, so the next check expects the fatal message in place of
            // the valid one.
            txtBoxValidMessage.Text = "admin";

            // For CEO 2nd level fatal validation
            FrameworkUnitTestAssertion.Assert(txtBoxValidMessage.HasValidationWithMessage("Value cant be admin"),
                "Fail: Fatal Validation message on user control labeled as 'Valid Message' does not found after sending invalid value to it.");
            txtBoxValidMessage.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                "rgba(255, 0, 0, 1)", "rgba(255, 204, 204, 1)");

            // Click validation test
            buttonSumit.Click();

            // .5 Fatal
            FrameworkUnitTestAssertion.Assert(txtBoxValidation.HasValidationWithMessage("Value should be admin"), 
                "Fail : Validation on user control labeled as 'Fatal Level' does not appear even validation rule failed.");

            // .7 Fatal and Warning
            FrameworkUnitTestAssertion.Assert(txtBoxInvalidValidation.HasWarningValidations(),
                "Fail: Warning Validation on user control does not shown after clicking on button when custom validation applied from user control form level");


            // Checks the fatal style shown after submit; its colors differ from both the start-up
            // fatal style and the live fatal style.
            txtBoxValidation.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                    "rgba(112, 48, 160, 1)", "rgba(255, 204, 204, 1)");
            // To squash the validation - CEO
            txtBoxValidation.Text = "admin";
            // "admin" satisfies the "Value should be admin" rule, so every validation on this
            // control must clear.
            FrameworkUnitTestAssertion.Assert( txtBoxValidation.WaitUntilAllValidationsGone(),
                "Fail: Validation should get remove from user control if rule evaluates true.");
     
            // Once the fatal rule passes, the control is expected to show its valid message
            // instead of showing nothing.
            FrameworkUnitTestAssertion.Assert(txtBoxValidation.HasValidMessage("This is valid"),
                "Fail: Valid validation message on user control labeled as 'Fatal Level' does not found after sending valid value to it.");

            // The valid style here uses a different pair of greens from the CFO and HR manager
            // valid checks.
            txtBoxValidation.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                    "rgba(146, 208, 80, 1)", "rgba(233, 246, 220, 1)");


            // .7 Fatal and Warning
            txtBoxInvalidValidation.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                    "rgba(0, 67, 200, 1)", "rgba(255, 217, 102, 1)");

            FrameworkUnitTestAssertion.Assert(txtBoxInvalidValidation.HasValidationWithMessage("Value does not contain admin"), 
                "Fail : Warning Validation on user control does not appear even validation rule failed.");

            // To squash the validation - CFO
            txtBoxInvalidValidation.Text = "admin";
            // "admin" contains "admin", so the warning rule passes and the control must end with
            // no validations.
            FrameworkUnitTestAssertion.Assert(txtBoxInvalidValidation.WaitUntilAllValidationsGone(),
                "Fail: Validation should get remove from user control if rule evaluates true.");

      
            // The HR manager controls are checked only after submit, because their rules run at
            // form level.
            FrameworkUnitTestAssertion.Assert(txtBoxFatalValidationHrManager.HasValidationWithMessage("Value should be admin"), 
                "Fail : Validation on user control labeled as 'Fatal Level' does not appear even validation rule failed.");
            // The red outline color matches the other fatal checks, but the second color differs
            // from them.
            txtBoxFatalValidationHrManager.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                    "rgba(255, 0, 0, 1)", "rgba(255, 153, 153, 1)");

            // For 7 Fatal and Warning
            FrameworkUnitTestAssertion.Assert(txtBoxWarningValidationHrManager.HasWarningValidations(),
                "Fail: Warning Validation on user control does not shown after clicking on button when custom validation applied from user control form level");
            // Same warning text as the CFO control, raised here through the inner repeater.
            FrameworkUnitTestAssertion.Assert(txtBoxWarningValidationHrManager.HasValidationWithMessage("Value does not contain admin"),
                "Fail : Warning Validation on user control does not appear even validation rule failed.");

            // Warning styling for the HR manager control, which differs from the CFO warning
            // colors checked earlier.
            txtBoxWarningValidationHrManager.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText,
                    "rgba(255, 192, 0, 1)", "rgba(255, 230, 153, 1)");

            // To squash the validation - HR manager DR
            txtBoxFatalValidationHrManager.Text = "admin";
            // Clearing the fatal rule on the HR manager control; the warning control next to it is
            // left unchanged.
            FrameworkUnitTestAssertion.Assert(txtBoxFatalValidationHrManager.WaitUntilAllValidationsGone(),
                "Fail: Validation should get remove from user control if rule evaluates true.");
            FrameworkUnitTestAssertion.Assert(txtBoxFatalValidationHrManager.HasValidMessage("This is valid"),
                "Fail: Valid validation message on user control labeled as 'Fatal Level' does not found after sending valid value to it.");

        }

        /// <summary>
        /// Test to verify after clicking on button form flow bind the component from different level (i.e: Inner DR, single DR or other layout controls)
        /// </summary>
        [Test]
        public void DataFlowTestWithLegacyFormRules()
        {
            // Runs the shared DataFlow helper first, then does extra list and carry-over checks on
            // the same page, which the active-form-flows variant does not do.
            WebTestRunner.RunTest(driver =>
            {
                // Flow ID for the legacy data-flow form; its component IDs must match the lookups
                // below.
                RunFlowPage flowPage = new RunFlowPage(driver, "ca96db63-fc5f-11e7-afc0-9cb6d0e75f5c");
                flowPage.WaitForPortalSpinner();
                // DataFlow runs before the repeater checks, so those checks see the page as that
                // helper leaves it.
                DataFlow(flowPage);

                // To verify whether the update on drop-down list is not effected when user select any item from it
                DataRepeater drDataRepeater = flowPage.GetComponentByID<DataRepeater>("e69a1f6d-7cd7-4659-bf24-ff6efbe22042");
                // The later row and list checks need this repeater to be present on the page.
                FrameworkUnitTestAssertion.Assert(drDataRepeater.IsLoaded,
                    "Fail: Data repeater with list controls is not loaded on form load");

                SilverEventButton refreshDDLList =
                flowPage.GetComponentByID<SilverEventButton>("e11dda98-7745-4345-952c-9cee6daf6c86");
                SilverButton button = flowPage.GetComponentByID<SilverButton>("34a8e3ab-bf4d-4c4a-b7ec-44117f6bbc60");

                // The second argument is the row index, so these three lookups resolve the same
                // drop-down in rows 0, 1 and 2.
                SilverCombo ddlList = drDataRepeater.GetComponentByID<SilverCombo>("16b4d3d2-b611-44d9-95e5-8f30ede524f7", 0);
                SilverCombo ddlListSecondRow = drDataRepeater.GetComponentByID<SilverCombo>("16b4d3d2-b611-44d9-95e5-8f30ede524f7", 1);
                SilverCombo ddlListOnThirdRow = drDataRepeater.GetComponentByID<SilverCombo>("16b4d3d2-b611-44d9-95e5-8f30ede524f7", 2);

                // The repeater must show 3 rows within 10 seconds. The failure message is
                // interpolated before Assert runs, so GetAllItems().Count() is evaluated even when
                // the check passes.
                FrameworkUnitTestAssertion.Assert(drDataRepeater.MatchRowCountWithWait(3, timeOut: TimeSpan.FromSeconds(10)),
                    $"Three (i.e; multiple) rows are not added on single data Repeater. Row count does not match, Expected: '3' but Getting: '{drDataRepeater.GetAllItems().Count()}'");

                // Opens the first row's list so its item count can be read.
                ddlList.Click();

                // The list must be empty, with 0 items, before the refresh; this shows that the
                // later items come from the refresh and not from the initial load.
                FrameworkUnitTestAssertion.Assert(ddlList.TotalItemsInListWithWait(0, TimeSpan.FromSeconds(10)),
                    $"Fail: 'dropdownListInDataRepeater' list in not empty initially. Expected list count is '0', getting '{ddlList.TotalItemsInList}'.");

                // The wait for the repeater's spinner that follows lets the refresh finish before
                // the row count and list items are checked.
                refreshDDLList.Click();
                drDataRepeater.WaitUntilSpinnerGone();

                // The refresh must not add or remove rows; it still expects 3, with only a
                // 2-second timeout.
                FrameworkUnitTestAssertion.Assert(drDataRepeater.MatchRowCountWithWait(3, timeOut: TimeSpan.FromSeconds(2)),
                    $"Three (i.e; multiple) rows are not added on single data Repeater. Row count does not match, Expected: '3' but Getting: '{drDataRepeater.GetAllItems().Count()}'");

                ddlList.Click();
                // After the refresh the first row's list must hold exactly 4 items.
                FrameworkUnitTestAssertion.Assert(ddlList.TotalItemsInListWithWait(4, TimeSpan.FromSeconds(10)),
                    $"Fail: 'dropdownListInDataRepeater' list is empty after running the data flow. Expected list count is '4', getting '{ddlList.TotalItemsInList}'.");

                // Checks the item names themselves, not just the count of 4.
                FrameworkUnitTestAssertion.Assert(ddlList.IsInList(new string[]{"Small", "Medium", "Large", "ExtraLarge"}),
                    "Fail: 'dropdownListInDataRepeater' list does not update after running the data flow.");

                #region For matching the update list on DDl in each repeater item

                SilverLabel lblDefaultvalue = drDataRepeater.GetComponentByID<SilverLabel>("c68a7410-bb07-408d-983d-30e6cea8301a", 0);
                SilverLabel lblDefaultvalue2 = drDataRepeater.GetComponentByID<SilverLabel>("c68a7410-bb07-408d-983d-30e6cea8301a", 1);
                SilverLabel lblDefaultvalue3 = drDataRepeater.GetComponentByID<SilverLabel>("c68a7410-bb07-408d-983d-30e6cea8301a", 2);

                // Row-indexed text boxes that are expected to mirror each row's selected list
                // value.
                SilverTextBox txtBoxListSelectedVal = drDataRepeater.GetComponentByID<SilverTextBox>("6b34dac7-1b3a-46db-bbbf-fe841d2dc27e", 0);
                SilverTextBox txtBoxListSelectedVal2 = drDataRepeater.GetComponentByID<SilverTextBox>("6b34dac7-1b3a-46db-bbbf-fe841d2dc27e", 1);
                SilverTextBox txtBoxListSelectedVal3 = drDataRepeater.GetComponentByID<SilverTextBox>("6b34dac7-1b3a-46db-bbbf-fe841d2dc27e", 2);

                // The label values are captured before any selection, to check later that the next
                // form shows the same values in the same row order.
                string beforeSelectValTxtBox = lblDefaultvalue.Text;
                string beforeSelectValTxtBox2 = lblDefaultvalue2.Text;
                string beforeSelectValTxtBox3 = lblDefaultvalue3.Text;

                // Selecting "Small" in row 0 only; the checks that follow expect rows 1 and 2 to
                // change as well.
                ddlList.SelectItem("Small");
                FrameworkUnitTestAssertion.Assert(ddlList.SelectedItem() == "Small", $"Fail: Selected value in drop-down list does not matched. Expected is 'Small' and actual is '{ddlList.Text}'");

                // Clicks row 0's list before rows 1 and 2 are read.
                ddlList.Click();
                // Row 1 was never touched, so "Small" here proves that the selection spread across
                // rows, as the failure message describes.
                FrameworkUnitTestAssertion.Assert(ddlListSecondRow.SelectedItem() == "Small",
                    $"Fail: Selected value in drop-down list on second row does not matched when 'Refresh all the components listening to this data name' is set to true on data flow within the DR. Expected is 'Small' and actual is '{ddlListSecondRow.Text}'");
                ddlListSecondRow.Click();
                FrameworkUnitTestAssertion.Assert(ddlListOnThirdRow.SelectedItem() == "Small",
                    $"Fail: Selected value in drop-down list on third row does not matched when 'Refresh all the components listening to this data name' is set to true on data flow within the DR. Expected is 'Small' and actual is '{ddlListOnThirdRow.Text}'");
                ddlListOnThirdRow.Click();

                // The text box values are read after the selection and are used both for the check
                // just below and for comparison on the next form.
                string afterSelectValTxtBox = txtBoxListSelectedVal.Text;
                string afterSelectValTxtBox2 = txtBoxListSelectedVal2.Text;
                string afterSelectValTxtBox3 = txtBoxListSelectedVal3.Text;


                // Each row's text box must equal that same row's list text, so the selection has
                // to reach the text box in every row.
                FrameworkUnitTestAssertion.Assert(afterSelectValTxtBox == ddlList.Text,
                    $"Fail: Selected value in drop-down list does not update in the TextBox. Expected is '{ddlList.Text}' and actual is '{afterSelectValTxtBox}'");
                FrameworkUnitTestAssertion.Assert(afterSelectValTxtBox2 == ddlListSecondRow.Text,
                    $"Fail: Selected value in drop-down list does not update in the TextBox. Expected is '{ddlListSecondRow.Text}' and actual is '{afterSelectValTxtBox2}'");
                FrameworkUnitTestAssertion.Assert(afterSelectValTxtBox3 == ddlListOnThirdRow.Text,
                    $"Fail: Selected value in drop-down list does not update in the TextBox. Expected is '{ddlListOnThirdRow.Text}' and actual is '{afterSelectValTxtBox3}'");

                #endregion

                // Click button to run the data flow
                button.Click();
                // Waits for the submit to finish before any component of the next form is looked
                // up.
                flowPage.WaitForFormSubmit();



                #region To verify whether the data flow shows data in same order with previous form

                SilverLabel lblDefaultvalNew = flowPage.GetComponentByID<SilverLabel>("22c5b492-dfe9-44c2-9029-6dde050f9ff0");
                // Reassigned to a button on the form that comes after the submit, so the earlier
                // reference is no longer used.
                button = flowPage.GetComponentByID<SilverButton>("5648b704-0304-45ef-9bb6-ac74166fa483");

                // The repeater on the next form that should be filled from the previous form's
                // rows.
                DataRepeater innerDataRepeater = flowPage.GetComponentByID<DataRepeater>("5aabb37a-11a7-4e02-815c-35cf3217510f");

                // The next form must show the same 3 rows, within 5 seconds.
                FrameworkUnitTestAssertion.Assert(innerDataRepeater.MatchRowCountWithWait(3, timeOut: TimeSpan.FromSeconds(5)),
                    $"Row items count does not match on the data repeater which is mapped with the previous form. Expected: '3' but getting: '{innerDataRepeater.GetAllItems().Count()}'");

                 // The same component IDs and row indices as before, now resolved through
                 // innerDataRepeater on the new form.
                 lblDefaultvalue = innerDataRepeater.GetComponentByID<SilverLabel>("c68a7410-bb07-408d-983d-30e6cea8301a", 0);
                 lblDefaultvalue2 = innerDataRepeater.GetComponentByID<SilverLabel>("c68a7410-bb07-408d-983d-30e6cea8301a", 1);
                 lblDefaultvalue3 = innerDataRepeater.GetComponentByID<SilverLabel>("c68a7410-bb07-408d-983d-30e6cea8301a", 2);

                 ddlList = innerDataRepeater.GetComponentByID<SilverCombo>("16b4d3d2-b611-44d9-95e5-8f30ede524f7", 0);
                 ddlListSecondRow = innerDataRepeater.GetComponentByID<SilverCombo>("16b4d3d2-b611-44d9-95e5-8f30ede524f7", 1);
                 ddlListOnThirdRow = innerDataRepeater.GetComponentByID<SilverCombo>("16b4d3d2-b611-44d9-95e5-8f30ede524f7", 2);

                 txtBoxListSelectedVal = innerDataRepeater.GetComponentByID<SilverTextBox>("6b34dac7-1b3a-46db-bbbf-fe841d2dc27e", 0);
                 txtBoxListSelectedVal2 = innerDataRepeater.GetComponentByID<SilverTextBox>("6b34dac7-1b3a-46db-bbbf-fe841d2dc27e", 1);
                 txtBoxListSelectedVal3 = innerDataRepeater.GetComponentByID<SilverTextBox>("6b34dac7-1b3a-46db-bbbf-fe841d2dc27e", 2);

                FrameworkUnitTestAssertion.Assert(lblDefaultvalue.Text == beforeSelectValTxtBox,
                    $"Fail: Label value does not mapped correctly. Expected is '{beforeSelectValTxtBox}' and actual is '{lblDefaultvalue.Text}'");
                FrameworkUnitTestAssertion.Assert(lblDefaultvalue2.Text == beforeSelectValTxtBox2,
                    $"Fail: Label value does not mapped correctly. Expected is '{beforeSelectValTxtBox2}' and actual is '{lblDefaultvalue2.Text}'");
                FrameworkUnitTestAssertion.Assert(lblDefaultvalue3.Text == beforeSelectValTxtBox3,
                    $"Fail: Label value does not mapped correctly. Expected is '{beforeSelectValTxtBox3}' and actual is '{lblDefaultvalue3.Text}'");

                // Every row's list is expected to keep "Small" after submit, matching the
                // selection spread checked before submit.
                FrameworkUnitTestAssertion.Assert(ddlList.Text == "Small",
                   $"Fail: Value does not mapped correctly. Expected is 'Small' and actual is '{ddlList.Text}'");
                FrameworkUnitTestAssertion.Assert(ddlListSecondRow.Text == "Small",
                   $"Fail: Value does not mapped correctly. Expected is 'Small' and actual is '{ddlListSecondRow.Text}'");
                FrameworkUnitTestAssertion.Assert(ddlListOnThirdRow.Text == "Small",
                   $"Fail: Value does not mapped correctly. Expected is 'Small' and actual is '{ddlListOnThirdRow.Text}'");

                FrameworkUnitTestAssertion.Assert(txtBoxListSelectedVal.Text == afterSelectValTxtBox,
                    $"Fail: Value does not mapped correctly. Expected is '{afterSelectValTxtBox}' and actual is '{txtBoxListSelectedVal.Text}'");
                FrameworkUnitTestAssertion.Assert(txtBoxListSelectedVal2.Text == afterSelectValTxtBox2,
                    $"Fail: Value does not mapped correctly. Expected is '{afterSelectValTxtBox2}' and actual is '{txtBoxListSelectedVal2.Text}'");
                FrameworkUnitTestAssertion.Assert(txtBoxListSelectedVal3.Text == afterSelectValTxtBox3,
                    $"Fail: Value does not mapped correctly. Expected is '{afterSelectValTxtBox3}' and actual is '{txtBoxListSelectedVal3.Text}'");

                #endregion
            });
        }

        /// <summary>
        /// Runs only the shared DataFlow helper against a different flow ID, without the legacy
        /// test's extra repeater checks.
        /// </summary>
        [Test]
        public void DataFlowTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Flow ID for the active-form-flows variant; this is the only input that differs
                // from the legacy test.
                RunFlowPage flowPage = new RunFlowPage(driver, "70b2e991-af3a-11ea-8199-f8b46aadfc50");
                flowPage.WaitForPortalSpinner();
                // DataFlow is shared with DataFlowTestWithLegacyFormRules, so this flow must
                // provide the components that helper looks up.
                DataFlow(flowPage);
            });
        }
    }
}
