/*
 * Carries the item that a day cell reports as selected; MonthView sets the selected day from it.
 */
namespace NorbeTix.UI.Controls.CalendarViews
{
	using System;
	using TorveNor.Design.Report.Calendar;

	public class SelectedCalendarItemChangedArgs : EventArgs
	{
		CalendarItem selectedItem;
		public CalendarItem SelectedItem
		{
			get { return selectedItem; }
			set { selectedItem = value; }
		}
	}
}
