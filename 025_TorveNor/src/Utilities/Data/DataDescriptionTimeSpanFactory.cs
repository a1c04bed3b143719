/*
 * Exposes the parts of a TimeSpan as read-only members. GetDescriptions lists eleven members: the
 * components as int, Ticks as Int64 and the totals as double. GetValue reads these from a boxed
 * TimeSpan, and GetMemberType reports the same types by name, so the two must stay in step. A
 * twelfth member, Value, is accepted by GetValue and GetMemberType and returns the whole TimeSpan,
 * but it is not listed in the descriptions. Every write is rejected.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Utilities.Data {

    internal sealed class DataDescriptionTimeSpanFactory : DataDescriptionTypeBasedFactory {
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

        public DataDescriptionTimeSpanFactory() : base(typeof(TimeSpan))
        {
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // Read is tested as a flag, so any combined value that includes Read reports
            // sub-descriptions.
            return ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read);
        }
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            // Without the Read flag there is nothing to describe.
            if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
                return new DataDescription[0];

            List<DataDescription> descriptions = new List<DataDescription>();
            // Members are listed only when the value is exactly Read. A combined flag value passes
            // the check above but still gets an empty array.
            if (descriptionType == DataDescriptionType.Read)
            {
                descriptions.Add(new DataDescription(typeof(int), Property_Days, false, false, false));
                descriptions.Add(new DataDescription(typeof(int), Property_Hours, false, false, false));
                descriptions.Add(new DataDescription(typeof(int), Property_Minutes, false, false, false));
                descriptions.Add(new DataDescription(typeof(int), Property_Seconds, false, false, false));
                descriptions.Add(new DataDescription(typeof(int), Property_Milliseconds, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int64), Property_Ticks, false, false, false));
                descriptions.Add(new DataDescription(typeof(double), Property_TotalDays, false, false, false));
                descriptions.Add(new DataDescription(typeof(double), Property_TotalHours, false, false, false));
                descriptions.Add(new DataDescription(typeof(double), Property_TotalMinutes, false, false, false));
                descriptions.Add(new DataDescription(typeof(double), Property_TotalSeconds, false, false, false));
                descriptions.Add(new DataDescription(typeof(double), Property_TotalMilliseconds, false, false, false));
            }

            return descriptions.ToArray();
        }
        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // Any source that is not a TimeSpan, including null, throws regardless of throwError.
            if (source is TimeSpan)
            {
                TimeSpan ts = (TimeSpan)source;
                // Component members give the part left within the next larger unit, while totals
                // give the whole span in that unit. For 1 day, 2 hours and 30 minutes: Hours is 2
                // and Total hours is 26.5; Minutes is 30 and Total minutes is 1590.
                if (member == Property_Days)
                    return ts.Days;
                else if (member == Property_Hours)
                    return ts.Hours;
                else if (member == Property_Minutes)
                    return ts.Minutes;
                else if (member == Property_Seconds)
                    return ts.Seconds;
                else if (member == Property_Milliseconds)
                    return ts.Milliseconds;
                else if (member == Property_Ticks)
                    return ts.Ticks;
                else if (member == Property_TotalDays)
                    return ts.TotalDays;
                else if (member == Property_TotalHours)
                    return ts.TotalHours;
                else if (member == Property_TotalMinutes)
                    return ts.TotalMinutes;
                else if (member == Property_TotalSeconds)
                    return ts.TotalSeconds;
                else if (member == Property_TotalMilliseconds)
                    return ts.TotalMilliseconds;
                else if (member == Property_Value)
                    return source;
                else {
                    // An unknown name throws only when throwError is set; otherwise null is
                    // returned.
                    if (throwError)
                        throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                    return null;
                }
            } else
                throw new ArgumentException("Invalid source object type.", "source");
        }
        internal override object SetValue(object target, string member, object value)
        {
            // No member is writable, so every write throws, whatever the member or value.
            throw new InvalidOperationException("TimeSpan has no writable properties.");
        }
        internal override Type GetMemberType(string member, bool throwError = true)
        {
            // Each name maps to the type of the value GetValue returns for it, including Value,
            // which maps to TimeSpan itself.
            if (member == Property_Days)
                return typeof(int);
            else if (member == Property_Hours)
                return typeof(int);
            else if (member == Property_Minutes)
                return typeof(int);
            else if (member == Property_Seconds)
                return typeof(int);
            else if (member == Property_Milliseconds)
                return typeof(int);
            else if (member == Property_Ticks)
                return typeof(Int64);
            else if (member == Property_TotalDays)
                return typeof(double);
            else if (member == Property_TotalHours)
                return typeof(double);
            else if (member == Property_TotalMinutes)
                return typeof(double);
            else if (member == Property_TotalSeconds)
                return typeof(double);
            else if (member == Property_TotalMilliseconds)
                return typeof(double);
            else if (member == Property_Value)
                return typeof(TimeSpan);
            else {
                // An unknown name throws only when throwError is set; otherwise null is returned.
                if (throwError)
                    throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                return null;
            }
        }
    }
}
