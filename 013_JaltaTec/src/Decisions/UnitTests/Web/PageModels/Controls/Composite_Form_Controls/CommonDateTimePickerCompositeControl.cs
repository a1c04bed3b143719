/*
 * Drives a calendar and clock date-time picker dialog from a test by clicking through its year
 * list, month arrows, day cells and clock face, and reads picker values back for comparison.
 * SelectDate is the entry point: it opens the dialog, then sets the year, then the month, then the
 * day, and SelectTime runs only if isDateTimePicker is set. Year comes first because the month and
 * day steps only compare months and day numbers. Each private property finds its element again
 * from the page on every read, so the steps see the dialog as it is after each click.
 */
using System;
using System.Globalization;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
	public class CommonDateTimePickerCompositeControl
	{
		private readonly IWebElement ControlLayoutElement;
		// Fields initiated by test case
		public bool isDateTimePicker;
		public TimeFormats TimeFormat;
		public string AMOrPMCssSelector;
		public string Culture = "en-US";

		private readonly BasePage basePage;

		public CommonDateTimePickerCompositeControl(BasePage page, IWebElement ControlLayoutElement)
		{
			this.ControlLayoutElement = ControlLayoutElement;
			basePage = page;
		}

		/// <summary>
		/// The icon is looked up under this control's layout element, while the dialog is looked up
		/// across the whole page.
		/// </summary>
		private IWebElement CalendarIcon => ControlLayoutElement.FindElementSafeWithWait(By.ClassName("MuiIconButton-root"));
		private IWebElement Calendar => basePage.GetDriver().FindElementSafeWithWait(By.ClassName("MuiPickersModal-dialogRoot"));
		/// <summary>
		/// Takes the second space-separated word of the dialog header. If there is none,
		/// Convert.ToInt32(null) gives 0, which never matches a real year, so SelectYear opens the
		/// year list.
		/// </summary>
		private int SelectedYear => Convert.ToInt32(Calendar.FindElementSafeWithWait(By.ClassName("MuiTypography-body1")).Text.Split(" ").ElementAtOrDefault(1)?.Trim());
		private string SelectedMonth => Calendar.FindElementSafeWithWait(By.ClassName("MuiTypography-body1")).Text.Split(" ")[0].Trim();

		private IWebElement[] ChangeMonthIcons => Calendar.FindElements(By.CssSelector(".MuiPickersCalendarHeader-iconButton svg")).ToArray();
		/// <summary>
		/// Cells flagged hidden are dropped, so each day number on screen matches at most one
		/// element.
		/// </summary>
		private IWebElement[] Days => Calendar.FindElements(By.ClassName("MuiPickersDay-day")).Where(s => !s.HasClass("MuiPickersDay-hidden")).ToArray();
		private IWebElement Clock => Calendar.FindElementSafeWithWait(By.ClassName("MuiPickersClock-clock"));
		private IWebElement[] ClockNumbers => Clock.FindElements(By.ClassName("MuiPickersClockNumber-clockNumber")).ToArray();

		public void SelectDate(DateTime dateTime)
		{
			OpenCalendar();
			SelectYear(dateTime);
			SelectMonth(dateTime);
			SelectDay(dateTime);
		}

		public void SelectTime(TimeSpan timeSpan)
		{
			// Formats the time on a 12-hour clock: for example, 14:37 becomes "2:37 PM", which
			// gives hours "2" and AMOrPM "PM".
			var time = (new DateTime()).Add(timeSpan).ToString("h:mm tt");
			var hours = time.Split(":")[0];
			var AMOrPM = time.Split(":")[1].Split(" ")[1];
			var hourElement = basePage.GetDriver().GetWaitableDriver(5).UntilWithoutTimeout(d => ClockNumbers.FirstOrDefault(s => s.Text.Equals(hours)));
			hourElement.ActionClick();
			// After the hour, it clicks the mark that reads 0 and then the rounded minute mark.
			// For example, 37 minutes is clicked as 40.
			ClockNumbers.FirstOrDefault(s => Convert.ToInt32(s.Text).Equals(0)).ActionClick();
			var closestCount = GetClosest(timeSpan.Minutes);
			ClockNumbers.FirstOrDefault(s => Convert.ToInt32(s.Text).Equals(closestCount)).ActionClick();
			// AMOrPMCssSelector must already be set by the test. The OK click that follows also
			// closes the dialog for date-time pickers.
			Calendar.FindElements(By.CssSelector(AMOrPMCssSelector)).FirstOrDefault(s => s.Text.Equals(AMOrPM)).ActionClick();
			Calendar.FindElements(By.ClassName("MuiButton-label")).FirstOrDefault(s => s.Text.Equals("OK")).ActionClick();
			basePage.WaitUntilSpinnerGone();
		}

		/// <summary>
		/// 56 to 59 would round up to 60, which has no clock mark, so they are held at 55.
		/// </summary>
		private int GetClosest(int minute)
		{
			// Rounds up to the next multiple of 5. A minute of 0 stays at 0.
			while(minute % 5 != 0)
				minute++;
			return Math.Min(minute, 55);
		}

		public bool IsDateEqual(DateTime date1, DateTime date2)
		{
			// The difference is made positive, so the order of the arguments does not matter. For
			// example, 10:00 and 10:02 match, but 10:00 and 10:03 do not.
			var timeSpan = date1 - date2;
			if (timeSpan.TotalMinutes < TimeSpan.Zero.TotalMinutes)
				timeSpan = timeSpan.Negate();
			return timeSpan.TotalMinutes <= 2;
		}

		public void OpenCalendar()
		{
			CalendarIcon.Click();
		}

		public TimeSpan GetTime(string text)
		{
			var strTime = text;
			if (!string.IsNullOrEmpty(strTime))
			{
				// If parsing fails or the text is empty, TimeSpan.MinValue is returned as a "no
				// time" value.
				DateTime.TryParseExact(strTime, GetTimeFormat(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedTime);
				if (parsedTime != DateTime.MinValue)
					return parsedTime.TimeOfDay;
			}
			return TimeSpan.MinValue;
		}

		public string GetTimeFormat()
		{
			// The 12-hour format expects seconds and an AM/PM marker, as in "2:37:00 PM".
			return TimeFormat == TimeFormats.Use12HourFormat ? "h:mm:ss tt" : "H:mm:ss";
		}

		public bool IsTimeMatched(TimeSpan timeSpan, TimeSpan timeSpan1)
		{
			// The times must match exactly, with no tolerance.
			return timeSpan.CompareTo(timeSpan1) == 0;
		}

		public bool IsCalenderIconActive()
		{
			// Compares the focused element with a freshly located icon.
			return basePage.GetDriver().SwitchTo().ActiveElement().Equals(CalendarIcon);
		}

		private void SelectYear(DateTime dateTime)
		{
			if (SelectedYear != dateTime.Year)
			{
				// Each try reopens the year list through the header, scrolls the year into view
				// and clicks it by script. Tries repeat for up to 10 seconds until the header
				// shows the wanted year.
				basePage.WaitUntil(() =>
				{
					Calendar.FindElementSafe(By.ClassName("MuiTypography-subtitle1")).Click();
					var element = Calendar.FindElements(By.ClassName("MuiPickersYear-root")).FirstOrDefault(s => s.Text.Equals(dateTime.Year.ToString())).ScrollIntoView();
					element.ExecuteClickEvent(basePage.GetDriver());
					basePage.GetDriver().GetWaitableDriver(2).WaitUntilElementExists(".MuiPickersYearSelection-container");
					return SelectedYear == dateTime.Year;
				}, TimeSpan.FromSeconds(10));
			}
		}

		private void SelectMonth(DateTime dateTime)
		{
			// A parameterless DateTimeFormatInfo uses invariant English month names, which are the
			// same names ParseExact reads below.
			var month = new DateTimeFormatInfo().GetMonthName(dateTime.Month);
			// Steps one month at a time, backward if the shown month is later and forward
			// otherwise, with no cap on the number of clicks.
			while (SelectedMonth != month)
			{
				var month1 = DateTime.ParseExact(SelectedMonth, "MMMM", CultureInfo.InvariantCulture).Month;
				if (month1 > dateTime.Month)
				{
					var prev = ChangeMonthIcons.ElementAt(0);
					prev.Click();
				}
				else
				{
					var next = ChangeMonthIcons.ElementAt(1);
					next.Click();
				}
				basePage.GetDriver().WaitForSpinner();
			}
		}

		private void SelectDay(DateTime dateTime)
		{
			Days.FirstOrDefault(s => Convert.ToInt32(s.Text).Equals(dateTime.Day)).Click();
			// A date-time picker goes on to the clock, which has its own OK step. A plain date
			// picker is confirmed here.
			if(isDateTimePicker)
				SelectTime(dateTime.TimeOfDay);
			else
			{
				Calendar.FindElements(By.ClassName("MuiButton-label")).FirstOrDefault(s => s.Text.Equals("OK")).Click();
				basePage.WaitUntilSpinnerGone();
			}
		}
	}
}
