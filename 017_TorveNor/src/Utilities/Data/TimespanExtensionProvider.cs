/*
 * Exposes the parts of a TimeSpan as accessors: the component values Days, Hours, Minutes, Seconds
 * and Milliseconds, Ticks, the Total values, and a hidden Value that returns the span itself. As a
 * rule provider it drops every plain property in designers and leaves these extensions.
 * UpdateOldDataPaths rewrites stored paths that use the spaced "Total ..." names into the current
 * names. Every accessor unboxes its target as TimeSpan, so a null or non-TimeSpan target throws.
 */
using System;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    class TimespanExtensionProvider : IDataExtensionProvider, IDataFilterProvider
    {
        private const string Property_Days = "Days";
        private const string Property_Hours = "Hours";
        private const string Property_Minutes = "Minutes";
        private const string Property_Seconds = "Seconds";
        private const string Property_Milliseconds = "Milliseconds";
        private const string Property_Ticks = "Ticks";
        /// <summary>
        /// The spaced forms appear as string literals in UpdateOldDataPaths; the accessors below
        /// are built only with the unspaced names.
        /// </summary>
        private const string Old_Property_TotalDays = "Total days";
        private const string Property_TotalDays = "TotalDays";
        private const string Old_Property_TotalHours = "Total hours";
        private const string Property_TotalHours = "TotalHours";
        private const string Old_Property_TotalMinutes = "Total minutes";
        private const string Property_TotalMinutes = "TotalMinutes";
        private const string Old_Property_TotalSeconds = "Total seconds";
        private const string Property_TotalSeconds = "TotalSeconds";
        private const string Old_Property_TotalMilliseconds = "Total milliseconds";
        private const string Property_TotalMilliseconds = "TotalMilliseconds";
        private const string Property_Value = "Value";

        public TimespanExtensionProvider()
        {

        }

        /// <summary>
        /// Builds a new set of twelve accessor objects on each read, and all of them declare
        /// TimeSpan as their declaring type.
        /// </summary>
        public IDataMemberAccessor[] Accessors
        {
            get
            {
                return new IDataMemberAccessor[]
                {
                    new PropertyDays(),
                    new PropertyHours(),
                    new PropertyMilliseconds(),
                    new PropertyMinutes(),
                    new PropertySeconds(),
                    new PropertyTicks(),
                    new PropertyTotalDays(),
                    new PropertyTotalHours(),
                    new PropertyTotalMilliseconds(),
                    new PropertyTotalMinutes(),
                    new PropertyTotalSeconds(),
                    new PropertyValue()
                };
            }
        }

        /// <summary>
        /// The same rule as the number provider: true, which drops the item, for every plain
        /// property, and false for every extension.
        /// </summary>
        public bool Filter(string name, string dataTypeName, bool isList, bool isExtension)
        {
            return !isExtension;
        }

        /// <summary>
        /// A match needs the leading dot, so a path that begins with "Total hours" is left
        /// unchanged. With one spaced segment, "Order.Duration.Total hours" becomes
        /// "Order.Duration.TotalHours". A path that contains none of the names is returned as it
        /// is.
        /// </summary>
        public static string UpdateOldDataPaths(string currentDataPath)
        {
            string updatedPath = currentDataPath;
            if (currentDataPath.Contains(".Total days")) {
                updatedPath = currentDataPath.Replace(".Total days", ".TotalDays");
            }
            if (currentDataPath.Contains(".Total hours")) {
                updatedPath = currentDataPath.Replace(".Total hours", ".TotalHours");
            }
            if (currentDataPath.Contains(".Total minutes")) {
                updatedPath = currentDataPath.Replace(".Total minutes", ".TotalMinutes");
            }
            if (currentDataPath.Contains(".Total seconds")) {
                updatedPath = currentDataPath.Replace(".Total seconds", ".TotalSeconds");
            }
            if (currentDataPath.Contains(".Total milliseconds")) {
                updatedPath = currentDataPath.Replace(".Total milliseconds", ".TotalMilliseconds");
            }
            return updatedPath;
        }

        /// <summary>
        /// Component accessors return one field of the span. For 1 day 2 hours 30 minutes, Days is
        /// 1, Hours is 2 and Minutes is 30.
        /// </summary>
        private class PropertyDays : BaseExtensionDataAccessor
        {
            public PropertyDays()
                : base(Property_Days, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).Days;
            }
        }

        /// <summary>
        /// Hours stays within -23 to 23, because whole days are counted in Days.
        /// </summary>
        private class PropertyHours : BaseExtensionDataAccessor
        {
            public PropertyHours()
                : base(Property_Hours, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).Hours;
            }
        }

        /// <summary>
        /// Minutes stays within -59 to 59, so 90 minutes reads as Hours 1 and Minutes 30.
        /// </summary>
        private class PropertyMinutes : BaseExtensionDataAccessor
        {
            public PropertyMinutes()
                : base(Property_Minutes, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).Minutes;
            }
        }

        private class PropertySeconds : BaseExtensionDataAccessor
        {
            public PropertySeconds()
                : base(Property_Seconds, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).Seconds;
            }
        }

        /// <summary>
        /// Milliseconds stays within -999 to 999, so 1.5 seconds reads as Seconds 1 and
        /// Milliseconds 500.
        /// </summary>
        private class PropertyMilliseconds : BaseExtensionDataAccessor
        {
            public PropertyMilliseconds()
                : base(Property_Milliseconds, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).Milliseconds;
            }
        }

        private class PropertyTicks : BaseExtensionDataAccessor
        {
            public PropertyTicks()
                : base(Property_Ticks, typeof(double), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                // A count of 100-nanosecond intervals, so one second is 10,000,000 ticks.
                return ((TimeSpan)target).Ticks;
            }
        }

        /// <summary>
        /// Total accessors return the whole span in one unit, with any fraction kept. 1 day 2 hours
        /// 30 minutes gives TotalDays 1.1041666..., TotalHours 26.5 and TotalMinutes 1590.
        /// </summary>
        private class PropertyTotalDays : BaseExtensionDataAccessor
        {
            public PropertyTotalDays()
                : base(Property_TotalDays, typeof(double), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).TotalDays;
            }
        }

        private class PropertyTotalHours : BaseExtensionDataAccessor
        {
            public PropertyTotalHours()
                : base(Property_TotalHours, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).TotalHours;
            }
        }

        private class PropertyTotalMinutes : BaseExtensionDataAccessor
        {
            public PropertyTotalMinutes()
                : base(Property_TotalMinutes, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).TotalMinutes;
            }
        }

        /// <summary>
        /// For 1.5 seconds this returns 1.5, while Seconds returns 1.
        /// </summary>
        private class PropertyTotalSeconds : BaseExtensionDataAccessor
        {
            public PropertyTotalSeconds()
                : base(Property_TotalSeconds, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).TotalSeconds;
            }
        }

        /// <summary>
        /// For 1.5 seconds this returns 1500.
        /// </summary>
        private class PropertyTotalMilliseconds : BaseExtensionDataAccessor
        {
            public PropertyTotalMilliseconds()
                : base(Property_TotalMilliseconds, typeof(int), typeof(TimeSpan), false)
            {

            }

            public override object GetValue(object target)
            {
                return ((TimeSpan)target).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Hidden in designers. It returns the boxed span itself, so a path can use the whole
        /// value.
        /// </summary>
        private class PropertyValue : BaseExtensionDataAccessor
        {
            public PropertyValue()
                : base(Property_Value, typeof(int), typeof(TimeSpan), true)
            {

            }

            public override object GetValue(object target)
            {
                var ts = ((TimeSpan)target);
                return target;
            }
        }


    }
}
