using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    public partial class DataRepeaterWebTest : BaseUnitTest
    {
        #region Data Repeater Tests

        /// <summary>
        /// This case is to test whether the horizontal and vertical alignment of the Data Repeaters is working as expected.
        /// </summary>
        [Test]
        public void LineNumberSelectionTypeTest()
        {
            // Each test gets its driver from WebTestRunner.RunTest, and all page lookups below use
            // that driver.
            WebTestRunner.RunTest(driver =>
                {
                    // The flow ID and every component ID in this file must match the sample flows
                    // in the designer. If a control is recreated, its lookup here no longer finds
                    // it.
                    RunFlowPage runFlowPage = new RunFlowPage(driver, "7237eaed-621b-11eb-9d09-902b34b3f4ae");
                    // Wait for the portal spinner before looking up controls, so that IsLoaded is
                    // not checked against a half-rendered form.
                    runFlowPage.WaitForPortalSpinner();
                    DataRepeater dataRepeater1 = runFlowPage.GetComponentByID<DataRepeater>("85e6b36b-27cd-4825-afbf-be02bac48e36");
                    FrameworkUnitTestAssertion.Assert(dataRepeater1.IsLoaded, "Fail: Data Repeater 1 is not loaded on form");
                    // The interpolated message is built before Assert runs, so GetAllItems is
                    // queried on every call, whether or not the row count matched. The wait allows
                    // up to 10 seconds for the two rows to render.
                    FrameworkUnitTestAssertion.Assert(dataRepeater1.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row items count does not match on Data Repeater 1. Expected: '2' but getting: '{dataRepeater1.GetAllItems().Count()}'");

                    DataRepeater dataRepeater2 = runFlowPage.GetComponentByID<DataRepeater>("6b872684-2323-4cc4-b804-e84984be3c54");
                    FrameworkUnitTestAssertion.Assert(dataRepeater2.IsLoaded, "Fail: Data Repeater 2 is not loaded on form");
                    FrameworkUnitTestAssertion.Assert(dataRepeater2.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row items count does not match on Data Repeater 2. Expected: '2' but getting: '{dataRepeater2.GetAllItems().Count()}'");

                    DataRepeater dataRepeater3 = runFlowPage.GetComponentByID<DataRepeater>("5702a049-1da7-4e96-ae41-1c94e7e757ee");
                    FrameworkUnitTestAssertion.Assert(dataRepeater3.IsLoaded, "Fail: Data Repeater 3 is not loaded on form");
                    FrameworkUnitTestAssertion.Assert(dataRepeater3.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Row items count does not match on Data Repeater 3. Expected: '2' but getting: '{dataRepeater3.GetAllItems().Count()}'");

                    // Each of the three repeaters is set up with a different alignment pair:
                    // Center/Middle, Left/Top and Right/Bottom. Together they cover every
                    // horizontal and vertical option once.
                    dataRepeater1.AssertHorizontalAlignment("Center");
                    dataRepeater1.AssertVerticalAlignment("Middle");

                    dataRepeater2.AssertHorizontalAlignment("Left");
                    dataRepeater2.AssertVerticalAlignment("Top");

                    dataRepeater3.AssertHorizontalAlignment("Right");
                    dataRepeater3.AssertVerticalAlignment("Bottom");
                });
        }
        /// <summary>
        /// This unit test is to test whether the Data Repeater validation is working as expected on validation controls.
        /// </summary>
        [Test]
        public void TestDataRepeaterValidationOnValidationControls()
        {
            // The validation count on the form-level display drops one step at a time: 3, then 2,
            // then 1, then 1. Each drop is caused by exactly one input change made between
            // submits.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "9a6034d4-9038-11ea-819a-c0e4348dc016");
                runFlowPage.WaitForPortalSpinner();
                SilverButton silverSubmitButton = runFlowPage.GetComponentByID<SilverButton>("47ed9211-0317-41c1-8410-0b44b4e1a4b3");
                FrameworkUnitTestAssertion.Assert(silverSubmitButton.IsLoaded, "Fail: Silver button as 'Submit' is not loaded on the first form.");

                SilverTextBox silverFNameTxtBox = runFlowPage.GetComponentByID<SilverTextBox>("3e3ebc00-8658-443c-bec6-ffd65efae012");
                FrameworkUnitTestAssertion.Assert(silverFNameTxtBox.IsLoaded, "Fail: SilverTextBox as 'Submit' is not loaded on the first form.");

                SilverFormValidationIssues silverFormValidationIssues = runFlowPage.GetComponentByID<SilverFormValidationIssues>("9498e25e-b85f-456b-afe0-d72ef77bb08d");
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.IsLoaded, "Fail: SilverFormValidationIssues control is not loaded on the form");

                SilverControlValidationIssues silverControlValidationIssues = runFlowPage.GetComponentByID<SilverControlValidationIssues>("2da230be-a0e9-4d8d-8298-bfdd06552737");
                FrameworkUnitTestAssertion.Assert(silverControlValidationIssues.IsLoaded, "Fail: SilverControlValidationIssues control is not loaded on the form");

                DataRepeater dataRepeater1 = runFlowPage.GetComponentByID<DataRepeater>("37af1831-37bb-49f4-ac9f-bd8993011d9e");
                FrameworkUnitTestAssertion.Assert(dataRepeater1.IsLoaded, "Fail: Data repeater is not loaded on the form");

                // Index 0 is the first repeater row. The lookup depends on the flow starting with
                // at least one row.
                SilverTextBox silverEmailTxtBox = dataRepeater1.GetComponentByID<SilverTextBox>("2122804d-172c-4d77-b64b-d2d11bf23ea7", 0);
                FrameworkUnitTestAssertion.Assert(silverEmailTxtBox.IsLoaded, "Fail: SilverTextBox as 'Email Address' within the first row of Data Repeater is not loaded");

                // Both text boxes must start empty. That is what makes the first submit raise both
                // the 'FName' required message and the in-repeater 'Email Is Required' rule.
                silverFNameTxtBox.AssertUntilTextMatch(string.Empty, "Value of FName TextBox of main form does not match. It is expected to empty at form.", TimeSpan.FromSeconds(5));
                silverEmailTxtBox.AssertUntilTextMatch(string.Empty, "Value of EmailAddress TextBox within the first row of DataRepeater does not match. It is expected to empty at form", TimeSpan.FromSeconds(5));

                // Ensure no validation.
                silverFNameTxtBox.EnsureNoValidation();
                // This is the baseline with no validations before any click. Without it, the
                // HasValidations checks after submit would not prove that the submit raised them.
                silverSubmitButton.EnsureNoValidation();
                dataRepeater1.EnsureNoValidation();
                silverEmailTxtBox.EnsureNoValidation();
                silverFormValidationIssues.EnsureNoValidation();
                silverControlValidationIssues.EnsureNoValidation();

                // Click on the submit button to trigger the rule and validations.
                silverSubmitButton.Click();

                // Three separate sources are checked here: a required field on the main form, a
                // rule inside the repeater form, and a rule on the main form that targets the
                // repeater.
                FrameworkUnitTestAssertion.Assert(silverFNameTxtBox.HasValidations(), "Validation is not displayed on the FName TextBox of main form when clicked on the button when it is marked as required and has no value on it.");
                FrameworkUnitTestAssertion.Assert(silverEmailTxtBox.HasValidations(), "Validation is not displayed on the EmailAddress TextBox within the first row of DataRepeater when rule gets triggered by outcome control and evaluates false, here the rule was applied within the DataRepeater.");
                FrameworkUnitTestAssertion.Assert(dataRepeater1.HasValidations(), "Validation is not displayed on the DataRepeater when rule gets triggered by outcome control and evaluates false, here rule is applied on the main form level.");

                //There are total three validations, one is outcome and rest of the two are comes from rules.
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.VerifyAllValidationsCount(3, TimeSpan.FromSeconds(10)), $"Validation count does not match on the all form validation display control. Expected - '3' and Actual - '{silverFormValidationIssues.GetAllErrors.Length}'.");
                // These are the three messages in the form-level display. The two-emails rule
                // fails because the repeater still has only one row.
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.VerifyFatalValidationMessage(new string[] { "ParentFormValidation - Please add at least two emails.", "Email Is Required", "'FName' must be specified" }), $"Validation message showing on form validation display control does not match");
                // The control-level display shows only the parent-form rule message. It does not
                // show the field-level messages.
                FrameworkUnitTestAssertion.Assert(silverControlValidationIssues.GetFatalErrorMessage == "ParentFormValidation - Please add at least two emails.", $"Validation message showing on control validation display control does not match. Expected: 'ParentFormValidation - Please add at least two emails.' and Actual: '{silverControlValidationIssues.GetFatalErrorMessage}'.");

                // Filling FName removes only the required-field message. The two-emails and Email
                // rules still fail, so the next count is 2.
                silverFNameTxtBox.Text = "Bob";

                FrameworkUnitTestAssertion.Assert(silverFNameTxtBox.WaitUntilAllValidationsGone(), $"Validation is still displayed on the FName TextBox of main form even after providing some value.");

                // Click on the submit button to trigger the rule and validations which is now two as within the data repeater we have only one row.
                silverSubmitButton.Click();

                // The count is 2 because only the FName message has gone. The repeater still has
                // one row with no email.
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.VerifyAllValidationsCount(2, TimeSpan.FromSeconds(10)), $"Validation count does not match on the all form validation display control. Expected - '2' and Actual - '{silverFormValidationIssues.GetAllErrors.Length}'.");
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.VerifyFatalValidationMessage(new string[] { "ParentFormValidation - Please add at least two emails.", "Email Is Required" }), $"Validation message showing on form validation display control does not match");
                FrameworkUnitTestAssertion.Assert(silverControlValidationIssues.GetFatalErrorMessage == "ParentFormValidation - Please add at least two emails.", $"Validation message showing on control validation display control does not match. Expected: 'ParentFormValidation - Please add at least two emails.' and Actual: '{silverControlValidationIssues.GetFatalErrorMessage}'.");

                // A valid email clears 'Email Is Required' for the first row. The parent rule
                // still needs two rows, so one message remains.
                silverEmailTxtBox.Text = "a@a.com";
                
                // Click on the submit button to trigger the rule and validations which is now one as within the data repeater we have only one row with valid email id.
                silverSubmitButton.Click();

                // The count is 1, and that one message is the parent-form two-emails rule.
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.VerifyAllValidationsCount(1, TimeSpan.FromSeconds(10)), $"Validation count does not match on the all form validation display control. Expected - '1' and Actual - '{silverFormValidationIssues.GetAllErrors.Length}'.");
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.VerifyFatalValidationMessage(new string[] { "ParentFormValidation - Please add at least two emails." }), $"Validation message showing on form validation display control does not match");
                FrameworkUnitTestAssertion.Assert(silverControlValidationIssues.GetFatalErrorMessage == "ParentFormValidation - Please add at least two emails.", $"Validation message showing on control validation display control does not match. Expected: 'ParentFormValidation - Please add at least two emails.' and Actual: '{silverControlValidationIssues.GetFatalErrorMessage}'.");

                // Here tabout out from the email text box will trigger the validation within the data repeater and add new row.
                silverEmailTxtBox.SetFocus();
                // Focus must actually be on the email box before tabbing. Otherwise the focus-out
                // that inserts a row never fires.
                FrameworkUnitTestAssertion.Assert(silverEmailTxtBox.IsActiveWithWait(), $"Unable to set focus on the EmailAddress TextBox within the first row of DataRepeater");
                // Tabbing out of the email box adds a row through the repeater's 'Insert Row on
                // FocusOut' setting. This takes the repeater from 1 row to 2.
                silverEmailTxtBox.Tabout();

                // With two rows the two-emails rule is satisfied. The new row's email, however, is
                // empty.
                FrameworkUnitTestAssertion.Assert(dataRepeater1.MatchRowCountWithWait(2, TimeSpan.FromSeconds(5)), $"Row items count does not match. Unable to add new row via 'Insert Row on FocusOut from' property. Expected: '2' but Actual: '{dataRepeater1.GetAllItems().Count()}'");

                // Click on the submit button to trigger the rule and validations which is now one as the new second row has no email while the data repeater has 2 rows so no outcome control validation.
                silverSubmitButton.Click();

                // The single message left comes from the new second row's empty email, not from
                // the parent rule.
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.VerifyAllValidationsCount(1, TimeSpan.FromSeconds(10)), $"Validation count does not match on the all form validation display control. Expected - '1' and Actual - '{silverFormValidationIssues.GetAllErrors.Length}'.");
                FrameworkUnitTestAssertion.Assert(silverFormValidationIssues.VerifyFatalValidationMessage(new string[] { "Email Is Required" }), $"Validation message showing on form validation display control does not match");
                // The control-level display is bound to the parent two-emails rule, so it must
                // clear once the repeater holds two rows.
                FrameworkUnitTestAssertion.Assert(silverControlValidationIssues.IsFatalValidationGone(), "Validation is still visible on Validation Display Control even when rule applied on the Data Repeater is satisfied as we have now 2 rows.");
            });
        }

        /// <summary>
        /// This test case is to test whether the rule applied on the main form effect on the user control form and vice versa also each other rules are effecting or not.
        /// </summary>
        [Test]
        public void FormRulesInteractionBetweenMainFormAndUserControlForm()
        {
            WebTestRunner.RunTest(driver =>
            {
                // There is no spinner wait here. The IsLoaded and WithWait checks below carry the
                // timing instead.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f1b7d8bd-9c24-11ea-80e3-00155d73171e");
                SilverCheckBox silverConditionCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("7c805dd9-7311-4c97-b4af-c91e65f8e701");
                FrameworkUnitTestAssertion.Assert(silverConditionCheckBox.IsLoaded, "Fail: SilverCheckBox is not loaded on form load.");

                SilverLabel silverConditionLabel = runFlowPage.GetComponentByID<SilverLabel>("2f3b6ea6-d1e1-4d02-9bb7-42307a9e3edd");

                DataRepeater userDefinedControl = runFlowPage.GetComponentByID<DataRepeater>("75a763c2-baa1-48cb-8a3b-66f262c49e97");
                FrameworkUnitTestAssertion.Assert(userDefinedControl.IsLoaded, "Fail: User Defined control is not loaded on form load.");

                // The below control is present within the Data Repeater.
                SilverEventButton silverEventButton = userDefinedControl.GetComponentByID<SilverEventButton>("23b82c07-a505-4512-933c-8303caf8c481", 0);
                FrameworkUnitTestAssertion.Assert(silverEventButton.IsLoaded, "Fail: SilverEventButton is not loaded within the Data Repeater form.");

                // After form load
                // Assertion to verify whether control is hidden or not.
                FrameworkUnitTestAssertion.Assert(silverConditionLabel.IsHiddenWithWait(), "Fail: Silver label is expected to be hidden on form load but it is visible.");
                // Assertion to verify whether control value is empty or not.
                silverConditionLabel.AssertUntilTextMatch(string.Empty, "Fail: Control 'SilverLabel' is expected to be empty on form load.");
                // Assertion to verify whether control does not have any validation.
                silverConditionLabel.EnsureNoValidation();
                // Assertion to verify whether checkbox control value is "False" or not.
                FrameworkUnitTestAssertion.Assert(silverConditionCheckBox.IsCheckBoxValueMatchedWithWait(false, TimeSpan.FromSeconds(5)), $"Fail: CheckBox value does not match on form load. Expected value: 'false' and Actual value: '{silverConditionCheckBox.GetCheckBoxValue()}'.");
                
                // After clicking on the Event Button within the Data repeater (First form)
                // here the button click event will trigger dataflow rule also visibility rules and validation rule to check the interaction between the parent form and user control form.
                silverEventButton.Click();

                // Assertion to verify whether checkbox control value is updated as "True" from the rule applied on the slider control connected to event button or not.
                FrameworkUnitTestAssertion.Assert(silverConditionCheckBox.IsCheckBoxValueMatchedWithWait(true, TimeSpan.FromSeconds(10)), $"Fail: CheckBox value does not get updated via data flow after clicking on the event button of data repeater where data flow is present within the data repeater form level. Expected value: 'true' and Actual value: '{silverConditionCheckBox.GetCheckBoxValue()}'.");

                // Assertion to verify whether Silver Label control is visible from the visibility rule applied within the different form i.e. first form.
                FrameworkUnitTestAssertion.Assert(silverConditionLabel.IsVisibleWithWait(), "Fail: Visibility rule applied on the parent flow recognize the Value Change events on control when it receives a value from the data repeater form level. 'SilverLabel' control is expected get visible but it is still hidden.");
                // Assertion to verify whether Silver Label control value matches or not from the data flow applied within the different form i.e. first form.
                silverConditionLabel.AssertUntilTextMatch("Can you see me now?", "Fail: Data flow applied on the parent flow recognize the Value Change events on control when it receives a value from the data repeater form level. 'SilverLabel' control value does not match.");
                // Assertion to verify whether Silver Label control has validation or not from the validation rule applied within the different form i.e. first form.
                FrameworkUnitTestAssertion.Assert(silverConditionLabel.HasValidations(), "Fail: Validation rule applied on the parent flow recognize the Value Change events on control when it receives a value from the data repeater form level. 'SilverLabel' control does not have validation.");
            });
        }

        /// <summary>
        /// This case is to test the simple Data Repeater test. 
        /// </summary>
        [Test]
        public void SimpleDataRepeatersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fe78cc86-d961-11e6-9bdf-902b34b3f4ae");
                // One 60-second WebDriverWait is shared by every WebElementHelper call in this
                // test.
                WebDriverWait widwait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                //As both forms of Data Repeater are user defined, so only single element contains the same id irrespective of number forms
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form");
                // Only the first item holder is fetched here. The count of two is checked
                // separately below.
                IWebElement itemHolder = widwait.GetElementByCssSelector("[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater'] .itemHolder", false);
                FrameworkUnitTestAssertion.AssertNotNull(itemHolder, $"Fail : Unable to find repeater item holder on data repeater.");

                //As Form 1 consists of two Item Holders
                WebElementHelper.CheckLengthOfTheElement(widwait, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater'] .itemHolder", 2, "Count of item holder on data repeater does not match as per given");

                // As Form 2 consists of Data Repeater with Read Only property
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='f580bb55-fe0e-4d50-af68-b58fb6c57e7e'] [id^='datarepeater']:visible", "Unable to find data repeater control with 'Is Read Only' property as true on the form");
                // The read-only repeater is expected to carry the isReadOnly class while it is
                // visible.
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='f580bb55-fe0e-4d50-af68-b58fb6c57e7e'] .isReadOnly:visible", "Data Repeater does not have Read Only property even when Is Read Only is set as true");

                //Ends with First form so simple button with 'End with step' set as 'True' 
                WebElementHelper.FindElementAndClickOnIt(widwait, driver, "#9d6b80ea-9d56-40a9-9784-c9df6ccb7a22 button:visible", "Unable to find simple button control on the form");
                // The error-dialog check runs with a 5-second limit. It follows the click so that
                // it catches failures from moving to the second form.
                WebElementHelper.AssertIfElementIsPresent(driver, ".error-dialog", "An Error is displayed after clicking on button which is connected to second form which also has data repeater", 5, false);

                //Ends with Second form so simple button with 'End with step' set as 'False' 
                WebElementHelper.FindElementAndClickOnIt(widwait, driver, "#9d88c7e2-9154-4f93-8775-735197d03249 button:visible", "Unable to find simple button control on the second form");
                WebElementHelper.AssertIfElementIsPresent(driver, ".error-dialog", "An Error is displayed after clicking on button which is connected to end step", 5, false);
            });
        }

        /// <summary>
        /// This case is to test the Data Repeater behavior on the web form. 
        /// </summary>
        [Test]
        public void DataRepeaterBehaviorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This is the same flow as SimpleDataRepeatersTest, so the component IDs resolve
                // against the same forms.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fe78cc86-d961-11e6-9bdf-902b34b3f4ae");

                // Wait for the spinner before typing, so that the rules are attached when the text
                // box value changes.
                runFlowPage.WaitUntilSpinnerGone();

                //Data Repeaters both are user defined so single element will work for both forms
                DataRepeater dr1 = runFlowPage.GetComponentByID<DataRepeater>("a99d2fcb-93a0-426b-be0e-d7f0ba9334bd");
                DataRepeater dr2 = runFlowPage.GetComponentByID<DataRepeater>("65e65124-9e65-4f1a-bf1f-ad5ce04e7ae4");
                SilverTextBox silverTextBox = runFlowPage.GetComponentByID<SilverTextBox>("a11569be-a525-486a-8bea-42750fa01db4");
                FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, $"Fail: TextBox which triggers visibility rule on the data repeater loaded on form load");

                // Entering "admin" is the input the rules treat as valid. It both shows dr1 and
                // enables dr2, so one value drives two different rules.
                silverTextBox.Text = "admin";

                FrameworkUnitTestAssertion.Assert(dr1.IsVisibleWithWait(), "Data Repeater is expected to get visible after providing valid input on the text box but it is still hidden");
                // dr1 is checked for visibility and dr2 for enabled state. Each repeater is tied
                // to a different rule type.
                FrameworkUnitTestAssertion.Assert(dr2.IsEnabledWithWait(), "Data Repeater is expected to get enabled after providing valid input on the text box but it is still disabled");

                silverTextBox.SendKey(Keys.Backspace);

                // After the key press, both rule outcomes are expected to reverse: dr1 goes hidden
                // and dr2 goes disabled.
                FrameworkUnitTestAssertion.Assert(dr1.IsHiddenWithWait(), "Data Repeater is expected to get hidden after performing backspace on text box but it is still visible");
                FrameworkUnitTestAssertion.Assert(dr2.IsDisabledWithWait(), "Data Repeater is expected to get disabled performing backspace on the text box but it is still enabled");
            });
        }

        /// <summary>
        /// This case is to test whether the line number indicator selection type is working as expected.
        /// </summary>
        [Test]
        public void DataRepeaterLineNumberSelectionTypeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This is again the same flow. The repeater with ID 36ea075b… is the
                // line-indicator repeater on the first form.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fe78cc86-d961-11e6-9bdf-902b34b3f4ae");
                WebDriverWait widwait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                #region Data Repeater Selection Type 1

                // Selectors in this test use jQuery-style pseudo-classes such as :visible, :first,
                // :eq() and :contains(). These are resolved by WebElementHelper rather than by
                // plain CSS.
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form which has selection types as Line Indicator");
                
                //Two Item Holder so 2 Line indicator should be there
                WebElementHelper.CheckLengthOfTheElement(widwait, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater'] [id^='lineindicator']", 2, "Both item holder does have line number indicator on them" );

                //Verify Line indicator value of each Item Holder
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater'] [id^='lineindicator']:first span:contains('1')", "First item holder on data picker does have line number indicator with value as '1'.");
                // :eq(1) is zero-based, so it points at the second indicator, while :first points
                // at index 0. :contains matches a substring, so a '2' anywhere in the span passes.
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater'] [id^='lineindicator']:eq(1) span:contains('2')", "Second item holder on data picker does have line number indicator with value as '2'.");

                //As the selection of line is 'No Selection' the color of second Line indicator will be 'rgb(255, 255, 0)' which is denoting for 'No Selection'
                CheckColor(widwait, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater'] [id^='lineindicator']:eq(1)", "background-color", "rgb(255, 255, 0)", "Line Indicator Color for no selection on the second item holder on data repeater");

                //Select form step of first item holder
                WebElementHelper.FindElementAndProvideInput(widwait, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater'] .itemHolder:first .silvertextbox:first input.valueHolder", "Unable to find text box on the data repeater", "a");
               
                //After providing the access to textbox the color of first Line indicator will be 'rgb(255, 0, 0)' which is denoting for 'Selected'
                CheckColor(widwait, "[data-component-id='36ea075b-7ae8-405a-929d-e1e205813498'] [id^='datarepeater'] [id^='lineindicator']:first", "background-color", "rgb(255, 0, 0)", "Line Indicator Selected Color after selecting first item holder on data repeater");

                #endregion

            });
        }

        /// <summary>
        /// This case is to test whether the Visual Indicator selection type is working as expected.
        /// </summary>
        [Test]
        public void DataRepeaterVisualIndicatorSelectionTypeTest()
        {
            // This test has to move to the second form first, because the visual-indicator
            // repeater is only on that form.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fe78cc86-d961-11e6-9bdf-902b34b3f4ae");
                WebDriverWait widwait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // Confirm that the first form's text box is visible before clicking, so the button
                // click is not lost on a form that hasn't loaded.
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view #a11569be-a525-486a-8bea-42750fa01db4:visible", "Form not loaded after performing run flow action");

                //Click on End with SUb Step button on above form as a result, the second form will be loaded
                WebElementHelper.FindElementAndClickOnIt(widwait, driver, "#9d6b80ea-9d56-40a9-9784-c9df6ccb7a22 button:visible", "Unable to find simple button control on the first form");
                // The second form must be confirmed visible before querying its repeater.
                // Otherwise the selector checks below would run against the first form.
                WebElementHelper.AssertIfElementIsPresent(driver, ".form-surface-view [data-component-id='62b2a23a-050a-41d7-b5c6-fa181015b5bf']:visible", "Second form not loaded or unable to perform click action button on the first form.");

                #region Data Repeater Selection Type 4

                // The visual-indicator repeater still renders elements whose IDs start with
                // 'lineindicator', so the same selector prefix is used as for line numbers.
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='664124e5-ffc4-41b7-9c0a-1b560822fc55'] [id^='datarepeater']:visible", "Unable to find data repeater control on the form which has selection types as Visual Indicator");
                
                //2 item holder so 2 visual indicator with the id Line Indicator
                WebElementHelper.CheckLengthOfTheElement(widwait, "[data-component-id='664124e5-ffc4-41b7-9c0a-1b560822fc55'] [id^='datarepeater'] [id^='lineindicator']", 2, "Both item holder does have line indicator as visual on them");


                //The default selected line should have color code of 'rgb(0, 176, 240)' by default as the selection was set as 'Form Step' in taskOption property
                CheckColor(widwait, "[data-component-id='664124e5-ffc4-41b7-9c0a-1b560822fc55'] [id^='datarepeater'] [id^='lineindicator']:eq(1)", "background-color", "rgb(0, 176, 240)", "Selected line number is not displayed as selected on form load");

                //Select form step of first item holder
                WebElementHelper.FindElementAndProvideInput(widwait, "[data-component-id='664124e5-ffc4-41b7-9c0a-1b560822fc55'] [id^='datarepeater'] .itemHolder:first .silvertextbox:first input.valueHolder", "Unable to find text box on the data repeater", "a");
                // After typing in the first row, the selected colour moves to the first indicator.
                CheckColor(widwait, "[data-component-id='664124e5-ffc4-41b7-9c0a-1b560822fc55'] [id^='datarepeater'] [id^='lineindicator']:first", "background-color", "rgb(0, 176, 240)", "Line Indicator Color for selection on the first item holder on data repeater");
                // The second indicator, which was selected on load, must switch back to the
                // no-selection colour. Both indicators are checked, so a stale selection on row
                // two is caught.
                CheckColor(widwait, "[data-component-id='664124e5-ffc4-41b7-9c0a-1b560822fc55'] [id^='datarepeater'] [id^='lineindicator']:eq(1)", "background-color", "rgb(255, 255, 0)", "Line Indicator Color for no selection on the second item holder on data repeater");

                #endregion
            });
        }
        #endregion
    }
}
