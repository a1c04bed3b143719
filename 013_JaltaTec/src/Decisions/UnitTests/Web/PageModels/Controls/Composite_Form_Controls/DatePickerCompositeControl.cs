/*
 * A date picker form control that hands picking and date comparison to a shared
 * CommonDateTimePickerCompositeControl built on this control's layout element. The shown text is
 * read back as a date using the Culture passed through to that helper.
 */
using System;
using System.Globalization;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
	public class DatePickerCompositeControl : BaseInputCompositeControl
	{
		private readonly CommonDateTimePickerCompositeControl commonDateTimePickerCompositeControl;

		public DatePickerCompositeControl(BasePage page, string id) : base(page, id)
		{
			commonDateTimePickerCompositeControl = new CommonDateTimePickerCompositeControl(page, ControlLayoutElement);
		}

		public string Culture
		{
			get
			{
				return commonDateTimePickerCompositeControl.Culture;
			}
			set
			{
				commonDateTimePickerCompositeControl.Culture = value;
			}
		}

		/// <summary>
		/// When the text cannot be parsed, the value is new DateTime(), which is 0001-01-01.
		/// </summary>
		public DateTime Value => DateTime.TryParse(Text, new CultureInfo(Culture), DateTimeStyles.None, out var parsedDate) ? parsedDate : new DateTime();

		public void SelectDate(DateTime dateTime)
		{
			commonDateTimePickerCompositeControl.SelectDate(dateTime);
		}

		/// <summary>
		/// Polls for up to timeout seconds, and the value counts as matched within 2 minutes of the
		/// expected one.
		/// </summary>
		public void AssertDateTimeValueMatched(DateTime expectedDateTime, int timeout = 5)
		{
			var isMatched = false;
			WaitUntil(() =>
			{
				var dateTime = Value;
				return isMatched = commonDateTimePickerCompositeControl.IsDateEqual(expectedDateTime, dateTime);
			}, TimeSpan.FromSeconds(timeout));
			FrameworkUnitTestAssertion.Assert(isMatched, $"{Label?.Text} DateTime Value does not matched, Expected: {expectedDateTime} and getting: {Value}");
		}
		public override void Tabout()
		{
			SendKey(Keys.Tab);
		}

		public void EnsureCalenderIconIsActive()
		{
			var isActive = false;
			// Waits up to 3 seconds for the calendar icon to take focus, for example after Tabout.
			WaitUntil(() => isActive = commonDateTimePickerCompositeControl.IsCalenderIconActive(), TimeSpan.FromSeconds(3));
			FrameworkUnitTestAssertion.Assert(isActive, "Calendar Icon is not active");
		}
	}
}
