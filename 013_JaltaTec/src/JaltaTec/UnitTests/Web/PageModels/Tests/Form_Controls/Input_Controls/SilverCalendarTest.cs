/*
 * Drives a browser through several published flows and checks that the SilverCalendar form control
 * behaves as configured in each one. Each test opens a flow page by its ID and waits for the
 * portal spinner before looking up components by ID. It then sets calendar values or clicks
 * buttons and asserts on the page's response, including dates, validation messages, visibility,
 * enabled state, styling and translated labels. When a button moves the flow on, the test waits
 * for the submit and looks up the next form's components, because the earlier lookups belong to
 * the previous form.
 */
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using System;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Test class for the calendar control. The category attribute takes a group and a subgroup
    /// name, and TestFixture marks the class for NUnit. Each test method is independent: it starts
    /// its own flow run through WebTestRunner and shares no fields with the other tests.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    internal class SilverCalendarTest : BaseUnitTest
    {
        #region General Tests

        /// <summary>
        /// Checks how initial values reach the calendar, both from a static input and from a
        /// constant. Then it checks that a changed value is mapped onto the next form and that the
        /// styling of the mapped calendar is applied.
        /// </summary>
        [Test]
        public void BasicTest()
        {  
            // The whole test runs inside this callback. The RemoteWebDriver it receives is the
            // only handle the test has to the browser, and every page object below is built on it.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The second argument is the ID of the flow to run. WaitForPortalSpinner must come
                // before any GetComponentByID call, so the lookups run against a loaded form
                // instead of the loading overlay.
                RunFlowPage page = new RunFlowPage(driver, "93fea15e-b019-11e7-9c03-902b34cd2d01");
                page.WaitForPortalSpinner();
                // Each ID names one control placed on the flow's first form. The type argument
                // selects the page-model wrapper, such as SilverCalendar or SilverButton, that
                // interprets the element.
                var staticCalendarInput = page.GetComponentByID<SilverCalendar>("e1467329-ac26-4374-8c8f-071cade58597");
                var constantDateInput = page.GetComponentByID<SilverCalendar>("cefc07d3-b590-41bc-8edc-7aeece62de0c");
                var helpMessageTest = page.GetComponentByID<SilverCalendar>("8e8d3bfb-74c2-4aba-a740-2d2fd25f1c74");
                var button = page.GetComponentByID<SilverButton>("4677a275-0292-46ea-8992-121234eadcc5");

                // Load checks come first so that a missing control fails with a clear message
                // rather than as an error inside HasDate or HelpMessage further down.
                FrameworkUnitTestAssertion.Assert(staticCalendarInput.Isloaded(), "Unable to load Calendar with static input on form.");
                FrameworkUnitTestAssertion.Assert(helpMessageTest.Isloaded(), "Calendar which gets value from flow is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(constantDateInput.Isloaded(), "Calendar with constant value is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "SilverButton is not loaded on the form.");
                // The help-message text is compared with a shared constant, so changing that
                // constant also changes what this calendar must display.
                FrameworkUnitTestAssertion.Assert(helpMessageTest.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + helpMessageTest.HelpMessage + "'");
                // Each calendar is seeded from a different source. HasDate checks the displayed
                // value against a fixed date: 2 January 2003 for the static input, 15 August 1947
                // for the constant and 7 May 1994 for the flow input.
                FrameworkUnitTestAssertion.Assert(staticCalendarInput.HasDate(new DateTime(2003, 1, 2)), string.Format("Static input is not working on calendar.Expected date:{0}, Getting:{1}", new DateTime(2003, 1, 20), staticCalendarInput.Value));
                FrameworkUnitTestAssertion.Assert(constantDateInput.HasDate(new DateTime(1947, 8, 15)), string.Format("Constant DateTime from flow designer is not working on calendar.Expected date:{0}, Getting:{1}", new DateTime(1947, 8, 15), constantDateInput.Value));
                FrameworkUnitTestAssertion.Assert(helpMessageTest.HasDate(new DateTime(1994, 5, 7)), string.Format("Input from flow input dialog is not working on calendar.Expected date:{0}, Getting:{1}", new DateTime(1994, 5, 7), helpMessageTest.Value));
                // Setting Value to today and then clicking the button submits the form.
                // WaitForFormSubmit must finish before the next lookup, because the mapped
                // calendar exists only on the following form.
                staticCalendarInput.Value = DateTime.Now;
                button.Click();
                page.WaitForFormSubmit();
                var calendarMapped = page.GetComponentByID<SilverCalendar>("2b2c8fdd-d81c-4e36-aa09-ab54b0ff8b98");
                FrameworkUnitTestAssertion.Assert(calendarMapped.Isloaded(), "Unable to load Calendar on form.");
                // The mapped calendar on the second form must show the date that was entered on
                // the first form. DateTime.Now is read again here, so the expected value is the
                // time of this check, not the time of the assignment.
                FrameworkUnitTestAssertion.Assert(calendarMapped.HasDate(DateTime.Now), string.Format("Mapping is not working in calendar. Expected:{0}, Getting:{1}", DateTime.Now, calendarMapped.Value));
                // Reads the CSS background-color of the mapped calendar. Browsers report the
                // computed colour in rgba form, so the expected string must use that exact spacing
                // and the alpha value 1.
                calendarMapped.AssertCalendarStyle("background-color", "rgba(251, 245, 193, 1)", "Background color value does not matched on calendar");
            });
        }

        /// <summary>
        /// Checks data flows attached to calendars: one that runs at startup, ones triggered by a
        /// value change, and one that runs automatically. On a second form, it checks calendars
        /// that share a data name.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "cec95bdc-b025-11e7-9c03-902b34cd2d01");
                page.WaitForPortalSpinner();
                var runAtStartUpCalendar = page.GetComponentByID<SilverCalendar>("668c045e-e58a-4ce1-bc5a-df92e5a54367");
                var withValueChangeCalendar = page.GetComponentByID<SilverCalendar>("e0d665cc-15a9-44a8-b888-9d6600c9489d");
                var runOnValueChangeCalendar = page.GetComponentByID<SilverCalendar>("719f67de-bcfb-46d0-bfda-98a6a7012a1b");
                var runAutoCalendar = page.GetComponentByID<SilverCalendar>("d9f6fda8-7706-4c9d-a641-ed63ce030002");
                var button = page.GetComponentByID<SilverButton>("6d064d9d-8c94-4533-b042-0f015a81712d");

                FrameworkUnitTestAssertion.Assert(runAtStartUpCalendar.Isloaded(), "Unable to load Calendar with DataFlow that run at startUp on form.");
                FrameworkUnitTestAssertion.Assert(withValueChangeCalendar.Isloaded(), "Unable to load Calendar 'calendarWithDataFlowTriggersOnValueChange' on form.");
                FrameworkUnitTestAssertion.Assert(runOnValueChangeCalendar.Isloaded(), "Unable to load Calendar 'calendarWithDataFlowRunOnValueChange' on form.");
                FrameworkUnitTestAssertion.Assert(runAutoCalendar.Isloaded(), "Unable to load Calendar 'calendarWithAutoRunDataFlow' on form.");
                // The startup data flow is expected to put 2 February 2002 into the first calendar
                // as soon as the form loads.
                DateTime stratUpDate = new DateTime(2002, 2, 2);
                FrameworkUnitTestAssertion.Assert(runAtStartUpCalendar.HasDate(stratUpDate), string.Format("DataFlow run at startup is not working on SilveCalendar.Expected:{0}, Getting:{1}", stratUpDate, runAtStartUpCalendar.Value));
                DateTime actionDate = new DateTime(2010, 10, 10);
                // Changing the startup calendar to 10 October 2010 is the event that fires the
                // value-change flows. Both value-change calendars should then show 2010-10-10. The
                // auto-run calendar should still show the startup date, 2002-02-02.
                runAtStartUpCalendar.Value = actionDate;
                FrameworkUnitTestAssertion.Assert(withValueChangeCalendar.HasDate(actionDate), string.Format("ataFlow does not get executed by 'ValueChange' event. Calender date not match.Expected:{0}, Getting:{1}", actionDate, runOnValueChangeCalendar.Value));
                FrameworkUnitTestAssertion.Assert(runOnValueChangeCalendar.HasDate(actionDate), string.Format("DataFlow does not get executed by 'RunOnValueChange' event. Calender date not match.Expected:{0}, Getting:{1}", actionDate, runOnValueChangeCalendar.Value));
                FrameworkUnitTestAssertion.Assert(runAutoCalendar.HasDate(stratUpDate), string.Format("Auto Run DataFlow is not working on SilveCalendar.Expected:{0}, Getting:{1}", stratUpDate, runAutoCalendar.Value));
                // This step waits on WaitUntilSpinnerGone rather than WaitForFormSubmit before
                // looking up the three calendars on the second form.
                button.Click();
                page.WaitUntilSpinnerGone();
                var input1 = page.GetComponentByID<SilverCalendar>("24877a2d-7c48-47dc-834f-4bf8bc4ab605");
                var input2 = page.GetComponentByID<SilverCalendar>("b6824e7d-55b5-4795-a0b5-cd84f9e35209");
                var input3 = page.GetComponentByID<SilverCalendar>("ab96f5f7-fcd2-47e9-8689-9926eae0dfe1");
                FrameworkUnitTestAssertion.Assert(input1.IsLoaded, "Fail: On Form 2: First Calendar is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(input2.IsLoaded, "Fail: On Form 2: Second Calendar is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(input3.IsLoaded, "Fail: On Form 2: Third Calendar is not loaded on form load");
                DateTime dateOnCalendar = new DateTime(2019, 12, 25);
                // This compares the two HasDate results with each other, so the check passes when
                // both calendars show 25 December 2019 and also when neither does. It fails only
                // when the two calendars differ about that date.
                FrameworkUnitTestAssertion.Assert(input1.HasDate(dateOnCalendar) == input2.HasDate(dateOnCalendar), string.Format("Fail: On Form 2: Value on both Calendar 1 and 2 does not match, when both control has same data name and provided with constant data. Expected date on first and second calendar:{0} but Date On First Calendar:'{1}' and Date On Second Calendar:{2}", dateOnCalendar, input1.Value, input2.Value));
                DateTime calendarDate = new DateTime(2019, 12, 20);
                // Writing 20 December 2019 into the first calendar should copy it to the second,
                // which the messages say shares its data name. It should also reach the third
                // calendar through the data flow triggered by that change. Both checks depend on
                // this single assignment.
                input1.Value = calendarDate;
                FrameworkUnitTestAssertion.Assert(input2.HasDate(calendarDate), string.Format("Fail: On Form 2: Calendar 2 does not get updated when changing value on the Calendar 1 when both have same input data name. Expected:'{0}' and Actual:{1}", calendarDate, input2.Value));
                FrameworkUnitTestAssertion.Assert(input3.HasDate(calendarDate), string.Format("Fail: On Form 2: Calendar 3 does not get updated value via data flow, which gets trigger via Calendar 1 and 2 value change event where Calendar 1 and 2 have same input data name. Expected:'{0}' and Actual:{1}", calendarDate, input3.Value));
            });
        }

        /// <summary>
        /// Walks through four forms in turn: fatal validation rules, warning validation rules, a
        /// calendar that starts hidden, and minimum and maximum date rules with custom validation
        /// styling.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "a07f79cb-b247-11e7-9c04-902b34cd2d01");
                page.WaitForPortalSpinner();
                var fatalInput1 = page.GetComponentByID<SilverCalendar>("16b8cefc-0a56-4d5f-8a1a-bff821f938dc");
                var fatalInput2 = page.GetComponentByID<SilverCalendar>("f3119ad0-94ca-49fb-90ba-a406a2a0f307");
                var button = page.GetComponentByID<SilverButton>("0a27c684-5ed9-46cf-9607-27c2e04ad5fc");
                FrameworkUnitTestAssertion.Assert(fatalInput1.Isloaded(), "Unable to load Calendar with Fatal validation rule on form.");
                // GetAllIssues is given a one-second window and must report no issues. This
                // confirms that a rule set to run on value change does not fire when the form
                // loads.
                FrameworkUnitTestAssertion.Assert(fatalInput1.GetAllIssues(TimeSpan.FromSeconds(1)).Length == 0, "Validation appear instantly after calendar loaded even the rule is set to run on value change.");
                FrameworkUnitTestAssertion.Assert(fatalInput2.GetAllIssues(TimeSpan.FromSeconds(1)).Length == 0, "Validation appear instantly after calendar loaded even the rule is set to run on value change.");
                // The first date, 1 January 2001, is earlier than 2 February 2002, so the rule
                // fails and its message must appear within five seconds. The next assignment uses
                // today's date, which is later than 2002, so WaitUntilAllValidationsGone must see
                // the issue clear.
                fatalInput1.Value = new DateTime(2001, 1, 1);
                FrameworkUnitTestAssertion.Assert(fatalInput1.HasDate(new DateTime(2001, 1, 1)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2001, 1, 1), fatalInput1.Value));
                FrameworkUnitTestAssertion.Assert(fatalInput1.HasValidationWithMessage("Date must be greater than 2/2/2002", TimeSpan.FromSeconds(5)), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                fatalInput1.Value = DateTime.Now;
                FrameworkUnitTestAssertion.Assert(fatalInput1.HasDate(DateTime.Now), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", DateTime.Now, fatalInput1.Value));
                FrameworkUnitTestAssertion.Assert(fatalInput1.WaitUntilAllValidationsGone(), "Validation is still present on the Calendar even the rule returns true.");
                // The same failing-then-passing sequence as the first calendar, applied to the
                // calendar whose rule is supplied through a flow.
                fatalInput2.Value = new DateTime(2001, 1, 1);
                FrameworkUnitTestAssertion.Assert(fatalInput2.HasDate(new DateTime(2001, 1, 1)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2001, 1, 1), fatalInput2.Value));
                FrameworkUnitTestAssertion.Assert(fatalInput2.HasValidationWithMessage("Date must be greater than 2/2/2002", TimeSpan.FromSeconds(5)), "Validation rule via flow, trigger on calendar value change is not working on SilverCalendar.");
                fatalInput2.Value = DateTime.Now;
                FrameworkUnitTestAssertion.Assert(fatalInput2.HasDate(DateTime.Now), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", DateTime.Now, fatalInput2.Value));
                FrameworkUnitTestAssertion.Assert(fatalInput2.WaitUntilAllValidationsGone(), "Validation is still present on the Calendar even the rule returns true.");
                // The submit above leads to the warning form. The button variable is reassigned
                // here, because the button found on the previous form is not the one that moves
                // this form on.
                button.Click();
                page.WaitForFormSubmit();
                var warningInput1 = page.GetComponentByID<SilverCalendar>("19c08592-34d2-4dc0-929f-6fc06c32ee77");
                var warningInput2 = page.GetComponentByID<SilverCalendar>("8cec6586-1297-45c1-9672-c586df751a2e");
                button = page.GetComponentByID<SilverButton>("3a1c3d29-5199-4951-abc4-6371c9fda8c3");
                FrameworkUnitTestAssertion.Assert(warningInput1.Isloaded(), "Unable to load Calendar with Warning validation rule on form.");
                FrameworkUnitTestAssertion.Assert(warningInput2.Isloaded(), "Unable to load Calendar with Warning validation rule via flow on form.");
                // Warning rules use the same date rule as the fatal ones, but
                // HasValidationWithMessage is called without an explicit timeout here.
                warningInput1.Value = new DateTime(2001, 1, 1);
                FrameworkUnitTestAssertion.Assert(warningInput1.HasValidationWithMessage("Date must be greater than 2/2/2002"), "Warning Validation rule trigger on calendar value change is not working on SilverCalendar.");
                warningInput1.Value = DateTime.Now;
                FrameworkUnitTestAssertion.Assert(warningInput1.WaitUntilAllValidationsGone(), "Warning Validation is still present on the Calendar even the rule returns true.");
                warningInput2.Value = new DateTime(2001, 1, 1);
                FrameworkUnitTestAssertion.Assert(warningInput2.HasValidationWithMessage("Date must be greater than 2/2/2002"), "Warning Validation rule via flow trigger on calendar value change is not working on SilverCalendar.");
                warningInput2.Value = DateTime.Now;
                FrameworkUnitTestAssertion.Assert(warningInput2.WaitUntilAllValidationsGone(), "Warning Validation is still present on the Calendar even the rule returns true.");
                button.Click();
                page.WaitForFormSubmit();
                // The third form holds a calendar that must stay hidden when it loads. Text must
                // be entered in the text box before the button is clicked to reach the next form.
                var selectingNullDate = page.GetComponentByID<SilverCalendar>("2cbd73e8-4471-42a0-8ea9-67b5ac173bbe");
                button = page.GetComponentByID<SilverButton>("0a27c684-5ed9-46cf-9607-27c2e04ad5fc");
                var textBox = page.GetComponentByID<SilverTextBox>("25db2229-6d24-436e-98de-c65b8122de11");
                FrameworkUnitTestAssertion.Assert(selectingNullDate.IsHiddenWithWait(), "Calendar does not obey the initially visible false on form.");
                textBox.Text = "decisions";
                button.Click();
                page.WaitForFormSubmit();
                var mindateValidationCalendar = page.GetComponentByID<SilverCalendar>("b2d59441-0034-452c-a0bb-9d87ef73dedf");
                var mindateValidationCalendar2 = page.GetComponentByID<SilverCalendar>("dbf3929e-831e-4291-9659-2e3708981a5c");
                var previousEnableValueCalendar = page.GetComponentByID<SilverCalendar>("1f32e465-b2ff-4347-acd2-15b9d08bccc3");
                var maxdateValidationCalendar = page.GetComponentByID<SilverCalendar>("41f038f5-4f3c-43f7-83fe-7d445d138feb");
                button = page.GetComponentByID<SilverButton>("68bfc7e7-324c-44cc-be65-4d211a885ec9");
                // Before any change, each calendar on the last form must show its starting date:
                // 5, 14, 18 and 16 November 2018. After that, each must report no issues within
                // one second.
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar.HasDate(new DateTime(2018, 11, 5)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 5), mindateValidationCalendar.Value));
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar2.HasDate(new DateTime(2018, 11, 14)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 14), mindateValidationCalendar2.Value));
                FrameworkUnitTestAssertion.Assert(previousEnableValueCalendar.HasDate(new DateTime(2018, 11, 18)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 18), previousEnableValueCalendar.Value));
                FrameworkUnitTestAssertion.Assert(maxdateValidationCalendar.HasDate(new DateTime(2018, 11, 16)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 16), maxdateValidationCalendar.Value));
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar.GetAllIssues(TimeSpan.FromSeconds(1)).Length == 0, "Validation appear instantly after calendar loaded even the rule is set to run on value change.");
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar2.GetAllIssues(TimeSpan.FromSeconds(1)).Length == 0, "Validation appear instantly after calendar loaded even the rule is set to run on value change.");
                FrameworkUnitTestAssertion.Assert(previousEnableValueCalendar.GetAllIssues(TimeSpan.FromSeconds(1)).Length == 0, "Validation appear instantly after calendar loaded even the rule is set to run on value change.");
                FrameworkUnitTestAssertion.Assert(maxdateValidationCalendar.GetAllIssues(TimeSpan.FromSeconds(1)).Length == 0, "Validation appear instantly after calendar loaded even the rule is set to run on value change.");
                // A calendar whose rule accepts only 5 November 2018 gets 6 November, which raises
                // the message "Date must be 5/11/2018" (day first). AssertCustomValidation then
                // checks a surround outline with icon and text in the failing colours. Setting the
                // date back to 5 November must show "All Ok" with a different pair of colours.
                mindateValidationCalendar.Value = new DateTime(2018, 11, 6);
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar.HasDate(new DateTime(2018, 11, 6)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 6), mindateValidationCalendar.Value));
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar.HasValidationWithMessage("Date must be 5/11/2018"), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                mindateValidationCalendar.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(121, 255, 182, 1)", "rgba(255, 192, 0, 1)");
                mindateValidationCalendar.Value = new DateTime(2018, 11, 5);
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar.HasDate(new DateTime(2018, 11, 5)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 5), mindateValidationCalendar.Value));
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar.HasValidMessage("All Ok"), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                mindateValidationCalendar.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(112, 48, 160, 1)", "rgba(190, 227, 150, 1)");
                // Same pattern with an underline outline and icon-only display. The 15th fails
                // against the required 14 November, and the 14th passes. Each state has its own
                // two colours.
                mindateValidationCalendar2.Value = new DateTime(2018, 11, 15);
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar2.HasDate(new DateTime(2018, 11, 15)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 15), mindateValidationCalendar2.Value));
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar2.HasValidationWithMessage("Date must be 14/11/2018"), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                mindateValidationCalendar2.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                mindateValidationCalendar2.Value = new DateTime(2018, 11, 14);
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar2.HasDate(new DateTime(2018, 11, 14)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 14), mindateValidationCalendar2.Value));
                FrameworkUnitTestAssertion.Assert(mindateValidationCalendar2.HasValidMessage("All Ok"), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                mindateValidationCalendar2.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(199, 162, 227, 1)", "rgba(64, 175, 255, 1)");
                // With the outline set to Off, the first colour passed is black in both the
                // failing and passing checks. Only the second colour changes between the failing
                // date, 19 November, and the passing date, 18 November.
                previousEnableValueCalendar.Value = new DateTime(2018, 11, 19);
                FrameworkUnitTestAssertion.Assert(previousEnableValueCalendar.HasDate(new DateTime(2018, 11, 19)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 19), previousEnableValueCalendar.Value));
                FrameworkUnitTestAssertion.Assert(previousEnableValueCalendar.HasValidationWithMessage("Date must be 18/11/2018"), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                previousEnableValueCalendar.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Icon, "rgba(0, 0, 0, 1)", "rgba(0, 132, 180, 1)");
                previousEnableValueCalendar.Value = new DateTime(2018, 11, 18);
                FrameworkUnitTestAssertion.Assert(previousEnableValueCalendar.HasDate(new DateTime(2018, 11, 18)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 18), previousEnableValueCalendar.Value));
                FrameworkUnitTestAssertion.Assert(previousEnableValueCalendar.HasValidMessage("All Ok"), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                previousEnableValueCalendar.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Icon, "rgba(0, 0, 0, 1)", "rgba(0, 46, 137, 1)");
                // A maximum-date case. The 17th fails against 16 November 2018 and the 16th
                // passes. Display is text only, with a surround outline and separate colours for
                // each state.
                maxdateValidationCalendar.Value = new DateTime(2018, 11, 17);
                FrameworkUnitTestAssertion.Assert(maxdateValidationCalendar.HasDate(new DateTime(2018, 11, 17)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 17), maxdateValidationCalendar.Value));
                FrameworkUnitTestAssertion.Assert(maxdateValidationCalendar.HasValidationWithMessage("Date must be 16/11/2018"), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                maxdateValidationCalendar.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.Text, "rgba(152, 186, 255, 1)", "rgba(255, 255, 102, 1)");
                maxdateValidationCalendar.Value = new DateTime(2018, 11, 16);
                FrameworkUnitTestAssertion.Assert(maxdateValidationCalendar.HasDate(new DateTime(2018, 11, 16)), string.Format("Unable to select Date in calendar. Expected:{0}, Getting:{1}", new DateTime(2018, 11, 16), maxdateValidationCalendar.Value));
                FrameworkUnitTestAssertion.Assert(maxdateValidationCalendar.HasValidMessage("All Ok"), "Validation rule trigger on calendar value change is not working on SilverCalendar.");
                maxdateValidationCalendar.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.Text, "rgba(0, 67, 200, 1)", "rgba(255, 192, 0, 1)");
                // The final click submits the last form. No wait or assertion follows, so the test
                // passes as long as the click itself succeeds.
                button.Click();
            });
        }

        /// <summary>
        /// Checks visibility rules and then enable rules driven by another calendar's date, and
        /// finally controls whose visible or enabled state comes from flow data.
        /// </summary>
        [Test]
        public void VisibilityAndEnableDisableTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "9482bef4-b258-11e7-9c04-902b34cd2d01");
                page.WaitForPortalSpinner();
                var hiddenCalendarOnFalseValue = page.GetComponentByID<SilverCalendar>("2e312967-bd1f-4df3-a378-7a0685bfd86b");
                var visibleCalendarOnTrueValue = page.GetComponentByID<SilverCalendar>("8ff167e1-68a7-4191-b444-722fceab6134");
                var visibilityValueCalendar = page.GetComponentByID<SilverCalendar>("0cc78a6f-7426-4506-9f0a-aee80fc20449");
                var button = page.GetComponentByID<SilverButton>("d6ebbb17-1950-4ed3-8e8c-9f31de239c9f");
                FrameworkUnitTestAssertion.Assert(visibleCalendarOnTrueValue.Isloaded(), "Unable to load Calendar on form.");
                // IsHiddenWithWait with no argument checks that the calendar marked as initially
                // hidden really starts hidden.
                FrameworkUnitTestAssertion.Assert(hiddenCalendarOnFalseValue.IsHiddenWithWait(), "Calendar does not obey the initially visible false on form.");
                // Setting the driving calendar to 1 January 2001 makes the visibility rule return
                // false, so both target calendars must become hidden within ten seconds, including
                // the one that was visible. Setting it to today must make both visible again.
                visibilityValueCalendar.Value = new DateTime(2001, 1, 1);
                FrameworkUnitTestAssertion.Assert(hiddenCalendarOnFalseValue.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Visibility rule is not working on the calendar, calendar is visible even if rule returns false.");
                FrameworkUnitTestAssertion.Assert(visibleCalendarOnTrueValue.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Visibility rule is not working on the calendar, calendar is visible even if rule returns false.");
                visibilityValueCalendar.Value = DateTime.Now;
                FrameworkUnitTestAssertion.Assert(hiddenCalendarOnFalseValue.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Visibility rule is not working on the calendar, calendar is hidden even if rule returns true.");
                FrameworkUnitTestAssertion.Assert(visibleCalendarOnTrueValue.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Visibility rule is not working on the calendar, calendar is hidden even if rule returns true.");
                button.Click();
                page.WaitForFormSubmit();
                // The second form repeats the pattern for enabled state. The driving calendar
                // variable is reused, but it is looked up again because the form has changed.
                var disableCalendarOnFalseValue = page.GetComponentByID<SilverCalendar>("9c52bb07-3a02-47ac-a3a7-6a096197033c");
                var enableCalendarOnTrueValue = page.GetComponentByID<SilverCalendar>("8d0c7243-f506-4207-993f-6566c0cf2377");
                var button2 = page.GetComponentByID<SilverButton>("3e49b352-bfc0-48eb-941c-e9d78a8b202b");
                visibilityValueCalendar = page.GetComponentByID<SilverCalendar>("8296ba7d-07e7-427f-aeb7-60f2eeb9b270");
                FrameworkUnitTestAssertion.Assert(enableCalendarOnTrueValue.Isloaded(), "Unable to load Calendar on form.");
                FrameworkUnitTestAssertion.Assert(disableCalendarOnFalseValue.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Initially enable false is not working on calendar.");
                // A 2001 date must disable both target calendars, and today's date must enable
                // both, each within a ten-second wait.
                visibilityValueCalendar.Value = new DateTime(2001, 1, 1);
                FrameworkUnitTestAssertion.Assert(disableCalendarOnFalseValue.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Enable/disable rule is not working on the calendar, calendar is enable even if rule returns false.");
                FrameworkUnitTestAssertion.Assert(enableCalendarOnTrueValue.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Enable/disable rule is not working on the calendar, calendar is enable even if rule returns false.");
                visibilityValueCalendar.Value = DateTime.Now;
                FrameworkUnitTestAssertion.Assert(disableCalendarOnFalseValue.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Enable/disable rule is not working on the calendar, calendar is disable even if rule returns true.");
                FrameworkUnitTestAssertion.Assert(enableCalendarOnTrueValue.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Enable/disable rule is not working on the calendar, calendar is disable even if rule returns true.");
                button2.Click();
                page.WaitForFormSubmit();
                // On the third form, each calendar's state is fixed by flow input rather than by a
                // rule. Each assertion waits up to ten seconds for its expected enabled, hidden,
                // disabled or visible state.
                var disableCalendarOnFalse = page.GetComponentByID<SilverCalendar>("10cd5c73-444a-4e98-b1cf-ff9bbd059032");
                var enableCalendarOnTrue = page.GetComponentByID<SilverCalendar>("4d12f685-c744-4e4f-bcb8-c18e6cfa50c6");
                var visibleCalendarOnFalse = page.GetComponentByID<SilverCalendar>("f8d1ae4d-6e3a-4896-ad6a-045935e7a3cd");
                var hiddenCalendarOnTrue = page.GetComponentByID<SilverCalendar>("3a77afed-18e0-4e9a-9cd1-a282419c146e");
                FrameworkUnitTestAssertion.Assert(enableCalendarOnTrue.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Fail : Given true to its FlowInput then also calendarEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(visibleCalendarOnFalse.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Fail : Given false to its FlowInput then also calendarHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(hiddenCalendarOnTrue.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Fail : Given false to its FlowInput then also calendarDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(disableCalendarOnFalse.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Fail : Given true to its FlowInput then also calendarVisibleFromFlowData is not visible on form ");
            });
        }

        /// <summary>
        /// Checks key triggers on calendars. For each one, the test sets a date and then sends a
        /// single key, which should perform the configured action.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "dfe602d0-b25e-11e7-9c04-902b34cd2d01");
                page.WaitForPortalSpinner();
                var goToCalendar = page.GetComponentByID<SilverCalendar>("5a2dccf5-2fd1-49b1-8133-b6aae70f3828");
                var actionCalendar = page.GetComponentByID<SilverCalendar>("b7fa4513-8432-4546-85d4-e427bb55331d");
                var button = page.GetComponentByID<SilverButton>("132f7bdc-8f8c-487e-8ae5-9444b5069143");
                FrameworkUnitTestAssertion.Assert(goToCalendar.Isloaded(), "Unable to load Calendar with key triggers on form.");
                FrameworkUnitTestAssertion.Assert(actionCalendar.Isloaded(), "Calendar as 'triggerActionCalendar' is not loaded on the form.");
                DateTime activeDateTime = new DateTime(2011, 11, 11);
                // Key "A" on this calendar is expected to move focus to the button, which IsActive
                // checks.
                goToCalendar.Value = activeDateTime;
                goToCalendar.SendKey("A");
                FrameworkUnitTestAssertion.Assert(button.IsActive(), "'GoTo control key trigger is not working on the Calendar control'.");
                // Key "B" is sent before the next two calendars are looked up. Their lookups and
                // load checks come after this key, not before.
                actionCalendar.Value = activeDateTime;
                actionCalendar.SendKey("B");
                var runValidationCalendar = page.GetComponentByID<SilverCalendar>("885e639d-b2c0-4055-a546-725b90b24e9f");
                var runDataFlowCalendar = page.GetComponentByID<SilverCalendar>("95705a78-a14e-43ef-9123-712543d0c4f6");
                FrameworkUnitTestAssertion.Assert(runValidationCalendar.Isloaded(), "Unable to load Calendar with key triggers on form.");
                FrameworkUnitTestAssertion.Assert(runDataFlowCalendar.Isloaded(), "Calendar as 'runDataFlowCalendar' is not loaded on the form.");
                // Key "C" must run this calendar's validation and show the configured message.
                runValidationCalendar.Value = activeDateTime;
                runValidationCalendar.SendKey("C");
                FrameworkUnitTestAssertion.Assert(runValidationCalendar.HasValidationWithMessage("Key Trigger validation is broken."), "Run Validation key trigger is not working on calendar control.");
                // Key "D" must run a data flow that replaces the entered date, 11 November 2011,
                // with 2 February 2002.
                runDataFlowCalendar.Value = activeDateTime;
                runDataFlowCalendar.SendKey("D");
                FrameworkUnitTestAssertion.Assert(runDataFlowCalendar.HasDate(new DateTime(2002, 2, 2)), "Run DataFlow key trigger is not working on calendar control.");
            });
        }
        /// <summary>
        /// Checks outcome rules that fire on a value change, using the date picker on the next form
        /// to confirm which value the calendar produced.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "7a6db341-b27e-11e7-9c04-902b34cd2d01");
                page.WaitForPortalSpinner();
                var runOnValueChangeCalendar = page.GetComponentByID<SilverCalendar>("10bdb4eb-df45-431b-9b3f-4a3b1f19b935");
                var okButton = page.GetComponentByID<SilverButton>("688150e9-7c53-4281-a7a1-657985b40859");
                FrameworkUnitTestAssertion.Assert(runOnValueChangeCalendar.Isloaded(), "Unable to load Calendar with outcome rule on form.");
                DateTime valueDate = new DateTime(2011, 11, 11);
                // Setting the value alone is expected to fire the outcome rule and submit the
                // form. That is why WaitForFormSubmit follows directly, with no button click.
                runOnValueChangeCalendar.Value = valueDate;
                page.WaitForFormSubmit();
                var dateControl = page.GetComponentByID<SilverDatePicker>("2f2156cd-ad92-49d2-a446-f7aefda5e2db");
                var previousButton = page.GetComponentByID<SilverPreviousButton>("84ba51f9-8019-4f68-9c21-97c0f514bd59");
                FrameworkUnitTestAssertion.Assert(dateControl.IsLoaded, "Unable to load DateTimePicker on form.");
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Previous button not loaded on form.");
                // The date picker on the next form is checked through its inner DateControl. It
                // must hold the 2011-11-11 value that the calendar produced.
                FrameworkUnitTestAssertion.Assert(dateControl.DateControl.HasDateTimeValue(valueDate), string.Format("Either Calender is not producing properly or DatePicker is not consuming properly. Expected:{0} Getting:{1}", valueDate, dateControl.DateControl.Value));
                // The previous button leads to a form with a second calendar. Setting 6 December
                // 1995 on it must end the flow, and the completion dialog must then show "Flow
                // Completed".
                previousButton.Click();
                page.WaitForFormSubmit();
                var outcomePerformCalendar = page.GetComponentByID<SilverCalendar>("a27e3eb4-cd9f-40b5-b2a3-d3fed78c34e1");
                FrameworkUnitTestAssertion.Assert(outcomePerformCalendar.Isloaded(), "Unable to load Calendar with outcome rule on form.");
                outcomePerformCalendar.Value = new DateTime(1995, 12, 6);
                var completeDialog = new FlowCompleteDialog(page);
                FrameworkUnitTestAssertion.Assert(completeDialog.Message == "Flow Completed", "Fail: Flow complete message does not matched After triggering outcome rule on value change. Expected 'Flow Completed' and actual is '" + completeDialog.Message + "'");
            });


        }

        /// <summary>
        /// Checks that the calendar's month and day labels are translated when translation is on
        /// and stay in English when it is off.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // This test alone opens the page with two extra string arguments after the flow
                // ID.
                RunFlowPage page = new RunFlowPage(driver, "91173938-05da-11ea-9c51-e0d55e923878", "TRANSLATION ACCOUNT", "<password>");
                page.WaitForPortalSpinner();
                SilverCalendar translationCalendar = page.GetComponentByID<SilverCalendar>("2b288930-8f2c-40a3-a05f-1765976945d7");
                FrameworkUnitTestAssertion.Assert(translationCalendar.IsLoaded, "Calendar with translation is not loaded on the form.");
                // The translated calendar must show its own forms of the current month name, the
                // short and full name of day index 0, and the short name of month 12. Index 0 is
                // Sunday and month 12 is December, as the untranslated checks below show.
                FrameworkUnitTestAssertion.Assert(translationCalendar.CurrentMonth == "Dekabr'", "Fail: Calendar expected to have translated month name, Expected: 'Dekabr'', Actual: '" + translationCalendar.CurrentMonth + "'");
                FrameworkUnitTestAssertion.Assert(translationCalendar.GetShortDayName(0) == "Vo", "Fail: Calendar expected to have translated short day name, Expected: 'Vo', Actual: '" + translationCalendar.GetShortDayName(0) + "'");
                FrameworkUnitTestAssertion.Assert(translationCalendar.GetDayTitle(0) == "Voskresen", "Fail: Calendar expected to have translated day title, Expected: 'Voskresen', Actual: '" + translationCalendar.GetDayTitle(0) + "'");
                string monthAbbreviation = translationCalendar.GetShortMonthName(12);
                FrameworkUnitTestAssertion.Assert(monthAbbreviation == "Dek", "Fail: Calendar expected to have translated short month name, Expected: 'Dek', Actual: '" + monthAbbreviation + "'");


                // The calendar with translation turned off must show the English labels December,
                // Su, Sunday and Dec for the same indexes, on the same page.
                SilverCalendar translationFalseCalendar = page.GetComponentByID<SilverCalendar>("223366ad-4cff-49ee-bd56-0eee74f5dc3c");
                FrameworkUnitTestAssertion.Assert(translationFalseCalendar.IsLoaded, "Calendar with translation as false is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(translationFalseCalendar.CurrentMonth == "December", "Fail: Calendar not expected to have translated month name, Expected: 'December', Actual: '" + translationFalseCalendar.CurrentMonth + "'");
                FrameworkUnitTestAssertion.Assert(translationFalseCalendar.GetShortDayName(0) == "Su", "Fail: Calendar not expected to have translated short day name, Expected: 'Su', Actual: '" + translationFalseCalendar.GetShortDayName(0) + "'");
                FrameworkUnitTestAssertion.Assert(translationFalseCalendar.GetDayTitle(0) == "Sunday", "Fail: Calendar not expected to have translated day title, Expected: 'Sunday', Actual: '" + translationFalseCalendar.GetDayTitle(0) + "'");
                monthAbbreviation = translationFalseCalendar.GetShortMonthName(12);
                FrameworkUnitTestAssertion.Assert(monthAbbreviation == "Dec", "Fail: Calendar not expected to have translated short month name, Expected: 'Dec', Actual: '" + monthAbbreviation + "'");
            });
        }
        #endregion
    }
}
