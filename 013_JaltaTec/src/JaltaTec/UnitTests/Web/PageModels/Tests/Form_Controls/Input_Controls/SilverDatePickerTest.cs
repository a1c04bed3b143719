/*
 * Runs browser-driven NUnit tests of a date picker form control. Each test opens a flow by
 * reference in a RunFlowPage, waits for the portal spinner, and looks up pickers, buttons and a
 * checkbox by component ID. The tests then check loading, values, data flows, validation,
 * visibility, enablement, key triggers, styling, suggestion tooltips, custom formats, outcome
 * rules, properties and translation. Steps depend on their order: a picker's DateControl.Culture
 * is assigned before its date is compared, each submitting click is followed by a wait before the
 * next form's controls are fetched, and later assertions rely on values or validations left by
 * earlier steps. UserId and Password are shared by all tests except TranslationTest, and Culture
 * is shared by the pickers of most tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    
    /// <summary>
    /// NUnit fixture derived from BaseUnitTest and tagged with two form-control categories. Each
    /// test drives one flow through WebTestRunner.RunTest. The tests share no instance fields, only
    /// the three virtual properties below, so each test builds its own page and controls and can
    /// run alone.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    internal class SilverDatePickerTest : BaseUnitTest
    {
        #region Constants

        /// <summary>
        /// Culture name assigned to each picker's DateControl.Culture before dates are compared.
        /// ToolTipTest also passes it to CultureInfo.CreateSpecificCulture to build a date string
        /// with that culture's separator. Being virtual, a derived fixture can override it.
        /// Expected literals such as '22-02-2020' or the rgba colours do not change with it.
        /// </summary>
        public virtual string Culture
        {
            get { return "en-US"; }
        }

        /// <summary>
        /// Account passed together with Password to the RunFlowPage constructor in every test
        /// except TranslationTest, which signs in with its own account. Virtual, so a derived
        /// fixture can supply other credentials.
        /// </summary>
        public virtual string UserId
        {
            get { return "admin@company.example"; }
        }

        /// <summary>
        /// Paired with UserId; the two appear together in every RunFlowPage call that uses either
        /// of them.
        /// </summary>
        public virtual string Password
        {
            get { return "<password>"; }
        }

        #endregion

        #region Test Methods

        /// <summary>
        /// Checks three pickers fed from a static value, a constant date and flow input. Each must
        /// load with its expected initial date. A date picked from the calendar must be carried
        /// through a submit into a mapped picker on the next form, and that second picker's
        /// calendar must open and close.
        /// </summary>
        [Test]
        public void BasicTest()
        {       

            // The scenario is passed to WebTestRunner.RunTest as a lambda taking the WebDriver.
            // Every page object below is created from that driver inside the lambda.
            WebTestRunner.RunTest(driver =>
           {

               // Open the form  with required argument 'reference name' and other information is passed in the constructor
               RunFlowPage runFlowPage = new RunFlowPage(driver, "c3ca5522-ae62-11e7-9c03-902b34cd2d01", UserId, Password);
               // Component lookups come after this wait so they run against the loaded form rather
               // than the portal's loading state.
               runFlowPage.WaitForPortalSpinner();

               // Get the control which is needs to be tested

               #region TextBoxes               
                SilverDatePicker DatePickerWithStaticInput   =   runFlowPage.GetComponentByID<SilverDatePicker>("04a98b1a-16a9-4146-bae0-f5634c59131f");// value is given using Static input  to DatePicker
                SilverDatePicker DatePickerWithDataFlowInput =   runFlowPage.GetComponentByID<SilverDatePicker>("c460296b-0856-42c4-b62e-e1af13c175d7");// value is given using Constant Date/TIme to DatePicker
                SilverDatePicker DatePickerWithInputFromFlow =    runFlowPage.GetComponentByID<SilverDatePicker>("299eface-f3e0-4813-920e-3260fe8c61e7");// value is given using  input from Flow  to DatePicker

                // Culture is set on all three pickers before any HasDateTimeValue or Value read
                // below, since the date conversions in those reads depend on it.
                DatePickerWithStaticInput.DateControl.Culture = Culture;
                DatePickerWithDataFlowInput.DateControl.Culture = Culture;
                DatePickerWithInputFromFlow.DateControl.Culture = Culture;                
                #endregion    

               // Submit button for this form. It is clicked only after the static picker has been
               // changed, so the mapped value expected on the next form is 5 Aug 2016, not the
               // initial 26 Sep 2017.
               SilverButton Button= runFlowPage.GetComponentByID<SilverButton>("82bb0d87-8891-4f24-83c8-754dab8f8b2c");// This button will get Clicked on Click on this button a form will get opened
               #region Assert

               // Assert all the control exists
               FrameworkUnitTestAssertion.Assert(DatePickerWithStaticInput.IsLoaded, "Date Picker with static input is not loaded on 'Basic Test Form' inside 'SilverDatePicker' folder");
               FrameworkUnitTestAssertion.Assert(DatePickerWithDataFlowInput.IsLoaded, "Date Picker with Constant DateTime is not loaded on 'Basic Test Form' inside 'SilverDatePicker' folder");
               FrameworkUnitTestAssertion.Assert(DatePickerWithInputFromFlow.IsLoaded, "Date Picker with Input From Flow is not loaded on 'Basic Test Form' inside 'SilverDatePicker' folder");

               // Assert Controls contains Values
               FrameworkUnitTestAssertion.Assert(DatePickerWithStaticInput.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + DatePickerWithStaticInput.HelpMessage + "'");
              // The three pickers are expected to start on different days, 26, 27 and 20 September
              // 2017, so a value that reaches the wrong picker shows up as a mismatch. None of
              // these expected values carries a time of day.
              DateTime expectedDateTime = new DateTime(2017, 09, 26);
              FrameworkUnitTestAssertion.Assert(DatePickerWithStaticInput.DateControl.HasDateTimeValue(expectedDateTime), string.Format("Static input is not working on DatePicker. Expected DateTime:'{0}' Getting:'{1}'", expectedDateTime, DatePickerWithStaticInput.DateControl.Value));
                expectedDateTime = new DateTime(2017, 09, 27);
                FrameworkUnitTestAssertion.Assert(DatePickerWithDataFlowInput.DateControl.HasDateTimeValue(expectedDateTime), string.Format("Constant DateAndTime input is not working on DatePicker. Expected DateTime:'{0}' Getting:'{1}'", expectedDateTime, DatePickerWithDataFlowInput.DateControl.Value));
                expectedDateTime = new DateTime(2017, 09, 20);
                FrameworkUnitTestAssertion.Assert(DatePickerWithInputFromFlow.DateControl.HasDateTimeValue(expectedDateTime), string.Format("Input from flow is not working on DatePicker. Expected DateTime:'{0}' Getting:'{1}'", expectedDateTime, DatePickerWithInputFromFlow.DateControl.Value));
                #endregion

                // Here DatePicker's value will be changed and tried to Submit the form and check that value is updated or not on final form.
                //Generate Required DateTime which will be used to set on DatePicker                            
                DateTime dateToSet = new DateTime(2016, 08, 05);

                //open the calender by clicking on the calender icon and select the Date
                DatePickerWithStaticInput.DateControl.OpenCalendarAndSelectDate(dateToSet);
                // Asserted before the submit, so a failed calendar selection is reported here and
                // not later as a mapping failure on the second form.
                FrameworkUnitTestAssertion.Assert(DatePickerWithStaticInput.DateControl.HasDateTimeValue(dateToSet), string.Format("unable to select date form calendar on DatePicker. Expected DateTime:'{0}' Getting:'{1}'", dateToSet, DatePickerWithStaticInput.DateControl.Value));

                 // submit the form which mapped input data name of this control to another form.
                 Button.Click();
                // The second form's picker is fetched only after this wait, because the ID looked
                // up next belongs to the form shown after the submit.
                runFlowPage.WaitForFormSubmit();

                //Get mapped Control and will need to check that form is opend and value is sent from first form
                SilverDatePicker DataPickerOnSecondForm = runFlowPage.GetComponentByID<SilverDatePicker>("e8309167-9f66-4814-8d8e-8c5329e31bc9");
                // This picker comes from a separate lookup, so its Culture is assigned here before
                // its value is compared with 5 Aug 2016.
                DataPickerOnSecondForm.DateControl.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(DataPickerOnSecondForm.IsLoaded, "DatePicker on 'Data Picker mapping Form' is not loaded");
                FrameworkUnitTestAssertion.Assert(DataPickerOnSecondForm.DateControl.HasDateTimeValue(dateToSet), string.Format("DatePicker mapping is not working on forms. Expected DateTime:'{0}' Getting:'{1}'", dateToSet, DataPickerOnSecondForm.DateControl.Value));


                //Check that can open and close the calender of datePicker
                DataPickerOnSecondForm.DateControl.OpenCalendar();
                // OpenCalendar opens the calendar without selecting a date, so it is still open
                // for this check.
                FrameworkUnitTestAssertion.Assert(DataPickerOnSecondForm.DateControl.IsCalenderDisplayed(),"Fail: Opening calender of datePickerOnSecondForm, but calender is not opening");
                DataPickerOnSecondForm.SetFocus();  // clicking on text box should close the calender
                // Negated check: after SetFocus on the text box, the calendar must no longer be
                // displayed.
                FrameworkUnitTestAssertion.Assert(!DataPickerOnSecondForm.DateControl.IsCalenderDisplayed(), "Fail: Calender of datePickerOnSecondForm is not closing, after clicking on textbox ");                            
            });
        }

        /// <summary>
        /// Checks data flows that fill pickers at startup, on Enter, on exit and on value change.
        /// It then submits to a second form and checks that two pickers sharing one data name stay
        /// in step, and that a third picker is filled by a flow their change triggers. Every
        /// flow-driven picker on the first form expects 15 July 2010, except the value-change one,
        /// which mirrors the static picker.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Open the form with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c3ca5549-ae62-11e7-9c03-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                #region Controls
                // Get the control which is needs to be tested
                SilverDatePicker DatePickerWithStaticInput = runFlowPage.GetComponentByID<SilverDatePicker>("5e889d6f-7bcb-4b65-8a29-50217eb8e1b4");// value is given using Static input  to DatePicker
                // Keys are sent to this picker in the steps below. The Enter and exit flows it
                // triggers write into the next two pickers, not into itself.
                SilverDatePicker DataPickerReceivingValueViaDataFlowAtStartup = runFlowPage.GetComponentByID<SilverDatePicker>("b8a9badb-2ef9-49e9-9e02-2dec35e50620");                // Add data  to input box using key trigger which will run dataFlow on Start up event
                SilverDatePicker DataPickerReceivingValueViaDataFlowAtEnter = runFlowPage.GetComponentByID<SilverDatePicker>("065406d8-a0ba-483f-a56d-4a569e65a729");                // Add data  to input box using key trigger which will run dataFlow on On Enter
                SilverDatePicker DataPickerReceivingValueViaDataFlowAtExit = runFlowPage.GetComponentByID<SilverDatePicker>("d9821c18-cd0d-451b-a897-eefbafe664b0");                // Add data  to input box using key trigger which will run dataFlow on On Exit event
                SilverDatePicker DataTimePickerWithValueChangeDataFlow = runFlowPage.GetComponentByID<SilverDatePicker>("e571d797-e5cf-4e01-8c89-edd2c232e891");                    // Add data  to input box using the DateTimePicker value change event which will run dataFlow
                SilverDatePicker DataTimePickerWithDataFlowRunAtStartup = runFlowPage.GetComponentByID<SilverDatePicker>("26fa3b5f-16e5-45f9-a23f-faeee901a845");                    // Add data  to input box using DateTimePicker  on load event which will run dataFlow, here data is given using the connect and passing date

                // All six pickers get Culture before the first value comparison.
                DatePickerWithStaticInput.DateControl.Culture = Culture;
                DataPickerReceivingValueViaDataFlowAtStartup.DateControl.Culture = Culture;
                DataPickerReceivingValueViaDataFlowAtEnter.DateControl.Culture = Culture;
                DataPickerReceivingValueViaDataFlowAtExit.DateControl.Culture = Culture;
                DataTimePickerWithValueChangeDataFlow.DateControl.Culture = Culture;
                DataTimePickerWithDataFlowRunAtStartup.DateControl.Culture = Culture;
                #endregion

                #region Controls on Form 2
                //These are the Controls on the secondForm                
                SilverButton Button = runFlowPage.GetComponentByID<SilverButton>("d9b96b01-91b1-4364-a95f-5deb64190def");
                #endregion

                #region Assert Data Flows

                FrameworkUnitTestAssertion.Assert(DatePickerWithStaticInput.IsLoaded, "DateTimePicker with static input is not loaded on 'DataFlow Test Form' inside 'SilverDateTimePicker' folder");

               // Shared expectation for the startup, Enter and exit flows, all expected to produce
               // 15 July 2010. The auto-run picker is checked against the same date further down.
               DateTime expectedDateTime = new DateTime(2010,07,15);
                FrameworkUnitTestAssertion.Assert(DataPickerReceivingValueViaDataFlowAtStartup.DateControl.HasDateTimeValue(expectedDateTime),string.Format("DataFlow 'Run at StartUp' is not working on DataTimePicker. expected:'{0}' Getting:'{1}'",expectedDateTime,DataPickerReceivingValueViaDataFlowAtStartup.DateControl.Value));
               // Snapshot of the At-Enter picker, taken before Enter is pressed. It becomes the
               // argument to IsDateTimeSameAs two lines down.
               DateTime value = DataPickerReceivingValueViaDataFlowAtEnter.DateControl.Value; 
               // Enter is typed into the startup picker, not into the At-Enter picker. The flow
               // this key triggers is what is expected to fill the At-Enter picker with 15 July
               // 2010.
               DataPickerReceivingValueViaDataFlowAtStartup.AppendText(Keys.Enter);               
                DataPickerReceivingValueViaDataFlowAtEnter.DateControl.IsDateTimeSameAs(value);
                FrameworkUnitTestAssertion.Assert(DataPickerReceivingValueViaDataFlowAtEnter.DateControl.HasDateTimeValue(expectedDateTime), string.Format("DataFlow 'Run at Enter' is not working on DataTimePicker. expected:'{0}' Getting:'{1}'", expectedDateTime, DataPickerReceivingValueViaDataFlowAtEnter.DateControl.Value));

                value = DataPickerReceivingValueViaDataFlowAtExit.DateControl.Value;                
                // Tabout is chained after Enter so that focus leaves the startup picker and its
                // exit trigger fires. The At-Exit picker, snapshotted just before, is then
                // expected to hold 15 July 2010.
                DataPickerReceivingValueViaDataFlowAtStartup.AppendText(Keys.Enter).Tabout();                                
                DataPickerReceivingValueViaDataFlowAtExit.DateControl.IsDateTimeSameAs(value);
                FrameworkUnitTestAssertion.Assert(DataPickerReceivingValueViaDataFlowAtExit.DateControl.HasDateTimeValue(expectedDateTime), string.Format("DataFlow 'Run at Exit' is not working on DataTimePicker. expected:'{0}' Getting:'{1}'", expectedDateTime, DataPickerReceivingValueViaDataFlowAtExit.DateControl.Value));
                
               // The static picker starts at 27 September 2017. This is checked before the
               // calendar selection below overwrites it.
               FrameworkUnitTestAssertion.Assert(DatePickerWithStaticInput.DateControl.HasDateTimeValue(new DateTime(2017, 09, 27)), string.Format("Fail: datePickerWithStaticInputdoes not have initial value, expected:'9/27/2017' Getting:'{0}'", DatePickerWithStaticInput.DateControl.Value));
                // The raw Text is compared with an empty string, so the value-change picker must
                // be blank until the static picker changes. The failure message shows its parsed
                // Value instead.
                FrameworkUnitTestAssertion.Assert(DataTimePickerWithValueChangeDataFlow.Text == "", string.Format("Fail:Expected datePickerWithValueChangeDataFlow should be empty, but it has some value Getting:'{0}'", DataTimePickerWithValueChangeDataFlow.DateControl.Value));
                expectedDateTime = new DateTime(2016, 08, 05);
                // Selecting 5 Aug 2016 on the static picker raises its value-change event. That
                // event's flow is expected to copy the same date into the value-change picker
                // checked next.
                DatePickerWithStaticInput.DateControl.OpenCalendarAndSelectDate(expectedDateTime);
                DataTimePickerWithValueChangeDataFlow.DateControl.IsDateTimeSameAs(DataTimePickerWithValueChangeDataFlow.DateControl.Value);
                FrameworkUnitTestAssertion.Assert(DataTimePickerWithValueChangeDataFlow.DateControl.HasDateTimeValue(expectedDateTime), string.Format("DataFlow 'at DateTimePicker value change' is not working on DataTimePicker. expected:'{0}' Getting:'{1}'", expectedDateTime, DataTimePickerWithValueChangeDataFlow.DateControl.Value));

                // Back to 15 July 2010 for the picker whose flow runs automatically when the form
                // loads.
                expectedDateTime = new DateTime(2010, 07, 15);
                FrameworkUnitTestAssertion.Assert(DataTimePickerWithDataFlowRunAtStartup.DateControl.HasDateTimeValue(expectedDateTime), string.Format("AutoRun DataFlow is not working on DataTimePicker. expected:'{0}' Getting:'{1}'", expectedDateTime, DataTimePickerWithDataFlowRunAtStartup.DateControl.Value));

                #endregion

                #region Open form with two mapped DatePicker with different data name and one non mapped DatePicker

                Button.Click();
                // This submit waits with WaitUntilSpinnerGone instead of WaitForFormSubmit. The
                // three second-form pickers are fetched only after it returns.
                runFlowPage.WaitUntilSpinnerGone();

                SilverDatePicker DatePickerOnSecondForm1 = runFlowPage.GetComponentByID<SilverDatePicker>("869924d8-15cd-40d5-8e5a-5adac4853ba2");
                SilverDatePicker DatePickerOnSecondForm2 = runFlowPage.GetComponentByID<SilverDatePicker>("f721211d-fa51-4c47-8435-3fafec7fabb8");
                SilverDatePicker DatePickerOnSecondForm3 = runFlowPage.GetComponentByID<SilverDatePicker>("95a1f4b4-6ca8-4c72-825e-fe62619c4ba2");

                FrameworkUnitTestAssertion.Assert(DatePickerOnSecondForm1.IsLoaded,"Fail: On Form 2: First DatePicker is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(DatePickerOnSecondForm2.IsLoaded, "Fail: On Form 2: Second DatePicker is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(DatePickerOnSecondForm3.IsLoaded, "Fail: On Form 2: Third DatePicker is not loaded on form load");

                // Culture is set after the IsLoaded checks but before any value comparison on the
                // second form.
                DatePickerOnSecondForm1.DateControl.Culture = Culture;
                DatePickerOnSecondForm2.DateControl.Culture = Culture;
                DatePickerOnSecondForm3.DateControl.Culture = Culture;

                DateTime dateToSet = new DateTime(2019, 12, 25);

                // Compares the two boolean results instead of asserting each one. It passes when
                // both pickers hold 25 Dec 2019, and equally when neither does, so it checks that
                // pickers 1 and 2 agree.
                FrameworkUnitTestAssertion.Assert(DatePickerOnSecondForm1.DateControl.HasDateTimeValue(dateToSet) == DatePickerOnSecondForm2.DateControl.HasDateTimeValue(dateToSet), string.Format("Fail: On Form 2: Value on both DatePicker 1 and 2 does not match, when both control has same data name and provided with constant data. Expected date on first and second DatePicker:{0} but Date On First Calendar:'{1}' and Date On Second DatePicker:{2}", dateToSet, DatePickerOnSecondForm1.DateControl.Value, DatePickerOnSecondForm2.DateControl.Value));

                dateToSet = new DateTime(2019, 12, 20);
                // Changing picker 1 to 20 Dec 2019 is expected to update picker 2, which shares
                // its input data name.
                DatePickerOnSecondForm1.DateControl.OpenCalendarAndSelectDate(dateToSet);
                DatePickerOnSecondForm2.DateControl.IsDateTimeSameAs(dateToSet);
                FrameworkUnitTestAssertion.Assert(DatePickerOnSecondForm2.DateControl.HasDateTimeValue(dateToSet), string.Format("Fail: On Form 2: DatePicker 2 does not get updated when changing value on the DatePicker 1 when both have same input data name. Expected:'{0}' and Actual:{1}", dateToSet, DatePickerOnSecondForm2.DateControl.Value));

                // Picker 3 is checked against the same 20 Dec 2019, reached through the flow fired
                // by the change on pickers 1 and 2.
                DatePickerOnSecondForm3.DateControl.IsDateTimeSameAs(dateToSet);
                FrameworkUnitTestAssertion.Assert(DatePickerOnSecondForm3.DateControl.HasDateTimeValue(dateToSet), string.Format("Fail: On Form 2: DatePicker 3 does not get updated value via data flow, which gets trigger via DatePicker 1 and 2 value change event where DatePicker 1 and 2 have same input data name. Expected:'{0}' and Actual:{1}", dateToSet, DatePickerOnSecondForm3.DateControl.Value));
                #endregion
            });
        }

        /// <summary>
        /// Checks validation on pickers: a rule run on form show, Enter and exit trigger rules, and
        /// required validation after a submit. It also covers a custom required message, fatal and
        /// warning rules (direct and through a flow) that appear and clear as the date moves across
        /// 9 September 2009, custom validation styling, an initially hidden picker, and required
        /// validation shown on load of a follow-up form and its button. Steps are ordered so that
        /// each style check runs while its validation is still displayed.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Open the form  with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c3ca5582-ae62-11e7-9c03-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                #region Controls
                // Get the control which is needs to be tested

                SilverDatePicker DatePickerWithRequiredValidation = runFlowPage.GetComponentByID<SilverDatePicker>("e99cc385-b0ff-4b19-bdc9-e52dac71e907");// DatePicker with Required validation rule
                SilverDatePicker DatePickerWithFatalValidation = runFlowPage.GetComponentByID<SilverDatePicker>("ed4e6862-1366-45ce-b3a0-5b5772f75263");               // DatePicker with fatal validation rule
                SilverDatePicker DatePickerWithFatalValidationViaFlow = runFlowPage.GetComponentByID<SilverDatePicker>("a159f21a-042c-4c2b-a062-9c34f7e6c438");    // DatePicker with fatal validation rule run via data flow
                SilverDatePicker DatePickerWithWarningValidation = runFlowPage.GetComponentByID<SilverDatePicker>("b68e1e95-0b0a-4d80-9100-4593b83e49a1");               // DatePicker with Warning type validation
                SilverDatePicker DatePickerWithWarningValidationViaFlow = runFlowPage.GetComponentByID<SilverDatePicker>("6eedc521-db24-4921-b0a8-67892d8ae619");    // DatePicker with warning validation rule run via data flow
                SilverDatePicker DatePickerWithOverrideRequiredMessage = runFlowPage.GetComponentByID<SilverDatePicker>("532963bb-c9fd-4075-b678-a800c3784df5");       // DatePicker with a custom message required rule
                SilverDatePicker DatePickerWithRuleRunOnFormShow = runFlowPage.GetComponentByID<SilverDatePicker>("f9554a59-75c9-4e41-b5ad-ab3d19ddf54e");             // DatePicker  with Fatal type Rule, Trigger is On Form Show
                SilverDatePicker DatePickerWithValidationOnKeyTriggers = runFlowPage.GetComponentByID<SilverDatePicker>("725340cc-eef1-4f88-99d6-e234f7e99d1e");             // DatePicker  with Rule, Trigger is On Enter   
                SilverDatePicker DatePickerWithFatalValidationOnExit = runFlowPage.GetComponentByID<SilverDatePicker>("8d1d52dc-7d14-4476-8aac-cf41f935b475");                 // DatePicker  with fatal type Rule, Trigger is On On DatePicker exit
                SilverDatePicker DatePickerWithTransParentBackgroundColorValidationStyle = runFlowPage.GetComponentByID<SilverDatePicker>("693834c1-33d7-45e6-9c49-c61b14983e6e");// DatePicker which is initially not visible

                // Get Checkbox
                SilverCheckBox NullValueAvailableDatePicker = runFlowPage.GetComponentByID<SilverCheckBox>("1c6568fa-72cc-4da2-b1c2-4b8075f1426b"); 

                // DatePicker with rules must be submit the form but will not Submit form if having the fatal level validation                             
                SilverButton SubmitButton = runFlowPage.GetComponentByID<SilverButton>("206c7763-ac73-4cc1-bf38-6508df885e40");// this Button will nulls date on Validation Test form

                DatePickerWithRequiredValidation.DateControl.Culture = Culture;
                DatePickerWithFatalValidation.DateControl.Culture = Culture;
                DatePickerWithFatalValidationViaFlow.DateControl.Culture = Culture;
                DatePickerWithWarningValidation.DateControl.Culture = Culture;
                DatePickerWithWarningValidationViaFlow.DateControl.Culture = Culture;
                DatePickerWithOverrideRequiredMessage.DateControl.Culture = Culture;
                DatePickerWithRuleRunOnFormShow.DateControl.Culture = Culture;
             
                #endregion

                #region Assert
                
                // Only the first picker's loading is asserted before the rule checks begin.
                FrameworkUnitTestAssertion.Assert(DatePickerWithRequiredValidation.IsLoaded, "Date Picker with required validation is not loaded on the 'Validation Test Form'");
                 
            // When Rule on Form Show has output mapping check that output mapping is assigned
            FrameworkUnitTestAssertion.Assert(DatePickerWithRuleRunOnFormShow.HasValidationWithMessage("Validation Rule Broken :- Date Picker with rule run on form show must have value less than 09/09/2009"), "Fail : Rule run on form show, validation on datePickerWithRuleRunOnFormShow is not displayed.");

            // 8 Aug 2008 lies before 9 Sep 2009, so this selection satisfies the form-show rule
            // and its message should clear.
            DatePickerWithRuleRunOnFormShow.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));

            // Rule on form show must refresh its outcome input on correction of the Value
            FrameworkUnitTestAssertion.Assert(DatePickerWithRuleRunOnFormShow.WaitUntilAllValidationsGone(), "Fail : Validation is still displayed on datePickerWithRuleRunOnFormShow, even after giving correct value according to rule.");

            #region Keytrigger Rule Check
            // Rule on keytrigger must refresh its outcome input on correction of the Value
            DatePickerWithValidationOnKeyTriggers.SetFocus();
            // The Enter-trigger rule's message is checked right after SetFocus, before any date is
            // chosen on this picker.
            FrameworkUnitTestAssertion.Assert(DatePickerWithValidationOnKeyTriggers.HasValidationWithMessage("Date Must be Less Than 9/9/2009"), "Validation rule on 'Enter Trigger' is not working on the DatePicker.");

            DatePickerWithValidationOnKeyTriggers.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));
            // 8 Aug 2008 satisfies the 'less than 9/9/2009' rule, so WaitUntilAllValidationsGone
            // must return true.
            FrameworkUnitTestAssertion.Assert(DatePickerWithValidationOnKeyTriggers.WaitUntilAllValidationsGone(), "Validation rule with 'Enter Triger'for valid value does not work on the DatePicker.");
            #endregion

            #region Exit Trigger Validation Check
            // DateTime.Now is after 9 Sep 2009, so this date breaks the exit rule. The rule is
            // expected to run only when focus leaves the picker.
            DatePickerWithFatalValidationOnExit.DateControl.OpenCalendarAndSelectDate(DateTime.Now); // select wrong date to get fatal level validation            
            // Negated: no fatal validation may show yet, because focus has not left the picker and
            // the exit trigger has not fired.
            FrameworkUnitTestAssertion.Assert(!DatePickerWithFatalValidationOnExit.HasFatalValidations(), "Fatal validation rule on Exit Trigger is not working on Date Picker.");

            // Tabout moves focus away, which is this rule's trigger; its message is then expected
            // on the picker.
            DatePickerWithFatalValidationOnExit.Tabout();
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidationOnExit.HasValidationWithMessage("Date Must be Less Than 9/9/2009"), "Fatal validation rule on Exit Trigger is not working on Date Picker.");

            //Select valid date. 
            DatePickerWithFatalValidationOnExit.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));
            DatePickerWithFatalValidationOnExit.Tabout(); // change focus             
            // After the valid date and a second Tabout, the rule reruns on exit and its message
            // must clear.
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidationOnExit.WaitUntilAllValidationsGone(), "Validation rule with 'Exit Triger'for valid value does not work on the DatePicker.");
            #endregion

            // submit button should submit the page as null date is true for this datePicker
            SubmitButton.Click();
            // The required-validation checks below come after this submit and its wait, so they
            // see the pickers as the submit left them.
            runFlowPage.WaitForFormSubmit();

            #region Assert Required validation on multiple Date Pickers
            // Each of the five pickers below gets its DataName just before its
            // HasRequiredValidation call; all five pairs follow the same pattern.
            DatePickerWithRequiredValidation.DataName = "Required Date Picker";
            FrameworkUnitTestAssertion.Assert(DatePickerWithRequiredValidation.HasRequiredValidation(), "Required validation is not working on Date Picker.");

            DatePickerWithFatalValidation.DataName = "Date Picker with Fatal validation";
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidation.HasRequiredValidation(), "Required validation is not working on Date Picker with fatal rule validation on it.");
                
            DatePickerWithFatalValidationViaFlow.DataName = "Date Picker with Fatal validation via flow";
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidationViaFlow.HasRequiredValidation(), "Required validation is not working on Date Picker with fatal validation rule via flow on it.");

            DatePickerWithWarningValidation.DataName = "Date Picker with warning rule";
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidation.HasRequiredValidation(), "Required validation is not working on Date Picker with Warning validation rule on it.");

            DatePickerWithWarningValidationViaFlow.DataName = "Date Picker warning rule via flow";
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidationViaFlow.HasRequiredValidation(), "Required validation is not working on Date Picker with Warning validation rule via flow on it.");
            #endregion

            #region Check custome required message
            // The custom required text is expected in place of the default required message.
            FrameworkUnitTestAssertion.Assert(DatePickerWithOverrideRequiredMessage.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");
            // Any date satisfies a required rule, so today's date is enough to clear it.
            DatePickerWithOverrideRequiredMessage.DateControl.OpenCalendarAndSelectDate(DateTime.Now);// will make sure that validation is gone
            FrameworkUnitTestAssertion.Assert(DatePickerWithOverrideRequiredMessage.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on datePickerWithOverridrRequiredMessage ");
            #endregion

            #region Assert validation on exit of the textbox and clicking on other controls

            // Case 1: Click on Others controls Outside of the Silver textBox and change the Text via Java Script should fire the validations
            DatePickerWithFatalValidation.DateControl.OpenCalendarAndSelectDate(DateTime.Now);// select wrong date to get fatal level validation
            // DateTime.Now breaks the 'less than 09/09/2009' rule, so the fatal message appears.
            // This message differs in letter case from the key-trigger rules' text.
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidation.HasValidationWithMessage("Date must be less than 09/09/2009"), "Fatal validation rule is not working on Date Picker.");

            // Now change the value via other controls
            DatePickerWithFatalValidation.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));
            // 8 Aug 2008 satisfies the rule, so the fatal message must disappear.
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidation.WaitUntilAllValidationsGone(), "Fatal validation rule is not working on Date Picker, the validation is stays on date Picker even after rule returns true.");

            // The rule is broken again and left broken, so the fatal validation is still on screen
            // when its custom styles are asserted further down.
            DatePickerWithFatalValidation.DateControl.OpenCalendarAndSelectDate(DateTime.Now);// select wrong date to get fatal level validation
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidation.HasValidationWithMessage("Date must be less than 09/09/2009"), "Fatal validation rule is not working on Date Picker.");

            // The same break-then-correct sequence for the fatal rule run through a flow. This
            // picker is left valid after the second step.
            DatePickerWithFatalValidationViaFlow.DateControl.OpenCalendarAndSelectDate(DateTime.Now);// select wrong date to get fatal level validation
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidationViaFlow.HasValidationWithMessage("Date must be less than 09/09/2009"), "Fatal validation rule via Flow is not working on Date Picker.");

            // Now change the value via other controls
            DatePickerWithFatalValidationViaFlow.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidationViaFlow.WaitUntilAllValidationsGone(), "Fatal validation rule via FLow is not working on Date Picker, the validation is stays on Date Picker even after rule returns true.");                        

            // Warning level: HasWarningValidations checks the level, and HasValidationWithMessage
            // checks the text 'DateTime is inaccurate'.
            DatePickerWithWarningValidation.DateControl.OpenCalendarAndSelectDate(DateTime.Now);// select wrong date to get warning level validation
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidation.HasWarningValidations(), "Warning validation rule is not working on Date Picker.");
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidation.HasValidationWithMessage("DateTime is inaccurate"), "Warning validation rule is not working on Date Picker.");

            // Now change the value via other controls
            DatePickerWithWarningValidation.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidation.WaitUntilAllValidationsGone(),"Warning validation rule is not working on Date Picker, the Warning is stays on Date Picker even after rule returns true.");

            // Broken again and left broken, so the warning styles can be asserted later while the
            // warning shows.
            DatePickerWithWarningValidation.DateControl.OpenCalendarAndSelectDate(DateTime.Now);
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidation.HasWarningValidations(), "Warning validation rule is not working on Date Picker.");
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidation.HasValidationWithMessage("DateTime is inaccurate"), "Warning validation rule is not working on Date Picker.");

            // The warning rule run through a flow has its own message. It is broken, corrected and
            // broken again, ending with the warning displayed.
            DatePickerWithWarningValidationViaFlow.DateControl.OpenCalendarAndSelectDate(DateTime.Now); // select wrong date to get warning level validation
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidationViaFlow.HasWarningValidations(), "Warning validation rule via Flow is not working on Date Picker.");
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidationViaFlow.HasValidationWithMessage("DateTime must be less than 09/09/2009"), "Warning validation rule via flow is not working on Date Picker.");

            // Now change the value via other controls
            DatePickerWithWarningValidationViaFlow.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidationViaFlow.WaitUntilAllValidationsGone(), "Warning validation rule via flow is not working on Date Picker, the Warning is stays on Date Picker even after rule returns true.");

            DatePickerWithWarningValidationViaFlow.DateControl.OpenCalendarAndSelectDate(DateTime.Now);// select wrong date to get warning level validation
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidationViaFlow.HasWarningValidations(), "Warning validation rule via Flow is not working on Date Picker.");
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidationViaFlow.HasValidationWithMessage("DateTime must be less than 09/09/2009"), "Warning validation rule via flow is not working on Date Picker.");


            #endregion
            #region Check Custom styling at Control Level

            // The required picker has had no value since the submit, so its required validation is
            // still shown while these properties are read. The expected custom style is background
            // rgba(235, 235, 235, 1) and a 1px solid border of rgba(171, 116, 213, 1), checked as
            // separate longhand properties on all four sides.
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("background-color", "rgba(235, 235, 235, 1)", "Custom background-color style for validation is not working on DateTime.");

            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-top-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-right-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-bottom-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-left-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Fatal validation is not working on DateTime.");

            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-top-style", "solid", "Custom border-style for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-right-style", "solid", "Custom border-style  for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-bottom-style", "solid", "Custom border-style for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-left-style", "solid", "Custom border-style for Fatal validation is not working on DateTime.");

            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-top-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-right-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-bottom-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime.");
            DatePickerWithRequiredValidation.AssertCustomValidationSyle("border-left-width","1px","Custom border-width style for Fatal validation is not working on DateTime.");

            // Today's date fills the required picker, so its validation and the custom style must
            // go away.
            DatePickerWithRequiredValidation.DateControl.OpenCalendarAndSelectDate(DateTime.Now);
            FrameworkUnitTestAssertion.Assert(DatePickerWithRequiredValidation.WaitUntilAllValidationsGone(), "Validation is still visible on the required control after providing valid value");

            // The fatal picker was left with today's date above, so its fatal validation is
            // showing. Expected: background rgba(214, 214, 214, 1), transparent top, right and
            // left borders, and a 1px solid bottom border of rgba(0, 176, 240, 1).
            DatePickerWithFatalValidation.AssertCustomValidationSyle("background-color", "rgba(214, 214, 214, 1)", "Custom background-color style for validation is not working on DateTime with Fatal validation rule.");
            DatePickerWithFatalValidation.AssertCustomValidationSyle("border-top-color", "rgba(255, 255, 255, 0)", "Custom border-color style for Fatal validation is not working on DateTime with Fatal validation rule.");
            DatePickerWithFatalValidation.AssertCustomValidationSyle("border-right-color", "rgba(255, 255, 255, 0)", "Custom border-color style for Fatal validation is not working on DateTime with Fatal validation rule.");
            DatePickerWithFatalValidation.AssertCustomValidationSyle("border-bottom-color", "rgba(0, 176, 240, 1)", "Custom border-color style for Fatal validation is not working on DateTime with Fatal validation rule.");
            DatePickerWithFatalValidation.AssertCustomValidationSyle("border-left-color", "rgba(255, 255, 255, 0)", "Custom border-color style for Fatal validation is not working on DateTime with Fatal validation rule.");
            DatePickerWithFatalValidation.AssertCustomValidationSyle("border-bottom-style", "solid", "Custom border-style for Fatal validation is not working on DateTime with Fatal validation rule.");
            DatePickerWithFatalValidation.AssertCustomValidationSyle("border-bottom-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime with Fatal validation rule.");

            // 8 Aug 2008 satisfies the fatal rule, removing the validation whose style was just
            // checked.
            DatePickerWithFatalValidation.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));
            FrameworkUnitTestAssertion.Assert(DatePickerWithFatalValidation.WaitUntilAllValidationsGone(), "Fatal validation is still visible on the control after providing valid input");


            // The warning picker was left broken by the second selection of today's date, so its
            // warning style is asserted now. Expected: background rgba(255, 255, 204, 1) and the
            // same 1px solid rgba(171, 116, 213, 1) border on each side as the required style.
            DatePickerWithWarningValidation.AssertCustomValidationSyle("background-color", "rgba(255, 255, 204, 1)", "Custom background-color style for Warning validation is not working on DateTime.");

            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-top-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-right-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-bottom-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-left-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Warning validation is not working on DateTime.");

            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-top-style", "solid", "Custom border-style for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-right-style", "solid", "Custom border-style  for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-bottom-style", "solid", "Custom border-style for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-left-style", "solid", "Custom border-style for Warning validation is not working on DateTime.");

            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-top-width", "1px", "Custom border-width style for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-right-width", "1px", "Custom border-width style for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-bottom-width", "1px", "Custom border-width style for Warning validation is not working on DateTime.");
            DatePickerWithWarningValidation.AssertCustomValidationSyle("border-left-width", "1px", "Custom border-width style for Warning validation is not working on DateTime.");

            // A valid date clears the warning after its styles are checked.
            DatePickerWithWarningValidation.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08));
            FrameworkUnitTestAssertion.Assert(DatePickerWithWarningValidation.WaitUntilAllValidationsGone(), "Warning validation is still visible on the control after providing valid input");

            #endregion Check Custom styling at Control Level

            #region Assert InitiallyVisible
               // This picker is only checked for being hidden; no value or validation is asserted
               // on it.
               FrameworkUnitTestAssertion.Assert(DatePickerWithTransParentBackgroundColorValidationStyle.IsHiddenWithWait(), "Silver datepicker does not obey the initially visible false on form.");
            #endregion Initially Visible

            #region Assert that on Loading the form required validation gets displayed
            // click submit button 
            SubmitButton.Click()
            ;runFlowPage.WaitForFormSubmit();

            // Control on the form opened by the second submit. It gets Culture and a DataName
            // before any check.
            SilverDatePicker loadedWithRuleAssumingOutComeProperty = runFlowPage.GetComponentByID<SilverDatePicker>("d16fb9e6-6a75-4564-8e05-e304434193e7");
            loadedWithRuleAssumingOutComeProperty.DateControl.Culture = Culture;
            SilverButton submitButtonOnload = runFlowPage.GetComponentByID<SilverButton>("77753572-3dd9-456f-864e-74478a047a50");

            loadedWithRuleAssumingOutComeProperty.DataName = "Date Picker"; // Needed to get proper assert message and nothing does effect if not pass this params

            // Assert the validation is displayed on the load of the form
            FrameworkUnitTestAssertion.Assert(loadedWithRuleAssumingOutComeProperty.HasRequiredValidation(), "Fail :Required validation is not shown on datePicker on form load by run rule assuming outcome property .");
            // The submit button itself is expected to show a required validation naming 'Date
            // Picker', the same data name assigned above.
            FrameworkUnitTestAssertion.Assert(submitButtonOnload.HasRequiredValidation("Date Picker"), "Fail :Required validation is not shown on button for datePicker on form load by run rule assuming outcome property.");

            // Assert that on correct input validation gets removed off the control
            loadedWithRuleAssumingOutComeProperty.DateControl.OpenCalendarAndSelectDate(DateTime.Now);
            // Selecting today satisfies the required rule, and the validation must clear on both
            // the picker and the button.
            FrameworkUnitTestAssertion.Assert(loadedWithRuleAssumingOutComeProperty.WaitUntilAllValidationsGone(), "Fail : Required validation still shown on datePicker even after selecting date for it.");
            FrameworkUnitTestAssertion.Assert(submitButtonOnload.WaitUntilAllValidationsGone(), "Fail : Required validation still shown on Button even after selecting date for datePicker.");
            #endregion

                #endregion
            });
        }

        // Tests the visiblity and ENABLE DISABLE Property of Silver Dateime Picker 
        [Test]
        public void VisibilityAndEnableDisableTest()
        {
            // Checks rule-driven visibility and enablement. It also checks that tabbing moves
            // focus past a disabled picker, that a disabled picker's text is transparent, that a
            // value passes from an enabled picker to a consumer picker, and that enablement and
            // visibility can come from flow input.
            WebTestRunner.RunTest(driver =>
            {
                // Open the form with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c3ca5570-ae62-11e7-9c03-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                #region Controls                
                // Dates chosen in this picker drive visibility: 5 May 2005 shows
                // DateVisibilityControlbyRule, today's date hides it, and tabbing out hides
                // DateVisibility.
                SilverDatePicker DateEnableDisableControlbyRule = runFlowPage.GetComponentByID<SilverDatePicker>("73b61827-7a43-41b9-925f-9b901691ed11");  //Checking Rule for controlling the enable/disable state of DatePicker
                SilverDatePicker DateVisibilityControlbyRule = runFlowPage.GetComponentByID<SilverDatePicker>("7db9e7dd-212e-456a-9427-8e7195245d43");       //Checking Rule for controlling the visibility of datepicker
                SilverDatePicker DateVisibility = runFlowPage.GetComponentByID<SilverDatePicker>("5e14bc97-d72c-4fc2-9b2f-059079732717");                    //this will get visible on verification of DateVisibility Rule
                SilverDatePicker initiallyDisableDate = runFlowPage.GetComponentByID<SilverDatePicker>("ab695fc6-7321-4292-afa3-1836bcbb6903");              //Checking initially disable property of the control
                SilverDatePicker disableViaRuleDate = runFlowPage.GetComponentByID<SilverDatePicker>("ce45ea4d-5152-43b7-9502-4adf192a0682");                //this will be enabled on verification of DateEnableDisableControlbyRule Rule
                SilverDatePicker datePickerInitialyEnable = runFlowPage.GetComponentByID<SilverDatePicker>("b0457298-a5fe-4ae7-9034-ef301846dd02");                     //Checking initially enable property of the control
                SilverDatePicker datePickerConsumer = runFlowPage.GetComponentByID<SilverDatePicker>("a5c88ef2-8eb6-40f1-8184-ffc292dd660e");                    //this is used to get focus to check 'disableViaRuleDate' can get focus on tab out 
                // Dates chosen here drive enablement: 5 May 2005 enables initiallyDisableDate and
                // disableViaRuleDate, and 5 May 2010 disables disableViaRuleDate again.
                SilverDatePicker disableViaRuleDateWithAttributeSetToConstant = runFlowPage.GetComponentByID<SilverDatePicker>("9abe8c8b-30ae-4c5a-a776-2acaf798bbae");                    //this is the date picker to check disabling through rule wiht attribute set to constant 

                // set Culture
                DateEnableDisableControlbyRule.DateControl.Culture = Culture;
                DateVisibilityControlbyRule.DateControl.Culture = Culture;
                DateVisibility.DateControl.Culture = Culture;
                initiallyDisableDate.DateControl.Culture = Culture;
                disableViaRuleDate.DateControl.Culture = Culture;
                datePickerInitialyEnable.DateControl.Culture = Culture;
                datePickerConsumer.DateControl.Culture = Culture;
                // Submit button expected to receive focus when tabbing skips the disabled
                // disableViaRuleDate.
                SilverButton submit = runFlowPage.GetComponentByID<SilverButton>("351ba5f6-e5b9-4f5b-8b18-e3e787720bbb");

                #endregion

                #region Assert
                FrameworkUnitTestAssertion.Assert(DateEnableDisableControlbyRule.IsLoaded, "Date Picker with static input is not loaded on the 'Validation Test Form'");
                // Negated: the rule-controlled picker must be hidden before any date is chosen.
                FrameworkUnitTestAssertion.Assert(!DateVisibilityControlbyRule.IsVisible(), "Initially Visible property is not working on Date Picker.");

                // Change the value to date which will make 'DateVisibilityControlbyRule' Visible
                DateEnableDisableControlbyRule.DateControl.OpenCalendarAndSelectDate(new DateTime(2005, 5, 5, 5, 5, 5));
                // Waits up to five seconds for the rule to show the picker once 5 May 2005 is
                // chosen.
                FrameworkUnitTestAssertion.Assert(DateVisibilityControlbyRule.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Visibility rule is not working on Date Picker, Date is not visible even if rule returns True");

                // Now from 'DateEnableDisableControlbyRule' change the value and will check that 'DateVisibilityControlbyRule' hides
                DateEnableDisableControlbyRule.DateControl.OpenCalendarAndSelectDate(DateTime.Now);
                FrameworkUnitTestAssertion.Assert(DateVisibilityControlbyRule.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Visibility rule is not working on Date Picker, Date is not Hide even if rule returns True.");

                // Tab out and check that 'DateVisibility' is hidden
                DateEnableDisableControlbyRule.Tabout();
                // Tabbing out of the driving picker is what hides DateVisibility; the check waits
                // up to five seconds.
                FrameworkUnitTestAssertion.Assert(DateVisibility.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Visibility rule is not working on Date Picker, Date is not Hide even if rule returns True.");

                // Assert that initiallyDisableDate's Initial Enable property is false and date Picker is not Enable
                FrameworkUnitTestAssertion.Assert(initiallyDisableDate.IsDisabled(), "Initially Enable property is not working on Date Picker.");

                disableViaRuleDateWithAttributeSetToConstant.DateControl.OpenCalendarAndSelectDate(new DateTime(2005, 5, 5, 5, 5, 5));
                disableViaRuleDateWithAttributeSetToConstant.Tabout();
                // Tabout and then SetFocus on the same picker, so focus leaves and returns before
                // the enablement caused by 5 May 2005 is checked.
                disableViaRuleDateWithAttributeSetToConstant.SetFocus();
                // The selected date makes the date Picker Enable
                FrameworkUnitTestAssertion.Assert(initiallyDisableDate.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Enable/Disable rule is not working on DateTime Picker, DateTime is not enable even if rule returns True");
                // disableViaRuleDate is checked with the default wait, while initiallyDisableDate
                // above gets five seconds.
                FrameworkUnitTestAssertion.Assert(disableViaRuleDate.IsEnabledWithWait(), "disableViaRuleDate date picker is not enable when Initially Enable is set to true.");

                // Making Focus lock immediately after enabling
                disableViaRuleDateWithAttributeSetToConstant.SetFocus();

                //Assert Date Picker can get focus
                FrameworkUnitTestAssertion.Assert(disableViaRuleDateWithAttributeSetToConstant.IsActiveWithWait(), "Fail: DateEnableDisableControlbyRule is not active after setting focus on it.");
                disableViaRuleDateWithAttributeSetToConstant.Tabout();
                // With disableViaRuleDate enabled, tabbing out of the driving picker must land
                // focus on it.
                FrameworkUnitTestAssertion.Assert(disableViaRuleDate.IsActive(), "Fail: disableViaRuleDate date picker does not get focus when its enable after tabbing out from DateEnableDisableControlbyRule.");

                // Open the calender on control and select date which will make date Picker Disable
                disableViaRuleDate.DateControl.OpenToolTip(new DateTime(2005, 5, 5, 5, 5, 5));
                // 5 May 2010 is the date that makes the rule disable disableViaRuleDate; the check
                // below waits up to three seconds.
                disableViaRuleDateWithAttributeSetToConstant.DateControl.OpenCalendarAndSelectDate(new DateTime(2010, 5, 5));
                FrameworkUnitTestAssertion.Assert(disableViaRuleDate.IsDisabledWithWait(TimeSpan.FromSeconds(3)), "Enable/Disable rule is not working on Date Picker, Date is not disable even if rule returns True.");

                // Making Focus lock immediately after enabling
                disableViaRuleDateWithAttributeSetToConstant.SetFocus();
                FrameworkUnitTestAssertion.Assert(disableViaRuleDateWithAttributeSetToConstant.IsActiveWithWait(), "Fail: DateEnableDisableControlbyRule is not active after setting focus on it.");
                disableViaRuleDateWithAttributeSetToConstant.Tabout();
                // Negated: the disabled picker must be skipped by Tab, and the next assertion
                // expects focus on the submit button instead.
                FrameworkUnitTestAssertion.Assert(!disableViaRuleDate.IsActive(), "Fail: disableViaRuleDate date picker get focus when its disable after tabbing out from DateEnableDisableControlbyRule.");
                FrameworkUnitTestAssertion.Assert(submit.IsActiveWithWait(), "Fail: Submit button is not get focus after tabbing out from DateEnableDisableControlbyRule.");

                // Assert that text is transparent when the date picker is disabled
                disableViaRuleDate.AssertTextBoxStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of initiallyDisableDateTime should transparent(rgba(255, 255, 255, 0))");

                // Set value over the datePickerInitialyEnable
                datePickerInitialyEnable.DateControl.OpenCalendarAndSelectDate(new DateTime(2005, 07, 09));

                // Force a compare with an empty date to close any popups that might be open
                datePickerConsumer.DateControl.IsDateTimeSameAs(new DateTime(1, 1, 1));

                // datePickerConsumer is expected to receive the 9 July 2005 chosen on
                // datePickerInitialyEnable. The WithWait form allows the value to arrive after the
                // selection.
                FrameworkUnitTestAssertion.Assert(datePickerConsumer.DateControl.HasDateTimeValueMatchWithWait(new DateTime(2005, 07, 09)), string.Format("datePickerConsumer does not have expected value, after passing from initiallyDisableDate which is disabled. Expected Date:'{0}' Getting:'{1}'", new DateTime(2005, 07, 09), datePickerConsumer.DateControl.Value));

                // initiallyDisableDate was enabled by the rule earlier, so its text colour is
                // opaque black here, unlike the transparent text checked on the disabled picker.
                initiallyDisableDate.AssertTextBoxStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of disableViaStartUpRuleDate as rgba(0, 0, 0, 1))");
                #endregion

                #region Check flow based Enable Disable and VIsibility 

                SilverDatePicker datePickerEnableFromFlowData = runFlowPage.GetComponentByID<SilverDatePicker>("919243e7-8256-4439-99cc-af392b1b8165");
                SilverDatePicker datePickerDisableFromFlowData = runFlowPage.GetComponentByID<SilverDatePicker>("9282d216-3fff-413c-a05b-c68ce872b9ba");
                SilverDatePicker datePickerHiddenFromFlowData = runFlowPage.GetComponentByID<SilverDatePicker>("d232683c-03e7-4c7c-a417-359ef16d9127");
                SilverDatePicker datePickerVisibleFromFlowData = runFlowPage.GetComponentByID<SilverDatePicker>("40b09bf9-b63c-4460-b07e-3b0b9b6c4bd3");

                // Set Culture so that Date values can be properly converted
                datePickerEnableFromFlowData.DateControl.Culture = Culture;
                datePickerDisableFromFlowData.DateControl.Culture = Culture;
                datePickerHiddenFromFlowData.DateControl.Culture = Culture;
                datePickerVisibleFromFlowData.DateControl.Culture = Culture;

                // Flow input sets these four states at load. The first two checks are negated and
                // expect an enabled picker and a hidden one; the last two expect a disabled picker
                // and a visible one.
                FrameworkUnitTestAssertion.Assert(!datePickerEnableFromFlowData.IsDisabled(), "Fail : Given true to its FlowInput then also datePickerEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(!datePickerHiddenFromFlowData.IsVisible(), "Fail : Given false to its FlowInput then also datePickerHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(datePickerDisableFromFlowData.IsDisabled(), "Fail : Given false to its FlowInput then also datePickerDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(datePickerVisibleFromFlowData.IsVisible(), "Fail : Given true to its FlowInput then also datePickerVisibleFromFlowData is not visible on form ");
                #endregion
            });
        }

        /// <summary>
        /// Checks four key triggers, each bound to a single typed character. 'A' moves focus to a
        /// button, 'C' runs a validation rule, 'B' runs an action that leaves a required
        /// validation, and 'D' runs a data flow that fills the picker with 15 July 2010.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Open the form with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c3ca5525-ae62-11e7-9c03-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                #region Controls
                // Get the control which is needs to be tested
                SilverDatePicker DatePickerWithGoToControl = runFlowPage.GetComponentByID<SilverDatePicker>("8a136520-ed7f-4660-9dd7-f1b39eeb08cf");                 // DatePicker with trigger character assigned to GoTo control
                SilverDatePicker TriggerActionDatePicker = runFlowPage.GetComponentByID<SilverDatePicker>("81fb5157-451e-4ac4-abb8-fdb7282e72d9");                   // DatePicker with trigger character assigned to trigger a action
                SilverDatePicker ValidationKeyTriggerDatePicker = runFlowPage.GetComponentByID<SilverDatePicker>("311d0e47-e791-4090-bb7a-832ba22a8dc4");             // DatePicker with trigger character assigned to trigger a validation rule
                SilverDatePicker DataFlowKeyTriggerDatePicker = runFlowPage.GetComponentByID<SilverDatePicker>("8f03393f-b822-44ec-a6f2-63ada15cce68");               // DatePicker with trigger character assigned to trigger a data flow

                DatePickerWithGoToControl.DateControl.Culture = Culture;
                TriggerActionDatePicker.DateControl.Culture = Culture;
                ValidationKeyTriggerDatePicker.DateControl.Culture = Culture;
                DataFlowKeyTriggerDatePicker.DateControl.Culture = Culture;

                SilverButton btnControlToBeFocused = runFlowPage.GetComponentByID<SilverButton>("88c8595d-1586-409c-a4b2-09ff34c47227");
                #endregion

                #region Assert
                FrameworkUnitTestAssertion.Assert(DatePickerWithGoToControl.IsLoaded,"Date Picker with 'GoTo Control trigger' is not loaded on the 'Key Triggers Test Form'");

                // SetFocus comes before AppendText so the character goes into this picker. 'A' is
                // then expected to move focus to btnControlToBeFocused.
                DatePickerWithGoToControl.SetFocus();
                DatePickerWithGoToControl.AppendText("A");
                FrameworkUnitTestAssertion.Assert(btnControlToBeFocused.IsActive(),"'GoTo Control trigger' is not working on Date Picker.");

                ValidationKeyTriggerDatePicker.SetFocus();
                ValidationKeyTriggerDatePicker.AppendText("C");
                FrameworkUnitTestAssertion.Assert(ValidationKeyTriggerDatePicker.HasValidationWithMessage("Date must be less than 09/09/2009"), "'Run Validation key trigger' is not working on Date Picker.");
                // 8 Aug 2008 satisfies the rule and clears the validation before the next trigger
                // is tested; no assertion follows this selection.
                ValidationKeyTriggerDatePicker.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 08, 08, 08, 08, 08));
                

                TriggerActionDatePicker.SetFocus();
                TriggerActionDatePicker.AppendText("B");
                // DataName is set after the key press but before HasRequiredValidation, which is
                // the check it serves.
                TriggerActionDatePicker.DataName = "Trigger Action Date Picker";
                FrameworkUnitTestAssertion.Assert(TriggerActionDatePicker.HasRequiredValidation(), "'Trigger Action key trigger' is not working on Date Picker.");
                // Today's date is chosen after the check, satisfying the required rule; this
                // selection is not asserted.
                TriggerActionDatePicker.DateControl.OpenCalendarAndSelectDate(DateTime.Now);

                DataFlowKeyTriggerDatePicker.SetFocus();
                DataFlowKeyTriggerDatePicker.AppendText("D");
                DataFlowKeyTriggerDatePicker.DateControl.IsDateTimeSameAs(DateTime.MinValue);
                // The 'D' trigger's flow is expected to write 15 July 2010, the same date the
                // data-flow form's flows produce.
                FrameworkUnitTestAssertion.Assert(DataFlowKeyTriggerDatePicker.DateControl.HasDateTimeValue(new DateTime(2010, 07, 15)), "'Run DataFlow key trigger' is not working on Date Picker.");
                #endregion
            });
        }

        /// <summary>
        /// Checks styling: the form-level font on a default picker, control-level custom
        /// attributes, and a custom CSS class applied to the input box, the calendar icon and the
        /// calendar.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Open the form with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "1156372d-af1c-11e7-9c03-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                #region Controls
                // Get the control which is needs to be tested
                SilverDatePicker DefaultTextBox = runFlowPage.GetComponentByID<SilverDatePicker>("051e4fa6-d331-444d-bae7-74dc518025f8");                    // Default DataPicker
                SilverDatePicker TextBoxWithCustomAttributes = runFlowPage.GetComponentByID<SilverDatePicker>("efa7b51b-c328-4595-9f3d-bd38d0ba9ac7");        // DatePicker with a custom attributes assigned
                SilverDatePicker TextBoxWithCustomStyle = runFlowPage.GetComponentByID<SilverDatePicker>("ca868b55-0192-48c0-aee5-7d2759f98d59");              // DatePicker with a custom style

                DefaultTextBox.DateControl.Culture = Culture;
                TextBoxWithCustomAttributes.DateControl.Culture = Culture;
                TextBoxWithCustomStyle.DateControl.Culture = Culture;

                SilverButton btnSubmitStyleForm = runFlowPage.GetComponentByID<SilverButton>("dda1053e-6fde-4614-99e6-09f269ac5504");                                  // Button to style form
                #endregion

                #region Assert
                FrameworkUnitTestAssertion.Assert(DefaultTextBox.IsLoaded, "Date Picker is not loaded on the 'Display Attribute Test Form'");

                // HasFontFamily is used instead of an exact style comparison; the failure message
                // shows the raw font-family value read from the text box.
                FrameworkUnitTestAssertion.Assert(DefaultTextBox.HasFontFamily("Verdana"), "Form Font is not working on Date Picker. Expected font-family:'Verdana', Getting:" + DefaultTextBox.GetTextBoxStyle("font-family"));
                DefaultTextBox.AssertTextBoxStyle("font-size", "15px", "Form Font is not working on Date Picker.");

               FrameworkUnitTestAssertion.Assert(TextBoxWithCustomAttributes.HasFontFamily("Comic Sans MS"), "Custom style at control level is not working on Date Picker. Expected font-family:'Comic Sans MS', Getting:" + TextBoxWithCustomAttributes.GetTextBoxStyle("font-family"));
                TextBoxWithCustomAttributes.AssertTextBoxStyle("font-size", "20px", "Custom style at control level is not working on Date Picker.");
                TextBoxWithCustomAttributes.AssertTextBoxStyle("color", "rgba(93, 212, 255, 1)", "Custom style at control level is not working on Date Picker.");
                TextBoxWithCustomAttributes.AssertTextBoxStyle("font-style", "italic", "Custom style at control level is not working on Date Picker.");
                // '700' is the numeric CSS weight for bold, the form in which computed font
                // weights are reported.
                TextBoxWithCustomAttributes.AssertTextBoxStyle("font-weight", "700",  "Custom style at control level is not working on Date Picker.");
                TextBoxWithCustomAttributes.AssertTextBoxStyle("text-decoration", "underline","Custom style at control level is not working on Date Picker.");
                
                #region Assert css class of datePicker Input box, Calendar and calendar icon

                // Border colour, style and width are checked per side because each is a separate
                // longhand property. The class gives a 1px solid rgba(71, 66, 221, 1) border, a
                // background of rgba(175, 174, 178, 1) and 15px text in rgba(219, 163, 43, 1).
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-top-color", "rgba(71, 66, 221, 1)", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-right-color", "rgba(71, 66, 221, 1)", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-bottom-color", "rgba(71, 66, 221, 1)", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-left-color", "rgba(71, 66, 221, 1)", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-top-style", "solid", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-right-style", "solid", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-bottom-style", "solid", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-left-style", "solid", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-top-width", "1px", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-right-width", "1px", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-bottom-width", "1px", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("border-left-width", "1px", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("background-color", "rgba(175, 174, 178, 1)", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("font-size", "15px", "Custom css class style is not working on Date Picker input box.");
                TextBoxWithCustomStyle.AssertTextBoxStyle("color", "rgba(219, 163, 43, 1)", "Custom css class style is not working on Date Picker input box.");
                #endregion
                // Assert style of calendar icon in the textbox
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-top-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on Date Picker Calendar Icon.");
                // The calendar icon has its own class settings: a 1px solid rgba(0, 100, 0, 1)
                // border on each side and a background of rgba(255, 255, 0, 1).
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-right-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-bottom-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-left-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-top-style", "solid", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-right-style", "solid", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-bottom-style", "solid", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-left-style", "solid", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-top-width", "1px", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-right-width", "1px", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-bottom-width", "1px", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("border-left-width", "1px", "Custom css class style is not working on Date Picker Calendar Icon.");
                TextBoxWithCustomStyle.AssertCalendarIconStyle("background-color", "rgba(255, 255, 0, 1)", "Custom css class style is not working on Date Picker Calendar Icon.");

                // Assert style of calendar in the textbox               
                TextBoxWithCustomStyle.AssertCalendarStyle("border-top-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on Date Picker Calendar.");
                // The calendar popup is expected to carry the same border and background values as
                // the icon.
                TextBoxWithCustomStyle.AssertCalendarStyle("border-right-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-bottom-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-left-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-top-style", "solid", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-right-style", "solid", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-bottom-style", "solid", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-left-style", "solid", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-top-width", "1px", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-right-width", "1px", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-bottom-width", "1px", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("border-left-width", "1px", "Custom css class style is not working on Date Picker Calendar.");
                TextBoxWithCustomStyle.AssertCalendarStyle("background-color", "rgba(255, 255, 0, 1)", "Custom css class style is not working on Date Picker Calendar.");
                #endregion           
            });
        }
        /// <summary>
        /// Types each key of a dictionary of natural-language, relative and numeric date inputs
        /// into a picker. For each, it checks that the suggestion tooltip opens and proposes the
        /// matching date, accepts it with Enter and Tab, and then checks that a calendar selection
        /// still works. Only the year, month and day of each expectation are compared.
        /// </summary>
        [Test]
        public void ToolTipTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Open the form with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c3ca558e-ae62-11e7-9c03-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                #region Controls
                // Get the control which is needs to be tested
                SilverDatePicker firstTextBox = runFlowPage.GetComponentByID<SilverDatePicker>("464d6768-f54a-49de-8005-2ae647d781a0");               // DataPicker from which user can select a date having buttons on right as well as one daysofWeek option
                SilverDatePicker secondTextBox = runFlowPage.GetComponentByID<SilverDatePicker>("ab0f0cd7-f1cf-4969-90e2-930dc2886b0f");              // DataPicker from which user can select a date having buttons below the calendar but no daysofWeek option is available
                firstTextBox.DateControl.Culture = Culture;
                secondTextBox.DateControl.Culture = Culture;
                SilverButton btnSubmit = runFlowPage.GetComponentByID<SilverButton>("2b2fd492-e927-417b-8d38-b80c2b7471df");
                #endregion

                #region Assert
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Date Picker is not loaded on the 'ToolTip Test Form'");

                // Generating dates values for suggestion tool tips
                DateTime currentDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
                // currentDate comes from DateTime.Today, so its hour, minute and second are zero.
                // Entries built from currentDate.Hour, Minute and Second therefore carry midnight,
                // and 'now' expects today at 00:00:00.
                DateTime yesterdayDate = currentDate.AddDays(-1);
                DateTime nextDay = currentDate.AddDays(1);
                // AddMonths keeps the day where it can and clamps it otherwise: from the 31st of a
                // month followed by a 30-day month, 'nextmonth' expects the 30th.
                DateTime nextMonth = currentDate.AddMonths(1);

                CultureInfo culture = CultureInfo.CreateSpecificCulture(Culture);
                // With Culture 'en-US' the DateSeparator is '/', so the typed text is '5/7/13'.
                // The separator is taken from the culture, so the string fits that culture if
                // Culture is overridden.
                string formattedCurrentDate = "5" + culture.DateTimeFormat.DateSeparator + "7" + culture.DateTimeFormat.DateSeparator + "13";
                DateTime date;
                // en-US reads the month first and expands the two-digit year through the
                // calendar's two-digit-year window, so '5/7/13' gives 7 May 2013. If parsing
                // fails, date stays at its default of 1 Jan 0001, and that becomes the expectation
                // for this key.
                DateTime.TryParse(formattedCurrentDate, culture, System.Globalization.DateTimeStyles.None, out date);

                // Creating dictionary with input text for tooltip and corresponding date to select
                Dictionary<string, DateTime> strExpecteddateCombination = new Dictionary<string, DateTime>
                {
                    {"yesterday", new DateTime(yesterdayDate.Year,yesterdayDate.Month,yesterdayDate.Day,currentDate.Hour,currentDate.Minute,currentDate.Second)},
                    {"today", currentDate},
                    {"tomorrow", new DateTime(nextDay.Year,nextDay.Month,nextDay.Day,currentDate.Hour,currentDate.Minute,currentDate.Second)},
                    {"now", new DateTime(currentDate.Year,currentDate.Month,currentDate.Day,currentDate.Hour,currentDate.Minute,currentDate.Second)},
                    {"lastweek", currentDate.Subtract(new TimeSpan(7, 0, 0, 0))},
                    {"nextweek", currentDate.Add(new TimeSpan(7, 0, 0, 0))},
                    {"firstofnextmonth", new DateTime(nextMonth.Year, nextMonth.Month, 1)},
                    {"nextmonth", new DateTime(nextMonth.Year,nextMonth.Month,nextMonth.Day)},
                    {"2daysago", DateTime.Now.AddDays(-2)},
                    {"2dayslater", DateTime.Now.AddDays(2)},
                    {currentDate+"+2days", currentDate.AddDays(2)},
                    {currentDate+"-2days", currentDate.AddDays(-2)},
                    {currentDate+"+2weeks", currentDate.AddDays(14)},
                    {currentDate+"-2weeks", currentDate.AddDays(-14)},
                    {currentDate+"+2months", currentDate.AddMonths(2)},
                    {currentDate+"-2months", currentDate.AddMonths(-2)},
                    {currentDate+"+2hrs", currentDate.Add(new TimeSpan(0,2,0,0))},
                    {currentDate+"-2hrs", currentDate.Subtract(new TimeSpan(0,2,0,0))},
                    {"1 jan 2015", new DateTime(2015,1,1)},
                    {formattedCurrentDate,date},
                    {"january 12 1972",new DateTime(1972,1,12)},
                    {"jan 2 12",new DateTime(2012,1,2)},
                    {"01012015",new DateTime(2015,1,1,0,0,0)},
                    {"0101",new DateTime(currentDate.Year,1,1,0,0,0)},
                    {"010115",new DateTime(2015,1,1,0,0,0)}
                };
                
                // The 25 entries alternate between the two pickers by count: even counts, starting
                // with the first entry, use secondTextBox, and odd counts use firstTextBox.
                var count = 0;
                // Keys built as currentDate plus text use DateTime.ToString() with the thread's
                // current culture, not the Culture property, for example '...12:00:00 AM+2days'
                // under en-US. Keys must be distinct: a duplicate makes the collection initializer
                // throw ArgumentException before any check runs.
                foreach (KeyValuePair<string, DateTime> exceptedResult in strExpecteddateCombination)
                {
                    SilverDatePicker activeTextBox = firstTextBox;
                    //Observed issue while test is executed for both text box the previous toolTip does not get close but this issue is not observed while execution of
                    //the code manually with the debugger. In order to eliminate the failure of test have used twp different text box and perform the test on each of them one at a time
                    if (count % 2 == 0)
                        activeTextBox = secondTextBox;

                    // OpenToolTipForText types the key into the active picker. The tooltip-open
                    // and suggestion checks follow before anything is accepted.
                    activeTextBox.DateControl.OpenToolTipForText(exceptedResult.Key);

                    // We need to create a new DateTime, as we don't compare hours, minutes and seconds
                    DateTime correctDateTime = new DateTime(exceptedResult.Value.Year, exceptedResult.Value.Month, exceptedResult.Value.Day);
                    FrameworkUnitTestAssertion.Assert(activeTextBox.DateControl.SuggestionTooltip.IsToolTipOpened(), "Date Picker suggestion toolTip is not opened for text '" + exceptedResult.Key + "'");
                    // correctDateTime has no time part, so '+2hrs' expects today's date, while
                    // '-2hrs', which is 22:00 on the previous day, expects yesterday's date.
                    FrameworkUnitTestAssertion.Assert(activeTextBox.DateControl.ToolTipHasSuggestion(correctDateTime), string.Format("Suggested DateTime on suggestion toolTip is not correct for text '{0}'. Expected: '{1}' Getting:'{2}'", exceptedResult.Key, correctDateTime, activeTextBox.DateControl.GetSuggestedDateTime()));

                    // It is seen that sometimes unable to select date from tool tip using Keys.Tab, since we are manually added pressing of
                    // tab, I guess it has something to do with WebDriver, is setting time on its own when setting focus
                    activeTextBox.AppendText(Keys.Enter).Tabout();
                    activeTextBox.DateControl.IsDateTimeSameAs(activeTextBox.DateControl.Value);

                    // After Enter and Tab, the picker must hold the suggested day, for example 14
                    // days after today for the '+2weeks' entry.
                    FrameworkUnitTestAssertion.Assert(activeTextBox.DateControl.HasDateTimeValue(correctDateTime), string.Format("Unable to select date from tool tip using Tab key for text '{0}'. Expected:'{1}' Getting:'{2}'", exceptedResult.Key, correctDateTime, activeTextBox.DateControl.Value));

                    // Lets test that the Date has been selected from tool tip, by display date is selected in calender and date on calender has been changed
                    activeTextBox.DateControl.OpenCalendarAndSelectDate(DateTime.Now);
                    // Choosing DateTime.Now from the calendar must replace the tooltip value with
                    // today's date, whatever the entry set before.
                    FrameworkUnitTestAssertion.Assert(activeTextBox.DateControl.HasDateTimeValue(new DateTime(currentDate.Year, currentDate.Month, currentDate.Day)), string.Format("Unable to select date from calendar after selecting date from suggestion tool tip using Tab key. Expected:'{0}' Getting:'{1}'", new DateTime(currentDate.Year, currentDate.Month, currentDate.Day), activeTextBox.DateControl.Value));

                    // Incremented only after all checks for the entry, so the next entry switches
                    // to the other picker.
                    count++;
                }

                #endregion
            });
        }

        /// <summary>
        /// Types 24 malformed date strings, mostly valid keywords or numbers with extra characters
        /// appended. It expects the tooltip to report an invalid date format, checks that pressing
        /// Enter keeps the previous value, and checks that a calendar selection still works
        /// afterwards.
        /// </summary>
        [Test]
        public void ToolTipNegativeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Open the form with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c3ca558e-ae62-11e7-9c03-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                #region Controls
                // Get the control which is needs to be tested
                SilverDatePicker firstTextBox = runFlowPage.GetComponentByID<SilverDatePicker>("464d6768-f54a-49de-8005-2ae647d781a0");               // DataPicker from which user can select a date having buttons on right as well as one daysofWeek option
                SilverDatePicker secondTextBox = runFlowPage.GetComponentByID<SilverDatePicker>("ab0f0cd7-f1cf-4969-90e2-930dc2886b0f");              // DataPicker from which user can select a date having buttons below the calendar but no daysofWeek option is available
                firstTextBox.DateControl.Culture = Culture;
                secondTextBox.DateControl.Culture = Culture;
                SilverButton btnSubmit = runFlowPage.GetComponentByID<SilverButton>("2b2fd492-e927-417b-8d38-b80c2b7471df");
                #endregion

                #region Assert
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Date Picker is not loaded on the 'ToolTip Test Form'");

                // Generating dates values for suggestion tool tips
                DateTime currentDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);

                //Invalid Date Formats
                string[] invalidFormatEntries = new string[]
                {
                    "01012015sdf",
                    "0101sdf",
                    "010115sd",
                    "nowff",
                    "midnightdfsgf",
                    "noondfg",
                    "12amyesterdayddd",
                    "12pmyesterdaydfg",
                    "12pmtomorrowsdfsd",
                    "12amtomorrowsaff",
                    "12amdfg",
                    "12pmsdff",
                    "yesterdaydffds",
                    "todaysadf",
                    "tomorrowsafdf",
                    "lastweeksdf",
                    "nextweek654546",
                    "firstofnextmonthsdf",
                    "nextmonth465564",
                    "2hoursagoaa",
                    "2hourslater45",
                    "2daysago@#",
                    "akash",
                    "2dayslatersdf"
                };
                // i runs from 1 to 24 rather than from 0, because it also serves as the day of the
                // month selected below; entries are read at index i-1. Odd i uses firstTextBox and
                // even i uses secondTextBox.
                for(int i=1;i <= invalidFormatEntries.Length;i++){
                    SilverDatePicker activeTextBox = firstTextBox;
                    //Observed issue while test is executed for both text box the previous toolTip does not get close but this issue is not observed while execution of
                    //the code manually with the debugger. In order to eliminate the failure of test have used twp different text box and perform the test on each of them one at a time
                    if (i % 2 == 0)
                        activeTextBox = secondTextBox;


                    // Value is captured before typing. After the rejected input and Enter, the
                    // picker must still report this same value.
                    var value  = activeTextBox.DateControl.Value;
                    activeTextBox.DateControl.OpenToolTipForText(invalidFormatEntries[i-1]);
                    FrameworkUnitTestAssertion.Assert(activeTextBox.DateControl.SuggestionTooltip.IsToolTipOpened(), "Date Picker suggestion toolTip is not opened for text '" + invalidFormatEntries[i - 1] + "'");
                    // The invalid-format check is made on the picker itself, while the failure
                    // message reads the first suggestion from the tooltip.
                    FrameworkUnitTestAssertion.Assert(activeTextBox.ToolTipHasInvalidDateFormatSuggestion(), "Suggestion on toolTip is not correct for text '" + invalidFormatEntries[i - 1] + "'. Expected: 'Invalid Date Format' Getting:'" + activeTextBox.DateControl.SuggestionTooltip.GetFirstOrDefaultSuggestion() + "'");

                    activeTextBox.AppendText(Keys.Enter);
                    activeTextBox.DateControl.IsDateTimeSameAs(DateTime.MinValue);
                    FrameworkUnitTestAssertion.Assert(activeTextBox.DateControl.HasDateTimeValue(value), string.Format("Date Picker must retain the previous valid DateTime value in case of Invalid suggestion toolTip. Expected:'{0}' Getting:'{1}'", value, activeTextBox.DateControl.Value));

                    // Lets test that the Date has been selected from tool tip, by display date is selected in calender and date on calender has been changed
                    DateTime date = new DateTime(currentDate.Year, currentDate.Month, i);
                    // Day i ranges from 1 to 24 in the current month and year. Every month has at
                    // least 28 days, so this stays valid, but a list longer than 28 entries would
                    // make the DateTime constructor throw ArgumentOutOfRangeException in February.
                    activeTextBox.DateControl.OpenCalendarAndSelectDate(date);
                    FrameworkUnitTestAssertion.Assert(activeTextBox.DateControl.HasDateTimeValue(date), string.Format("Unable to select date from calendar after Invalid suggestion tool tip appear. Expected:'{0}' Getting:'{1}'", date, activeTextBox.DateControl.Value));
                }
                #endregion
            });
        }

        /// <summary>
        /// Checks pickers with custom display formats. It covers initial values rendered in their
        /// format, tooltip suggestions for the same six digits read according to each format, an
        /// empty picker's watermark, and a value-change flow that reformats today's date. After a
        /// submit, it checks the formats of second-form pickers that map or receive those values.
        /// </summary>
        [Test]
        public void CustomDateFormatTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Open the form with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "2ed8e3fc-1614-11e8-9c1d-902b34cd2d01", UserId, Password);

                runFlowPage.WaitForPortalSpinner();

                #region Controls
                // Control  on First Form 
                SilverDatePicker DataPickerWithStaticStaticFormat = runFlowPage.GetComponentByID<SilverDatePicker>("9fcc46a2-38b1-479e-9de8-93d9287e42a5");               // 'DataPicker' with format "yyyy/MM/dd" Set Statically
                SilverDatePicker DataPickerInitialisingStaticFormat = runFlowPage.GetComponentByID<SilverDatePicker>("51f39b11-a19a-4a3c-adb4-aae296770933");  // 'DataPicker' with format "dd-MM-yyyy" Set Statically
                SilverDatePicker DataPickerInitialisingFormatViaDataFlow = runFlowPage.GetComponentByID<SilverDatePicker>("66b55444-e13c-48a2-9387-501e9b5bfc32"); // 'DataPicker' with format "dd-MM-yy"  is Dynamically set via DataFlow
                SilverDatePicker DataPickerInitialisingFormatViaValueChange = runFlowPage.GetComponentByID<SilverDatePicker>("966253ab-004d-496a-912b-41494fc3d1bc"); // 'DataPicker' with format "dd.MM.yy" is Dynamically set via Value Change
                SilverButton btnChangeForm = runFlowPage.GetComponentByID<SilverButton>("4c9bc3e8-c4cd-4128-a3a7-b9d31417a822");

                DataPickerWithStaticStaticFormat.DateControl.Culture = Culture;
                DataPickerInitialisingStaticFormat.DateControl.Culture = Culture;
                DataPickerInitialisingFormatViaDataFlow.DateControl.Culture = Culture;
                DataPickerInitialisingFormatViaValueChange.DateControl.Culture = Culture;
                #endregion

                #region Assert DataPicker on First form
                //Validate format and set date according to the format                           
                FrameworkUnitTestAssertion.Assert(DataPickerWithStaticStaticFormat.IsLoaded,"DatePicker with format 'yyyy/MM/dd' is not loaded on the 'CustomDateFormatForm'");

                DateTime expectedDate = new DateTime(2002, 02, 02);
                // The expected text is 2 Feb 2002 rendered with the pattern, '2002/02/02'.
                FrameworkUnitTestAssertion.Assert(DataPickerWithStaticStaticFormat.DateControl.HasDateWithFormat(expectedDate, "yyyy/MM/dd"), "custom date format 'yyyy/MM/dd' is not working on DatePicker.Expected date: '2002/02/02' Getting:'" + DataPickerWithStaticStaticFormat.Text + "'");

                expectedDate = new DateTime(2010, 07, 15);
                // The flow-initialised picker's 15 July 2010 is expected as '15-07-10' under
                // dd-MM-yy.
                FrameworkUnitTestAssertion.Assert(DataPickerInitialisingFormatViaDataFlow.DateControl.HasDateWithFormat(expectedDate, "dd-MM-yy"), "custom date format 'dd-MM-yy' is not working on DatePicker(getting value from dataFlow at startup.).Expected date: '15-07-10' Getting:'" + DataPickerInitialisingFormatViaDataFlow.Text + "'");

                // Again set as text for date picker with dd-MM-yyyy and dd.MM.yy formats to check with different text
                DataPickerInitialisingStaticFormat.DateControl.OpenToolTipForText("220220");
                FrameworkUnitTestAssertion.Assert(DataPickerInitialisingStaticFormat.DateControl.SuggestionTooltip.IsToolTipOpened(), "Date Picker suggestion toolTip is not opened for text '220220',");
                // The last suggestion is taken and trimmed. With no suggestions, LastOrDefault
                // yields null and Trim throws NullReferenceException before the assertion can
                // report.
                var result = DataPickerInitialisingStaticFormat.DateControl.SuggestionTooltip.GetSuggestion().LastOrDefault().Trim();
                // The digits '220220' are read in the order of the format's fields: for dd-MM-yyyy
                // that is day 22, month 02, year 20, giving 22 Feb 2020, shown as '22-02-2020'.
                FrameworkUnitTestAssertion.Assert(result == "22-02-2020", " Fail: Correct suggestion is not displayed for date picker with format as 'dd-MM-yyyy' when entering text as '220220', Expected: '22-02-2020' Getting:'" + result + "'");

                DataPickerWithStaticStaticFormat.DateControl.OpenToolTipForText("020202");
                FrameworkUnitTestAssertion.Assert(DataPickerWithStaticStaticFormat.DateControl.SuggestionTooltip.IsToolTipOpened(), "Date Picker suggestion toolTip is not opened for text '020202',");
                result = DataPickerWithStaticStaticFormat.DateControl.SuggestionTooltip.GetSuggestion().LastOrDefault().Trim();
                // For yyyy/MM/dd, '020202' is year 02, month 02, day 02, so 2 Feb 2002. Either '/'
                // or '.' is accepted as the separator in the suggestion.
                FrameworkUnitTestAssertion.Assert(result == "2002/02/02" || result== "2002.02.02", " Fail: Correct suggestion is not displayed for date picker with format as 'yyyy/MM/dd' when entering text as '020202', Expected: '2002/02/02 or 2002.02.02' Getting:'" + result + "'");

                DataPickerInitialisingFormatViaDataFlow.DateControl.OpenToolTipForText("220220");
                FrameworkUnitTestAssertion.Assert(DataPickerInitialisingFormatViaDataFlow.DateControl.SuggestionTooltip.IsToolTipOpened(), "Date Picker suggestion toolTip is not opened for text '220220',");
                result = DataPickerInitialisingFormatViaDataFlow.DateControl.SuggestionTooltip.GetSuggestion().LastOrDefault().Trim();
                // The same digits read as day, month, year under dd-MM-yy give '22-02-20', with a
                // two-digit year.
                FrameworkUnitTestAssertion.Assert(result == "22-02-20", " Fail: Correct suggestion is not displayed for date picker with format as 'dd-MM-yy' when entering text as '220220', Expected: '22-02-20' Getting:'" + result + "'");

                DataPickerInitialisingFormatViaValueChange.DateControl.OpenToolTipForText("220220");
                FrameworkUnitTestAssertion.Assert(DataPickerInitialisingFormatViaValueChange.DateControl.SuggestionTooltip.IsToolTipOpened(), "Date Picker suggestion toolTip is not opened for text '220220',");
                result = DataPickerInitialisingFormatViaValueChange.DateControl.SuggestionTooltip.GetSuggestion().LastOrDefault().Trim();
                // Under dd.MM.yy the same date is rendered with dots, as '22.02.20'.
                FrameworkUnitTestAssertion.Assert(result == "22.02.20", " Fail: Correct suggestion is not displayed for date picker with format as 'dd.MM.yy' when entering text as '220220', Expected: '22.02.20' Getting:'" + result + "'");

                // The watermark shows the format pattern wrapped in angle brackets.
                FrameworkUnitTestAssertion.Assert(DataPickerInitialisingStaticFormat.Watermark == "<dd-MM-yyyy>", "Fail: Watermark for empty datepicker does not matched. Expected '<dd-MM-yyyy>' and actual is '" + DataPickerInitialisingStaticFormat.Watermark + "'");
                
                DateTime currentDate = DateTime.Now;
                // Selecting the current date on the dd-MM-yyyy picker is expected to drive the
                // value-change flow that puts the same day into the dd.MM.yy picker checked next.
                // Only the day part is compared.
                DataPickerInitialisingStaticFormat.DateControl.OpenCalendarAndSelectDate(currentDate);
                FrameworkUnitTestAssertion.Assert(DataPickerInitialisingStaticFormat.DateControl.HasDateWithFormat(new DateTime(currentDate.Year, currentDate.Month, currentDate.Day), "dd-MM-yyyy"), "custom date format 'dd-MM-yyyy' is not working on DatePicker.Expected date: '" + DateTime.Now.ToString("dd-MM-yyyy") + "' Getting:'" + DataPickerInitialisingStaticFormat.Text + "'");
                FrameworkUnitTestAssertion.Assert(DataPickerInitialisingFormatViaValueChange.DateControl.HasDateWithFormat(new DateTime(currentDate.Year, currentDate.Month, currentDate.Day), "dd.MM.yy"), "custom date format 'dd.MM.yy' is not working on DatePicker(getting value from dataFlow on value change.).Expected date: '" + DateTime.Now.ToString("dd.MM.yy") + "' Getting:'" + DataPickerInitialisingFormatViaValueChange.Text + "'");

                #endregion

                // Submit the form and check that value is assigned to other Picker
                btnChangeForm.Click();
                // Second-form controls are fetched only after this wait.
                runFlowPage.WaitForFormSubmit();

                #region Assert on second form and Data Picker's value and its format
                SilverDatePicker DataPickerMappingCustomFormat = runFlowPage.GetComponentByID<SilverDatePicker>("7297724f-c0fb-4830-bb98-231cd6f28625");          // 'DataPicker' with format "d.M.yyyy" Mapping Value from other control
                SilverDatePicker DataPickerWithMappingDefaultFormat = runFlowPage.GetComponentByID<SilverDatePicker>("c7537686-bc96-403b-8b57-2bb3de363ebe"); // 'DataPicker' with default format Mapping Value from other control
                SilverDatePicker DataPickerMappingFormatViaValueChange = runFlowPage.GetComponentByID<SilverDatePicker>("7ca558ee-78f3-407f-96bd-36b1bfb62502");// 'DataPicker' with format "yyyy/M/d" Loading Value via Data flow on value change of other input
                SilverDatePicker DataPickerWithStaticFormat = runFlowPage.GetComponentByID<SilverDatePicker>("7bbcdda8-2a9a-4d5c-bad1-ea9f794def1e");              // 'DataPicker' with value set Statically

                DataPickerMappingCustomFormat.DateControl.Culture = Culture;
                DataPickerWithMappingDefaultFormat.DateControl.Culture = Culture;
                DataPickerMappingFormatViaValueChange.DateControl.Culture = Culture;
                DataPickerWithStaticFormat.DateControl.Culture = Culture;
              
                FrameworkUnitTestAssertion.Assert(DataPickerMappingCustomFormat.IsLoaded, "Either unable to submit first form having DatePickers with custom format or DatePicker with custom format is not get loaded on second form.");

                // 2 Feb 2002, mapped from the first form's yyyy/MM/dd picker, must be re-rendered
                // as '2.2.2002' under d.M.yyyy.
                expectedDate = new DateTime(2002, 02, 02);
                FrameworkUnitTestAssertion.Assert(DataPickerMappingCustomFormat.DateControl.HasDateWithFormat(expectedDate, "d.M.yyyy"), "custom date format 'd.M.yyyy' is not working on DatePicker when the value is mapped with other datePicker.Expected date: '2.2.2002' Getting:'" + DataPickerMappingCustomFormat.Text + "'");
                // The default-format picker is compared by value only, not by format, against
                // today's date carried over from the first form.
                FrameworkUnitTestAssertion.Assert(DataPickerWithMappingDefaultFormat.DateControl.HasDateTimeValue(new DateTime(currentDate.Year, currentDate.Month, currentDate.Day)), "Incorrect Date value.Expected date: '" + currentDate.ToString("M/d/yyyy") + "' Getting:'" + DataPickerWithMappingDefaultFormat.Text + "'");
                // Today's date reaches this picker through a value-change flow and must be
                // rendered under yyyy/M/d without leading zeros.
                FrameworkUnitTestAssertion.Assert(DataPickerMappingFormatViaValueChange.DateControl.HasDateWithFormat(new DateTime(currentDate.Year, currentDate.Month, currentDate.Day), "yyyy/M/d"), "custom date format 'yyyy/M/d' is not working on DatePicker when the value is mapped with other datePicker.Expected date: '" + currentDate.ToString("yyyy/M/d") + "' Getting:'" + DataPickerMappingFormatViaValueChange.Text + "'");

                expectedDate = new DateTime(2020, 02, 22);
                // The statically set picker is expected to hold 22 Feb 2020.
                FrameworkUnitTestAssertion.Assert(DataPickerWithStaticFormat.DateControl.HasDateTimeValue(expectedDate), "Incorrect Date value.Expected date: '" + expectedDate.ToString("M/d/yyyy") + "' Getting:'" + DataPickerWithStaticFormat.Text + "'");

                // Test tool for each of Data picker with custom formats and Assert that tooltip with correct format get generated
                DataPickerMappingCustomFormat.DateControl.OpenToolTipForText("220220");
                FrameworkUnitTestAssertion.Assert(DataPickerMappingCustomFormat.DateControl.SuggestionTooltip.IsToolTipOpened(), "Date Picker suggestion toolTip is not opened for text '220220',");
                result = DataPickerMappingCustomFormat.DateControl.SuggestionTooltip.GetSuggestion().LastOrDefault().Trim();
                // Under d.M.yyyy the digits give day 22, month 2, year 2020, with a single-digit
                // month, so '22.2.2020'.
                FrameworkUnitTestAssertion.Assert(result == "22.2.2020", " Fail: Correct suggestion is not displayed for date picker with format as 'd.M.yyyy' when entering text as '220220', Expected: '22.2.2020' Getting:'" + result + "'");

                DataPickerMappingFormatViaValueChange.DateControl.OpenToolTipForText("220220");
                FrameworkUnitTestAssertion.Assert(DataPickerMappingFormatViaValueChange.DateControl.SuggestionTooltip.IsToolTipOpened(), "Date Picker suggestion toolTip is not opened for text '220220',");
                result = DataPickerMappingFormatViaValueChange.DateControl.SuggestionTooltip.GetSuggestion().LastOrDefault().Trim();
                // Under yyyy/M/d the same digits are read as year 22, month 02, day 20, giving 20
                // Feb 2022 as '2022/2/20'; a '.' separator is also accepted.
                FrameworkUnitTestAssertion.Assert(result == "2022/2/20" || result=="2022.2.20", " Fail: Correct suggestion is not displayed for date picker with format as yyyy/M/d' when entering text as '220220', Expected: '2022/2/20 or 2022.2.20' Getting:'" + result + "'");
                #endregion

            });
        }

        /// <summary>
        /// Walks through four pickers whose outcome rules move to another form, triggered on value
        /// change, on a value-change trigger, on exit and on focus. After each trigger the test
        /// waits for the submit and uses the previous button to come back. Finding that button on
        /// the next form is the evidence that the rule fired.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "3681c92b-186a-11e8-9c1c-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                SilverButton nextFormButton = runFlowPage.GetComponentByID<SilverButton>("097c22ff-cf17-4906-bc56-2e3f06e3d767");
                SilverDatePicker onValueChangeDatePicker = runFlowPage.GetComponentByID<SilverDatePicker>("dd491947-dcdf-46c5-972d-24517d9043d2");
                FrameworkUnitTestAssertion.Assert(onValueChangeDatePicker.IsLoaded, "Date Picker which run outcome rule on value change is not loaded on 'OutcomeRuleTestForm'");
                // The second argument false is passed for every selection in this test.
                // WaitForFormSubmit follows because the value change alone is expected to submit.
                onValueChangeDatePicker.DateControl.OpenCalendarAndSelectDate(new DateTime(2009, 9, 8), false);
                runFlowPage.WaitForFormSubmit();

                // The previous button is looked up again after each navigation rather than reused.
                SilverPreviousButton previousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("fef0c754-86a1-49c9-b68f-8306bd5644ee");
                previousButton.Click();
                runFlowPage.WaitForFormSubmit();

                SilverDatePicker onValueChangeTriggerDatePicker = runFlowPage.GetComponentByID<SilverDatePicker>("79fd3fd8-bcad-4193-8d04-084217cb0542");
                FrameworkUnitTestAssertion.Assert(onValueChangeTriggerDatePicker.IsLoaded, "Date Picker which triggers outcome rule on value change is not loaded on 'OutcomeRuleTestForm'");
                onValueChangeTriggerDatePicker.DateControl.OpenCalendarAndSelectDate(new DateTime(2009, 9, 8), false);
                runFlowPage.WaitForFormSubmit();

                previousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("fef0c754-86a1-49c9-b68f-8306bd5644ee");
                previousButton.Click();
                runFlowPage.WaitForFormSubmit();

                SilverDatePicker onExitDatePicker = runFlowPage.GetComponentByID<SilverDatePicker>("3b0fa57e-14d5-465d-a6c1-9e52196dad42");
                FrameworkUnitTestAssertion.Assert(onExitDatePicker.IsLoaded, "Date Picker which triggers outcome rule on exit is not loaded on 'OutcomeRuleTestForm'");
                onExitDatePicker.DateControl.OpenCalendarAndSelectDate(new DateTime(2009, 9, 8), false);
                // The wait comes after Tabout, since this rule's trigger is leaving the picker.
                onExitDatePicker.Tabout();
                runFlowPage.WaitForFormSubmit();

                previousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("fef0c754-86a1-49c9-b68f-8306bd5644ee");
                previousButton.Click();
                runFlowPage.WaitForFormSubmit();

                SilverDatePicker onFocusDatePicker = runFlowPage.GetComponentByID<SilverDatePicker>("1ad5c3f1-ba43-4c1c-a9f5-1dac254f612a");
                FrameworkUnitTestAssertion.Assert(onFocusDatePicker.IsLoaded, "Date Picker which triggers outcome rule on focus is not loaded on 'OutcomeRuleTestForm'");
                // Only focus is given here; no date is selected.
                onFocusDatePicker.SetFocus();
                runFlowPage.WaitForFormSubmit();

                previousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("fef0c754-86a1-49c9-b68f-8306bd5644ee");
                // Here the outcome rule is judged by the previous button becoming visible within
                // two seconds.
                FrameworkUnitTestAssertion.Assert(previousButton.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Outcome rule does not execute when rule trigger is set to focus.");
            }));
        }

        /// <summary>
        /// Checks two properties. With suggestions turned off, typed text opens no tooltip and a
        /// submit with no value shows required validation. With the calendar icon hidden, the
        /// tooltip still selects dates.
        /// </summary>
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Open the form with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "8504969e-2080-11e8-9c1e-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                                
                #region Controls               
                SilverDatePicker TextBoxWithSuggestionOption = runFlowPage.GetComponentByID<SilverDatePicker>("5a62f3b8-7b8c-4e12-b690-3c2f417e2cc9");                        //Checking Suggestions        
                SilverDatePicker TextBoxWithCalenderOption = runFlowPage.GetComponentByID<SilverDatePicker>("5ed3ff96-25b1-4afb-b422-0d02c818a9e1");                          //Checking DatePicker

                // set Culture
                TextBoxWithSuggestionOption.DateControl.Culture = Culture;
                TextBoxWithCalenderOption.DateControl.Culture = Culture;

                SilverButton submitButton = runFlowPage.GetComponentByID<SilverButton>("49d84e09-b497-4539-983b-a749c81adb28");
                #endregion

                #region Assert TurnOff Suggestion Properties
                FrameworkUnitTestAssertion.Assert(TextBoxWithSuggestionOption.IsLoaded, "DatePicker with 'turnOffAllSuggestions' true is not loaded on the 'Properties Test Form'");
                TextBoxWithSuggestionOption.DataName = "Date Picker Without Suggestions";
                // 'test' is typed as input; the assertion below requires that no tooltip opens for
                // it.
                TextBoxWithSuggestionOption.DateControl.OpenToolTipForText("test");

                // Assert tooltip does not open even if some wrong input is given                
                FrameworkUnitTestAssertion.Assert(!TextBoxWithSuggestionOption.DateControl.SuggestionTooltip.IsToolTipOpened(),"'turnOffAllSuggestions' property is not working on DatePicker. The suggestions are working even if 'turnOffAllSuggestions' is true.");
                
                // submit the page to show the required validation 
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();

                // assert the required validation is displayed as datePicker is null 
                FrameworkUnitTestAssertion.Assert(TextBoxWithSuggestionOption.HasRequiredValidation(), "Required validation is not appear on DatePicker with 'turnOffAllSuggestions' property true, even if the provided value was incorrect.");

                TextBoxWithSuggestionOption.DateControl.OpenCalendarAndSelectDate(DateTime.Now);//select correct value
                FrameworkUnitTestAssertion.Assert(TextBoxWithSuggestionOption.WaitUntilAllValidationsGone(), "Required validation present on DatePicker even if the date is selected using calendar.");// wait is added to let the validation removed casefully

                // Assert tooltip does not open even if some wrong input is given         
                TextBoxWithSuggestionOption.SetFocus();  // Need to click on textbox set focus of mouse to show validation (as mouse is already focused due to calender ) 
                TextBoxWithSuggestionOption.AppendText(Keys.Backspace); // creates wrong input which will show wrong input
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();// wait for form to re submit because there is validation as empty textBox

                // assert the validation with the 
                FrameworkUnitTestAssertion.Assert(TextBoxWithSuggestionOption.HasRequiredValidation(), "Required validation is not appear on DatePicker with 'turnOffAllSuggestions' property true, even if the provided value was incorrect.");
                #endregion

                #region Assert TurnOffCalendar Property
                // Negated: the calendar icon must not be visible on this picker.
                FrameworkUnitTestAssertion.Assert(!TextBoxWithCalenderOption.DateControl.IsDatePickerIconVisible(), "'Turn Off DatePicker' property is not working on DatePicker. The date picker icon is visible even if 'Turn Off DatePicker' is true.");
                TextBoxWithCalenderOption.DateControl.OpenToolTipForText("today");                

                // Select Option from from Tooltip
                FrameworkUnitTestAssertion.Assert(TextBoxWithCalenderOption.DateControl.SuggestionTooltip.IsToolTipOpened(),"ToolTip is not working on DatePicker with 'Turn Off DatePicker' property true.");
                // SelectToolTipSuggestion accepts the 'today' suggestion without any calendar. The
                // value is then compared with today's date with no time part.
                TextBoxWithCalenderOption.DateControl.SuggestionTooltip.SelectToolTipSuggestion();

                DateTime date = System.DateTime.Now; // today
                // assert date is selected in the given inout
                FrameworkUnitTestAssertion.Assert(TextBoxWithCalenderOption.DateControl.HasDateTimeValue(new DateTime(date.Year, date.Month, date.Day)), "Unable to select date from tool-tip if 'Turn Off DatePicker' property true on DatePicker.");


                #endregion
            });
        }

        /// <summary>
        /// Signs in with a separate translation account and opens the same form as
        /// DisplayAttributeTest. The default picker must show translated month, today-button, day
        /// and short-month names, while the picker with custom attributes must keep the English
        /// ones.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Open the form  with required argument 'reference name' and other information is passed in the constructor
                RunFlowPage runFlowPage = new RunFlowPage(driver, "1156372d-af1c-11e7-9c03-902b34cd2d01", "TRANSLATION ACCOUNT", "<password>");
                runFlowPage.WaitForPortalSpinner();

                #region Controls
                // Get the control which is needs to be tested
                SilverDatePicker DefaultDatePicker = runFlowPage.GetComponentByID<SilverDatePicker>("a551fb34-00d3-4846-91be-23e463c91b7b"); // Default textbox
                SilverDatePicker TextBoxWithCustomAttributes = runFlowPage.GetComponentByID<SilverDatePicker>("34f60a81-6a85-415f-b9aa-7cc0345d8e41"); // textbox with a custom attributes assigned
                #endregion

                #region Assert
                // CurrentMonth is expected to read December on both pickers, translated on this
                // one and untranslated on the second.
                FrameworkUnitTestAssertion.Assert(DefaultDatePicker.DateControl.CurrentMonth == "Dekabr'", "Fail: SilverDatePicker expected to have translated month name, Expected: 'Dekabr'', Actual: '" + DefaultDatePicker.DateControl.CurrentMonth + "'");
                FrameworkUnitTestAssertion.Assert(DefaultDatePicker.DateControl.TodayText == "segodnya", "Fail: SilverDatePicker expected to have translated 'Today' button name, Expected: 'segodnya', Actual: '" + DefaultDatePicker.DateControl.TodayText + "'");
                // Index 0 is Sunday for both the short name and the full title, as the second
                // picker's 'Su' and 'Sunday' show.
                FrameworkUnitTestAssertion.Assert(DefaultDatePicker.DateControl.GetShortDayName(0) == "Vo", "Fail: SilverDatePicker expected to have translated short day name, Expected: 'Vo', Actual: '" + DefaultDatePicker.DateControl.GetShortDayName(0) + "'");
                FrameworkUnitTestAssertion.Assert(DefaultDatePicker.DateControl.GetDayTitle(0) == "Voskresen", "Fail: SilverDatePicker expected to have translated day title, Expected: 'Voskresen', Actual: '" + DefaultDatePicker.DateControl.GetDayTitle(0) + "'");
                // GetShortMonthName takes 12 for December, so months are numbered from 1 while day
                // indexes start at 0.
                string shortMonth = DefaultDatePicker.DateControl.GetShortMonthName(12);
                FrameworkUnitTestAssertion.Assert(shortMonth == "Dek", "Fail: SilverDatePicker expected to have translated short month name, Expected: 'Dek', Actual: '" + shortMonth + "'");

                // The first picker's calendar is closed before the second picker's texts are read.
                DefaultDatePicker.DateControl.CloseCalendar();
                FrameworkUnitTestAssertion.Assert(TextBoxWithCustomAttributes.DateControl.CurrentMonth == "December", "Fail: SilverDatePicker not expected to have translated month name, Expected: 'December', Actual: '" + TextBoxWithCustomAttributes.DateControl.CurrentMonth + "'");
                FrameworkUnitTestAssertion.Assert(TextBoxWithCustomAttributes.DateControl.TodayText == "Today", "Fail: SilverDatePicker not expected to have translated 'Today' button name, Expected: 'Today', Actual: '" + TextBoxWithCustomAttributes.DateControl.TodayText + "'");
                FrameworkUnitTestAssertion.Assert(TextBoxWithCustomAttributes.DateControl.GetShortDayName(0) == "Su", "Fail: SilverDatePicker not expected to have translated short day name, Expected: 'Su', Actual: '" + TextBoxWithCustomAttributes.DateControl.GetShortDayName(0) + "'");
                FrameworkUnitTestAssertion.Assert(TextBoxWithCustomAttributes.DateControl.GetDayTitle(0) == "Sunday", "Fail: SilverDatePicker not expected to have translated day title, Expected: 'Sunday', Actual: '" + TextBoxWithCustomAttributes.DateControl.GetDayTitle(0) + "'");
                shortMonth = TextBoxWithCustomAttributes.DateControl.GetShortMonthName(12);
                FrameworkUnitTestAssertion.Assert(shortMonth == "Dec", "Fail: SilverDatePicker not expected to have translated short month name, Expected: 'Dec', Actual: '" + shortMonth + "'");
                #endregion
            });
        }
        #endregion
    }
}
