/*
 * Represents a span within one day between two TimeOfDay ends, with minute arithmetic and an
 * ordering. CompareTo and DayTimeSpanComparer use the same order: start ascending, then end
 * descending for equal starts, so longer spans come first. Neither end is validated until both are
 * set.
 */
using System;

namespace TorveNor.Utilities
{
	[Serializable]
	public class DayTimeSpan : IComparable
	{

		//Variables
		private TimeOfDay fromTime;
		private TimeOfDay toTime;

		//Public Properties

		public TimeOfDay FromTime
		{
			// The check runs only when both ends are already set. The new start must then be
			// strictly earlier than the current end, otherwise an ArgumentException is thrown.
			set
			{
				if(toTime != null && fromTime != null)
				{
					TimeSpan from = new TimeSpan(value.Hour, value.Minutes, 0);

					if(from.CompareTo(new TimeSpan(toTime.Hour, toTime.Minutes, 0)) < 0)
						fromTime = value;
					else
						throw new System.ArgumentException("Invalid interval", "value");
				}
				else
					fromTime = value;
			}
			get
			{
				return fromTime;
			}
		}
		
		public TimeOfDay ToTime
		{
			// Same rule in mirror form: once both ends exist, the new end must be strictly later
			// than the current start.
			set
			{
				if(toTime != null && fromTime != null)
				{
					TimeSpan to = new TimeSpan(value.Hour, value.Minutes, 0);

					if(to.CompareTo(new TimeSpan(fromTime.Hour, fromTime.Minutes, 0)) > 0)
						toTime = value;
					else
						throw new System.ArgumentException("Invalid interval", "value");
				}
				else
					toTime = value;

			}
			get
			{
				return toTime;
			}
		}

		public int TotalMinutes
		{
			get
			{
				// Example: 9:30 to 17:00 gives 1020 - 570 = 450 minutes.
				int toInMinutes = (this.ToTime.Hour * 60) + this.ToTime.Minutes;
				int fromInMinutes = (this.FromTime.Hour * 60) + this.FromTime.Minutes;

				return toInMinutes - fromInMinutes;
			}
		}

		//Methodos

		public bool IsTimeInRange(DateTime time)
		{
			return IsTimeInRange(time, true);
		}

		public bool IsTimeInRange(DateTime time, bool equalsEndIsTrue)
		{
			// The start is inclusive and seconds are ignored. For 9:30 to 17:00, a time of 17:00
			// is in range by default but not when equalsEndIsTrue is false.
			if(this.FromTime.Hour < time.Hour || (this.FromTime.Hour == time.Hour && this.FromTime.Minutes <= time.Minute))
			{
				if(this.ToTime.Hour > time.Hour)
				{
					return true;
				}
				else if(this.ToTime.Hour == time.Hour)
				{
					if(equalsEndIsTrue)
					{
						return this.ToTime.Minutes >= time.Minute;
					}
					else
					{
						return this.ToTime.Minutes > time.Minute;
					}
				}
			}

			return false;
		}

		public int MinutesToEndFromTime(DateTime time)
		{
			// Example: an end of 17:00 at 16:15 gives 1020 - 975 = 45. Times after the end give
			// negative values.
			int toMinutes = toTime.Hour * 60 + toTime.Minutes;
			int currentMinutes = time.Hour * 60 + time.Minute;

			return toMinutes - currentMinutes;
		}

		public int CompareTo(object obj)
		{
			DayTimeSpan compared = (DayTimeSpan)obj;

			if(this.FromTime.Hour != compared.FromTime.Hour)
				return this.FromTime.Hour.CompareTo(compared.FromTime.Hour);

			if(this.FromTime.Minutes != compared.FromTime.Minutes)
				return this.FromTime.Minutes.CompareTo(compared.FromTime.Minutes);

			// The operands are swapped here so that a later end sorts first.
			if(compared.ToTime.Hour != this.ToTime.Hour)
				return compared.ToTime.Hour.CompareTo(this.ToTime.Hour);

			return compared.ToTime.Minutes.CompareTo(this.ToTime.Minutes);
		}

		public override string ToString()
		{
			if(this.FromTime != null && ToTime != null)
				return String.Format("{0}:{1} - {2}:{3}", this.FromTime.Hour, this.FromTime.Minutes, ToTime.Hour, ToTime.Minutes);
			
			return base.ToString ();
		}


	}

	public class DayTimeSpanComparer: System.Collections.IComparer
	{
		public int Compare (DayTimeSpan x, DayTimeSpan y)
		{
			if(x.FromTime.Hour != y.FromTime.Hour)
				return x.FromTime.Hour.CompareTo(y.FromTime.Hour);

			if(x.FromTime.Minutes != y.FromTime.Minutes)
				return x.FromTime.Minutes.CompareTo(y.FromTime.Minutes);

			if(y.ToTime.Hour != x.ToTime.Hour)
				return y.ToTime.Hour.CompareTo(x.ToTime.Hour);

			return y.ToTime.Minutes.CompareTo(x.ToTime.Minutes);
		}

		int System.Collections.IComparer.Compare(object x, object y)
		{
			// Arguments that are not DayTimeSpan become null through as, and Compare then throws
			// when it reads FromTime.
			return Compare(x as DayTimeSpan, y as DayTimeSpan);
		}
	}
	
}
