/*
 * Wraps a date-and-time picker input for UI tests by forwarding culture, time format and date
 * selection to a shared CommonDateTimePickerCompositeControl built in the constructor. Reading
 * goes through the input's Text: Value parses it with the current culture, and
 * AssertDateTimeValueMatched polls until both the date and the time part match an expected value.
 */
using System;
using System.Globalization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class DateTimePickerCompositeControl : BaseInputCompositeControl
    {
        CommonDateTimePickerCompositeControl commonDateTimePickerCompositeControl;
        public DateTimePickerCompositeControl(BasePage page, string id) : base(page, id)
        {
            InitializeDateTimePicker();
        }

        public string Culture
        {
            get { return commonDateTimePickerCompositeControl.Culture; }
            set { commonDateTimePickerCompositeControl.Culture = value; }
        }

        public TimeFormats TimeFormat
        {
            get { return commonDateTimePickerCompositeControl.TimeFormat; }
            set { commonDateTimePickerCompositeControl.TimeFormat = value; }
        }

        public DateTime Value
        {
            get
            {
                // The parse result is ignored, so text that does not parse yields
                // default(DateTime), which is DateTime.MinValue.
                DateTime.TryParse(Text, new CultureInfo(Culture), DateTimeStyles.None, out DateTime parsedDateTime);
                return parsedDateTime;
            }
        }

        public void SelectDateTime(DateTime dateTime)
        {
            commonDateTimePickerCompositeControl.SelectDate(dateTime);
        }

        public void AssertDateTimeValueMatched(DateTime expectedDateTime, int timeout = 5)
        {
            bool isMatched = false;
            WaitUntil(() =>
            {
                DateTime selectedDateTime = Value;
                isMatched = commonDateTimePickerCompositeControl.IsDateEqual(expectedDateTime, selectedDateTime);
                if (isMatched)//if not equal no need to parse time
                {
                    // Splitting on the first space only keeps the rest whole, so "<date> 4:00 AM"
                    // gives "4:00 AM". Text must contain a space here, or index 1 throws.
                    string selectedTimeString = Text.Split(new[] { ' ' }, 2)[1]; //Text value 4:00 AM
                    isMatched = commonDateTimePickerCompositeControl.IsTimeMatched(expectedDateTime.TimeOfDay, commonDateTimePickerCompositeControl.GetTime(selectedTimeString));
                }
                return isMatched;
            }, TimeSpan.FromSeconds(timeout));

            // isMatched holds the result of the last poll, and the message reads Value again after
            // the wait has ended.
            FrameworkUnitTestAssertion.Assert(isMatched, $"{Label?.Text} DateTime Value does not matched, Expected: {expectedDateTime} and getting: {Value}");
        }
        private void InitializeDateTimePicker()
        {
            commonDateTimePickerCompositeControl = new CommonDateTimePickerCompositeControl(this, ControlLayoutElement);
            // Marks the shared helper as serving a combined date and time picker. The AM/PM
            // selector below differs from the one TimePickerCompositeControl sets.
            commonDateTimePickerCompositeControl.isDateTimePicker = true;
            commonDateTimePickerCompositeControl.AMOrPMCssSelector = ".MuiGrid-justify-xs-flex-end .MuiPickersToolbarButton-toolbarBtn";
        }
    }
}
