/*
 * Runs the inherited date-time picker time slider test with the portal switched to 12-hour time. A
 * one-time setup saves the portal's current time format, sets it to 12-hour and persists it, and
 * the one-time teardown puts the saved format back and persists again. The overriding
 * TimeSliderTest opens a flow page in a browser and drives the picker's calendar time slider by
 * hour, minute, meridiem and typed time. After each change it checks that the slider and the date
 * control agree. It ends by switching the page model to 24-hour to check format handling, then
 * switches it back.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
   [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
   [TestFixture]
   internal class SilverDateTimeTwelveHourTest : SilverDateTimePickerTest
   {
      /// <summary>
      /// Held as a field so SetUp and TearDown change the same settings object before each
      /// SaveSettings call.
      /// </summary>
      private PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
      /// <summary>
      /// Captured in SetUp and restored in TearDown; if SetUp fails before capturing it, it keeps
      /// the enum's default value.
      /// </summary>
      private TimeFormats defaultTimeFormat;
    
      /// <summary>
      /// Applied to the picker page model at the start of the test so that slider values are read
      /// and written in 12-hour form.
      /// </summary>
      public override TimeFormats TimeFormat => TimeFormats.Use12HourFormat;
      
      [OneTimeSetUp]
      public void SetUp()
      {
         // The current format must be captured before it is overwritten, or TearDown would restore
         // 12-hour instead of the portal's own setting.
         defaultTimeFormat = this.portalSettings.TimeFormat;
         this.portalSettings.TimeFormat = TimeFormats.Use12HourFormat;
         // OneTimeSetUp runs once before every test in the fixture, so all of them see the portal
         // in 12-hour mode.
         ModuleSettingsAccessor<PortalSettings>.SaveSettings();
      }

      [OneTimeTearDown]
      public void TearDown()
      {
         // Restores the portal-wide setting so that fixtures running later see the original
         // format.
         this.portalSettings.TimeFormat = defaultTimeFormat;
         ModuleSettingsAccessor<PortalSettings>.SaveSettings();
      }

      [Test]
      public override void TimeSliderTest()
      {
         WebTestRunner.RunTest(
            delegate(OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
               RunFlowPage formPage = new RunFlowPage(driver, "7cf3029f-a2cb-11e7-9c02-902b34cd2d01", UserId, Password);
               SilverDateTimePicker dateControl = formPage.GetComponentByID<SilverDateTimePicker>("2785f7ea-1e60-4167-943d-d634af9bf218");
               SilverButton submitButton = formPage.GetComponentByID<SilverButton>("82bb0d87-8891-4f24-83c8-754dab8f8b2c");
               // Culture and format are set on the page model so that it reads the rendered values
               // the same way the portal writes them.
               dateControl.DateControl.Culture = this.Culture;
               dateControl.TimeFormat = this.TimeFormat;

               FrameworkUnitTestAssertion.Assert(dateControl.IsLoaded, "DateTimePicker with static input is not loaded on 'Basic Test Form' inside 'SilverDateTimePicker' folder");
               // The initial value is 20:35, which in 12-hour form is hour slider 8 (20 - 12) with
               // PM.
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Time == new TimeSpan(20, 35, 0), $"Time slider value is incorrect initially. Expected: '{new TimeSpan(20, 33, 0)}' Getting:'{dateControl.CalendarTimeSlider}' ");
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Hour == 8, $"Time slider selected hour value is incorrect initially. Expected: '20' Getting:'{dateControl.CalendarTimeSlider.Hour}' ");
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Minute == 35, $"Time slider selected minute value is incorrect initially. Expected: '33' Getting:'{dateControl.CalendarTimeSlider.Minute}' ");
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Meridiem.Equals("PM", StringComparison.OrdinalIgnoreCase), "Time slider selected Meridiem value is incorrect initially. Expected: 'PM' Getting:'" + dateControl.CalendarTimeSlider.Meridiem.ToUpper() + "' ");

               // The meridiem is still PM, so hour 4 and minute 15 give 16:15 on the form's date
               // of 2017-09-26.
               dateControl.CalendarTimeSlider.Hour = 4;
               dateControl.CalendarTimeSlider.Minute = 15;
               FrameworkUnitTestAssertion.Assert(dateControl.DateControl.HasDateTimeValue(new DateTime(2017, 9, 26, 16, 15, 00)), $"Time does not get updated while setting time using time slider. Expected:'{new DateTime(2017, 9, 26, 16, 15, 00)}' Getting:'{dateControl.DateControl.Value}'");
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Time == new TimeSpan(16, 15, 0), $"Time slider value is does not get updated correctly while selecting value using time and minute slider. Expected: '{new TimeSpan(16, 15, 0)}' Getting:'{dateControl.CalendarTimeSlider.Time}' ");

               // TimeSpan(24, 15, 0) is one day and fifteen minutes. The expectation is 00:15 on
               // the same date, read back as hour 0 with AM. The calendar is closed before the
               // date value is read.
               dateControl.CalendarTimeSlider.Time = new TimeSpan(24, 15, 00);
               dateControl.DateControl.CloseCalendar();
               FrameworkUnitTestAssertion.Assert(dateControl.DateControl.HasDateTimeValue(new DateTime(2017, 9, 26, 00, 15, 00)), $"Time does not get updated while setting time using time slider textbox. Expected:'{new DateTime(2017, 9, 26, 00, 15, 00)}' Getting:'{dateControl.DateControl.Value}'");
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Hour == 0, $"Time slider selected hour value does not get updated while setting time using time slider textbox. Expected: '12' Getting:'{dateControl.CalendarTimeSlider.Hour}' ");
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Minute == 15, $"Time slider selected minute value does not get updated while setting time using time slider textbox. Expected: '15' Getting:'{dateControl.CalendarTimeSlider.Minute}' ");
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Meridiem.Equals("am", StringComparison.OrdinalIgnoreCase), "Time slider selected Meridiem value does not get updated while setting time using time slider textbox. Expected: 'PM' Getting:'" + dateControl.CalendarTimeSlider.Meridiem.ToUpper() + "' ");


               // Hour 5 and minute 25 followed by PM give 5 + 12 = 17, so the expected value is
               // 17:25.
               dateControl.CalendarTimeSlider.Hour = 5;
               dateControl.CalendarTimeSlider.Minute = 25;
               dateControl.CalendarTimeSlider.Meridiem = "pm";
               FrameworkUnitTestAssertion.Assert(dateControl.DateControl.HasDateTimeValue(new DateTime(2017, 9, 26, 17, 25, 00)), $"Time does not get updated while selecting using sliders. Expected:'{new DateTime(2017, 9, 26, 17, 25, 00)}' Getting:'{dateControl.DateControl.Value}'");
               FrameworkUnitTestAssertion.Assert(dateControl.CalendarTimeSlider.Time == new TimeSpan(17, 25, 00), $"Time slider textbox does not get updated while selecting using sliders. Expected: '{new TimeSpan(17, 25, 00)}' Getting:'{dateControl.CalendarTimeSlider.Time}'");

               // The result of the Now-button check is not asserted; the calendar is then closed
               // before the format switch.
               dateControl.IsNowButtonWorking();
               dateControl.DateControl.CloseCalendar();

               // Only the page model switches to 24-hour here, not the portal setting, so 5:15 is
               // written as a 24-hour value and 05:15 is expected.
               dateControl.TimeFormat = TimeFormats.Use24HourFormat;
               dateControl.CalendarTimeSlider.Time = new TimeSpan(5, 15, 00);
               dateControl.DateControl.CloseCalendar();
               FrameworkUnitTestAssertion.Assert(dateControl.DateControl.HasDateTimeValue(new DateTime(2017, 9, 26, 5, 15, 00)), $"TimePicket slider does not handle formats correctly. Expected:'{new DateTime(2017, 9, 26, 5, 15, 00)}' Getting:'{dateControl.DateControl.Value}'");

               // Resets the model to the fixture's 12-hour format.
               dateControl.TimeFormat = TimeFormats.Use12HourFormat;
            });
      }
   }
}
