/*
 * Holds an hour and a minute of a day, ordered by hour and then by minute. The properties reject
 * hours outside 0–23 and minutes outside 0–59, but the two-argument constructor writes the fields
 * directly, without that check.
 */
using System;

namespace TorveNor.Utilities
{
	[Serializable]
	public class TimeOfDay : IComparable
	{
		//Variables
		private int hour;
		private int minute;

		//Constructors
		public TimeOfDay()
		{
		}

		public TimeOfDay(int hour, int minute)
		{
			this.hour = hour;
			this.minute = minute;
		}

		
		//Public Properties

		public int Hour
		{
			set
			{
				if(value == hour)
					return;
				else if(value < 0 || value > 23)
					throw new System.ArgumentOutOfRangeException("value", "Hour value is not within the acceptable range");
				else
					hour = value;
			}
			get
			{
				return hour;
			}
		}

		public int Minutes
		{
			set
			{
				if(value == minute)
					return;
				else if(value < 0 || value > 59)
					throw new System.ArgumentOutOfRangeException("value", "Minutes value is not within the acceptable range");
				else
					minute = value;
			}
			get
			{
				return minute;
			}
		}

		//Methods

		public int CompareTo(object obj)
		{
			// An argument that is not a TimeOfDay makes this cast throw InvalidCastException.
			TimeOfDay compared = (TimeOfDay)obj;

			if(this.Hour != compared.Hour)
				return this.Hour.CompareTo(compared.Hour);

			return this.Minutes.CompareTo(compared.Minutes);
		}

		public override string ToString()
		{
			// There is no zero padding, so 8:05 prints as "8:5".
			return String.Format("{0}:{1}", this.Hour, this.Minutes);
		}

	}
}
