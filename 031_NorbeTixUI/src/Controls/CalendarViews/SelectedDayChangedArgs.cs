/*
 * Holds the previous and the new selected day for a selection change; either may be null, and the
 * parameterless constructor leaves both null.
 */
using System;

namespace NorbeTix.UI.Controls.CalendarViews
{
	public class SelectedDayChangedArgs : EventArgs
	{
		public SelectedDayChangedArgs()
		{
		}
		public SelectedDayChangedArgs(DateTime? oldDay, DateTime? newDay)
		{
			OldDay = oldDay;
			NewDay = newDay;
		}
		private DateTime? oldDay;
		public DateTime? OldDay
		{
			get { return oldDay; }
			set { oldDay = value; }
		}
		private DateTime? newDay;
		public DateTime? NewDay
		{
			get { return newDay; }
			set { newDay = value; }
		}
	}
}
