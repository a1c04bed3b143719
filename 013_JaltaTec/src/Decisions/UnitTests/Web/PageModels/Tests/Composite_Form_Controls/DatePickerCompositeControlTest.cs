/*
 * Drives a browser through several date picker test forms, with one NUnit test per form: loading
 * and default values, enabled and visible states, data flow between pickers, validation, outcome
 * rules, key triggers, translation and tab order. Each test passes a lambda to
 * WebTestRunner.RunTest, opens its flow with RunFlowPage under the fixture's UserId and Password,
 * waits for the portal spinner, and then looks up controls by element id. Most tests give their
 * date pickers the fixture's Culture before any date is read or entered. Culture, UserId and
 * Password are virtual, so a derived fixture can rerun these tests in another locale with another
 * account.
 */
using System;

using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Remote;

using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests;


namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// This test suit covers the PickerCompositeControl functionalities
    /// <seealso cref="DatePickerCompositeControl"/>
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public class DatePickerCompositeControlTest
    {
        /// <summary>
        /// Default locale for the pickers. A derived fixture overrides it together with the
        /// account, and every test that sets a picker's culture reads this property rather than a
        /// fixed string.
        /// </summary>
        public virtual String Culture
        {
            get { return @"en-US"; }
        }

        /// <summary>
        /// The account every test signs in with, except TranslationTest, which uses fixed
        /// credentials of its own.
        /// </summary>
        public virtual String UserId
        {
            get { return @"admin@testsite.example"; }
        }

        public virtual String Password
        {
            get { return @"<admin-password>"; }
        }


        /// <summary>
        /// This test case covers getting/setting value to picker and the Help messages. 
        /// In this test,
        /// 1) Help Messages are checked after loading the flow
        /// 2) Setting Valid value via setting and asserting the value.
        /// 3) Asserting the Label text
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The lambda receives the driver for one browser session, and every lookup and
            // assertion inside it runs against that flow run.
            WebTestRunner.RunTest(driver =>
                {
                    // Starts the flow under the fixture's account. The spinner wait comes before
                    // any lookup so that controls are searched for on the rendered form.
                    var runflow = new RunFlowPage(driver, "b550082f-39e5-11eb-aa81-408d5c973c5c", UserId, Password);
                    runflow.WaitForPortalSpinner();

                    // As the load messages below name them, these three pickers take their
                    // defaults from a static input, a flow designer constant and flow input.
                    var datePicker = runflow.GetComponentByID<DatePickerCompositeControl>("6b594d74-123c-4cb9-9576-0900b9c50cb2");
                    var picker2 = runflow.GetComponentByID<DatePickerCompositeControl>("9d6b211d-4f70-4dc1-8a7f-7d251f2a7016");
                    var picker3 = runflow.GetComponentByID<DatePickerCompositeControl>("c55dc1a6-218a-4516-8315-c6f43d37de45");

                    // The culture must be set on each picker before any date below is asserted or
                    // entered, so the same DateTime expectations hold whichever locale the fixture
                    // uses.
                    datePicker.Culture    = Culture;
                    picker2.Culture       = Culture;
                    picker3.Culture       = Culture;

                    var submitData = runflow.GetComponentByID<ButtonCompositeControl>("91b5a1ff-eac3-4a67-af67-01e6c61b3509");

                    FrameworkUnitTestAssertion.Assert(datePicker.IsLoaded, "Date Picker with static input is not loaded on 'Basic Test Form' inside 'DatePickerCompositeControl' folder");
                    FrameworkUnitTestAssertion.Assert(picker2.IsLoaded, "Date Picker with Constant DateTime is not loaded on 'Basic Test Form' inside 'DatePickerCompositeControl' folder");
                    FrameworkUnitTestAssertion.Assert(picker3.IsLoaded, "Date Picker with Input From Flow is not loaded on 'Basic Test Form' inside 'DatePickerCompositeControl' folder");

                    // Only the first picker's help message is compared with the shared constant.
                    // The other two are checked for load, value and label only.
                    FrameworkUnitTestAssertion.Assert(datePicker.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '"+ WebTestConstants.HelpMessage +"' and actual is '"+datePicker.HelpMessage+"'");

                    // Expected defaults: 26 Sep 2017 for the static input, 27 Sep 2017 for the
                    // constant, and 20 Sep 2017 for the flow input.
                    DateTime enteredDateTime = new DateTime(2017, 9, 26);
                    datePicker.AssertDateTimeValueMatched(enteredDateTime);
                    datePicker.AssertLabelText("Static Input");

                    DateTime dateFromFlowDesignerConstant = new DateTime(2017, 9, 27);
                    picker2.AssertDateTimeValueMatched(dateFromFlowDesignerConstant);
                    picker2.AssertLabelText("DateFromFlowDesignerConstant");

                    picker3.AssertDateTimeValueMatched(new DateTime(2017, 9, 20));

                    //Setting new value
                    enteredDateTime = new DateTime(2016, 8, 5);
                    // Picking 5 Aug 2016 from the calendar and reading it back tests the selection
                    // path, while picker3 below tests the typed path.
                    datePicker.SelectDate(enteredDateTime);
                    datePicker.AssertDateTimeValueMatched(enteredDateTime);

                    // Typed as raw digits. Day and month are both 11, so "11112012" must read as
                    // 11 Nov 2012 whether the locale puts the month first (en-US) or the day first
                    // (de-DE).
                    picker3.Text = "11112012";
                    var expectedDateTime = new DateTime(2012, 11, 11);
                    picker3.AssertDateTimeValueMatched(expectedDateTime);

                    // Submitting and waiting for the next form carries the changed values over.
                    // The controls are then looked up again on that form, because the old handles
                    // belong to the page that was replaced.
                    submitData.Click();
                    runflow.WaitForFormSubmit();

                    //In above Assertion, we verified Getting Default Value. Here, we verify is the input hold the changed value or not.
                    //Reloading the Page and also assert for the input value again to verify the input value set
                    var datePickerMF = runflow.GetComponentByID<DatePickerCompositeControl>("6b594d74-123c-4cb9-9576-0900b9c50cb2");
                    var picker2MF    = runflow.GetComponentByID<DatePickerCompositeControl>("9d6b211d-4f70-4dc1-8a7f-7d251f2a7016");
                    var picker3MF    = runflow.GetComponentByID<DatePickerCompositeControl>("c55dc1a6-218a-4516-8315-c6f43d37de45");

                    // Newly fetched controls have no culture yet, so it is set again before their
                    // dates are asserted.
                    datePickerMF.Culture  = Culture;
                    picker2MF.Culture     = Culture;
                    picker3MF.Culture     = Culture;

                    FrameworkUnitTestAssertion.Assert(datePickerMF.IsLoaded, "DatePicker on 'Data Picker mapping Form' is not loaded");

                    // Expected after the submit: the picked 5 Aug 2016, the unchanged 27 Sep 2017
                    // constant, and the typed 11 Nov 2012.
                    datePickerMF.AssertDateTimeValueMatched(enteredDateTime);
                    picker2MF.AssertDateTimeValueMatched(dateFromFlowDesignerConstant);
                    picker3MF.AssertDateTimeValueMatched(expectedDateTime);
                });
        }

        /// <summary>
        /// This test case covers the the visibility  of the picker. It covers the following scenario
        /// 1) Picker enabled/disabled/hidden basing on a bool value input
        /// 2) Sets value to format yyyy/MM/dd and asserts.
        /// 3) Selects value from Calender and assert
        /// </summary>
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    // This flow is the same one that TranslationTest and TabbingTest open.
                    var runflow = new RunFlowPage(driver, "61924987-39f4-11eb-aa81-408d5c973c5c", UserId, Password);
                    runflow.WaitForPortalSpinner();

                    var firstPicker = runflow.GetComponentByID<DatePickerCompositeControl>("1fca106b-23cd-4f55-8d1a-a5bbdcd7f5e2");
                    var disabledPicker = runflow.GetComponentByID<DatePickerCompositeControl>("d6d3550b-3714-4342-a1c8-d358bdbe605c");
                    var hiddenPicker = runflow.GetComponentByID<DatePickerCompositeControl>("f054b53e-f087-4e27-b368-b5d821addaf1");
                    var picker1 = runflow.GetComponentByID<DatePickerCompositeControl>("8b9a0d6c-62f9-4d0f-840e-e241960ace2c");
                    var picker2 = runflow.GetComponentByID<DatePickerCompositeControl>("11337dcd-74dd-4866-91e8-4ac13cf96aeb");
                    var formatPicker = runflow.GetComponentByID<DatePickerCompositeControl>("22877ffc-8831-430c-8331-5881dd0fd09f");

                    // Only formatPicker's dates are checked, so only it gets the culture. The
                    // other four pickers are checked for their state alone.
                    formatPicker.Culture = Culture;

                    // Two pickers are expected to be disabled and two hidden as soon as the form
                    // loads.
                    disabledPicker.EnsureControlIsDisabled();
                    hiddenPicker.EnsureControlIsHidden();
                    picker1.EnsureControlIsDisabled();
                    picker2.EnsureControlIsHidden();


                    // This picker shows dates as yyyy/MM/dd whatever the Culture, so its default
                    // must read 2016/11/25.
                    formatPicker.AssertUntilTextMatch("2016/11/25");


                    // Picking 23 May 2014 must render with a zero-padded month and day,
                    // 2014/05/23.
                    formatPicker.SelectDate(new DateTime(2014, 5, 23));
                    formatPicker.AssertUntilTextMatch("2014/05/23");

                });
        }

        /// <summary>
        /// This test covers the following scenario by setting values into the picker and expecting the value is set in the data label on
        /// page load, on value change, on focus in & out and also after every 5 seconds
        /// <seealso cref="DatePickerCompositeControl"/>
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    // Each of the five data pickers gets its value from the form on a different
                    // trigger: page load, a timed refresh, focus entering it, a change in
                    // pickerChange, or pickerChange losing focus.
                    var runflow = new RunFlowPage(driver, "d869a54f-3a10-11eb-aa81-408d5c973c5c", UserId, Password);
                    runflow.WaitForPortalSpinner();

                    var dataFromPageOnLoadPicker = runflow.GetComponentByID<DatePickerCompositeControl>("f99c0b60-fb84-4433-8639-cfb8a22eec19");
                    var dataFromEverySecondPicker = runflow.GetComponentByID<DatePickerCompositeControl>("1711d681-4418-42cb-a4a8-2f7b288b888f");
                    var dataFromEnterPicker = runflow.GetComponentByID<DatePickerCompositeControl>("481f5565-d7f8-4596-bc38-c2f1799cb30f");
                    var dataFromChangePicker = runflow.GetComponentByID<DatePickerCompositeControl>("986ca94a-9db5-4be3-a73b-f392a7f096e3");
                    var dataFromExitPicker = runflow.GetComponentByID<DatePickerCompositeControl>("a98ca842-6158-41bc-ae1f-d9e88d97c5d5");
                        
                    var pickerChange =  runflow.GetComponentByID<DatePickerCompositeControl>("1bc5cdd3-4ef4-4856-add5-34a4d014b181");

                    var submitData = runflow.GetComponentByID<ButtonCompositeControl>("52f025e8-d5b9-4810-97f0-7d3630997f90");

                    // pickerChange is given the culture along with the five targets because a date
                    // is selected in it below.
                    dataFromPageOnLoadPicker.Culture  = Culture;
                    dataFromEverySecondPicker.Culture = Culture;
                    dataFromEnterPicker.Culture       = Culture;
                    dataFromChangePicker.Culture      = Culture;
                    dataFromExitPicker.Culture        = Culture;
                    pickerChange.Culture              = Culture;


                    // The on-load picker must hold 2 Feb 2011 as soon as the form is ready, with
                    // no user action.
                    var expectedDatetime = new DateTime(2011, 2, 2);
                    dataFromPageOnLoadPicker.AssertDateTimeValueMatched(expectedDatetime);
                    dataFromPageOnLoadPicker.AssertLabelText("Get value on startup");

                    // The timed picker shows 12 Dec 2020 only after its periodic refresh, which is
                    // why this is the one check that passes an extra argument, 7.
                    dataFromEverySecondPicker.AssertDateTimeValueMatched(new DateTime(2020, 12, 12), 7);
                    dataFromEverySecondPicker.AssertLabelText("Get value after 5 sec");

                    // Focusing this picker is itself the trigger, after which its value must
                    // become 3 Mar 2011.
                    dataFromEnterPicker.SetFocus();
                    dataFromEnterPicker.AssertDateTimeValueMatched(new DateTime(2011, 3, 3));
                    dataFromEnterPicker.AssertLabelText("Get Value on Enter");

                    // Picking 13 Feb 2011 in pickerChange must show up in the change-driven picker
                    // without any further action.
                    expectedDatetime = new DateTime(2011, 2, 13);
                    pickerChange.SelectDate(expectedDatetime);
                    dataFromChangePicker.AssertDateTimeValueMatched(expectedDatetime);
                    dataFromChangePicker.AssertLabelText("Get value on value change");

                    // SetFocus followed by Tabout makes pickerChange lose focus, which must fill
                    // the exit-driven picker with the same 13 Feb 2011.
                    pickerChange.SetFocus();
                    pickerChange.Tabout();
                    dataFromExitPicker.AssertDateTimeValueMatched(expectedDatetime);
                    dataFromExitPicker.AssertLabelText("Get value on Exit");
                });
        }

        /// <summary>
        /// This test case covers the visibility checks by hiding/disabling picker basing on another picker's input value
        /// <seealso cref="DatePickerCompositeControl"/>
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    var runflow = new RunFlowPage(driver, "9bb5b884-3a1c-11eb-aa81-408d5c973c5c", UserId, Password);
                    runflow.WaitForPortalSpinner();

                    // pickers is the input that drives this form, and the other pickers change
                    // state according to the date it holds.
                    var pickerInvisibleInitial          = runflow.GetComponentByID<DatePickerCompositeControl>("6c8e3dde-1f21-4a10-8122-b1c0071edab8");
                    var pickers                         = runflow.GetComponentByID<DatePickerCompositeControl>("2cd426b3-b073-4f75-b4d2-6f5fc855e3f4");

                    var pickerHideWhenDate              = runflow.GetComponentByID<DatePickerCompositeControl>("77589cca-73c3-4fda-8e0d-5be927fc4665");

                    var pickerDisable                   = runflow.GetComponentByID<DatePickerCompositeControl>("83eed6ee-9911-401d-b817-84f657b1c5f4");
                    var pickerEnableWhenDate            = runflow.GetComponentByID<DatePickerCompositeControl>("1c38daef-76d1-453c-bfbf-c03a9de2f4dc");
                    var submitDataButton                = runflow.GetComponentByID<ButtonCompositeControl>("2d7f2601-6d34-4b69-bac2-f79773c71fe4");

                    pickerInvisibleInitial.Culture      = Culture;
                    pickers.Culture                     = Culture;
                    pickerHideWhenDate.Culture          = Culture;
                    pickerDisable.Culture               = Culture;
                    pickerEnableWhenDate.Culture        = Culture;

                    // pickerInvisibleInitial must be disabled when the form loads.
                    pickerInvisibleInitial.EnsureControlIsDisabled();

                    // Before any date is picked, pickerEnableWhenDate must be hidden. Picking 5
                    // Nov 2009 and leaving the field must then make it visible.
                    pickers.SetFocus();
                    pickerEnableWhenDate.EnsureControlIsHidden();
                    pickers.SelectDate(new DateTime(2009, 11, 5));
                    pickers.Tabout();

                    pickers.SetFocus();
                    pickerEnableWhenDate.EnsureControlIsVisible();
                    // With 5 Nov 2030 picked, pickerHideWhenDate must be disabled. The spinner
                    // wait lets the rule finish before Tabout, after which pickerDisable must be
                    // hidden.
                    pickers.SelectDate(new DateTime(2030, 11, 5));


                    pickerHideWhenDate.EnsureControlIsDisabled();
                    pickers.SetFocus();

                    runflow.WaitUntilSpinnerGone();

                    pickers.Tabout();
                    pickerDisable.EnsureControlIsHidden();


                    // Picking 5 Nov 2006 reverses both states: pickerHideWhenDate is enabled again
                    // and, after focus and Tabout, pickerDisable is visible again.
                    pickers.SelectDate(new DateTime(2006, 11, 5));
                    pickerHideWhenDate.EnsureControlIsEnabled();
                    pickers.SetFocus();

                    pickers.Tabout();
                    pickerDisable.EnsureControlIsVisible();
                });
        }

        /// <summary>
        /// This test validates following scenarios
        /// 1. FatalValidation
        /// 2. WarningValidation
        /// 3. RequiredValidation
        /// 4. FatalValidationSetFocus
        /// 5. ValidationFailOnWarning
        /// 6. ValidationFailOnFatal
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    var runflow = new RunFlowPage(driver, "e8eb2faf-3a20-11eb-aa81-408d5c973c5c", UserId, Password);
                    runflow.WaitForPortalSpinner();
                    // The message expected from the required-field check once submit has been
                    // clicked.
                    string reqruiredValidationMessage = "CheckRequiredValidation";

                    var pickerClearValue                       = runflow.GetComponentByID<DatePickerCompositeControl>("5dfd09d9-62b4-4a6b-9b94-99d1afafc649");
                    var pickerFatalValidation                  = runflow.GetComponentByID<DatePickerCompositeControl>("63df0d94-721e-448a-a48e-4403070650a1");

                    var pickerWarningValidation                = runflow.GetComponentByID<DatePickerCompositeControl>("ccc8a5c8-5c24-4427-80bf-cef7072f59e6");

                    var pickerRequiredValidation               = runflow.GetComponentByID<DatePickerCompositeControl>("71e1d8fd-f490-45c2-bd42-224327528f2b");

                    var pickerFatalValidationSetFocus            = runflow.GetComponentByID<DatePickerCompositeControl>("8ca9b49c-b551-453d-941b-da32f853a28e");

                    var pickerValidationFailOnWarning          = runflow.GetComponentByID<DatePickerCompositeControl>("702e3ab0-b3bf-40a9-ae6f-b21efb9ddc8a");

                    var pickerValidationFailOnFatal            = runflow.GetComponentByID<DatePickerCompositeControl>("8a593cec-d657-4d95-8697-9ab38ed8c115");

                    var submitData                             = runflow.GetComponentByID<ButtonCompositeControl>("a7c71be4-d167-452a-ac1b-61a79dd826dd");

                    pickerClearValue.Culture                         = Culture;
                    pickerFatalValidation.Culture                    = Culture;
                    pickerWarningValidation.Culture                  = Culture;
                    pickerRequiredValidation.Culture                 = Culture;
                    pickerFatalValidationSetFocus.Culture            = Culture;
                    pickerValidationFailOnWarning.Culture            = Culture;
                    pickerValidationFailOnFatal.Culture              = Culture;

                    // The fatal and warning validations are expected on load, before any input is
                    // given.
                    pickerFatalValidation.AssertHasFatalValidation();
                    // The fatal rule's message gives 12/12/2011 as the upper bound. Later dates
                    // such as 2 Feb 2025 trip it below, and earlier ones such as 2 Feb 2005 clear
                    // it.
                    pickerFatalValidation.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");

                    pickerWarningValidation.AssertHasWarningValidation();
                    pickerWarningValidation.AssertHasWarningValidationWithMessage("Year is not greater than 2015");

                    // The required validation is asserted only after a submit attempt, so the
                    // button is clicked first.
                    submitData.Click();
                    pickerRequiredValidation.AssertHasRequiredValidation(reqruiredValidationMessage);

                    // Focusing this picker must show its fatal message. Picking 2 Feb 2005, which
                    // is before the bound, and focusing again must then leave no validation.
                    pickerFatalValidationSetFocus.SetFocus();
                    pickerFatalValidationSetFocus.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");
                    pickerFatalValidationSetFocus.SelectDate(new DateTime(2005, 2, 2));
                    pickerFatalValidationSetFocus.SetFocus();
                    pickerFatalValidationSetFocus.EnsureNoValidation();


                    // SetFocus followed by Tabout fires this picker's check, which must report the
                    // same fatal message.
                    pickerValidationFailOnWarning.SetFocus();
                    pickerValidationFailOnWarning.Tabout();
                    pickerValidationFailOnWarning.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");

                    // 2 Feb 2025 is after the 12/12/2011 bound and must fail. 2 Feb 2005 is before
                    // it and must clear the validation.
                    pickerValidationFailOnFatal.SelectDate(new DateTime(2025, 2, 2));
                    pickerValidationFailOnFatal.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");
                    pickerValidationFailOnFatal.SelectDate(new DateTime(2005, 2, 2));
                    pickerValidationFailOnFatal.EnsureNoValidation();

                    // Clear must leave the input text empty.
                    pickerClearValue.Clear();
                    pickerClearValue.AssertUntilTextMatch(string.Empty);
                });
        }

        /// <summary>
        /// This test performs order outcome checks
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Each step below sets 4 Feb 2007 on one picker and waits for the form submit that
                // its outcome rule causes. It then clicks the button with id 449b7b58 and waits
                // again before the next picker is used.
                var runflow = new RunFlowPage(driver, "33101fcc-3a22-11eb-aa81-408d5c973c5c", UserId, Password);
                runflow.WaitForPortalSpinner();

                var pickerFatalToDateTrigger                  = runflow.GetComponentByID<DatePickerCompositeControl>("1cdbc143-75cc-43d0-a59b-fdbe31a5aa2d");
                var pickerFatalToDateRangeTrigger             = runflow.GetComponentByID<DatePickerCompositeControl>("d1fd981b-3536-45ce-a08f-473127f62c19");

                var inputSetter                               = runflow.GetComponentByID<DatePickerCompositeControl>("78a1b6e9-247b-4053-8772-ea6363c6c52b");
                var submitDataButton                          = runflow.GetComponentByID<ButtonCompositeControl>("3b894743-6665-4da6-91d9-3e18a09cd0e5");

                // The date is picked and then the picker is focused, and the test waits for the
                // submit that follows.
                inputSetter.SelectDate(new DateTime(2007, 2, 4));
                inputSetter.SetFocus();
                runflow.WaitForFormSubmit();

                // This button is looked up on the current form every time because each wait
                // replaces the page.
                var setPickerOnLoadInputAndReload                  = runflow.GetComponentByID<ButtonCompositeControl>("449b7b58-53d9-47aa-b3c6-8c79b8584c1a");
                setPickerOnLoadInputAndReload.Click();
                runflow.WaitForFormSubmit();


                // Handles from before a submit belong to the replaced form, so each trigger picker
                // is fetched again before a date is selected in it.
                pickerFatalToDateTrigger                   = runflow.GetComponentByID<DatePickerCompositeControl>("1cdbc143-75cc-43d0-a59b-fdbe31a5aa2d");
                pickerFatalToDateTrigger.SelectDate(new DateTime(2007, 2, 4));
                runflow.WaitForFormSubmit();

                setPickerOnLoadInputAndReload              = runflow.GetComponentByID<ButtonCompositeControl>("449b7b58-53d9-47aa-b3c6-8c79b8584c1a");
                setPickerOnLoadInputAndReload.Click();
                runflow.WaitForFormSubmit();

                pickerFatalToDateRangeTrigger                      = runflow.GetComponentByID<DatePickerCompositeControl>("d1fd981b-3536-45ce-a08f-473127f62c19");
                // This trigger also needs focus and Tabout after the date is picked before the
                // submit wait.
                pickerFatalToDateRangeTrigger.SelectDate(new DateTime(2007, 2, 4));
                pickerFatalToDateRangeTrigger.SetFocus();
                pickerFatalToDateRangeTrigger.Tabout();
                runflow.WaitForFormSubmit();

                setPickerOnLoadInputAndReload              = runflow.GetComponentByID<ButtonCompositeControl>("449b7b58-53d9-47aa-b3c6-8c79b8584c1a");
                setPickerOnLoadInputAndReload.Click();
                runflow.WaitForFormSubmit();
            });
        }

        /// <summary>
        /// This test covers the key triggers of the picker: pressing the keys A, B, C and D in the picker
        /// each fires a different action on the form
        /// <seealso cref="DatePickerCompositeControl"/>
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    var runflow = new RunFlowPage(driver, "2536a82f-3b87-11eb-aa81-408d5c973c5c", UserId, Password);
                    runflow.WaitForPortalSpinner();

                    // Keys are sent only to pickerTriggerOnA. pickerTriggerOnB and label show what
                    // each key did.
                    var pickerTriggerOnA    = runflow.GetComponentByID<DatePickerCompositeControl>("d655d450-21bc-4d94-9bbc-c1e0ca2f98c3");
                    var pickerTriggerOnB    = runflow.GetComponentByID<DatePickerCompositeControl>("64109299-562f-4674-8fb3-9e304c6709ad");
                    var label               = runflow.GetComponentByID<TextBoxCompositeControl>("1b2e60cb-c30c-4d4e-b312-afb360ba892f");
                    var submitDataButton    = runflow.GetComponentByID<ButtonCompositeControl>("1b2e60cb-c30c-4d4e-b312-afb360ba892f");

                    // Pressing A must move focus to pickerTriggerOnB, which is why focus is put
                    // back on pickerTriggerOnA before every later key.
                    pickerTriggerOnA.SetFocus();
                    pickerTriggerOnA.SendKey("A");
                    pickerTriggerOnB.EnsureElementIsActive();


                    pickerTriggerOnA.SetFocus();
                    // B must raise a required validation on label with the message "Flow: value".
                    pickerTriggerOnA.SendKey("B");
                    label.AssertHasRequiredValidation("Flow: value");

                    pickerTriggerOnA.SetFocus();
                    pickerTriggerOnA.SendKey("C");
                    // After C, pickerTriggerOnB must show the fatal date message with the
                    // 12/12/2011 bound.
                    pickerTriggerOnB.AssertHasValidationWithMessage("Value should be Less than 12/12/2011");


                    pickerTriggerOnA.SetFocus();
                    pickerTriggerOnA.SendKey("D");
                    // After D, label's text must become "Hello".
                    label.AssertUntilTextMatch("Hello");
                });
        }

        /// <summary>
        /// This test verifies if the the text translation works fine for the picker labels
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    // Signs in with fixed credentials instead of UserId and Password, so a derived
                    // fixture still checks the same translated label.
                    var runflow = new RunFlowPage(driver, "61924987-39f4-11eb-aa81-408d5c973c5c", "translation@testsite.example", "<user-password>");
                    runflow.WaitForPortalSpinner();

                    var datePicker = runflow.GetComponentByID<DatePickerCompositeControl>("344ef7a3-7795-41df-ae4d-d5e9259d9cb8");

                    // The picker's label must show the translated text configured for this
                    // account.
                    datePicker.AssertLabelText("Perevod");
                });
        }


        /// <summary>
        /// This test verifies verifies the tab order of the date picker element
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest(driver =>
                {
                    var runflow = new RunFlowPage(driver, "61924987-39f4-11eb-aa81-408d5c973c5c", UserId, Password);
                    runflow.WaitForPortalSpinner();

                    // These are the same pickers as firstPicker and formatPicker in PropertiesTest
                    // and the translated picker in TranslationTest, in their tab order on the
                    // form.
                    var pickerTab1          = runflow.GetComponentByID<DatePickerCompositeControl>("1fca106b-23cd-4f55-8d1a-a5bbdcd7f5e2");
                    var pickerTab2          = runflow.GetComponentByID<DatePickerCompositeControl>("22877ffc-8831-430c-8331-5881dd0fd09f");
                    var pickerTab3          = runflow.GetComponentByID<DatePickerCompositeControl>("344ef7a3-7795-41df-ae4d-d5e9259d9cb8");
                    var submitDataButton    = runflow.GetComponentByID<ButtonCompositeControl>("947bbaf1-3e71-4f0e-bd00-8894520e9480");

                    // The first picker must have focus on load. Each picker takes two tab stops,
                    // its text input and then its calendar icon.
                    pickerTab1.EnsureElementIsActive();
                    pickerTab1.Tabout();
                    pickerTab1.EnsureCalenderIconIsActive();
                    pickerTab1.Tabout();

                    pickerTab2.EnsureElementIsActive();
                    pickerTab2.Tabout();
                    pickerTab2.EnsureCalenderIconIsActive();    
                    pickerTab2.Tabout();


                    pickerTab3.EnsureElementIsActive();
                    pickerTab3.Tabout();
                    pickerTab3.EnsureCalenderIconIsActive();
                    pickerTab3.Tabout();


                    // After the submit button, one more Tab must wrap focus back to the first
                    // picker.
                    submitDataButton.EnsureElementIsActive();
                    submitDataButton.Tabout();
                    pickerTab1.EnsureElementIsActive();
                });
        }


    }
}
