/*
 * Wraps a time-only picker by handing format handling, time selection and time parsing to a shared
 * CommonDateTimePickerCompositeControl created in the constructor. SelectTime opens the picker
 * before it chooses a time, and AssertSelectedTime polls the input text against an expected time.
 */
using System;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class TimePickerCompositeControl : BaseInputCompositeControl
    {
        CommonDateTimePickerCompositeControl commonDateTimePickerCompositeControl;
        public TimePickerCompositeControl(BasePage page, string id) : base(page, id)
        {
            InitializeTimePicker();
        }
        public TimeFormats TimeFormat
        {
            get { return commonDateTimePickerCompositeControl.TimeFormat; }
            set { commonDateTimePickerCompositeControl.TimeFormat = value; }
        }

        public void SelectTime(TimeSpan timeSpan)
        {
            // The order matters: the picker is opened before the time is selected in it.
            commonDateTimePickerCompositeControl.OpenCalendar();
            commonDateTimePickerCompositeControl.SelectTime(timeSpan);
        }

        public void AssertSelectedTime(TimeSpan time)
        {
            bool isEqual = false;
            // The whole Text is parsed as a time here, unlike the date-time control, which removes
            // the date first. The wait lasts 10 seconds.
            WaitUntil(() => isEqual = commonDateTimePickerCompositeControl.IsTimeMatched(time, commonDateTimePickerCompositeControl.GetTime(Text)), TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(isEqual, $"Time value does not matched, Expected value: {time} and getting: {commonDateTimePickerCompositeControl.GetTime(Text)}");
        }
        
        private void InitializeTimePicker()
        {
            commonDateTimePickerCompositeControl = new CommonDateTimePickerCompositeControl(this, ControlLayoutElement);
            // Only the AM/PM selector is set here; isDateTimePicker is left at the helper's
            // default.
            commonDateTimePickerCompositeControl.AMOrPMCssSelector = ".MuiPickersTimePickerToolbar-ampmSelection .MuiPickersToolbarButton-toolbarBtn";
        }
    }
}
