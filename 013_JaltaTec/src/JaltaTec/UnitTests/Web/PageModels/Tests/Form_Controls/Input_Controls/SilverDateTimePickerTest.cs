/*
 * Drives a date-time picker form control in a running portal flow through a browser and checks how
 * it behaves. Each test opens a flow page with the fixture's credentials inside
 * WebTestRunner.RunTest and looks up page models by component id. It gives them a culture and time
 * format, then uses calendar selection, typed text, key presses and focus changes before asserting
 * values, validations, visibility, styles and labels. Several scenarios run twice, against a
 * legacy-rules flow and an active-form-flow flow, through a shared private helper that takes the
 * opened RunFlowPage. Steps within a test depend on values left by earlier steps, so their order
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// The category attribute files this NUnit fixture under form input controls, and it derives
    /// from BaseUnitTest. Each test opens its own RunFlowPage, so no page object or picker is
    /// shared between tests. The only inputs shared across tests are the four virtual properties
    /// that follow.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    class SilverDateTimePickerTest : BaseUnitTest
    {
        /// <summary>
        /// The culture name is copied into every DateControl.Culture before any value is compared.
        /// In ToolTipTest it is also passed to CultureInfo.CreateSpecificCulture to get the date
        /// separator used when building typed inputs. Because the property is virtual, a subclass
        /// can return another name and rerun the same scenarios. With the default the separator is
        /// '/', so a typed key becomes for example 1/1/15 5:06 PM.
        /// </summary>
        public virtual string Culture {
            get { return "en-US"; }
        }
        /// <summary>
        /// The login is passed to every RunFlowPage in the fixture except TranslationTest, which
        /// supplies its own account strings. Overriding it in a subclass changes the user for all
        /// other tests at once.
        /// </summary>
        public virtual string UserId {
            get { return "admin@testportal.example"; }
        }
        /// <summary>
        /// Paired with UserId and passed beside it to each RunFlowPage. TranslationTest does not
        /// use it, for the same reason it does not use UserId.
        /// </summary>
        public virtual string Password {
            get { return "<ADMIN_PASSWORD>"; }
        }
        /// <summary>
        /// Assigned to the TimeFormat property of every picker page model before values are read or
        /// chosen. The default returns the 12-hour option, and a subclass can override it together
        /// with Culture.
        /// </summary>
        public virtual TimeFormats TimeFormat {
            get { return TimeFormats.Use12HourFormat; }
        }
        /// <summary>
        /// Checks the three kinds of initial value on one form: static, constant through a
        /// value-change data flow, and flow input. It then checks calendar selection and the
        /// mapping of the chosen value onto a second form after submit. Last, the calendar popup
        /// must close when focus goes back to the text box.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All browser work happens inside the lambda given to WebTestRunner.RunTest. The
            // driver it receives is the only handle passed on to RunFlowPage.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow named by this identifier string with the fixture's credentials.
                // TimeSliderTest and PropertiesTest open the same identifier and look up the same
                // static picker and button ids, so changing this first form affects all three
                // tests.
                var SilverDateTimePickerTestPage = new RunFlowPage(driver, "7cf3029f-a2cb-11e7-9c02-902b34cd2d01", UserId, Password);
                // The wait for the portal spinner comes before any GetComponentByID, so the
                // lookups run after the page's loading phase.
                SilverDateTimePickerTestPage.WaitForPortalSpinner();
                // Each page model wraps the component with the given id on the current form. The
                // four pickers and the button all belong to the first form, so they are fetched
                // before the button click moves the flow on.
                var dateTimePickerWithStaticInput = SilverDateTimePickerTestPage.GetComponentByID<SilverDateTimePicker>("2785f7ea-1e60-4167-943d-d634af9bf218");
                var dateTimePickerWithValueChangeDataFlow = SilverDateTimePickerTestPage.GetComponentByID<SilverDateTimePicker>("e5df81c0-35c7-4b86-8302-cab813a0f015");
                var dateTimePickerWithFlowInput = SilverDateTimePickerTestPage.GetComponentByID<SilverDateTimePicker>("3eaa0c38-e541-439d-ba05-df3403a2586b");
                var dateTimePickerWithAutoRunDataFlow = SilverDateTimePickerTestPage.GetComponentByID<SilverDateTimePicker>("bc011b48-c61e-44fb-aab2-7d19a6e88d48");
                var buttonOnSilverDateTimePickerTestForm = SilverDateTimePickerTestPage.GetComponentByID<SilverButton>("82bb0d87-8891-4f24-83c8-754dab8f8b2c");

                // The load checks come first, so a missing control is reported with its own
                // message before any value is read from it.
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.IsLoaded, "DateTimePicker with static input is not loaded on 'Basic Test Form' inside 'SilverDateTimePicker' folder");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithValueChangeDataFlow.IsLoaded, "DateTimePicker with Constant DateTime is not loaded on 'Basic Test Form' inside 'SilverDateTimePicker' folder");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithFlowInput.IsLoaded, "DateTimePicker with Input From Flow is not loaded on 'Basic Test Form' inside 'SilverDateTimePicker' folder");

                // Culture and time format go to all four pickers, including the auto-run one,
                // before the first value comparison. Every check below reads or sets values
                // through these page models.
                dateTimePickerWithStaticInput.DateControl.Culture = Culture;
                dateTimePickerWithValueChangeDataFlow.DateControl.Culture = Culture;
                dateTimePickerWithFlowInput.DateControl.Culture = Culture;
                dateTimePickerWithAutoRunDataFlow.DateControl.Culture = Culture;
                dateTimePickerWithStaticInput.TimeFormat = TimeFormat;
                dateTimePickerWithValueChangeDataFlow.TimeFormat = TimeFormat;
                dateTimePickerWithFlowInput.TimeFormat = TimeFormat;
                dateTimePickerWithAutoRunDataFlow.TimeFormat = TimeFormat;

                // The expected static value is 2017-09-26 20:35:20. TimeSliderTest expects the
                // same picker to show 20:35 on its slider and then edits this date, so changing
                // the form's static value breaks both tests.
                var staticInputExpectedDate = new DateTime(2017, 9, 26, 20, 35, 20);
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.DateControl.HasDateTimeValue(staticInputExpectedDate), string.Format("Static input is not working on DateTimePicker. Expected DateTime:'{0}' Getting:'{1}'", staticInputExpectedDate, dateTimePickerWithStaticInput.DateControl.Value));

                // The failure message is built by string.Format before Assert runs. It therefore
                // shows what DateControl.Value held at that moment, next to the expected
                // 2017-09-27 13:05:01.
                var constantDateTimeInputExpectedDate = new DateTime(2017, 9, 27, 13, 5, 1);
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithValueChangeDataFlow.DateControl.HasDateTimeValue(constantDateTimeInputExpectedDate), string.Format("Constant DateAndTime input is not working on DateTimePicker. Expected DateTime:'{0}' Getting:'{1}'", constantDateTimeInputExpectedDate, dateTimePickerWithValueChangeDataFlow.DateControl.Value));

                var flowInputExpectedDate = new DateTime(2017, 9, 20, 13, 4, 42);
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithFlowInput.DateControl.HasDateTimeValue(flowInputExpectedDate), string.Format("Input from flow is not working on DateTimePicker. Expected DateTime:'{0}' Getting:'{1}'", flowInputExpectedDate, dateTimePickerWithFlowInput.DateControl.Value));

                // 2016-08-05 20:33:20 is chosen through the calendar on the static picker. The
                // mapping picker on the second form must later show the same value, so this
                // selection has to happen before the submit click below.
                var selectDateTime = new DateTime(2016, 8, 5, 20, 33, 20);
                dateTimePickerWithStaticInput.SelectDateTimeFromCalendar(selectDateTime, true);
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.DateControl.HasDateTimeValue(selectDateTime), string.Format("unable to select date form calendar on DateTimePicker. Expected DateTime:'{0}' Getting:'{1}'", selectDateTime, dateTimePickerWithStaticInput.DateControl.Value));
                // The auto-run picker is expected to hold the current time. DateTime.Now is read
                // once for the comparison and again while the message is formatted, so the
                // expected time printed on failure can be slightly later than the one compared.
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithAutoRunDataFlow.DateControl.HasDateTimeValue(DateTime.Now), string.Format("Default value is not working on DateTime picker form control. Expected DateTime:'{0}' Getting:'{1}'", DateTime.Now, dateTimePickerWithAutoRunDataFlow.DateControl.Value));

                // Submitting moves the flow to its mapping form. The lookup that follows is done
                // only after WaitForFormSubmit returns.
                buttonOnSilverDateTimePickerTestForm.Click();
                SilverDateTimePickerTestPage.WaitForFormSubmit();
                // The picker on the second form is expected to carry 2016-08-05 20:33:20, the
                // value selected on the first form before submit.
                var dateTimePickerOnSecondForm = SilverDateTimePickerTestPage.GetComponentByID<SilverDateTimePicker>("e43342f3-5bf1-4efd-b4a5-6f03fa7896d0");
                dateTimePickerOnSecondForm.DateControl.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(dateTimePickerOnSecondForm.IsLoaded, "DateTimePicker on 'DataTimePicker mapping Form' is not loaded");
                FrameworkUnitTestAssertion.Assert(dateTimePickerOnSecondForm.DateControl.HasDateTimeValue(selectDateTime), string.Format("DateTimePicker mapping is not working on forms. Expected DateTime:'{0}' Getting:'{1}'", selectDateTime, dateTimePickerOnSecondForm.DateControl.Value));

                // Opening and then refocusing checks both directions of the popup. The calendar
                // must be shown after OpenCalendar and hidden again once SetFocus puts focus back
                // in the text box.
                dateTimePickerOnSecondForm.DateControl.OpenCalendar();
                FrameworkUnitTestAssertion.Assert(dateTimePickerOnSecondForm.DateControl.IsCalenderDisplayed(), "Fail: Opening calender of datePickerOnSecondForm, but calender is not opening");
                dateTimePickerOnSecondForm.SetFocus();
                FrameworkUnitTestAssertion.Assert(!dateTimePickerOnSecondForm.DateControl.IsCalenderDisplayed(), "Fail: Calender of datePickerOnSecondForm is not closing, after clicking on textbox ");
            });
        }
        /// <summary>
        /// Runs the shared DataFlow scenario against the flow built with legacy form rules. The
        /// active-form-flow test below runs the same steps, so both flows must expose the same
        /// component ids, values and counters.
        /// </summary>
        [Test]
        public void DataFlowTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                var SilverDateTimePickerTestPage = new RunFlowPage(driver, "ae98b6ef-a38c-11e7-9c02-902b34cd2d01", UserId, Password);
                SilverDateTimePickerTestPage.WaitForPortalSpinner();
                DataFlow(SilverDateTimePickerTestPage);
            });
        }
        /// <summary>
        /// Same helper as the legacy-rules test but a different flow identifier, so any change to
        /// DataFlow affects both tests.
        /// </summary>
        [Test]
        public void DataFlowTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "cbf9dbff-948a-11ea-9cc3-902b34b3f4ae", UserId, Password);
                DataFlow(runFlowPage);
            });
        }

        /// <summary>
        /// data-flow is get triggered on particular value change and value set on to the particular date control.
        /// </summary>
        /// <param name="runFlowPage"></param>
        private void DataFlow(RunFlowPage runFlowPage)
        {
            // Every id below must exist on the first form of both data-flow flows. The number
            // spinner is only read, never edited. Its integer value is expected to go from 1 to 2,
            // and the failure messages tie this to the value-change event of the picker called
            // DTP04 in those messages.
            var staticDateTimePicker = runFlowPage.GetComponentByID<SilverDateTimePicker>("cd6ff604-c528-4007-bfc7-e4770700059f");
            var runAtStartUpDataTimePicker = runFlowPage.GetComponentByID<SilverDateTimePicker>("52504287-3224-4609-9176-418aae0bd462");
            var runAtEnterDateTimePicker = runFlowPage.GetComponentByID<SilverDateTimePicker>("23fd5b98-da30-4ced-8cc3-430c3652db68");
            var runAtExitDateTimePicker = runFlowPage.GetComponentByID<SilverDateTimePicker>("9b0fe506-3ac1-4d26-a31b-0f0e22b57a26");
            var valueChangeDataFlowDT = runFlowPage.GetComponentByID<SilverDateTimePicker>("c3a9a723-599c-4786-b442-1b8670a860a0");
            var pickerFillFromActiveFlow = runFlowPage.GetComponentByID<SilverDateTimePicker>("45f9426e-da0f-4a30-b205-ad255d0ffcdd");
            var pickerFillFromWithRunTransition = runFlowPage.GetComponentByID<SilverDateTimePicker>("b70eb941-74e2-4961-a9cc-48bd699887dd");
            var dataTimeSpinner= runFlowPage.GetComponentByID<SilverNumberSpinner>("8b9fda17-ac21-41fc-b164-5222b26e64f3");
            var btnSilverDateTimePickerTestForm= runFlowPage.GetComponentByID<SilverButton>("d9b96b01-91b1-4364-a95f-5deb64190def");
            FrameworkUnitTestAssertion.Assert(staticDateTimePicker.IsLoaded, "DateTimePicker with static input is not loaded on 'DataFlow Test Form' inside 'SilverDateTimePicker' folder");
            // Culture and time format are set on all seven pickers before the first value is read.
            // The start-up check that follows already compares a picker value.
            staticDateTimePicker.DateControl.Culture = Culture;
            runAtStartUpDataTimePicker.DateControl.Culture=Culture;
            runAtEnterDateTimePicker.DateControl.Culture = Culture;
            runAtExitDateTimePicker.DateControl.Culture = Culture;
            valueChangeDataFlowDT.DateControl.Culture = Culture;
            pickerFillFromActiveFlow.DateControl.Culture = Culture;
            pickerFillFromWithRunTransition.DateControl.Culture = Culture;
            staticDateTimePicker.TimeFormat = TimeFormat;
            runAtStartUpDataTimePicker.TimeFormat=TimeFormat;
            runAtEnterDateTimePicker.TimeFormat = TimeFormat;
            runAtExitDateTimePicker.TimeFormat = TimeFormat;
            valueChangeDataFlowDT.TimeFormat = TimeFormat;
            pickerFillFromActiveFlow.TimeFormat = TimeFormat;
            pickerFillFromWithRunTransition.TimeFormat = TimeFormat;
            //Data flow runs on start up of page.
            var runAtStartUpDataTimeExpectedValue = new DateTime(2010, 7, 15, 19, 48, 24);
            // The start-up data flow is expected to have written 2010-07-15 19:48:24. The same
            // instant is the expected value for the value-change copy checked next and for the
            // Enter and Exit triggers further down.
            FrameworkUnitTestAssertion.Assert(runAtStartUpDataTimePicker.DateControl.HasDateTimeValue(runAtStartUpDataTimeExpectedValue), $"DataFlow 'Run at StartUp' is not working on DataTimePicker. expected:'{runAtStartUpDataTimeExpectedValue}' Getting:'{runAtStartUpDataTimePicker.DateControl.Value}'");

            //When Value changed Data Flow Gets Run
            FrameworkUnitTestAssertion.Assert(valueChangeDataFlowDT.DateControl.HasDateTimeValue(runAtStartUpDataTimeExpectedValue), "Fail: DTP04 does not received expected value from data-flow triggered by value change event on DTP02");
            // The spinner must reach 1 within two seconds of the start-up fill. The next two steps
            // write the same value again and expect it to stay at 1.
            FrameworkUnitTestAssertion.Assert(dataTimeSpinner.IsIntValueMatched(1, TimeSpan.FromSeconds(2)), "Fail:Expected to have value '1',but it didn't as Value change event on DTP04 is not triggered even when value changed");

            // Reading the text and writing it straight back sets an identical value. The spinner
            // must stay at 1, so a write that changes nothing must not fire the value-change flow.
            var value = valueChangeDataFlowDT.Text;
            valueChangeDataFlowDT.Text = value;
            FrameworkUnitTestAssertion.Assert(valueChangeDataFlowDT.DateControl.HasDateTimeValue(runAtStartUpDataTimeExpectedValue), "Fail: DTP04 does not received expected value");
            FrameworkUnitTestAssertion.Assert(dataTimeSpinner.IsIntValueMatched(1, TimeSpan.FromSeconds(2)), "Fail:Expected to have value '1',but it didn't as Value change event on DTP04 is triggered even when value changed with same value");

            // Selecting the same instant from the calendar is the second write that changes
            // nothing, and the spinner is again expected to stay at 1.
            valueChangeDataFlowDT.SelectDateTimeFromCalendar(runAtStartUpDataTimeExpectedValue, true);
            FrameworkUnitTestAssertion.Assert(valueChangeDataFlowDT.DateControl.HasDateTimeValue(runAtStartUpDataTimeExpectedValue), "Fail: DTP04 does not received expected value");
            FrameworkUnitTestAssertion.Assert(dataTimeSpinner.IsIntValueMatched(1, TimeSpan.FromSeconds(2)), "Fail:Expected to have value '1',but it didn't as Value change event on DTP04 is triggered even when value changed with same value");

            // The variable is reused for 2019, so this write is a real change. The spinner must
            // move from 1 to 2, with a longer wait of five seconds.
            runAtStartUpDataTimeExpectedValue = new DateTime(2019, 7, 15, 19, 48, 24);
            valueChangeDataFlowDT.SelectDateTimeFromCalendar(runAtStartUpDataTimeExpectedValue, true);
            FrameworkUnitTestAssertion.Assert(valueChangeDataFlowDT.DateControl.HasDateTimeValue(runAtStartUpDataTimeExpectedValue), "Fail: DTP04 does not received expected value");
            FrameworkUnitTestAssertion.Assert(dataTimeSpinner.IsIntValueMatched(2, TimeSpan.FromSeconds(5)), "Fail:Expected to have value '2',but it didn't as Value change event on DTP04 is not triggered even when value changed");

            // This restores 2010-07-15 19:48:24. Without it, the Enter and Exit checks below would
            // expect the 2019 value set just above.
            runAtStartUpDataTimeExpectedValue = new DateTime(2010, 7, 15, 19, 48, 24);

            // The target picker's value is captured before Enter is pressed on the start-up picker
            // and passed to IsDateTimeSameAs afterwards. The helper therefore receives the value
            // from before the trigger.
            var currentTime = runAtEnterDateTimePicker.DateControl.Value;
            //when Enter is pressed
            runAtStartUpDataTimePicker.AppendText(Keys.Enter);
            runAtEnterDateTimePicker.DateControl.IsDateTimeSameAs(currentTime);
            FrameworkUnitTestAssertion.Assert(runAtEnterDateTimePicker.DateControl.HasDateTimeValue(runAtStartUpDataTimeExpectedValue), $"DataFlow 'Run at Enter' is not working on DataTimePicker. expected:'{runAtStartUpDataTimeExpectedValue}' Getting:'{runAtEnterDateTimePicker.DateControl.Value}'");

            //when Exits From Control
            currentTime = runAtExitDateTimePicker.DateControl.Value;
            // AppendText returns an object that exposes Tabout, so pressing Enter and leaving the
            // field happen in one chain. The exit-triggered flow is then expected to copy the 2010
            // instant into the run-at-exit picker.
            runAtStartUpDataTimePicker.AppendText(Keys.Enter).Tabout();
            runAtExitDateTimePicker.DateControl.IsDateTimeSameAs(currentTime);
            FrameworkUnitTestAssertion.Assert(runAtExitDateTimePicker.DateControl.HasDateTimeValue(runAtStartUpDataTimeExpectedValue), $"DataFlow 'Run at Exit' is not working on DataTimePicker. expected:'{runAtStartUpDataTimeExpectedValue}' Getting:'{runAtExitDateTimePicker.DateControl.Value}'");

            var staticInputExpectedDate = new DateTime(2017, 9, 27, 7, 36, 53);
            // The static picker's initial value, 2017-09-27 07:36:53, is checked before the
            // calendar selection below overwrites it. The expected text in the message is written
            // out by hand, not formatted from the variable.
            FrameworkUnitTestAssertion.Assert(staticDateTimePicker.DateControl.HasDateTimeValue(staticInputExpectedDate), $"Fail: datePickerWithStaticInput does not have initial value, expected:'9/27/2017 7:36:53' Getting:'{staticDateTimePicker.DateControl.Value}'");
            //passing DateTime
            FrameworkUnitTestAssertion.Assert(pickerFillFromActiveFlow.DateControl.HasDateTimeValue(DateTime.Now),$"Fail:Expected datetime for datePickerWithValueChangeDataFlow as '{DateTime.Now}', but Getting:'{pickerFillFromActiveFlow.DateControl.Value}'");
            //When Flows active and run through Run Flow Component
            DateTime selectDateTime = new DateTime(2016, 8, 5, 20, 33, 20);
            // Selecting 2016-08-05 20:33:20 on the static picker should run the value-change flow
            // that fills pickerFillFromActiveFlow with the same instant.
            staticDateTimePicker.SelectDateTimeFromCalendar(selectDateTime, true);
            pickerFillFromActiveFlow.DateControl.IsDateTimeSameAs(pickerFillFromActiveFlow.DateControl.Value);
            FrameworkUnitTestAssertion.Assert(pickerFillFromActiveFlow.DateControl.HasDateTimeValue(selectDateTime), $"DataFlow 'at DateTimePicker value change' is not working on DataTimePicker. expected:'{selectDateTime}' Getting:'{pickerFillFromActiveFlow.DateControl.Value}'");

            //When Flows active and run through Run Transition
            DateTime selectLegalDateTime = new DateTime(2010, 7, 15, 19, 48, 24);
            // Focusing the run-transition picker is expected to trigger its auto-run data flow.
            // IsActiveWithWait first confirms focus took hold, then HasDateTimeValueMatchWithWait
            // waits for the 2010-07-15 19:48:24 value.
            pickerFillFromWithRunTransition.SetFocus();
            FrameworkUnitTestAssertion.Assert(pickerFillFromWithRunTransition.IsActiveWithWait(),"Date Time Picker which gets data flow via auto run data flow does not get active when focusing on it");
            FrameworkUnitTestAssertion.Assert(pickerFillFromWithRunTransition.DateControl.HasDateTimeValueMatchWithWait(selectLegalDateTime),$"AutoRun DataFlow is not working on DataTimePicker. expected:'{selectLegalDateTime}' Getting:'{pickerFillFromWithRunTransition.DateControl.Value}'");

            //when using 'Now' button.
            staticDateTimePicker.CalendarTimeSlider.ClickNow();
            // The Now button is expected to replace only the time of day. The date stays at
            // 2016-08-05, the day chosen above, while hour, minute and second come from the clock.
            // For example, at 14:02:09 the expected value is 2016-08-05 14:02:09.
            selectLegalDateTime = new DateTime(selectDateTime.Year, selectDateTime.Month, selectDateTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            FrameworkUnitTestAssertion.Assert(staticDateTimePicker.DateControl.HasDateTimeValue(selectLegalDateTime), $"DataFlow is not get triggered on the click of 'now' button. expected:'{selectLegalDateTime}' Getting:'{staticDateTimePicker.DateControl.Value}'");

            // The button click moves to the second form. This helper waits with
            // WaitUntilSpinnerGone before looking up the three pickers of form 2.
            btnSilverDateTimePickerTestForm.Click();
            runFlowPage.WaitUntilSpinnerGone();
            var firstPickerOnForm2 = runFlowPage.GetComponentByID<SilverDateTimePicker>("b82b3aa1-b930-490f-992f-8156ca7afee9");
            var secondPickerOnForm2 = runFlowPage.GetComponentByID<SilverDateTimePicker>("0e656312-a12b-432b-b24e-30409132c366");
            var thirdPickerOnForm2 = runFlowPage.GetComponentByID<SilverDateTimePicker>("170c4b0b-17d8-478a-8a5c-f095057e5d90");
            FrameworkUnitTestAssertion.Assert(firstPickerOnForm2.IsLoaded, "Fail: On Form 2: First DateTimePicker is not loaded on form load");
            FrameworkUnitTestAssertion.Assert(secondPickerOnForm2.IsLoaded, "Fail: On Form 2: Second DateTimePicker is not loaded on form load");
            FrameworkUnitTestAssertion.Assert(thirdPickerOnForm2.IsLoaded, "Fail: On Form 2: Third DateTimePicker is not loaded on form load");
            firstPickerOnForm2.DateControl.Culture = Culture;
            secondPickerOnForm2.DateControl.Culture = Culture;
            thirdPickerOnForm2.DateControl.Culture = Culture;
            firstPickerOnForm2.TimeFormat = TimeFormat;
            secondPickerOnForm2.TimeFormat = TimeFormat;
            thirdPickerOnForm2.TimeFormat = TimeFormat;
            var expectedDateTime = new DateTime(2019, 12, 25, 10, 10, 10);
            // The first two pickers share one data name and get the same constant, so both must
            // show 2019-12-25 10:10:10. The two checks are joined with && into one assertion whose
            // message prints both values.
            FrameworkUnitTestAssertion.Assert(firstPickerOnForm2.DateControl.HasDateTimeValue(expectedDateTime)&& secondPickerOnForm2.DateControl.HasDateTimeValue(expectedDateTime), $"Fail: On Form 2: Value on both DateTimePicker 1 and 2 does not match, when both control has same data name and provided with constant data. Expected date on first and second DateTimePicker:{expectedDateTime} but Date On First Calendar:'{firstPickerOnForm2.DateControl.Value}' and Date On Second DateTimePicker:{secondPickerOnForm2.DateControl.Value}");


            var changedDateTime = new DateTime(2019, 12, 20, 10, 10, 10);
            // Changing the first picker to 2019-12-20 10:10:10 must reach the second picker
            // through the shared data name. It must also reach the third through the data flow
            // that their value change triggers.
            firstPickerOnForm2.DateControl.OpenCalendarAndSelectDate(changedDateTime,true);
            secondPickerOnForm2.DateControl.IsDateTimeSameAs(changedDateTime);
            FrameworkUnitTestAssertion.Assert(secondPickerOnForm2.DateControl.HasDateTimeValue(changedDateTime),$"Fail: On Form 2: DateTimePicker 2 does not get updated when changing value on the DateTimePicker 1 when both have same input data name. Expected:'{changedDateTime}' and Actual:{secondPickerOnForm2.DateControl.Value}");
            thirdPickerOnForm2.DateControl.IsDateTimeSameAs(changedDateTime);
            FrameworkUnitTestAssertion.Assert(thirdPickerOnForm2.DateControl.HasDateTimeValue(changedDateTime),$"Fail: On Form 2: DateTimePicker 3 does not get updated value via data flow, which gets trigger via DateTimePicker 1 and 2 value change event where DateTimePicker 1 and 2 have same input data name. Expected:'{changedDateTime}' and Actual:{thirdPickerOnForm2.DateControl.Value}");
        }
        /// <summary>
        /// Runs ValidationRule against legacy form rules. The active-form-flow test below uses the
        /// same helper, so every message, date limit and style value in the helper must match on
        /// both flows.
        /// </summary>
        [Test]
        public void ValidationRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                var validationTestPage = new RunFlowPage(driver, "c8cbdb58-a43c-11e7-9c02-902b34cd2d01", UserId, Password);
                validationTestPage.WaitForPortalSpinner();
                ValidationRule(validationTestPage);
            });
        }
        /// <summary>
        /// Active-form-flow counterpart of the legacy validation test; it waits for the spinner
        /// before calling the same helper.
        /// </summary>
        [Test]
        public void ValidationRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                var validationTestPage = new RunFlowPage(driver, "f2ff06f8-94fd-11ea-9cc3-902b34b3f4ae", UserId, Password);
                validationTestPage.WaitForPortalSpinner();
                ValidationRule(validationTestPage);
            });
        }
        /// <summary>
        /// To test Fatal and warning validation on valid date,control has date so no 'Required' indicator.
        /// </summary>
        /// <param name="runFlowPage"></param>

        private void ValidationRule(RunFlowPage runFlowPage)
        {
            // The first picker and pickers 2 to 9 each carry a different rule setup, identified in
            // the code only by the data names assigned later and by the failure messages. The
            // limit named in the rule messages is 09/09/2009, so 2007 and 2008 values pass while
            // DateTime.Now and 2015 values fail.
            var datePickerWithRequiredValidation = runFlowPage.GetComponentByID<SilverDateTimePicker>("6d6c548b-bc54-4c32-a58e-2eb6f4bfe2d5");
            var requiredDateTimePicker2Sdtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("deec8f28-de38-44bd-99f0-49440242c750");
            var requiredDateTimePicker3Sdtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("469c6915-9f7c-4979-8473-2261ab0747fd");
            var requiredDateTimePicker4Sdtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("99805092-ff85-4e0e-9f07-e643f7113faa");
            var requiredDateTimePicker5Sdtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("5be39456-01ad-438e-8fe8-ee141052ef4d");
            var requiredDateTimePicker6Sdtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("e202a511-8f6e-47e2-80f0-5e3c29eb452d");
            var requiredDateTimePicker7Sdtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("1fcf67fa-5f6b-4a5b-8b74-bf15d4acd228");
            var requiredDateTimePicker8Sdtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("39790057-f4a1-48b1-baec-1e264265ae30");
            var requiredDateTimePicker9Sdtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("7d393607-a8e3-4d31-8edd-e140f8dbcacb");
            var btnRequiredDateTimePickerForm = runFlowPage.GetComponentByID<SilverButton>("206c7763-ac73-4cc1-bf38-6508df885e40");


            FrameworkUnitTestAssertion.Assert(datePickerWithRequiredValidation.IsLoaded, "DateTime Picker with required validation is not loaded on the 'Validation Test Form'");

            datePickerWithRequiredValidation.DateControl.Culture = Culture;
            requiredDateTimePicker2Sdtp.DateControl.Culture = Culture;
            requiredDateTimePicker3Sdtp.DateControl.Culture = Culture;
            requiredDateTimePicker4Sdtp.DateControl.Culture = Culture;
            requiredDateTimePicker5Sdtp.DateControl.Culture = Culture;
            requiredDateTimePicker6Sdtp.DateControl.Culture = Culture;
            requiredDateTimePicker7Sdtp.DateControl.Culture = Culture;
            requiredDateTimePicker8Sdtp.DateControl.Culture = Culture;
            requiredDateTimePicker9Sdtp.DateControl.Culture = Culture;
            datePickerWithRequiredValidation.TimeFormat = TimeFormat;
            requiredDateTimePicker2Sdtp.TimeFormat = TimeFormat;
            requiredDateTimePicker3Sdtp.TimeFormat = TimeFormat;
            requiredDateTimePicker4Sdtp.TimeFormat = TimeFormat;
            requiredDateTimePicker5Sdtp.TimeFormat = TimeFormat;
            requiredDateTimePicker6Sdtp.TimeFormat = TimeFormat;
            requiredDateTimePicker7Sdtp.TimeFormat = TimeFormat;
            requiredDateTimePicker8Sdtp.TimeFormat = TimeFormat;
            requiredDateTimePicker9Sdtp.TimeFormat = TimeFormat;
            // Seven pickers are emptied through the calendar's Clear before any check, while
            // pickers 8 and 9 keep their loaded values. The emptied pickers are the ones later
            // expected to show Required after the submit click.
            datePickerWithRequiredValidation.ClearUsingCalendar();
            requiredDateTimePicker2Sdtp.ClearUsingCalendar();
            requiredDateTimePicker3Sdtp.ClearUsingCalendar();
            requiredDateTimePicker6Sdtp.ClearUsingCalendar();
            requiredDateTimePicker5Sdtp.ClearUsingCalendar();
            requiredDateTimePicker4Sdtp.ClearUsingCalendar();
            requiredDateTimePicker7Sdtp.ClearUsingCalendar();
            //Validation check for Validation rule set to run at show.
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker9Sdtp.HasValidationWithMessage("Validation Rule Broken:- Date Time Picker with rule run on form show must have value less than 09/09/2009"), "Fail : Rule run on form show, validation on dateTimePickerWithRuleRunOnFormShow is not displayed.");
            // Choosing 2008-08-08, before the limit, must clear the show-time validation on picker
            // 9. The boolean from WaitUntilAllValidationsGone is asserted, so a message that stays
            // fails here.
            requiredDateTimePicker9Sdtp.DateControl.OpenCalendarAndSelectDate(new DateTime(2008, 8, 8),true,true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker9Sdtp.WaitUntilAllValidationsGone(), "Fail : Validation is still displayed on dateTimePickerWithRuleRunOnFormShow, even after giving correct value according to rule.");

            /**
             * While starting readonly is true, hence in order to avoid Enter clicking + validation after value change causes write problem,
             * need to wait for the validation gone
             */
            //Validation check from Run trigger as key on enter while entering invalid value
            requiredDateTimePicker8Sdtp.SetFocus();
            // Only SetFocus comes before this check and no value is typed, so the Enter-trigger
            // message has to come from the value picker 8 already holds.
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker8Sdtp.HasValidationWithMessage("Date must be less than 09/09/2009"), "Validation rule on 'Enter Trigger' is not working on the DateTimePicker.");

            //Validation check from Run trigger as key on enter while entering valid value
            requiredDateTimePicker8Sdtp.SelectDateTimeFromCalendar(new DateTime(2007, 8, 8, 14, 5, 48), true);
            // A valid 2007-08-08 14:05:48 is selected and focus is returned to picker 8 before its
            // validations are expected to disappear.
            requiredDateTimePicker8Sdtp.SetFocus();
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker8Sdtp.WaitUntilAllValidationsGone(), "Validation rule with 'Enter Triger'for valid value does not work on the DateTimePicker.");

            //Fatal validation check from Run Trigger as key on Exit while entering invalid value
            requiredDateTimePicker7Sdtp.DateControl.OpenToolTip(new DateTime(2015, 5, 5, 0, 0, 0));
            // 2015-05-05 is entered through the tooltip, but the rule runs only on exit, so no
            // fatal validation may be present yet. Tabout then leaves the field, and the limit
            // message must appear.
            FrameworkUnitTestAssertion.Assert(!requiredDateTimePicker7Sdtp.HasFatalValidations(), "Fatal validation rule on Exit Trigger is not working on DateTime Picker.");
            requiredDateTimePicker7Sdtp.Tabout();
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker7Sdtp.HasValidationWithMessage("Date must be less than 09/09/2009"), "Fatal validation rule on Exit Trigger is not working on DateTime Picker.");

            //Validation check from Run Trigger as key on Exit while entering valid value
            requiredDateTimePicker7Sdtp.DateControl.OpenToolTip(new DateTime(2007, 5, 5, 0, 0, 0));
            // 2007-05-05 is inside the limit. After another Tabout the exit rule runs again and
            // every validation on picker 7 must go.
            requiredDateTimePicker7Sdtp.Tabout();
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker7Sdtp.WaitUntilAllValidationsGone(), "Validation rule with 'Exit Triger'for valid value does not work on the DateTimePicker.");

            /** Validation check to override default Required message
             * Since this 'Required Date Time Picker Sdtp' has defaut validation 'Required'
             * Now want to override validation with 'Testing Override Required Message'
             */
            btnRequiredDateTimePickerForm.Click();
            // The click tries to submit, but the checks that follow still use this form's page
            // models. Picker 4, emptied above, must show the overriding required text instead of
            // the default one.
            runFlowPage.WaitForFormSubmit();
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker4Sdtp.HasValidationWithMessage("Testing Override Required Message"),"Default required Message is not getting override with given required Message ");

            // Picker 4 gets a valid date. Each remaining empty picker then has DataName assigned
            // on its page model right before its required check.
            requiredDateTimePicker4Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8), true);
            datePickerWithRequiredValidation.DataName = "Required DateTime Picker";
            FrameworkUnitTestAssertion.Assert(datePickerWithRequiredValidation.HasRequiredValidation(), "Required validation is not working on DatTimePicker while clearing it using calendar 'Clear' button");
            requiredDateTimePicker2Sdtp.DataName = "DateTime Picker with Fatal validation";
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker2Sdtp.HasRequiredValidation(), "Required validation is not working on DatTimePicker with fatal rule validation on it.");
            requiredDateTimePicker3Sdtp.DataName = "DateTime Picker with Fatal validation via flow";
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker3Sdtp.HasRequiredValidation(), "Required validation is not working on DatTimePicker with fatal validation rule via flow on it.");
            requiredDateTimePicker6Sdtp.DataName = "DateTime Picker with warning rule";
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker6Sdtp.HasRequiredValidation(), "Required validation is not working on DatTimePicker with Warning validation rule on it.");
            requiredDateTimePicker5Sdtp.DataName = "DateTime Picker warning rule via flow";
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker5Sdtp.HasRequiredValidation(), "Required validation is not working on DatTimePicker with Warning validation rule via flow on it.");
            /**Validation check for Fatal and warning rule on valid date
             * Since both control has date via control so no 'Required' indicator'
             */
            requiredDateTimePicker2Sdtp.SelectDateTimeFromCalendar(DateTime.Now, true);
            // DateTime.Now is past the 09/09/2009 limit, so the fatal message appears. The next
            // lines switch picker 2 to a valid 2008 date and back to Now, proving the message both
            // clears and returns. Picker 2 is left holding Now.
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker2Sdtp.HasValidationWithMsg("Date must be less than 09/09/2009"), "Fatal validation rule is not working on DateTimePicker.");

            requiredDateTimePicker2Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8, 5, 5, 5), true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker2Sdtp.HasAllValidationsGone, "Fatal validation rule is not working on DateTimePicker, the validation is stays on dateTime even after rule returns true.");
            requiredDateTimePicker2Sdtp.SelectDateTimeFromCalendar(DateTime.Now, true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker2Sdtp.HasValidationWithMsg("Date must be less than 09/09/2009"), "Fatal validation rule is not working on DateTimePicker.");

            // Same toggle for picker 3, whose fatal rule runs through a flow. It also ends holding
            // Now until the cleanup at the end of the helper.
            requiredDateTimePicker3Sdtp.SelectDateTimeFromCalendar(DateTime.Now, true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker3Sdtp.HasValidationWithMsg("Date must be less than 09/09/2009"), "Fatal validation rule via Flow is not working on DateTimePicker.");

            requiredDateTimePicker3Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8, 5, 5, 5), true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker3Sdtp.HasAllValidationsGone, "Fatal validation rule via FLow is not working on DateTimePicker, the validation is stays on dateTime even after rule returns true.");
            requiredDateTimePicker3Sdtp.SelectDateTimeFromCalendar(DateTime.Now, true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker3Sdtp.HasValidationWithMsg("Date must be less than 09/09/2009"), "Fatal validation rule via Flow is not working on DateTimePicker.");

            // Warnings are checked in two parts. HasWarningValidations waits up to ten seconds for
            // a warning to exist, then HasValidationWithMsg checks its text. Picker 6 uses the
            // text 'DateTime is inaccurate'.
            requiredDateTimePicker6Sdtp.SelectDateTimeFromCalendar(DateTime.Now, true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker6Sdtp.HasWarningValidations(TimeSpan.FromSeconds(10)), "Warning validation rule is not working on DateTimePicker.");
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker6Sdtp.HasValidationWithMsg("DateTime is inaccurate"), "Warning validation rule is not working on DateTimePicker.");
            requiredDateTimePicker6Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8, 5, 5, 5), true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker6Sdtp.HasAllValidationsGone, "Warning validation rule is not working on DateTimePicker, the Warning is stays on dateTime even after rule returns true.");
            requiredDateTimePicker6Sdtp.SelectDateTimeFromCalendar(DateTime.Now, true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker6Sdtp.HasWarningValidations(TimeSpan.FromSeconds(10)), "Warning validation rule is not working on DateTimePicker.");
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker6Sdtp.HasValidationWithMsg("DateTime is inaccurate"), "Warning validation rule is not working on DateTimePicker.");

            // Picker 5's warning comes from a flow and reports the limit text instead. The same
            // valid-then-Now toggle follows, leaving picker 5 on Now.
            requiredDateTimePicker5Sdtp.SelectDateTimeFromCalendar(DateTime.Now, true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker5Sdtp.HasWarningValidations(TimeSpan.FromSeconds(10)), "Warning validation rule via Flow is not working on DateTimePicker.");
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker5Sdtp.HasValidationWithMsg("DateTime must be less than 09/09/2009"), "Warning validation rule via flow is not working on DateTimePicker.");
            requiredDateTimePicker5Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8, 5, 5, 5), true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker5Sdtp.HasAllValidationsGone, "Warning validation rule via flow is not working on DateTimePicker, the Warning is stays on dateTime even after rule returns true.");
            requiredDateTimePicker5Sdtp.SelectDateTimeFromCalendar(DateTime.Now, true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker5Sdtp.HasWarningValidations(TimeSpan.FromSeconds(10)), "Warning validation rule via Flow is not working on DateTimePicker.");
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker5Sdtp.HasValidationWithMsg("DateTime must be less than 09/09/2009"), "Warning validation rule via flow is not working on DateTimePicker.");

            //Custom validation style check on required date time picker sdtp
            datePickerWithRequiredValidation.AssertCustomValidationSyle("background-color", "rgba(235, 235, 235, 1)", "Custom background-color style for validation is not working on DateTime.");
            // The first picker is still empty from the earlier Clear, so its required validation
            // is active and its custom validation style can be read. Borders are asserted as
            // separate longhand properties: four colours, four styles and four widths.
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-top-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-right-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-bottom-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-left-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-top-style", "solid", "Custom border-style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-right-style", "solid", "Custom border-style  for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-bottom-style", "solid", "Custom border-style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-left-style", "solid", "Custom border-style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-top-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-right-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-bottom-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime.");
            datePickerWithRequiredValidation.AssertCustomValidationSyle("border-left-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime.");


            //Custom validation style check on required date time picker sdtp2
            datePickerWithRequiredValidation.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8), true);
            // The first picker was given a valid date just before, so picker 2 is the one checked
            // here; it still holds Now from the toggle above and has an active fatal validation.
            // Its style has a bottom border only, and the other sides report a transparent colour.
            requiredDateTimePicker2Sdtp.AssertCustomValidationSyle("background-color", "rgba(214, 214, 214, 1)", "Custom background-color style for validation is not working on DateTime with Fatal validation rule.");
            requiredDateTimePicker2Sdtp.AssertCustomValidationSyle("border-top-color", "rgba(255, 255, 255, 0)", "Custom border-color style for Fatal validation is not working on DateTime with Fatal validation rule.");
            requiredDateTimePicker2Sdtp.AssertCustomValidationSyle("border-right-color", "rgba(255, 255, 255, 0)", "Custom border-color style for Fatal validation is not working on DateTime with Fatal validation rule.");
            requiredDateTimePicker2Sdtp.AssertCustomValidationSyle("border-bottom-color", "rgba(0, 176, 240, 1)", "Custom border-color style for Fatal validation is not working on DateTime with Fatal validation rule.");
            requiredDateTimePicker2Sdtp.AssertCustomValidationSyle("border-left-color", "rgba(255, 255, 255, 0)", "Custom border-color style for Fatal validation is not working on DateTime with Fatal validation rule.");
            requiredDateTimePicker2Sdtp.AssertCustomValidationSyle("border-bottom-style", "solid", "Custom border-style for Fatal validation is not working on DateTime with Fatal validation rule.");
            requiredDateTimePicker2Sdtp.AssertCustomValidationSyle("border-bottom-width", "1px", "Custom border-width style for Fatal validation is not working on DateTime with Fatal validation rule.");

            //Custom validation style check on required date time picker sdtp6
            requiredDateTimePicker2Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8), true);
            // Picker 2 was made valid just before. Picker 6 still holds Now, so its warning style
            // is the one read, with a background colour and all four borders.
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("background-color", "rgba(255, 255, 204, 1)", "Custom background-color style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-top-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-right-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-bottom-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-left-color", "rgba(171, 116, 213, 1)", "Custom border-color style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-top-style", "solid", "Custom border-style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-right-style", "solid", "Custom border-style  for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-bottom-style", "solid", "Custom border-style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-left-style", "solid", "Custom border-style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-top-width", "1px", "Custom border-width style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-right-width", "1px", "Custom border-width style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-bottom-width", "1px", "Custom border-width style for Warning validation is not working on DateTime.");
            requiredDateTimePicker6Sdtp.AssertCustomValidationSyle("border-left-width", "1px", "Custom border-width style for Warning validation is not working on DateTime.");

            // The three pickers still failing, 6, 5 and 3, get valid 2008 values. By now every
            // picker holds a valid date, which is the condition for the button's validations to
            // go.
            requiredDateTimePicker6Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8), true);
            requiredDateTimePicker5Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8, 5, 5, 5), true);
            requiredDateTimePicker3Sdtp.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8, 5, 5, 5), true);
            FrameworkUnitTestAssertion.Assert(requiredDateTimePicker3Sdtp.WaitUntilAllValidationsGone(), "Fatal validation rule via FLow is not working on DateTimePicker, the validation is stays on dateTime even after rule returns true.");
            FrameworkUnitTestAssertion.Assert(btnRequiredDateTimePickerForm.WaitUntilAllValidationsGone(), "Fail : After removing validation from all date time picker control, validation on submit button is still present.");
        }
        /// <summary>
        /// Runs RunAssumingOutcomes against the legacy-rules flow; the active-form-flow test below
        /// uses the same component ids.
        /// </summary>
        [Test]
        public void RunAssumingOutcomeTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "081d5266-949b-11ea-9cc3-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                RunAssumingOutcomes(runFlowPage);
            });
        }
        /// <summary>
        /// Active-form-flow version of the assumed-outcome test, sharing the helper below.
        /// </summary>
        [Test]
        public void RunAssumingOutcomeTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "34c14d6a-949b-11ea-9cc3-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                RunAssumingOutcomes(runFlowPage);
            });
        }
        /// <summary>
        /// Checks that a rule run with an assumed outcome marks the empty picker as required on
        /// load. The mark must appear both on the picker and on the button, which lists it by data
        /// name. Selecting the current date must then remove both.
        /// </summary>
        private void RunAssumingOutcomes(RunFlowPage runFlowPage)
        {
            var dateTimePickerSDTPkr = runFlowPage.GetComponentByID<SilverDateTimePicker>("db90ffaa-5622-4138-904a-8b22b759133b");
            FrameworkUnitTestAssertion.Assert(dateTimePickerSDTPkr.IsLoaded, "Date Time Picker not loaded on form");
            dateTimePickerSDTPkr.DateControl.Culture = Culture;
            dateTimePickerSDTPkr.TimeFormat = TimeFormat;
            var btnDtpRunAssumingOutcomeForm = runFlowPage.GetComponentByID<SilverButton>("fd06a352-fe3f-4555-b745-e1b92a5cf2f6");
            FrameworkUnitTestAssertion.Assert(btnDtpRunAssumingOutcomeForm.IsLoaded, "Button control not loaded on form");

            dateTimePickerSDTPkr.DataName = "DateTime Picker";//if no name, no validation is shown!!
            FrameworkUnitTestAssertion.Assert(dateTimePickerSDTPkr.HasRequiredValidation(), "Fail :Required validation is not shown on dateTimePicker on form load by run rule assuming outcome property .");
            FrameworkUnitTestAssertion.Assert(btnDtpRunAssumingOutcomeForm.HasRequiredValidation("DateTime Picker"), "Fail :Required validation is not shown on button for dateTimePicker on form load by run rule assuming outcome property.");
            //select date and required validation should get removed
            dateTimePickerSDTPkr.DateControl.OpenCalendarAndSelectDate(DateTime.Now, true);
            // Both the picker and the button are waited on separately, because the button's
            // validation entry for the picker is checked on its own.
            FrameworkUnitTestAssertion.Assert(dateTimePickerSDTPkr.WaitUntilAllValidationsGone(), "Fail : Required validation still shown on dateTimePicker even after selecting date for it.");
            FrameworkUnitTestAssertion.Assert(btnDtpRunAssumingOutcomeForm.WaitUntilAllValidationsGone(), "Fail : Required validation still shown on Button even after selecting date for dateTimePicker.");
        }
        /// <summary>
        /// Runs VisibilityRule on the legacy-rules flow after waiting for the portal spinner.
        /// </summary>
        [Test]
        public void VisibilityAndEnableDisableTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "a38c6b0f-a778-11e7-9c02-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                VisibilityRule(runFlowPage);
            });
        }

        /// <summary>
        /// Runs the same VisibilityRule helper on the active-form-flow version.
        /// </summary>
        [Test]
        public void VisibilityAndEnableDisableTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "68435612-948f-11ea-9cc3-902b34b3f4ae", UserId, Password);
                VisibilityRule(runFlowPage);
            });
        }
        /// <summary>
        /// visibility rule get triggered on Value Change and Run rule on form show are tested
        /// </summary>

        private void VisibilityRule(RunFlowPage runFlowPage)
        {
            // Fetches the pickers used by visibility and enable/disable rules. Four more pickers,
            // driven by flow inputs, are fetched near the end after the rule checks.
            var dtpForVisibilityRule = runFlowPage.GetComponentByID<SilverDateTimePicker>("520b1998-5e2d-4362-a58b-8f70a29a90a0");
            var clientSideDTPForVisibilityRule = runFlowPage.GetComponentByID<SilverDateTimePicker>("36222a4b-9fd4-46ae-a324-83b39a8f12d8");
            var initiallyHiddenDateTime = runFlowPage.GetComponentByID<SilverDateTimePicker>("518d747d-0a87-41d8-8969-dd59f49b5cf0");
            var initiallyDisableDateTime = runFlowPage.GetComponentByID<SilverDateTimePicker>("0a99ce90-e457-468a-8b61-049408d868b4");
            var dateTimePickerConsumer = runFlowPage.GetComponentByID<SilverDateTimePicker>("322bb0a8-7ddb-41b6-a139-d8cd6821eb1a");
            var disableViaStartUpRuleDateTime = runFlowPage.GetComponentByID<SilverDateTimePicker>("f6747e51-c467-4170-b157-7c9c566c7d46");
            var enableViaStartUpRuleDateTime = runFlowPage.GetComponentByID<SilverDateTimePicker>("7b5de8b8-3234-4fe9-9caf-8769f99fdf43");
            var dataTimePickerFromProducer = runFlowPage.GetComponentByID<SilverDateTimePicker>("43f3832e-7550-45ae-ab74-5f24cb71d1f0");
            var btnDateTimePickerVisibilityOrDisableRuleForm = runFlowPage.GetComponentByID<SilverButton>("351ba5f6-e5b9-4f5b-8b18-e3e787720bbb");

            dtpForVisibilityRule.DateControl.Culture = Culture;
            clientSideDTPForVisibilityRule.DateControl.Culture = Culture;
            initiallyHiddenDateTime.DateControl.Culture = Culture;
            initiallyDisableDateTime.DateControl.Culture = Culture;
            dateTimePickerConsumer.DateControl.Culture = Culture;
            disableViaStartUpRuleDateTime.DateControl.Culture = Culture;
            enableViaStartUpRuleDateTime.DateControl.Culture = Culture;
            dataTimePickerFromProducer.DateControl.Culture = Culture;
            dtpForVisibilityRule.TimeFormat = TimeFormat;
            clientSideDTPForVisibilityRule.TimeFormat = TimeFormat;
            initiallyHiddenDateTime.TimeFormat = TimeFormat;
            initiallyDisableDateTime.TimeFormat = TimeFormat;
            dateTimePickerConsumer.TimeFormat = TimeFormat;
            disableViaStartUpRuleDateTime.TimeFormat = TimeFormat;
            enableViaStartUpRuleDateTime.TimeFormat = TimeFormat;
            dataTimePickerFromProducer.TimeFormat = TimeFormat;

            FrameworkUnitTestAssertion.Assert(dtpForVisibilityRule.IsLoaded, "DateTime Picker with static input is not loaded on the 'Validation Test Form'");
            // The client-side rule picker must start hidden. It must be shown when the rule picker
            // holds 2005-05-05 05:05:05 and hidden again when it holds the current date, each
            // waited for up to five seconds.
            FrameworkUnitTestAssertion.Assert(!clientSideDTPForVisibilityRule.IsVisible(), "Initially Visible property is not working on DateTime Picker.");

            dtpForVisibilityRule.DateControl.OpenCalendarAndSelectDate(new DateTime(2005, 5, 5, 5, 5, 5), true);
            FrameworkUnitTestAssertion.Assert(clientSideDTPForVisibilityRule.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Visibility rule is not working on DateTime Picker, DateTime is not visible even if rule returns True");


            dtpForVisibilityRule.DateControl.OpenCalendarAndSelectDate(DateTime.Now, true);
            FrameworkUnitTestAssertion.Assert(clientSideDTPForVisibilityRule.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Visibility rule is not working on DateTime Picker, DateTime is not Hide even if rule returns True.");
            // Leaving the rule picker is the step after which initiallyHiddenDateTime must become
            // hidden within five seconds.
            dtpForVisibilityRule.Tabout();
            FrameworkUnitTestAssertion.Assert(initiallyHiddenDateTime.IsHiddenWithWait(TimeSpan.FromSeconds(5)), "Visibility rule is not working on DateTime Picker, DateTime is not Hide even if rule returns True.");


            //Enable/Disable Rule
            FrameworkUnitTestAssertion.Assert(disableViaStartUpRuleDateTime.IsDisabled(), "Initially Enable property is not working on DateTime Picker.");
            // The producer picker is set to 2005-05-05 05:05:05, tabbed out of and refocused. Only
            // after that sequence must disableViaStartUpRuleDateTime, disabled at start, become
            // enabled within five seconds.
            dataTimePickerFromProducer.DateControl.OpenCalendarAndSelectDate(new DateTime(2005, 5, 5, 5, 5, 5), true);
            dataTimePickerFromProducer.Tabout();
            dataTimePickerFromProducer.SetFocus();
            FrameworkUnitTestAssertion.Assert(disableViaStartUpRuleDateTime.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Enable/Disable rule is not working on DateTime Picker, DateTime is not enable even if rule returns True");

            // A 2005 value is typed into the enabled-at-start picker through the tooltip. Then a
            // 2010-05-05 08:06:07 value on the producer must disable it within three seconds, and
            // its text box must report a transparent text colour.
            enableViaStartUpRuleDateTime.DateControl.OpenToolTip(new DateTime(2005, 5, 5, 5, 5, 5));
            dataTimePickerFromProducer.SelectDateTimeFromCalendar(new DateTime(2010, 5, 5, 8, 6, 7), true);
            FrameworkUnitTestAssertion.Assert(enableViaStartUpRuleDateTime.IsDisabledWithWait(TimeSpan.FromSeconds(3)), "Enable/Disable rule is not working on DateTime Picker, DateTime is not disable even if rule returns True.");
            enableViaStartUpRuleDateTime.AssertTextBoxStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of initiallyDisableDateTime should transparent(rgba(255, 255, 255, 0))");

            //To test - At Run time the date passed to the input of DateTimeProducer should pass to input of ConsumerDateTime
            initiallyDisableDateTime.SelectDateTimeFromCalendar(new DateTime(2016, 8, 5, 20, 33, 20), true);
            // 2016-08-05 20:33:20, chosen on initiallyDisableDateTime, must reach both the
            // disabled start-up picker and the consumer. The disabled picker's text colour is then
            // checked as rgba(0, 128, 0, 1).
            FrameworkUnitTestAssertion.Assert(disableViaStartUpRuleDateTime.DateControl.HasDateTimeValue(new DateTime(2016, 8, 5, 20, 33, 20)), $"disableViaStartUpRuleDateTime does not have expected value when it is disabled, after passing from DateTimeProducer . Expected DateTime:'{ new DateTime(2016, 8, 5, 20, 33, 20)}' Getting:'{disableViaStartUpRuleDateTime.DateControl.Value}'");
            FrameworkUnitTestAssertion.Assert(dateTimePickerConsumer.DateControl.HasDateTimeValue(new DateTime(2016, 8, 5, 20, 33, 20)), $"dateTimePickerConsumer does not have expected value, after passing from initiallyDisableDate which is disabled. Expected DateTime :'{ new DateTime(2016, 8, 5, 20, 33, 20)}' Getting:'{dateTimePickerConsumer.DateControl.Value}'");
            disableViaStartUpRuleDateTime.AssertTextBoxStyle("color", "rgba(0, 128, 0, 1)", "Fail: Expected css property - color of disableViaStartUpRuleDate as rgba(0, 128, 0, 1))");


            // These four pickers take their enabled and visible states from flow inputs, not
            // rules. Each gets culture and time format before its state is read.
            var dateTimePickerEnableFromFlowData = runFlowPage.GetComponentByID<SilverDateTimePicker>("ef8958fa-4722-4244-a8dd-0b39a6364258");
            var dateTimePickerHiddenFromFlowData = runFlowPage.GetComponentByID<SilverDateTimePicker>("58578b0b-3e56-4ee7-9a74-18ba057d9bd3");
            var dateTimePickerDisableFromFlowData = runFlowPage.GetComponentByID<SilverDateTimePicker>("b8538148-37e5-40ec-b88a-23f97ac0c0d8");
            var dateTimePickerVisibleFromFlowData = runFlowPage.GetComponentByID<SilverDateTimePicker>("bc8aab0f-4976-402c-a919-d08f65f544c6");


            dateTimePickerEnableFromFlowData.DateControl.Culture = Culture;
            dateTimePickerHiddenFromFlowData.DateControl.Culture = Culture;
            dateTimePickerDisableFromFlowData.DateControl.Culture = Culture;
            dateTimePickerVisibleFromFlowData.DateControl.Culture = Culture;
            dateTimePickerEnableFromFlowData.TimeFormat = TimeFormat;
            dateTimePickerHiddenFromFlowData.TimeFormat = TimeFormat;
            dateTimePickerDisableFromFlowData.TimeFormat = TimeFormat;
            dateTimePickerVisibleFromFlowData.TimeFormat = TimeFormat;


            // Per the failure messages, the enable and visible inputs are true and the hidden and
            // disable inputs are false. That gives one enabled picker, one shown picker, one
            // hidden picker and one disabled picker.
            FrameworkUnitTestAssertion.Assert(!dateTimePickerEnableFromFlowData.IsDisabled(), "Fail : Given true to its FlowInput then also dateTimePickerEnableFromFlowData is disabled on form ");
            FrameworkUnitTestAssertion.Assert(!dateTimePickerHiddenFromFlowData.IsVisible(), "Fail : Given false to its FlowInput then also dateTimePickerHiddenFromFlowData is displayed on form ");
            FrameworkUnitTestAssertion.Assert(dateTimePickerDisableFromFlowData.IsDisabled(), "Fail : Given false to its FlowInput then also dateTimePickerDisableFromFlowData is enabled on form ");
            FrameworkUnitTestAssertion.Assert(dateTimePickerVisibleFromFlowData.IsVisible(), "Fail : Given true to its FlowInput then also dateTimePickerVisibleFromFlowData is not visible on form ");
        }
        /// <summary>
        /// Four pickers each have a key bound to an action, and typing that single letter after
        /// focusing must run it. A moves focus to the button, C runs validation, B runs the action
        /// that raises Required, and D runs a data flow.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "ce83e1ab-a80c-11e7-9c02-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                var dateTimePickerWithGoToControlTrigger = runFlowPage.GetComponentByID<SilverDateTimePicker>("770fba9d-9956-4ca8-ac25-89df4c8ee173");
                var dateTimePickerWithTriggerActionKey = runFlowPage.GetComponentByID<SilverDateTimePicker>("8c3a1a29-012d-422a-9c98-0dd280b202fe");
                var dateTimePickerWithRunValidationKey = runFlowPage.GetComponentByID<SilverDateTimePicker>("f5eec9d5-989c-412b-9db2-867cc726e3a3");
                var dateTimePickerWithDataflowTriggerKey = runFlowPage.GetComponentByID<SilverDateTimePicker>("7e481e2d-3a35-4352-8312-e1c062da405e");
                var buttonToReceiveDataFlowFromDtp = runFlowPage.GetComponentByID<SilverButton>("88c8595d-1586-409c-a4b2-09ff34c47227");

                dateTimePickerWithGoToControlTrigger.DateControl.Culture = Culture;
                dateTimePickerWithTriggerActionKey.DateControl.Culture = Culture;
                dateTimePickerWithRunValidationKey.DateControl.Culture = Culture;
                dateTimePickerWithDataflowTriggerKey.DateControl.Culture = Culture;
                dateTimePickerWithGoToControlTrigger.TimeFormat = TimeFormat;
                dateTimePickerWithTriggerActionKey.TimeFormat = TimeFormat;
                dateTimePickerWithRunValidationKey.TimeFormat = TimeFormat;
                dateTimePickerWithDataflowTriggerKey.TimeFormat = TimeFormat;


                FrameworkUnitTestAssertion.Assert(dateTimePickerWithGoToControlTrigger.IsLoaded, "DateTime Picker with 'GoTo Control trigger' is not loaded on the 'Key Triggers Test Form'");

                // Focus comes before every key press, so the letter lands in the intended picker's
                // text box.
                dateTimePickerWithGoToControlTrigger.SetFocus();
                dateTimePickerWithGoToControlTrigger.AppendText("A");
                // Pressing A on the go-to picker is expected to leave the button as the active
                // element.
                FrameworkUnitTestAssertion.Assert(buttonToReceiveDataFlowFromDtp.IsActive(), "'GoTo Control trigger' is not working on DateTime Picker.");

                dateTimePickerWithRunValidationKey.SetFocus();
                dateTimePickerWithRunValidationKey.AppendText("C");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithRunValidationKey.HasValidationWithMessage("Date must be less than 09/09/2009"), "'Run Validation key trigger' is not working on DateTime Picker.");
                // After the validation message is checked, 2008-08-08 08:08:08 is selected on the
                // picker. This date is inside the 09/09/2009 limit and replaces the value that
                // raised the message.
                dateTimePickerWithRunValidationKey.SelectDateTimeFromCalendar(new DateTime(2008, 8, 8, 8, 8, 8), true);

                // The trigger-action picker is cleared first, so the action run by B finds it
                // empty and raises Required. DataName is assigned before the check, and a current
                // date is selected afterwards to put a value back.
                dateTimePickerWithTriggerActionKey.ClearUsingCalendar();
                dateTimePickerWithTriggerActionKey.SetFocus();
                dateTimePickerWithTriggerActionKey.AppendText("B");
                dateTimePickerWithTriggerActionKey.DataName = "Trigger Action DateTime Picker";
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithTriggerActionKey.HasRequiredValidation(), "'Trigger Action key trigger' is not working on DateTime Picker.");
                //To revert data
                dateTimePickerWithTriggerActionKey.SelectDateTimeFromCalendar(DateTime.Now, true);


                // D is expected to run a data flow that writes 2010-07-15 19:48:24, the same
                // instant produced by the start-up flow in DataFlow.
                dateTimePickerWithDataflowTriggerKey.SetFocus();
                dateTimePickerWithDataflowTriggerKey.AppendText("D");
                dateTimePickerWithDataflowTriggerKey.DateControl.IsDateTimeSameAs(DateTime.Now);
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithDataflowTriggerKey.DateControl.HasDateTimeValue(new DateTime(2010, 7, 15, 19, 48, 24)), "'Run DataFlow key trigger' is not working on DateTime Picker.");
            });
        }
        /// <summary>
        /// Reads computed CSS from the picker's parts: text box, calendar icon, calendar, time
        /// slider and outer layer. Expected values use the form the browser reports, such as rgba
        /// colours, pixel sizes and the numeric font weight 700.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "51e843b5-ba52-11e7-9c04-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                // The three pickers cover three style sources: the form-level font, a style set on
                // the control, and a custom CSS class applied to each part.
                var dateTimePickerTestForm = runFlowPage.GetComponentByID<SilverDateTimePicker>("e7211fe2-5ead-4ec1-a080-4c89bc692ba9");
                var externalStylesToDtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("23390f07-cfb2-421a-bfbe-1944e766e7a0");
                var customCssClassStylesToDtp = runFlowPage.GetComponentByID<SilverDateTimePicker>("33251995-942b-49b2-9eb2-1bf9a9935934");
                var btnDateTimeCheckAttributeOnCellView = runFlowPage.GetComponentByID<SilverButton>("12a9c2bb-331e-4f78-9015-390ddddfeabd");

                FrameworkUnitTestAssertion.Assert(dateTimePickerTestForm.IsLoaded, "Date Picker is not loaded on the 'Display Attribute Test Form'");

                //Date Time Picker Style Test
                FrameworkUnitTestAssertion.Assert(dateTimePickerTestForm.HasFontFamily("Verdana"), "Form Font is not working on DateTime Picker. Expected font-family:'Verdana', Getting:" + dateTimePickerTestForm.GetTextBoxStyle("font-family"));
                dateTimePickerTestForm.AssertTextBoxStyle("font-size", "15px", "Form Font is not working on DateTime Picker.");
                // Font families are checked with HasFontFamily rather than AssertTextBoxStyle. On
                // failure the message shows the reported font-family read through GetTextBoxStyle.
                FrameworkUnitTestAssertion.Assert(externalStylesToDtp.HasFontFamily("Comic Sans MS"), "Custom style at control level is not working on DateTime Picker. Expected font-family:'Comic Sans MS', Getting:" + externalStylesToDtp.GetTextBoxStyle("font-family"));
                externalStylesToDtp.AssertTextBoxStyle("font-size", "20px", "Custom style at control level is not working on DateTime Picker.");
                externalStylesToDtp.AssertTextBoxStyle("color", "rgba(93, 212, 255, 1)", "Custom style at control level is not working on DateTime Picker.");
                externalStylesToDtp.AssertTextBoxStyle("font-style", "italic", "Custom style at control level is not working on DateTime Picker.");
                externalStylesToDtp.AssertTextBoxStyle("font-weight", "700", "Custom style at control level is not working on DateTime Picker.");
                externalStylesToDtp.AssertTextBoxStyle("text-decoration", "underline", "Custom style at control level is not working on DateTime Picker.");

                // Each border side is asserted as its own longhand property, for colour, style and
                // width, followed by background and text values. The same block of thirteen values
                // repeats for the icon, calendar and slider below.
                customCssClassStylesToDtp.AssertTextBoxStyle("border-top-color", "rgba(71, 66, 221, 1)", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-right-color", "rgba(71, 66, 221, 1)", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-bottom-color", "rgba(71, 66, 221, 1)", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-left-color", "rgba(71, 66, 221, 1)", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-top-style", "solid", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-right-style", "solid", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-bottom-style", "solid", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-left-style", "solid", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-top-width", "1px", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-right-width", "1px", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-bottom-width", "1px", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("border-left-width", "1px", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("background-color", "rgba(175, 174, 178, 1)", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("font-size", "15px", "Custom css class style is not working on DateTime Picker input box.");
                customCssClassStylesToDtp.AssertTextBoxStyle("color", "rgba(219, 163, 43, 1)", "Custom css class style is not working on DateTime Picker input box.");

                // The calendar icon, the calendar and the time slider all expect the same border
                // colour, style, width and background. A change to the shared class has to be
                // reflected in all three blocks.
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-top-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-right-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-bottom-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-left-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-top-style", "solid", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-right-style", "solid", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-bottom-style", "solid", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-left-style", "solid", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-top-width", "1px", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-right-width", "1px", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-bottom-width", "1px", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("border-left-width", "1px", "Custom css class style is not working on DateTime Picker Calendar Icon.");
                customCssClassStylesToDtp.AssertCalendarIconStyle("background-color", "rgba(255, 255, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar Icon.");

                customCssClassStylesToDtp.AssertCalendarStyle("border-top-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-right-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-bottom-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-left-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-top-style", "solid", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-right-style", "solid", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-bottom-style", "solid", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-left-style", "solid", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-top-width", "1px", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-right-width", "1px", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-bottom-width", "1px", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("border-left-width", "1px", "Custom css class style is not working on DateTime Picker Calendar.");
                customCssClassStylesToDtp.AssertCalendarStyle("background-color", "rgba(255, 255, 0, 1)", "Custom css class style is not working on DateTime Picker Calendar.");

                customCssClassStylesToDtp.AssertSliderStyle("border-top-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-right-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-bottom-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-left-color", "rgba(0, 100, 0, 1)", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-top-style", "solid", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-right-style", "solid", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-bottom-style", "solid", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-left-style", "solid", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-top-width", "1px", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-right-width", "1px", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-bottom-width", "1px", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("border-left-width", "1px", "Custom css class style is not working on DateTime Picker time slider.");
                customCssClassStylesToDtp.AssertSliderStyle("background-color", "rgba(255, 255, 0, 1)", "Custom css class style is not working on DateTime Picker time slider.");

                // The layer block checks only border width and colour on the four sides, not
                // border style.
                customCssClassStylesToDtp.AssertLayerStyle("border-top-width", "1px", "Custom css class style as Layer 'Border width' is not working on DateTime Picker.");
                customCssClassStylesToDtp.AssertLayerStyle("border-right-width", "1px", "Custom css class style as Layer 'Border width' is not working on DateTime Picker.");
                customCssClassStylesToDtp.AssertLayerStyle("border-bottom-width", "1px", "Custom css class style as Layer 'Border width' is not working on DateTime Picker.");
                customCssClassStylesToDtp.AssertLayerStyle("border-left-width", "1px", "Custom css class style as Layer 'Border width' is not working on DateTime Picker.");
                customCssClassStylesToDtp.AssertLayerStyle("border-top-color", "rgba(165, 42, 42, 1)", "Custom css class style as Layer 'Border color' is not working on DateTime Picker.");
                customCssClassStylesToDtp.AssertLayerStyle("border-right-color", "rgba(165, 42, 42, 1)", "Custom css class style as Layer 'Border color' is not working on DateTime Picker.");
                customCssClassStylesToDtp.AssertLayerStyle("border-bottom-color", "rgba(165, 42, 42, 1)", "Custom css class style as Layer 'Border color' is not working on DateTime Picker.");
                customCssClassStylesToDtp.AssertLayerStyle("border-left-color", "rgba(165, 42, 42, 1)", "Custom css class style as Layer 'Border color' is not working on DateTime Picker.");
            });
        }
        /// <summary>
        /// Types each date expression into a picker and checks that the suggestion tooltip shows
        /// the expected instant. The suggestion is accepted with Enter, then the calendar is shown
        /// to still work by selecting the current time. Inputs alternate between the cell picker
        /// and the form picker.
        /// </summary>
        [Test]
        public void ToolTipTest()
        {
            WebTestRunner.RunTest(driver1 =>
            {
                var runFlowPage = new RunFlowPage(driver1, "8dbdd253-a82f-11e7-9c02-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                //Test case for TooTip
                DateTime nextMonthsDate = DateTime.Today.AddMonths(1);
                var dateTimePickerWithToolTipTest = runFlowPage.GetComponentByID<SilverDateTimePicker>("cd03c566-49cb-4137-ba27-aeab2a7ce2a9");
                var cellDateTimePicker = runFlowPage.GetComponentByID<SilverDateTimePicker>("2520b340-ffc1-41a8-9623-186ea6b17184");
                var btnDateTimeToolTipTestForm = runFlowPage.GetComponentByID<SilverButton>("2b2fd492-e927-417b-8d38-b80c2b7471df");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithToolTipTest.IsLoaded, "DateTime Picker is not loaded on the 'ToolTip Test Form'");

                dateTimePickerWithToolTipTest.DateControl.Culture = Culture;
                cellDateTimePicker.DateControl.Culture = Culture;
                dateTimePickerWithToolTipTest.TimeFormat = TimeFormat;
                cellDateTimePicker.TimeFormat = TimeFormat;

                // The culture object supplies the date separator used to build the numeric keys
                // below. It follows the virtual Culture, so a subclass with another culture types
                // its own separator.
                var seapratorKeyToGetTimeFormat = CultureInfo.CreateSpecificCulture(Culture);
                // Counter for alternating between the two pickers, incremented once per dictionary
                // entry in the loop.
                int i = 0;
                // Maps typed text to a factory that returns the expected DateTime. Factories run
                // only after the text is typed, so clock-based entries read the time at that
                // point. Keys starting with DateTime.Now are formatted once, with the current
                // culture, when the dictionary is built. All keys must be distinct, or the
                // collection initialiser throws ArgumentException.
                var suggestionToExpectedDateTimeMap = new Dictionary<string, Func<DateTime>>
                {
                    {"yesterday",() =>
                        {
                            // Keeps the current time of day but moves the date back one day. At
                            // 09:10:11 on the first of a month, AddDays gives the last day of the
                            // previous month at 09:10:11.
                            var yesterday = DateTime.Now.AddDays(-1);
                            var timeOftheDayNow = DateTime.Now;
                            return new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, timeOftheDayNow.Hour, timeOftheDayNow.Minute, timeOftheDayNow.Second);
                        }
                    },
                    {"today",() => DateTime.Now },
                    { "tomorrow",() =>
                        {
                            var tomorrow = DateTime.Now.AddDays(1);
                            var timeOftheDay = DateTime.Now;
                            return new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, timeOftheDay.Hour, timeOftheDay.Minute, timeOftheDay.Second);
                        }
                    },
                    {"now",() => DateTime.Now },
                    {"lastweek",() =>
                        {
                            // lastweek is today's midnight minus seven days, plus the current
                            // hour, minute and second. At 10:15:30 on the 20th it gives the 13th
                            // at 10:15:30, with milliseconds dropped.
                            var timeNow= DateTime.Now;
                             return DateTime.Today.AddDays(-7).Add(new TimeSpan(timeNow.Hour, timeNow.Minute, timeNow.Second));
                        }
                    },
                    {"nextweek", () =>
                        {
                            // nextweek adds a TimeSpan of 7 days plus the current time of day to
                            // today's midnight. At 10:15:30 on the 20th it gives the 27th at
                            // 10:15:30.
                            var timeNow = DateTime.Now;
                            return DateTime.Today.Add(new TimeSpan(7, timeNow.Hour, timeNow.Minute, timeNow.Second));
                        }
                    },
                    {"firstofnextmonth",() =>
                        {
                            // Uses nextMonthsDate, computed once before the dictionary from
                            // DateTime.Today.AddMonths(1). Only its year and month are used here,
                            // and the day is forced to 1.
                            var timeNow = DateTime.Now;
                            return new DateTime(nextMonthsDate.Year, nextMonthsDate.Month,1, timeNow.Hour, timeNow.Minute, timeNow.Second);
                        }
                    },
                    {"nextmonth",() =>
                        {
                            // nextmonth keeps the day from AddMonths(1), which clamps to the last
                            // valid day. From the 31st of a month followed by a 30-day month, the
                            // expected day is the 30th.
                            var timeNow = DateTime.Now;
                            return new DateTime(nextMonthsDate.Year, nextMonthsDate.Month,nextMonthsDate.Day, timeNow.Hour, timeNow.Minute, timeNow.Second);
                        }
                    },
                    { "2hoursago",() => DateTime.Now.Subtract(new TimeSpan(0,2,0,0))},
                    { "2hourslater",() => DateTime.Now.Add(new TimeSpan(0,2,0,0))},
                    { "2daysago",() => DateTime.Now.Subtract(new TimeSpan(2,0,0,0))},
                    { "2dayslater",() => DateTime.Now.Add(new TimeSpan(2,0,0,0))},
                    { $"{DateTime.Now}+2days",() => DateTime.Now.AddDays(2)},
                    { $"{DateTime.Now}-2days",() => DateTime.Now.AddDays(-2)},
                    { $"{DateTime.Now}+2weeks",() => DateTime.Now.AddDays(14)},
                    { $"{DateTime.Now}-2weeks",() => DateTime.Now.AddDays(-14)},
                    { $"{DateTime.Now}+2months",() => DateTime.Now.AddMonths(2)},
                    { $"{DateTime.Now}-2months",() => DateTime.Now.AddMonths(-2)},
                    { $"{DateTime.Now}+2hrs",() => DateTime.Now.Add(new TimeSpan(0,2,0,0))},
                    { $"{DateTime.Now}-2hrs",() => DateTime.Now.Subtract(new TimeSpan(0,2,0,0))},
                    { "1 jan 2015 5:6 AM",() => new DateTime(2015,1,1,5,6,0)},
                    { "1"+ seapratorKeyToGetTimeFormat.DateTimeFormat.DateSeparator + "1" + seapratorKeyToGetTimeFormat.DateTimeFormat.DateSeparator + "15 5:06 PM",() => new DateTime(2015,1,1,17,6,0) },
                    { "january 12 1972 5:05:23 AM",()=>new DateTime(1972,1,12,5,5,23)},
                    { "5"+seapratorKeyToGetTimeFormat.DateTimeFormat.DateSeparator+"5"+ seapratorKeyToGetTimeFormat.DateTimeFormat.DateSeparator + "13 5:05:4",()=>new DateTime(2013,5,5,5,5,4)},
                    { "jan 2 12 6:5:4",()=> new DateTime(2012,1,2,6,5,4)},
                    { "12"+ seapratorKeyToGetTimeFormat.DateTimeFormat.DateSeparator + "12" + seapratorKeyToGetTimeFormat.DateTimeFormat.DateSeparator + "15 7 AM",()=>new DateTime(2015,12,12,7,0,0)},
                    { "01012015",()=> new DateTime(2015,1,1,0,0,0)},
                    { "0101",()=> {
                        // '0101' has no year, so the expected value is January 1 of the current
                        // year at 00:00:00. The neighbouring '01012015' and '010115' give the year
                        // in four and two digits and expect the same day in 2015.
                        var thisYear = DateTime.Now.Year;
                        return new DateTime(thisYear,1,1,0,0,0);
                    }},
                    {"010115",()=>new DateTime(2015,1,1,0,0,0) },
                    { "midnight", () => {var timeNow= DateTime.Now; return new DateTime(timeNow.Year,timeNow.Month,timeNow.Day,0,0,0); }},
                    { "noon", () =>  {var timeNow= DateTime.Now; return new DateTime(timeNow.Year,timeNow.Month,timeNow.Day,12,0,0);}},
                    {"12amyesterday", () => {var yesterday = DateTime.Now.AddDays(-1); return new DateTime(yesterday.Year,yesterday.Month,yesterday.Day,0,0,0);}},
                    {"12pmyesterday", () => {var yesterday = DateTime.Now.AddDays(-1); return new DateTime(yesterday.Year,yesterday.Month,yesterday.Day,12,0,0);}},
                    {"12pmtomorrow", () =>  {var tomorrow = DateTime.Now.AddDays(1); return new DateTime(tomorrow.Year,tomorrow.Month,tomorrow.Day,12,0,0);} },
                    {"12amtomorrow", () =>  { var tomorrow = DateTime.Now.AddDays(1);return new DateTime(tomorrow.Year,tomorrow.Month,tomorrow.Day,0,0,0); } },
                    {"12am", () => {var timeNow=DateTime.Now; return new DateTime( timeNow.Year,timeNow.Month,timeNow.Day,0,0,0);}},
                    { "12pm", () => { var timeNow=DateTime.Now; return new DateTime( timeNow.Year,timeNow.Month,timeNow.Day,12,0,0); }}
                };

                // The array order fixes the alternation. Entry 0 goes to the cell picker, entry 1
                // to the form picker, entry 2 back to the cell picker, and so on.
                var controls = new[] { cellDateTimePicker, dateTimePickerWithToolTipTest };

                foreach (KeyValuePair<string, Func<DateTime>> regexPairs in suggestionToExpectedDateTimeMap)
                {
                    var regex = regexPairs.Key;
                    // (i++) % 2 takes the value before the increment, so the first entry uses
                    // index 0 and the picker switches on every entry.
                    var dtp = controls[(i++) % 2];
                    dtp.DateControl.OpenToolTipForText(regex);
                    // The expected instant is computed after the text has been typed into the
                    // picker, not before.
                    DateTime expectedDateTime = regexPairs.Value.Invoke();

                    FrameworkUnitTestAssertion.Assert(dtp.DateControl.SuggestionTooltip.IsToolTipOpened(), "DateTime Picker suggestion toolTip is not opened for text '" + regex + "'");
                    // ToolTipHasSuggestion compares the tooltip's suggestion with the expected
                    // instant. On failure the message also shows the suggestion read through
                    // GetSuggestedDateTime.
                    FrameworkUnitTestAssertion.Assert(dtp.DateControl.ToolTipHasSuggestion(expectedDateTime), string.Format("Suggested DateTime on suggestion toolTip is not correct for text '{0}'. Expected: '{1}' Getting:'{2}'", regex, expectedDateTime, dtp.DateControl.GetSuggestedDateTime()));

                    // Enter accepts the suggestion, and the next assertion expects the picker
                    // value to equal the instant the tooltip was checked against.
                    dtp.AppendText(Keys.Enter);
                    dtp.DateControl.IsDateTimeSameAs(dtp.DateControl.Value);

                    FrameworkUnitTestAssertion.Assert(dtp.DateControl.HasDateTimeValue(expectedDateTime), $"Unable to select date from tool tip using Tab key for text '{regex}'. Expected:'{expectedDateTime}' Getting:'{dtp.DateControl.Value}'");
                    // Selecting the current time from the calendar after each entry checks that
                    // the picker is still usable. It also leaves a known value before that
                    // picker's next entry.
                    dtp.SelectDateTimeFromCalendar(DateTime.Now, true);

                    dtp.DateControl.IsDateTimeSameAs(expectedDateTime);
                    FrameworkUnitTestAssertion.Assert(dtp.DateControl.HasDateTimeValue(DateTime.Now), $"Unable to select date from calendar after selecting date from suggestion tool tip using Tab key for text '{regex}'. Expected:'{DateTime.Now}' Getting:'{dtp.DateControl.Value}'");
                }
            });
        }

        /// <summary>
        /// Types expressions that only start like valid keywords or digit patterns, plus one plain
        /// word. For each one the tooltip must report an invalid format, and Enter must leave the
        /// previous value in place.
        /// </summary>
        [Test]
        public void ToolTipNegativeTest()
        {
            WebTestRunner.RunTest(driver1 =>
            {
                var runFlowPage = new RunFlowPage(driver1, "8dbdd253-a82f-11e7-9c02-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                //Test case for TooTip for invalid date format
                var nowDateTime = DateTime.Now;
                // Same form, picker ids and button as ToolTipTest, reached through the same flow
                // identifier.
                var dtPickerWithToolTipTest = runFlowPage.GetComponentByID<SilverDateTimePicker>("cd03c566-49cb-4137-ba27-aeab2a7ce2a9");
                var cellDateTimePicker = runFlowPage.GetComponentByID<SilverDateTimePicker>("2520b340-ffc1-41a8-9623-186ea6b17184");
                var btnDtpToolTipTestForm = runFlowPage.GetComponentByID<SilverButton>("2b2fd492-e927-417b-8d38-b80c2b7471df");
                FrameworkUnitTestAssertion.Assert(dtPickerWithToolTipTest.IsLoaded, "DateTime Picker is not loaded on the 'ToolTip Test Form'");

                dtPickerWithToolTipTest.DateControl.Culture = Culture;
                cellDateTimePicker.DateControl.Culture = Culture;
                dtPickerWithToolTipTest.TimeFormat = TimeFormat;
                cellDateTimePicker.TimeFormat = TimeFormat;

                // There are twenty-four inputs, each a valid expression with trailing characters
                // or an unknown word. The count matters, because the loop uses the position as a
                // day of the month.
                var invalidDateFomats = new[] { "01012015sdf", "0101sdf", "010115sd", "nowff", "midnightdfsgf", "noondfg", "12amyesterdayddd", "12pmyesterdaydfg", "12pmtomorrowsdfsd", "12amtomorrowsaff", "12amdfg", "12pmsdff"
                                              ,"yesterdaydffds","todaysadf","tomorrowsafdf","lastweeksdf","nextweek654546","firstofnextmonthsdf","nextmonth465564","2hoursagoaa","2hourslater45","2daysago@#","robin","2dayslatersdf"
                                              };
                // The counter starts at 1, so i can be used directly as the day below; with 24
                // inputs the days run from 1 to 24, valid in every month. Odd i uses the form
                // picker and even i the cell picker. More than 28 inputs would make the DateTime
                // constructor throw in February.
                for (var i = 1; i <= invalidDateFomats.Length; i++)
                {
                    var regex = invalidDateFomats[i - 1];
                    var dtp = dtPickerWithToolTipTest;

                    if (i % 2 == 0)
                    {
                        dtp = cellDateTimePicker;
                    }

                    // The value before typing is kept, because an invalid expression must leave
                    // the picker at that value after Enter.
                    var dateValueBeforeSelectingDate = dtp.DateControl.Value;
                    dtp.DateControl.OpenToolTipForText(regex);
                    FrameworkUnitTestAssertion.Assert(dtp.DateControl.SuggestionTooltip.IsToolTipOpened(), "DateTime Picker suggestion toolTip is not opened for text '" + regex + "'");
                    // The tooltip must offer the invalid-format suggestion. On failure the message
                    // shows the first suggestion text.
                    FrameworkUnitTestAssertion.Assert(dtp.ToolTipHasInvalidDateFormatSuggestion(), "Suggestion on toolTip is not correct for text '" + regex + "'. Expected: 'Invalid Date Format' Getting:'" + dtp.DateControl.SuggestionTooltip.GetFirstOrDefaultSuggestion() + "'");

                    // Enter on an invalid suggestion must not change the value. IsDateTimeSameAs
                    // receives DateTime.MinValue before the retained value is asserted.
                    dtp.AppendText(Keys.Enter);
                    dtp.DateControl.IsDateTimeSameAs(DateTime.MinValue);

                    //On invalid date format, date time picker retains only previous selected date
                    FrameworkUnitTestAssertion.Assert(dtp.DateControl.HasDateTimeValue(dateValueBeforeSelectingDate), $"DateTimePicker must retain the previous valid DateTime value in case of Invalid suggestion toolTip. Expected:'{dateValueBeforeSelectingDate}' Getting:'{dtp.DateControl.Value}'");

                    // Day i of the current month, with the time from nowDateTime, which was
                    // captured once before the loop. For example, the third input selects the 3rd
                    // at that fixed time.
                    var cellBeforeSelectionDate = new DateTime(nowDateTime.Year, nowDateTime.Month, i,
                        nowDateTime.Hour, nowDateTime.Minute, nowDateTime.Second);
                    dtp.SelectDateTimeFromCalendar(cellBeforeSelectionDate, true);
                    FrameworkUnitTestAssertion.Assert(dtp.DateControl.HasDateTimeValue(cellBeforeSelectionDate), $"Unable to select date from calendar after Invalid suggestion tool tip appear. Expected:'{cellBeforeSelectionDate}' Getting:'{dtp.DateControl.Value}'");
                }
            });
        }

        /// <summary>
        /// Runs OutcomeRule on the legacy-rules flow after waiting for the portal spinner.
        /// </summary>
        [Test]
        public void OutcomeRuleTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "20c744b5-187d-11e8-9c1c-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                OutcomeRule(runFlowPage);
            });
        }
        /// <summary>
        /// Runs the same OutcomeRule helper on the active-form-flow version.
        /// </summary>
        [Test]
        public void OutcomeRuleTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "bb99d968-945f-11ea-9cc3-902b34b3f4ae", UserId, Password);
                OutcomeRule(runFlowPage);
            });
        }
        /// <summary>
        /// Works through four pickers that each fire an outcome rule in a different way: value
        /// change, exit, focus and value change again. Each time the flow must reach a form with a
        /// Previous button, and clicking it returns so the next picker can be reached. The button
        /// is looked up again after every submit rather than reused.
        /// </summary>
        private void OutcomeRule(RunFlowPage runFlowPage)
        {
            var formLoadPreviousButton = runFlowPage.GetComponentByID<SilverButton>("1e00f647-e913-4b26-9c2d-da0851e1d621");
            var dateTimePickerOnValueChanged = runFlowPage.GetComponentByID<SilverDateTimePicker>("ad439aa3-2541-405b-94a3-77ffb08bf9de");
            FrameworkUnitTestAssertion.Assert(dateTimePickerOnValueChanged.IsLoaded, "Date Time Picker which run outcome rule on value change is not loaded on 'OutcomeRuleTestForm'");
            dateTimePickerOnValueChanged.DateControl.Culture = Culture;
            dateTimePickerOnValueChanged.TimeFormat = TimeFormat;
            // Selecting 2009-09-09 14:20:20 is expected to fire the value-change outcome rule.
            // WaitForFormSubmit covers the resulting navigation before the Previous button is
            // looked up.
            dateTimePickerOnValueChanged.SelectDateTimeFromCalendar(new DateTime(2009, 9, 9, 14, 20, 20), false);
            runFlowPage.WaitForFormSubmit();
            var previousButtonOnly7Value = runFlowPage.GetComponentByID<SilverPreviousButton>("77da106c-d9cd-4392-807f-b2fbd49d90d9");
            FrameworkUnitTestAssertion.Assert(previousButtonOnly7Value.IsLoaded, "Fail: Previous button not loaded");

            previousButtonOnly7Value.Click();
            runFlowPage.WaitForFormSubmit();
            var dateTimePickerOnExit = runFlowPage.GetComponentByID<SilverDateTimePicker>("3758413c-c8a1-49fe-91a9-a86951efbce8");
            FrameworkUnitTestAssertion.Assert(dateTimePickerOnExit.IsLoaded, "Date Time Picker which triggers outcome rule on exit is not loaded on 'OutcomeRuleTestForm'");
            dateTimePickerOnExit.DateControl.Culture = Culture;
            dateTimePickerOnExit.TimeFormat = TimeFormat;
            dateTimePickerOnExit.SelectDateTimeFromCalendar(new DateTime(2009, 9, 8, 11, 20, 20), true);
            // The exit-trigger picker needs Tabout after the selection, so leaving the field is
            // what fires its outcome rule.
            dateTimePickerOnExit.Tabout();
            runFlowPage.WaitForFormSubmit();
            previousButtonOnly7Value = runFlowPage.GetComponentByID<SilverPreviousButton>("77da106c-d9cd-4392-807f-b2fbd49d90d9");
            FrameworkUnitTestAssertion.Assert(previousButtonOnly7Value.IsLoaded, "Fail: Previous button not loaded");

            previousButtonOnly7Value.Click();
            runFlowPage.WaitForFormSubmit();
            var dateTimePickerOnFocus = runFlowPage.GetComponentByID<SilverDateTimePicker>("bd44dd08-0529-483a-9258-0484be208c3e");
            FrameworkUnitTestAssertion.Assert(dateTimePickerOnFocus.IsLoaded, "Date Time Picker which triggers outcome rule on focus is not loaded on 'OutcomeRuleTestForm'");
            dateTimePickerOnFocus.DateControl.Culture = Culture;
            dateTimePickerOnFocus.TimeFormat = TimeFormat;
            // Focus alone is expected to fire this picker's outcome rule, and no value is set on
            // it.
            dateTimePickerOnFocus.SetFocus();
            runFlowPage.WaitForFormSubmit();
            previousButtonOnly7Value = runFlowPage.GetComponentByID<SilverPreviousButton>("77da106c-d9cd-4392-807f-b2fbd49d90d9");
            FrameworkUnitTestAssertion.Assert(previousButtonOnly7Value.IsLoaded, "Fail: Previous button not loaded");

            previousButtonOnly7Value.Click();
            runFlowPage.WaitForFormSubmit();
            var dateTimePickerOnRunCase = runFlowPage.GetComponentByID<SilverDateTimePicker>("3df24907-0010-4aa3-b64d-0e2798f282ee");
            FrameworkUnitTestAssertion.Assert(dateTimePickerOnRunCase.IsLoaded, "Date Time Picker which triggers outcome rule on value change is not loaded on 'OutcomeRuleTestForm'");
            dateTimePickerOnRunCase.DateControl.Culture = Culture;
            dateTimePickerOnRunCase.TimeFormat = TimeFormat;
            dateTimePickerOnRunCase.SelectDateTimeFromCalendar(new DateTime(2009, 9, 9, 11, 20, 20), false);
            runFlowPage.WaitForFormSubmit();
            previousButtonOnly7Value = runFlowPage.GetComponentByID<SilverPreviousButton>("77da106c-d9cd-4392-807f-b2fbd49d90d9");
            FrameworkUnitTestAssertion.Assert(previousButtonOnly7Value.IsLoaded, "Fail: Previous button not loaded");
            // The last step also waits up to two seconds for the Previous button to be visible,
            // not only loaded.
            FrameworkUnitTestAssertion.Assert(previousButtonOnly7Value.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Outcome rule does when Run Rule on value change is true.");
        }
        /// <summary>
        /// Virtual, so a subclass can replace it. It reuses BasicTest's first form and static
        /// picker, whose value 2017-09-26 20:35:20 is expected on the slider as 20:35:00, with hour
        /// 20 and minute 35.
        /// </summary>
        [Test]
        public virtual void TimeSliderTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "7cf3029f-a2cb-11e7-9c02-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                var dateTimePickerWithStaticInput = runFlowPage.GetComponentByID<SilverDateTimePicker>("2785f7ea-1e60-4167-943d-d634af9bf218");
                var buttonOnSilverDateTimePickerTestForm = runFlowPage.GetComponentByID<SilverButton>("82bb0d87-8891-4f24-83c8-754dab8f8b2c");

                dateTimePickerWithStaticInput.DateControl.Culture = Culture;
                dateTimePickerWithStaticInput.TimeFormat = TimeFormat;
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.IsLoaded, "DateTimePicker with static input is not loaded on 'Basic Test Form' inside 'SilverDateTimePicker' folder");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.CalendarTimeSlider.Time == new TimeSpan(20, 35, 00), $"Time slider value is incorrect initially. Expected: '{new TimeSpan(20, 35, 00)}' Getting:'{dateTimePickerWithStaticInput.CalendarTimeSlider.Time}' ");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.CalendarTimeSlider.Hour == 20, $"Time slider selected hour value is incorrect initially. Expected: '20' Getting:'{dateTimePickerWithStaticInput.CalendarTimeSlider.Hour}' ");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.CalendarTimeSlider.Minute == 35, $"Time slider selected minute value is incorrect initially. Expected: '35' Getting:'{dateTimePickerWithStaticInput.CalendarTimeSlider.Minute}' ");

                //Time selection using time slider textbox
                dateTimePickerWithStaticInput.CalendarTimeSlider.Time = new TimeSpan(12, 15, 00);
                // Setting the slider text to 12:15 changes only the time part. The date stays
                // 2017-09-26 and seconds become 00, giving 2017-09-26 12:15:00.
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.DateControl.HasDateTimeValue(new DateTime(2017, 9, 26, 12, 15, 00)), $"Time does not get updated while setting time using time slider textbox. Expected:'{new DateTime(2017, 9, 26, 12, 15, 00)}' Getting:'{dateTimePickerWithStaticInput.DateControl.Value}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.CalendarTimeSlider.Hour == 12, $"Time slider selected hour value does not get updated while setting time using time slider textbox. Expected: '12' Getting:'{dateTimePickerWithStaticInput.CalendarTimeSlider.Hour}' ");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.CalendarTimeSlider.Minute == 15, $"Time slider selected minute value does not get updated while setting time using time slider textbox. Expected: '15' Getting:'{dateTimePickerWithStaticInput.CalendarTimeSlider.Minute}' ");

                //Time selection using sliders
                dateTimePickerWithStaticInput.CalendarTimeSlider.Hour = 17;
                // Hour and minute are moved one after the other. After both, the value must be
                // 2017-09-26 17:25:00 and the slider text must read 17:25:00.
                dateTimePickerWithStaticInput.CalendarTimeSlider.Minute = 25;
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.DateControl.HasDateTimeValue(new DateTime(2017, 9, 26, 17, 25, 00)), $"Time does not get updated while selecting using sliders. Expected:'{new DateTime(2017, 9, 26, 17, 25, 00)}' Getting:'{dateTimePickerWithStaticInput.DateControl.Value}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.CalendarTimeSlider.Time == new TimeSpan(17, 25, 00), $"Time slider textbox does not get updated while selecting using sliders. Expected: '{new TimeSpan(17, 25, 00)}' Getting:'{dateTimePickerWithStaticInput.CalendarTimeSlider.Time}'");

                // The Now button check runs last, after the slider has already changed the value
                // twice.
                dateTimePickerWithStaticInput.IsNowButtonWorking();
            });
        }
        /// <summary>
        /// Checks the Hide Seconds and Allow Null properties, and how null and required values map
        /// onto the second form after submit.
        /// </summary>
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "7cf3029f-a2cb-11e7-9c02-902b34cd2d01", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                var dateTimePickerWithStaticInput = runFlowPage.GetComponentByID<SilverDateTimePicker>("2785f7ea-1e60-4167-943d-d634af9bf218");
                var dateTimePickerWithoutSeconds = runFlowPage.GetComponentByID<SilverDateTimePicker>("f7689544-1b10-40a6-99b0-1b378f59b492");
                var dateTimePickerWithNullAndRequired = runFlowPage.GetComponentByID<SilverDateTimePicker>("bce25f8f-aa97-4242-b47f-ce7e2e89973c");
                var dateTimePickerWithNullAndOptional = runFlowPage.GetComponentByID<SilverDateTimePicker>("238dc4f7-4bfb-4e93-8a3f-16142a0212c7");
                var buttonOnSilverDateTimePickerTestForm = runFlowPage.GetComponentByID<SilverButton>("82bb0d87-8891-4f24-83c8-754dab8f8b2c");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.IsLoaded, "DateTimePicker with static input is not loaded on 'Basic Test Form' inside 'SilverDateTimePicker' folder");

                //"Hide Seconds" Property test and testing time slider with its component level properties
                dateTimePickerWithStaticInput.DateControl.Culture = Culture;
                dateTimePickerWithoutSeconds.DateControl.Culture = Culture;
                dateTimePickerWithoutSeconds.TimeFormat = TimeFormat;
                dateTimePickerWithStaticInput.TimeFormat = TimeFormat;
                // The picker that shows seconds must contain seconds in its value, and the
                // hide-seconds picker must not.
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithStaticInput.HasSecondsPresentInDateTime(), "DateTimePicker with static input does not contains seconds in DateTime value even if the HideSeconds property is set false.");
                FrameworkUnitTestAssertion.Assert(!dateTimePickerWithoutSeconds.HasSecondsPresentInDateTime(), "DateTimePickerWithoutSeconds contains seconds in DateTime value even if the HideSeconds property is set true.");


                //"Allow Null" Property test
                dateTimePickerWithNullAndRequired.DateControl.Culture = Culture;
                dateTimePickerWithNullAndOptional.DateControl.Culture = Culture;
                dateTimePickerWithNullAndRequired.TimeFormat = TimeFormat;
                dateTimePickerWithNullAndOptional.TimeFormat = TimeFormat;
                // Only the required allow-null picker gets a DataName. It is expected to hold
                // 2011-11-01 01:01:00, while the optional one holds null.
                dateTimePickerWithNullAndRequired.DataName = "DateTime with Allow Null and Required";
                DateTime initialExpectedDateTime = new DateTime(2011, 11, 1, 1, 1, 00);

                FrameworkUnitTestAssertion.Assert(dateTimePickerWithNullAndRequired.DateControl.HasDateTimeValue(initialExpectedDateTime), $"'Allow Null' property is not working correctly. 'dateTimePickerWithNullAndRequired'  must have '{initialExpectedDateTime}' getting: {dateTimePickerWithNullAndRequired.DateControl.Value}.");
                FrameworkUnitTestAssertion.Assert(dateTimePickerWithNullAndOptional.HasNullValue(), "'Allow Null' property is not working correctly. 'dateTimePickerWithNullAndOptional'  must have null value");

                // After submit, the mapped pickers on the next form must keep the same outcome:
                // null stays null, and the required value stays 2011-11-01 01:01:00.
                buttonOnSilverDateTimePickerTestForm.Click();
                runFlowPage.WaitForFormSubmit();

                var mappingDateTimePickerWithNullAndOptional = runFlowPage.GetComponentByID<SilverDateTimePicker>("2e2c90ff-ee60-4fe7-a3a1-484978451724");
                var mappingDateTimePickerWithNullAndRequired = runFlowPage.GetComponentByID<SilverDateTimePicker>("d02c1db6-9e9f-473d-a800-30e6ba09e7c3");

                mappingDateTimePickerWithNullAndRequired.DateControl.Culture = Culture;
                mappingDateTimePickerWithNullAndOptional.DateControl.Culture = Culture;
                mappingDateTimePickerWithNullAndRequired.TimeFormat = TimeFormat;
                mappingDateTimePickerWithNullAndOptional.TimeFormat = TimeFormat;
                FrameworkUnitTestAssertion.Assert(mappingDateTimePickerWithNullAndRequired.IsLoaded, "'Mapping DateTime with Allow Null and Required' is not loaded on second form 'Basic Test Flow' inside 'SilverDateTimePicker' folder. May be unable to submit the form using submit button on the first form");
                FrameworkUnitTestAssertion.Assert(mappingDateTimePickerWithNullAndOptional.HasNullValue(), "'Allow Null' property is not working correctly. 'MappingDateTimePickerWithNullAndOptional' must have null value.");
                FrameworkUnitTestAssertion.Assert(mappingDateTimePickerWithNullAndRequired.DateControl.HasDateTimeValue(initialExpectedDateTime), $"'Allow Null' property is not working correctly. 'MappingDateTimePickerWithNullAndRequired' must have '{initialExpectedDateTime}' getting: {mappingDateTimePickerWithNullAndRequired.DateControl.Value}");
            });
        }
        /// <summary>
        /// Uses its own account strings instead of UserId and Password, and sets no culture or time
        /// format on these pickers, so fixture overrides have no effect here. It compares calendar
        /// labels of a picker on a translated form with those on an untranslated form, using exact
        /// string equality.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var dateTimePickerTranslationTestPage = new RunFlowPage(driver, "51e843b5-ba52-11e7-9c04-902b34cd2d01", "TRANSLATION ACCOUNT", "<TRANSLATION_ACCOUNT_PASSWORD>");
                dateTimePickerTranslationTestPage.WaitForPortalSpinner();

                var dateTimePickerInTranslatedForm = dateTimePickerTranslationTestPage.GetComponentByID<SilverDateTimePicker>("723a00b1-a0cb-42b5-9252-629d65d40ff7");
                var dateTimePickerInUntranslatedForm = dateTimePickerTranslationTestPage.GetComponentByID<SilverDateTimePicker>("38d7e983-722c-44c8-a5fd-096a5726f5d6");

                //Form translated - 'ru-RU - Russian', Control Translated
                FrameworkUnitTestAssertion.Assert(dateTimePickerInTranslatedForm.DateControl.CurrentMonth == "Dekabr'", $"Fail: SilverDateTimePicker expected to have translated month name, Expected: 'Dekabr'', Actual: '{dateTimePickerInTranslatedForm.DateControl.CurrentMonth}'");
                // Every label is compared with a fixed string. Index 0 of GetDayTitle is the day
                // that the untranslated check expects to be Sunday, and 12 passed to
                // GetShortMonthName is the month expected to be Dec.
                FrameworkUnitTestAssertion.Assert(dateTimePickerInTranslatedForm.DateControl.TodayText == "segodnya", $"Fail: SilverDateTimePicker expected to have translated 'Today' button name, Expected: 'segodnya', Actual: '{dateTimePickerInTranslatedForm.DateControl.TodayText}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerInTranslatedForm.DateControl.GetDayTitle(0) == "Voskresen", $"Fail: SilverDateTimePicker expected to have translated day title, Expected: 'Voskresen', Actual: '{dateTimePickerInTranslatedForm.DateControl.GetDayTitle(0)}'");
                var shortMonthName = dateTimePickerInTranslatedForm.DateControl.GetShortMonthName(12);
                FrameworkUnitTestAssertion.Assert(shortMonthName == "Dek", $"Fail: SilverDateTimePicker expected to have translated short month name, Expected: 'Dek', Actual: '{shortMonthName}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerInTranslatedForm.CalendarTimeSlider.HourText == "Chas", $"Fail: SilverDateTimePicker expected to have translated Hour text, Expected: 'Chas', Actual: '{dateTimePickerInTranslatedForm.CalendarTimeSlider.HourText}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerInTranslatedForm.CalendarTimeSlider.NowText == "tok", $"Fail: SilverDateTimePicker expected to have translated 'Now' button text, Expected: 'tok', Actual: '{dateTimePickerInTranslatedForm.CalendarTimeSlider.NowText}'");

                dateTimePickerInTranslatedForm.DateControl.CloseCalendar();

                //Form is not translated, Control translated
                FrameworkUnitTestAssertion.Assert(dateTimePickerInUntranslatedForm.DateControl.CurrentMonth == "December", $"Fail: SilverDateTimePicker not expected to have translated month name, Expected: 'December', Actual: '{dateTimePickerInUntranslatedForm.DateControl.CurrentMonth}'");
                // The untranslated block also checks GetShortDayName for index 0, which the
                // translated block does not.
                FrameworkUnitTestAssertion.Assert(dateTimePickerInUntranslatedForm.DateControl.TodayText == "Today", $"Fail: SilverDateTimePicker expected to have translated 'Today' button name, Expected: 'Today', Actual: '{dateTimePickerInUntranslatedForm.DateControl.TodayText}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerInUntranslatedForm.DateControl.GetShortDayName(0) == "Su", $"Fail: SilverDateTimePicker not expected to have translated short day name, Expected: 'Su', Actual: '{dateTimePickerInUntranslatedForm.DateControl.GetShortDayName(0)}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerInUntranslatedForm.DateControl.GetDayTitle(0) == "Sunday", $"Fail: SilverDateTimePicker not expected to have translated day title, Expected: 'Sunday', Actual: '{dateTimePickerInUntranslatedForm.DateControl.GetDayTitle(0)}'");
                shortMonthName = dateTimePickerInUntranslatedForm.DateControl.GetShortMonthName(12);
                FrameworkUnitTestAssertion.Assert(shortMonthName == "Dec", $"Fail: SilverDateTimePicker not expected to have translated short month name, Expected: 'Dec', Actual: '{shortMonthName}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerInUntranslatedForm.CalendarTimeSlider.HourText == "Hour", $"Fail: SilverDateTimePicker not expected to have translated Hour text, Expected: 'Hour', Actual: '{dateTimePickerInUntranslatedForm.CalendarTimeSlider.HourText}'");
                FrameworkUnitTestAssertion.Assert(dateTimePickerInUntranslatedForm.CalendarTimeSlider.NowText == "Now", $"Fail: SilverDateTimePicker not expected to have translated 'Now' button text, Expected: 'Now', Actual: '{dateTimePickerInUntranslatedForm.CalendarTimeSlider.NowText}'");
            });
        }
    }
}
