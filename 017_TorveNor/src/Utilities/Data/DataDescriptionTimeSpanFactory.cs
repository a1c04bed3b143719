/*
 * Exposes a TimeSpan as read-only named parts: the component values for days, hours, minutes,
 * seconds and milliseconds, the tick count, and the fractional totals in each unit.
 * GetDescriptions advertises them, GetValue computes them and GetMemberType reports their types,
 * all matching on the same constant names. "Value" is served by GetValue and GetMemberType but not
 * advertised, and every write throws.
 */
using System;
using System.Collections.Generic;

using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// This class can generate a set of DataDescriptions for a given TimeSpan Type.
	/// </summary>
	internal sealed class DataDescriptionTimeSpanFactory : DataDescriptionTypeBasedFactory
	{
		private const string Property_Days = "Days";
		private const string Property_Hours = "Hours";
		private const string Property_Minutes = "Minutes";
		private const string Property_Seconds = "Seconds";
		private const string Property_Milliseconds = "Milliseconds";
		private const string Property_Ticks = "Ticks";
		private const string Property_TotalDays = "Total days";
		private const string Property_TotalHours = "Total hours";
		private const string Property_TotalMinutes = "Total minutes";
		private const string Property_TotalSeconds = "Total seconds";
		private const string Property_TotalMilliseconds = "Total milliseconds";
		private const string Property_Value = "Value";

		public DataDescriptionTimeSpanFactory()
			:base(typeof(TimeSpan))
		{
            // Nothing here
		}

		internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
		{
			return ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read);
		}

		internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
		{		
			// A flag value with Read plus other bits passes this check but fails the equality test
			// below and gets an empty array.
			if((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
				return new DataDescription[0];

			List<DataDescription> list = new List<DataDescription>();

			if(descriptionType == DataDescriptionType.Read)
			{
				// Components are whole parts within the next larger unit, while totals express the
				// whole span in one unit: for 1 day 2 hours 30 minutes, Hours is 2 but Total hours
				// is 26.5.
				list.Add(new DataDescription(typeof(int), Property_Days, false));
				list.Add(new DataDescription(typeof(int), Property_Hours, false));
				list.Add(new DataDescription(typeof(int), Property_Minutes, false));
				list.Add(new DataDescription(typeof(int), Property_Seconds, false));
				list.Add(new DataDescription(typeof(int), Property_Milliseconds, false));
				list.Add(new DataDescription(typeof(long), Property_Ticks, false));
				// Totals are double because they carry fractions, e.g. 90 minutes gives Total
				// hours 1.5.
				list.Add(new DataDescription(typeof(double), Property_TotalDays, false));
				list.Add(new DataDescription(typeof(double), Property_TotalHours, false));
				list.Add(new DataDescription(typeof(double), Property_TotalMinutes, false));
				list.Add(new DataDescription(typeof(double), Property_TotalSeconds, false));
				list.Add(new DataDescription(typeof(double), Property_TotalMilliseconds, false));
			}

			return list.ToArray();
		}

		internal override object GetValue(object source, string member, bool throwError = true)
		{
			// A null source fails this type test and throws ArgumentException like any other
			// non-TimeSpan value.
			if (!(source is TimeSpan))
				throw new ArgumentException("Invalid source object type.", nameof(source));

			TimeSpan time = (TimeSpan)source;

			// Components of a negative span are negative too, e.g. minus 90 minutes gives Hours -1
			// and Minutes -30.
			if(member == Property_Days)
				return time.Days;
			if(member == Property_Hours)
				return time.Hours;
			if(member == Property_Minutes)
				return time.Minutes;
			if(member == Property_Seconds)
				return time.Seconds;
			if(member == Property_Milliseconds)
				return time.Milliseconds;
			// Ticks are 100-nanosecond units, 10,000 per millisecond, and so are returned as long.
			if(member == Property_Ticks)
				return time.Ticks;
			if(member == Property_TotalDays)
				return time.TotalDays;
			if(member == Property_TotalHours)
				return time.TotalHours;
			if(member == Property_TotalMinutes)
				return time.TotalMinutes;
			if(member == Property_TotalSeconds)
				return time.TotalSeconds;
			if(member == Property_TotalMilliseconds)
				return time.TotalMilliseconds;
			// "Value" hands back the boxed source unchanged.
			if(member == Property_Value)
				return source;
			
			if(throwError)
				throw new InvalidOperationException($"Member '{member}' not found.");

			return null;
		}

		internal override object SetValue(object target, string member, object value)
		{
			// Every member is rejected, including "Value", which GetValue and GetMemberType do
			// serve.
			throw new InvalidOperationException("TimeSpan has no writable properties.");
		}

		internal override Type GetMemberType(string member, bool throwError = true)
		{
			// The types returned here match the ones given in GetDescriptions, plus TimeSpan for
			// "Value".
			if(member == Property_Days)
				return typeof(int);
			if(member == Property_Hours)
				return typeof(int);
			if(member == Property_Minutes)
				return typeof(int);
			if(member == Property_Seconds)
				return typeof(int);
			if(member == Property_Milliseconds)
				return typeof(int);
			if(member == Property_Ticks)
				return typeof(long);
			if(member == Property_TotalDays)
				return typeof(double);
			if(member == Property_TotalHours)
				return typeof(double);
			if(member == Property_TotalMinutes)
				return typeof(double);
			if(member == Property_TotalSeconds)
				return typeof(double);
			if(member == Property_TotalMilliseconds)
				return typeof(double);
			if(member == Property_Value)
				return typeof(TimeSpan);

			if(throwError)
				throw new InvalidOperationException($"Member '{member}' not found.");

			return null;
		}
	}
}
