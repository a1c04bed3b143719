using System;
using System.ComponentModel;
using System.Globalization;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.CalendarViews
{
    /// <summary>
    /// Data structure used by CalendarView and CompactDayView.
    /// </summary>
	public class CalendarModel : INotifyPropertyChanged
	{
		#region public events
		/// <summary>
		/// Event to be raised when the selected date changes.
		/// </summary>
		public event EventHandler<SelectedDayChangedArgs> SelectedDayChanged;
		#endregion public events

		#region private members
		private Calendar calendar;
		private DateTime currentDay;
		private DateTime? selectedDay;
		#endregion

        public CalendarModel()
        {
            // The calendar starts as Gregorian with today shown, and SelectedDay stays null until
            // set.
            this.calendar = new GregorianCalendar(); 
            this.currentDay = DateTime.Today;
        }

        public Calendar Calendar
        {
            get
            {
                return this.calendar;
            }
            set
            {
                // Calendar drives GetDayOfWeek and GetDaysInMonth, so a new one raises every
                // displayed date name.
                if (this.calendar != value)
                {
                    this.calendar = value;
                    this.OnPropertyChanged("Calendar");
                    RaiseDisplayedDateChanged();
                }
            }
        }

		/// <summary>
		/// Day that should be displayed in calendar.
		/// Set the month and year to be shown in the calendar.
		/// </summary>
		/// <remarks>
		/// The CurrentDay is the data model that controls which month and year 
		/// are displayed in a calendar.
		/// </remarks>
        public DateTime CurrentDay
        {
            get
            {
                return this.currentDay;
            }
            set
            {
                // The old month and year are read before assignment so the right derived names can
                // be raised.
                int month = currentDay.Month;
                int year = currentDay.Year;

                if (currentDay != value)
                {
                    this.currentDay = value;

                    // Compare date before/after - n.b. both month and year changed event.
                    if (year == currentDay.Year)
                    {
                        if (month != currentDay.Month)
                        {
                            OnPropertyChanged("Month");
                            OnPropertyChanged("MonthAndYear");
                        }
                    }
                    else
                    {
                        OnPropertyChanged("Year");
                        OnPropertyChanged("Month");
                        OnPropertyChanged("MonthAndYear");
                    }

                    OnPropertyChanged("CurrentDay");
                }
            }
        }

		/// <summary>
		/// Day that is currently selected or that was clicked on last time.
		/// This date is represented by a box at all times.
		/// </summary>
        public DateTime? SelectedDay
        {
            get
			{
				return this.selectedDay;
			}
			set
			{
				// Only change if the date manually changed.
				if (this.selectedDay != value)
                {
                    // The args are built before assignment so they carry the old value.
                    SelectedDayChangedArgs args = new SelectedDayChangedArgs(this.selectedDay, value);
                    this.selectedDay = value;
                    // PropertyChanged fires before SelectedDayChanged.
                    this.OnPropertyChanged("SelectedDay");
					if (this.SelectedDayChanged != null)
						this.SelectedDayChanged(this, args);
                }
            }
        }

		// DisplayDateEnd should be null when it is unset.
		public DateTime? DisplayDateEnd { get; set; }

		internal DateTime DisplayDateRangeEnd
		{
            // A null end means no upper limit.
            get { return this.DisplayDateEnd.GetValueOrDefault(DateTime.MaxValue); }
		}

		public DateTime? DisplayDateStart { get; set; }

        internal DateTime DisplayDateRangeStart
        {
            // A null start means no lower limit.
            get { return this.DisplayDateStart.GetValueOrDefault(DateTime.MinValue); }
        }

		#region public methods

		/// <summary>
		/// How many days precede the first of the month.
		/// </summary>
        public int PreviousMonthDays()
        {
			return this.PreviousMonthDays(this.FirstDateOfMonth());
        }

		/// <summary>
		/// How many days precede the first of the month.
		/// </summary>
        public int PreviousMonthDays(DateTime firstOfMonth)
        {
            DayOfWeek firstDayOfMonth = this.calendar.GetDayOfWeek(firstOfMonth);
            // Adding 7 keeps the value non-negative. For example, a month starting on Wednesday
            // (3) with weeks starting Sunday (0) gives (3 - 0 + 7) % 7 = 3. A first day that falls
            // on the week start gives 0, which becomes 7, so the result is always 1 to 7.
            int numberOfPrevMonthDays = ((int)firstDayOfMonth - (int)DateTimeUtilities.GetCurrentDateFormat().FirstDayOfWeek + 7) % 7;
			return numberOfPrevMonthDays == 0 ? 7 : numberOfPrevMonthDays;
        }

        /// <summary>
        /// FirstDayOfMonth based on CurrentDay
        /// </summary>
        public DateTime FirstDateOfMonth()
        {
            return FirstDateOfMonth(this.currentDay);
        }

        /// <summary>
        /// FirstDayOfMonth based on given day
        /// </summary>
        public DateTime FirstDateOfMonth(DateTime dateTime)
        {
            return DateTimeUtilities.DiscardDayTime(dateTime);
        }

        /// <summary>
        /// Last day of month based on CurrentDay
        /// </summary>
        public DateTime LastDateOfMonth()
        {
            return LastDateOfMonth(this.currentDay);
        }

        /// <summary>
        /// Calculate the date that represents the final calendar day of the month
        /// of the given date.
        /// </summary>
        public DateTime LastDateOfMonth(DateTime dateTime)
        {
            int numberOfDaysInMonth = this.calendar.GetDaysInMonth(dateTime.Year, dateTime.Month);
            // The day count comes from Calendar. The time is set to 23:59:59, so a 30-day month
            // gives day 30 at 23:59:59.
            return new DateTime(dateTime.Year, dateTime.Month, numberOfDaysInMonth, 23, 59, 59);
        }

        /// <summary>
        /// Month and year of Current.
        /// </summary>
        public string MonthAndYear
        {
            // "Y" is the culture's year-month pattern.
            get { return this.currentDay.ToString("Y", DateTimeUtilities.GetCurrentDateFormat()); }
        }

        /// <summary>
        /// Month of Current.
        /// </summary>
        public string Month
        {
            get { return this.currentDay.ToString("MMMM", DateTimeUtilities.GetCurrentDateFormat()); }
        }

        /// <summary>
        /// Year of Current.
        /// </summary>
        public string Year
        {
            get { return this.currentDay.ToString("yyyy", DateTimeUtilities.GetCurrentDateFormat()); }
        }

        #endregion public methods

        /// <summary>
        /// Raised when Calendar changes, since every displayed date value may differ.
        /// </summary>
        private void RaiseDisplayedDateChanged()
        {
            this.OnPropertyChanged("CurrentDay");
            this.OnPropertyChanged("MonthAndYear");
            this.OnPropertyChanged("Month");
            this.OnPropertyChanged("Year");
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

        #endregion
    }
}
