/*
 * Runs browser-driven NUnit tests against portal flows that contain time picker controls, checking
 * labels, start values, data binding, posting, disabled and hidden states, data flow, validation
 * messages, visibility and enable rules, and key triggers. Each test passes a lambda to
 * WebTestRunner.RunTest, opens a flow by id with RunFlowPage, waits for the portal spinner, looks
 * up page components by id, hands them the TimeFormat value, and then acts and asserts. TimeFormat
 * is virtual, so the derived fixture can run every inherited test again under a 12-hour format.
 * That fixture switches the portal setting in its one-time setup and restores the saved value in
 * its one-time teardown.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests;
 namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls {
     /// <summary>
     /// Base fixture: its tests read the format only through TimeFormat, so a subclass can change
     /// the format without copying any test.
     /// </summary>
     [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture()]
    public class  TimePickerCompositeControlTest : BaseUnitTest   {
        /// <summary>
        /// Returns the enum's default value here. Every test assigns it to each picker page model
        /// it reads or sets, so the same steps and expected TimeSpan values work under whatever
        /// format a subclass returns.
        /// </summary>
        public virtual TimeFormats  TimeFormat  { get { return default(TimeFormats); }  } 
        
        [Test()]
        public  void  BasicTest () {
            // The driver given to the lambda is the browser session for this test; every lookup
            // and assertion below uses it.
            WebTestRunner.RunTest((driver) =>
            { /// Open Unit Test Page for Time Picker
                var  page = new RunFlowPage(driver, "ca9f308c-4128-11eb-aa82-408d5c973c5c");
                // Components are looked up only after the spinner wait, so the lookups by id run
                // against the loaded form.
                page.WaitForPortalSpinner();
                var pickerWithUiWithHelpMessage = page.GetComponentByID<TimePickerCompositeControl>("743728fc-ce92-4360-9a13-0cefd3c8ca6a");
                var pickerForDataBinding = page.GetComponentByID<TimePickerCompositeControl>("ffd600cb-40fb-4c6e-bfb9-a72e67de9fde");
                var buttons = page.GetComponentByID<ButtonPanel>("dd7c0f16-0b8e-40e8-a79a-58a87d9b38ff");
                pickerWithUiWithHelpMessage.TimeFormat = TimeFormat;
                pickerForDataBinding.TimeFormat = TimeFormat;

                /// Assert help message control
                FrameworkUnitTestAssertion.Assert(pickerWithUiWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + pickerWithUiWithHelpMessage.HelpMessage + "'");
                
                /// Assert initial picker value and label
                pickerWithUiWithHelpMessage.AssertLabelText("StaticInput");
                // The static input picker is expected to start at 3:17:07; the same value is
                // checked again after the form is submitted.
                pickerWithUiWithHelpMessage.AssertSelectedTime(new TimeSpan(3, 17, 07));

                /// Assert timepicker which binded to data label
                pickerForDataBinding.AssertLabelText("Time from data name");
                
                /// Select time in Picker control
                var newValue = new TimeSpan(14, 15, 00);
                // Selecting 14:15 and reading it back checks that the data-bound picker takes the
                // new value before the form is posted.
                pickerForDataBinding.SelectTime(newValue);
                pickerForDataBinding.AssertSelectedTime(newValue);

                /// Run for next page to ensure TimePicker values are posted.
                buttons.ClickOk();
                // Waits for the submit to finish before anything is read from the next page.
                page.WaitForFormSubmit();

                var pickerWithUiWithHelpMessageNew = page.GetComponentByID<TimePickerCompositeControl>("743728fc-ce92-4360-9a13-0cefd3c8ca6a");
                var pickerForDataBindingNew = page.GetComponentByID<TimePickerCompositeControl>("743728fc-ce92-4360-9a13-0cefd3c8ca6a");
                // These checks use the picker objects fetched before the OK click, expecting 14:15
                // on the bound picker and 3:17:07 on the static one.
                pickerForDataBinding.AssertSelectedTime(newValue);
                pickerWithUiWithHelpMessage.AssertSelectedTime(new TimeSpan(3, 17, 07));

            });
        }
        
        [Test()]
        public  void  PropertiesTest () {
            WebTestRunner.RunTest((driver) =>
            { /// Open Unit Test Page for Time Picker
                var  page = new RunFlowPage(driver, "ee4b6cf4-4129-11eb-aa82-408d5c973c5c");
                page.WaitForPortalSpinner();
                var pickerWithUiWithHelpMessage = page.GetComponentByID<TimePickerCompositeControl>("ab642f15-fbda-4eab-8b10-d06c670815a4");
                var pickerForDataBinding = page.GetComponentByID<TimePickerCompositeControl>("52f51c4d-9c3f-41c7-be3d-3d74a7ded50d");
                
                // Checks only the configured states, so no time format is assigned and no value is
                // entered in this test.
                pickerWithUiWithHelpMessage.EnsureControlIsDisabled();
                pickerForDataBinding.EnsureControlIsHidden();

            });
        }
        [Test()]
        public  void  DataFlowTest () {
            WebTestRunner.RunTest((driver) =>
            { /// Open Unit Test Page for Time Picker
                var  page = new RunFlowPage(driver, "4bb60cb2-4133-11eb-aa82-408d5c973c5c");
                page.WaitForPortalSpinner();

                // Each picker is placed on the form with a different data flow trigger (startup,
                // startup value change, startup exit, exit), which its label names.
                var pickerWithDataOnStart = page.GetComponentByID<TimePickerCompositeControl>("436f7609-b6d5-4797-bb6d-68a48c7ac855");
                var pickerWithStartupValueChange = page.GetComponentByID<TimePickerCompositeControl>("fe60f3a6-2c59-4557-9478-6ce657f7639e");
                var pickerWithStartupValueChangeExit = page.GetComponentByID<TimePickerCompositeControl>("53d2b9dd-ac8d-4a96-a187-714cc211710f");
                var pickerExitValueChange = page.GetComponentByID<TimePickerCompositeControl>("211cd007-12a2-4dba-b3c7-59831b2899ce");

                var buttons = page.GetComponentByID<ButtonPanel>("3b0a47ce-3ffc-4522-a70b-0e556e4e80aa");

                pickerWithDataOnStart.TimeFormat = TimeFormat;
                pickerWithStartupValueChange.TimeFormat = TimeFormat;
                pickerWithStartupValueChangeExit.TimeFormat = TimeFormat;
                pickerExitValueChange.TimeFormat = TimeFormat;

                // The startup picker must already show 19:20:21 when the page has loaded.
                pickerWithDataOnStart.AssertSelectedTime(new TimeSpan(19,20,21));
                pickerWithDataOnStart.AssertLabelText("Value get on Startup");

                pickerWithStartupValueChange.AssertSelectedTime(new TimeSpan(5, 50, 45));
                pickerWithStartupValueChange.AssertLabelText("Get value after statup value change");

                // The exit-value-change picker is expected to show 20:02:34 straight after load.
                pickerExitValueChange.AssertSelectedTime(new TimeSpan(20, 02, 34));
                pickerExitValueChange.AssertLabelText("Get value after 5 sec");

                pickerWithDataOnStart.SelectTime(new TimeSpan(12, 15, 0));
                // After a new time is selected in the startup picker, the value-change picker must
                // still show 5:50:45 with the same label, so selecting alone does not change it.
                pickerWithStartupValueChange.AssertSelectedTime(new TimeSpan(5, 50, 45));
                pickerWithStartupValueChange.AssertLabelText("Get value after statup value change");
                // Focus followed by Tabout leaves the control, which fires its exit event; only
                // after that is the exit-bound picker expected to show 7:12:12.
                pickerWithDataOnStart.SetFocus();
                pickerWithDataOnStart.Tabout();

                pickerWithStartupValueChangeExit.AssertSelectedTime(new TimeSpan(7, 12, 12));
                pickerWithStartupValueChangeExit.AssertLabelText("Get value after startup Exit");

            });
        }
        [Test()]
        public  void  ValidationTest () {
            WebTestRunner.RunTest((driver) =>
            { /// Open Unit Test Page for Time Picker
                var  page = new RunFlowPage(driver, "4878fee9-4359-11eb-aa85-408d5c973c5c");
                page.WaitForPortalSpinner();

                var pickerWithDataOnStart = page.GetComponentByID<TimePickerCompositeControl>("bbc56908-546d-4a59-94a0-ff6e17982243");
                var pickerTriggerGreaterThanNoon = page.GetComponentByID<TimePickerCompositeControl>("820fb63e-bac1-43d7-bfe6-e87fa90a75be");
                var pickerTriggerGreaterThanNoonExit = page.GetComponentByID<TimePickerCompositeControl>("239426ba-1ae6-4b6e-9821-257049192298");
                            
                var buttons = page.GetComponentByID<ButtonPanel>("66f3f480-4348-4a06-a564-5a9bcd093b11");
                
                pickerWithDataOnStart.TimeFormat = TimeFormat;
                pickerTriggerGreaterThanNoon.TimeFormat = TimeFormat;
                pickerTriggerGreaterThanNoonExit.TimeFormat = TimeFormat;

                //// Assert validations
                pickerWithDataOnStart.AssertHasWarningValidation();
                // The startup value raises a warning, not a fatal error, with the message "Value
                // is less than 1 PM".
                pickerWithDataOnStart.AssertHasWarningValidationWithMessage("Value is less than 1 PM");

                // Trigger Exit
                pickerTriggerGreaterThanNoon.SelectTime(new TimeSpan(11, 15, 0));
                // Assert
                pickerTriggerGreaterThanNoon.AssertHasFatalValidation();
                // Selecting 11:15 is enough to raise the fatal "Hour should be greater than 12"
                // message on this picker, and 13:15 then clears it.
                pickerTriggerGreaterThanNoon.AssertHasValidationWithMessage("Hour should be greater than 12");
                pickerTriggerGreaterThanNoon.SelectTime(new TimeSpan(13, 15, 0));
                pickerTriggerGreaterThanNoon.EnsureNoValidation();


                // Execute Exit
                pickerTriggerGreaterThanNoonExit.SelectTime(new TimeSpan(11, 25, 0));
                // This picker checks its rule on exit, so after each selection it is focused and
                // tabbed out of before its validation state is asserted.
                pickerTriggerGreaterThanNoonExit.SetFocus();
                pickerTriggerGreaterThanNoonExit.Tabout();
                // Assert
                pickerTriggerGreaterThanNoonExit.AssertHasValidationWithMessage("Hour should be greater than 12");
                pickerTriggerGreaterThanNoonExit.SelectTime(new TimeSpan(13, 15, 0));
                pickerTriggerGreaterThanNoonExit.SetFocus();
                // Tabbing out again after choosing 13:15 is what clears the message on the exit
                // picker.
                pickerTriggerGreaterThanNoonExit.Tabout();
                pickerTriggerGreaterThanNoonExit.EnsureNoValidation();

            });
        }
        
        [Test()]
        public  void  VisibilityTest () {
            WebTestRunner.RunTest((driver) =>
            { /// Open Unit Test Page for Time Picker
                var  page = new RunFlowPage(driver, "d8fbf4db-435e-11eb-aa85-408d5c973c5c");
                page.WaitForPortalSpinner();


                /// Assert Visibility Trigger
                var pickerTriggerVisibility = page.GetComponentByID<TimePickerCompositeControl>("dc1fa8ac-1da1-4766-bdc6-51ff0bbde5d0");
                // The four pickers form one trigger chain: times chosen in
                // pickerTriggerVisibilityEnabled drive the visible and enabled states of the other
                // pickers.
                var pickerTriggeredVisible = page.GetComponentByID<TimePickerCompositeControl>("49f82525-2410-40d6-b3bc-fd4a20e61088");

                //// Assert Disability Trigger
                var pickerTriggerBoth = page.GetComponentByID<TimePickerCompositeControl>("9e43c0ce-dd56-4089-afc3-97056e2a983a");

                //// Vsiability + Disability Trigger
                var pickerTriggerVisibilityEnabled = page.GetComponentByID<TimePickerCompositeControl>("f7877a30-d646-46d3-81cd-420787eb7604");
                var dataPanel = page.GetComponentByID<ButtonPanel>("aea41b5c-60fd-43a2-bfca-8e6d18b85e56");
                
                pickerTriggerVisibility.TimeFormat = TimeFormat;
                pickerTriggeredVisible.TimeFormat = TimeFormat;
                pickerTriggerBoth.TimeFormat = TimeFormat;
                pickerTriggerVisibilityEnabled.TimeFormat = TimeFormat;


                //// Visibility trigger
                pickerTriggerVisibility.EnsureControlIsDisabled();
                /// Trigger Visibility false
                pickerTriggerVisibilityEnabled.SelectTime(new TimeSpan(11, 15, 0));
                // Choosing 11:15 is expected to hide pickerTriggeredVisible.
                pickerTriggeredVisible.EnsureControlIsHidden();
                /// Trigger Visibility True
                pickerTriggerVisibilityEnabled.SetFocus();
                pickerTriggerVisibilityEnabled.Tabout();
                // After tabbing out of the 11:15 value, pickerTriggerBoth is expected to be
                // disabled.
                pickerTriggerBoth.EnsureControlIsDisabled();

                //// Both trigger
                /// Trigger both true
                pickerTriggerVisibilityEnabled.SelectTime(new TimeSpan(13, 15, 0));
                // Choosing 13:15 in the same picker makes pickerTriggeredVisible visible again.
                pickerTriggeredVisible.EnsureControlIsVisible();
                /// Trigger both false
                pickerTriggerVisibilityEnabled.SetFocus();
                pickerTriggerVisibilityEnabled.Tabout();
                // Tabbing out of the 13:15 value then enables pickerTriggerBoth, reversing the
                // earlier disabled state.
                pickerTriggerBoth.EnsureControlIsEnabled();

            });
        }
        [Test()]
        public  void  KeyTriggerTest () {
            WebTestRunner.RunTest((driver) =>
            { /// Open Unit Test Page for Time Picker
                var  page = new RunFlowPage(driver, "1f4c8e82-435f-11eb-aa85-408d5c973c5c");
                page.WaitForPortalSpinner();

                var pickerKeyChangeValidation = page.GetComponentByID<TimePickerCompositeControl>("8f4f5d41-3109-467f-bdc2-8531b13e10df");
                var pickerKeyChangeValidationEnabled = page.GetComponentByID<TimePickerCompositeControl>("efa69d55-14a0-43d4-9d27-c018548ad404");
                // The required-validation target is a text box, so it is fetched with the text box
                // page model type.
                var pickerKeyChangeValidationRequired = page.GetComponentByID<TextBoxCompositeControl>("e83a7ccf-02b0-4c8d-9885-6405af5641b8");
                var pickerKeyChangeRefresh = page.GetComponentByID<ButtonCompositeControl>("7ba676e8-2542-4833-abf3-6495892fc5b7");

                var buttons = page.GetComponentByID<ButtonPanel>("942386c8-7e59-4bd6-8b85-7b0f344d49cd");
                
                pickerKeyChangeValidation.TimeFormat = TimeFormat;
                pickerKeyChangeValidationEnabled.TimeFormat = TimeFormat;

                /// Trigger key 'A'
                pickerKeyChangeValidation.SetFocus();
                
                // Focus is set before each key press so that the key is sent while this picker is
                // focused; each letter drives a different rule.
                pickerKeyChangeValidation.SendKey("A");
                // Key A is expected to leave the second picker as the active element.
                pickerKeyChangeValidationEnabled.EnsureElementIsActive();

                //// Trigger key 'B'
                pickerKeyChangeValidation.SetFocus();
                pickerKeyChangeValidation.SendKey("B");

                // Key B is expected to raise required validation on the text box labelled
                // "CompositeTextBox".
                pickerKeyChangeValidationRequired.AssertHasRequiredValidation("CompositeTextBox");
                //// Trigger key 'C'
                pickerKeyChangeValidation.SetFocus();
                pickerKeyChangeValidation.SendKey("C");

                // Key C is expected to make the second picker show the "Hour should be greater
                // than 12" message.
                pickerKeyChangeValidationEnabled.AssertHasValidationWithMessage("Hour should be greater than 12");

            });
        }
    }


    /// <summary>
    /// Inherits every test from the base fixture and runs it again with the portal switched to
    /// 12-hour format.
    /// </summary>
    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture()]
    public class TimePickerCompositeControlTwelveHourTest : TimePickerCompositeControlTest
    {
        /// <summary>
        /// Fetched when the fixture is created; Init and TearDown change this instance and then
        /// call SaveSettings.
        /// </summary>
        PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();

        /// <summary>
        /// Holds the portal's format as read in Init, so TearDown can put it back once all tests
        /// have run.
        /// </summary>
        private TimeFormats defaultTimeFormat;

        /// <summary>
        /// Every inherited test assigns this value to its pickers, matching the portal setting that
        /// Init saves.
        /// </summary>
        public override TimeFormats TimeFormat { get { return TimeFormats.Use12HourFormat; } }

        [OneTimeSetUp]
        public override void Init()
        {
            // The base setup runs first; after it, the current format is read and then
            // overwritten.
            base.Init();
            // Must be read before the next line changes it, or the original format would be lost
            // for TearDown.
            defaultTimeFormat = portalSettings.TimeFormat;
            portalSettings.TimeFormat = TimeFormats.Use12HourFormat;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

        [OneTimeTearDown]
        public void TearDown()
        {
            // Puts the saved format back and saves it, so later fixtures see the portal as it was
            // before Init.
            portalSettings.TimeFormat = defaultTimeFormat;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }
    }
}
