/*
 * Exposes the read-only parts of a TimeSpan to the data mapping layer as named members.
 * GetDescriptions lists the members with their value types. GetValue reads one member by its
 * display name from a boxed TimeSpan, and GetMemberType reports the type for the same names, so
 * these three must keep one set of names and types. Every member can only be read: SetValue always
 * throws, and sub-descriptions are reported only for read requests.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
	internal sealed class DataDescriptionTimeSpanFactory : DataDescriptionTypeBasedFactory
	{
		#region Constants
        /// <summary>
        /// Name of the days property.
        /// </summary>
        private const String Property_Days = "Days";

        /// <summary>
        /// Name of the hours property.
        /// </summary>
        private const String Property_Hours = "Hours";

        /// <summary>
        /// Name of the minutes property.
        /// </summary>
        private const String Property_Minutes = "Minutes";

        /// <summary>
        /// Name of the seconds property.
        /// </summary>
        private const String Property_Seconds = "Seconds";

        /// <summary>
        /// Name of the milliseconds property.
        /// </summary>
        private const String Property_Milliseconds = "Milliseconds";

        /// <summary>
        /// Name of the ticks property.
        /// </summary>
        private const String Property_Ticks = "Ticks";

        /// <summary>
        /// Name of the total days property.
        /// </summary>
        private const String Property_TotalDays = "Total days";

        /// <summary>
        /// Name of the total hours property.
        /// </summary>
        private const String Property_TotalHours = "Total hours";

        /// <summary>
        /// Name of the total minutes property.
        /// </summary>
        private const String Property_TotalMinutes = "Total minutes";

        /// <summary>
        /// Name of the total seconds property.
        /// </summary>
        private const String Property_TotalSeconds = "Total seconds";

        /// <summary>
        /// Name of the total milliseconds property.
        /// </summary>
        private const String Property_TotalMilliseconds = "Total milliseconds";

        /// <summary>
        /// Name of the value property.
        /// </summary>
        private const String Property_Value = "Value";
		#endregion

		/// <summary>
		/// Constructs the data description factory for \see TimeSpan type.
		/// </summary>
		public DataDescriptionTimeSpanFactory()
			: base(typeof(TimeSpan))
		{
		}
	
#region Implementation

		internal override Boolean HasSubDescriptions(DataDescriptionType descriptionType)
		{
			// Reports sub-descriptions whenever the Read flag is set, even when other flags are
			// combined with it.
			return ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read);
		}

		internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
		{
			// Requests without the Read flag get an empty array rather than null, so callers can
			// iterate the result directly.
			if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
				return new DataDescription[0];

            List<DataDescription> descriptions = new List<DataDescription>();
            // Only a request equal to Read fills the list; Read combined with any other flag
            // passes the check above and still returns an empty array.
            if (descriptionType == DataDescriptionType.Read)
            {
                // Days through Milliseconds are the integer components of the span, read from the
                // TimeSpan properties of the same name; for 1 day, 2 hours and 30 minutes they
                // read 1, 2, 30, 0 and 0, and for a negative span each component carries the minus
                // sign.
                descriptions.Add(new DataDescription(typeof(Int32), Property_Days, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Hours, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Minutes, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Seconds, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Milliseconds, false, false, false));
                // Ticks is the whole length in 100-nanosecond units, which needs Int64.
                descriptions.Add(new DataDescription(typeof(Int64), Property_Ticks, false, false, false));
                // The Total members give the whole length as a fractional count of one unit; the
                // same 1 day, 2 hours and 30 minutes is 26.5 total hours and 1590 total minutes.
                descriptions.Add(new DataDescription(typeof(Double), Property_TotalDays, false, false, false));
                descriptions.Add(new DataDescription(typeof(Double), Property_TotalHours, false, false, false));
                descriptions.Add(new DataDescription(typeof(Double), Property_TotalMinutes, false, false, false));
                descriptions.Add(new DataDescription(typeof(Double), Property_TotalSeconds, false, false, false));
                descriptions.Add(new DataDescription(typeof(Double), Property_TotalMilliseconds, false, false, false));
            }

            return descriptions.ToArray();
		}

		internal override Object GetValue(Object source, String member, Boolean throwError = true)
		{
			// A source that is not a boxed TimeSpan, null included, is rejected before the member
			// name is looked at, even when throwError is false.
			if (!(source is TimeSpan)) throw new ArgumentException("Invalid source object type.", "source");

			TimeSpan dt = (TimeSpan) source;
			// Names are matched by exact, case-sensitive equality against the constants above, and
			// results are boxed as Int32, Int64 or Double to match GetMemberType; "Value" returns
			// the source itself although GetDescriptions does not list it.
			if (member == Property_Days)
				return dt.Days;
			else if (member == Property_Hours)
				return dt.Hours;
			else if (member == Property_Minutes)
				return dt.Minutes;
			else if (member == Property_Seconds)
				return dt.Seconds;
			else if (member == Property_Milliseconds)
				return dt.Milliseconds;
			else if (member == Property_Ticks)
				return dt.Ticks;
			else if (member == Property_TotalDays)
				return dt.TotalDays;
			else if (member == Property_TotalHours)
				return dt.TotalHours;
			else if (member == Property_TotalMinutes)
				return dt.TotalMinutes;
			else if (member == Property_TotalSeconds)
				return dt.TotalSeconds;
			else if (member == Property_TotalMilliseconds)
				return dt.TotalMilliseconds;
            else if (member == Property_Value)
                return source;
            else
            {
                // With throwError false an unknown name yields null, so callers probing optional
                // members must check for it.
                if (throwError) throw new InvalidOperationException(String.Format("Member '{0}' not found.", member));
                return null;
            }
		}

		internal override Object SetValue(Object target, String member, Object value)
		{
			// Every write is refused, whatever member or value is given.
			throw new InvalidOperationException("TimeSpan has no writable properties.");
		}

		internal override Type GetMemberType(String member, Boolean throwError = true)
		{
			// Mirrors the branches of GetValue, Value included, so the type reported here is the
			// runtime type GetValue returns for the same name; no source value is needed.
			if (member == Property_Days)
				return typeof(Int32);
			else if (member == Property_Hours)
				return typeof(Int32);
			else if (member == Property_Minutes)
				return typeof(Int32);
			else if (member == Property_Seconds)
				return typeof(Int32);
			else if (member == Property_Milliseconds)
				return typeof(Int32);
			else if (member == Property_Ticks)
				return typeof(Int64);
			else if (member == Property_TotalDays)
				return typeof(Double);
			else if (member == Property_TotalHours)
				return typeof(Double);
			else if (member == Property_TotalMinutes)
				return typeof(Double);
			else if (member == Property_TotalSeconds)
				return typeof(Double);
			else if (member == Property_TotalMilliseconds)
				return typeof(Double);
			else if (member == Property_Value)
				return typeof(TimeSpan);
			else
            {
                // Unknown names follow the same throwError rule as GetValue.
                if (throwError) throw new InvalidOperationException(String.Format("Member '{0}' not found.", member));
                return null;
            }
		}

		#endregion
		
	}
}
