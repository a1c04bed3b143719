/*
 * Provides date helpers: a cached clock, conversion between UTC and the user's or system time
 * zone, reflection walks that rewrite every date in an object graph, free-text date parsing, and
 * calendar arithmetic for durations, quarters and report ranges. The zone conversions first read
 * the UseTimeZoneTranslation setting and return their input unchanged when it is off. They take
 * the user and system zones from the static timezones fetcher. The graph walks ask HasDate, which
 * caches per type whether any reachable member holds a date, so types without dates are returned
 * untouched. They share a visited set so that cycles stop. ParseTextDate tries a culture parse,
 * then digit-only forms, then an ordered list of keyword patterns, and the first one that matches
 * wins.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Runtime.Serialization;
using System.Reflection;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;

using TorveNor.Design.Flow.CoreSteps.Metro;

namespace TorveNor.Utilities
{
    public static class DateUtilities
    {
		/// <summary>
		/// Fallback pattern returned by GetFormatsString(DateFormats) for any value other than the
		/// three it names.
		/// </summary>
		public const string DEFAULT_DATE_FORMAT = "M/d/yyyy";

		/// <summary>
		/// FastNow cache state: currentTicks is the Environment.TickCount at the last refresh,
		/// ticksThreshold is that plus 1000 ms, and current is the value Now() gave then. All
		/// callers on every thread read and write these fields without a lock.
		/// </summary>
		private static int currentTicks = 0;
		private static int ticksThreshold = 0;
		private static DateTime current;

		public static DateTime FastNow()
		{
			// The cache is refreshed when nothing is cached yet (zero), when more than 1000 ms
			// have passed, or when TickCount has wrapped below the stored start. For example, a
			// refresh at tick 5000 sets the threshold to 6000, so a call at 5900 returns the
			// cached value and a call at 6001 refreshes it.
			if (currentTicks == 0 || Environment.TickCount > ticksThreshold || Environment.TickCount < currentTicks)
			{
				currentTicks = Environment.TickCount;
				ticksThreshold = currentTicks + 1000;
				current = Now();
			}

			return current;
		}

		/// <summary>
		/// The diffrence between UTC time and local time. (based on the server for multithreaded environments such as workflow)
		/// </summary>
		[ThreadStatic]
		internal static TimeSpan? offset;
		/// <summary>
		/// offset is ThreadStatic, so each thread fills it on its first read with the offset that
		/// applied at that moment. That thread then keeps the same offset, and a daylight-saving
		/// change after the first read is not seen on it.
		/// </summary>
		public static TimeSpan LocalUtcOffset => (offset ??= TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));
		
		/// <summary>
		/// Gets the current time
		/// </summary>
		public static DateTime Now()
		{


			// Local time is built as UtcNow plus the cached offset. For example, UtcNow 15:00 with
			// an offset of -5 hours gives 10:00, marked Local.
			DateTime dateTime = System.DateTime.UtcNow + LocalUtcOffset;
			dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
			// If the machine zone has UTC's rules, the same clock value is marked Utc instead, so
			// callers see a Utc kind on such servers.
			if (IsUTC())
			{
				dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
			}
		    return dateTime;
		}

        private static bool? isUTC = null;

		/// <summary>
		/// Returns whether or not to use UTC for DateTime values.
		/// </summary>
		/// <returns></returns>
		/// <remarks>Because this method "caches" the information in the static variable isUTC- 
		/// once set, the value will stay the same for the life of the process. This is because 
		/// it is anticipated that the system-wide time zone setting will be fairly static, so 
		/// further checking won't be required.</remarks>
		public static bool IsUTC()
		{
			if (isUTC == null)
			{
				// HasSameRules compares base offset and adjustment rules, so any local zone with a
				// zero offset and no daylight rules counts as UTC.
				isUTC = TimeZoneInfo.Utc.HasSameRules(TimeZoneInfo.Local);
			}

			return (bool)isUTC;
		}

        /// <summary>
        /// Translates the date into the Users TimeZone
        /// </summary>
		public static DateTime ToUserTime(this DateTime value)
		{
			// Uses the zone supplied by the static timezones fetcher. The overload below does all
			// the work.
			return value.ToUserTime(DateUtilities.timezones.UserTimeZone);
		}
        
        
		public static DateTime ToUserTime(this DateTime value, TimeZoneInfo userTimezone)
		{
			// The three early returns have a fixed order: the setting is checked first, then
			// values already marked Local are treated as translated. This makes a second call on a
			// converted value return it unchanged.
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return value;
			if (value.Kind == DateTimeKind.Local)
			{
				return value;
			}
			
			
			// Both Unspecified and Utc inputs are from here on taken as UTC clock values.
			value = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            // A session that the session service marks for no translation gets the UTC-marked
            // value back. The root user context is looked up twice, once for the type test and
            // once for the cast.
            if (UserContextHolder.GetRootUserContext() is SessionUserContext 
                && SessionService.GetInstance().IsSessionNoTimeTranlate((UserContextHolder.GetRootUserContext() as SessionUserContext).SessionValue))
			{
				return value;
			}
			if (userTimezone != null)
			{
				try
				{
					// For example, 14:00 UTC in a zone at UTC+2 gives 16:00. That result is marked
					// Local so that the Local check above stops it from being shifted again.
					DateTime retVal = TimeZoneInfo.ConvertTimeFromUtc(value, userTimezone);
					retVal = DateTime.SpecifyKind(retVal, DateTimeKind.Local);
					return retVal;
				}
				catch (Exception ex)
				{
					// On a conversion failure the warning is logged and the UTC-marked input falls
					// through to the final return.
					Log log = new Log("Utilities");
					log.Warn(ex, "could not get timezone value from timezone: " + userTimezone);
				}
			}
			return value;
		}

        /// <summary>
        /// Translates the date into UTC
        /// </summary>
		public static DateTime ToUTC(this DateTime value)
		{
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return value;
			// Only Unspecified values are converted. Utc and Local values come back as they are,
			// so a Local value produced by ToUserTime is not turned back into UTC here.
			if (value.Kind != DateTimeKind.Unspecified)
			{
				return value;
			}
			TimeZoneInfo timeZone = DateUtilities.timezones.UserTimeZone;
			if (timeZone != null)
			{
				try
				{
					// ConvertTimeToUtc returns a Utc-kind value. For example, an Unspecified 16:00
					// in a zone at UTC+2 gives 14:00. An input that is invalid in that zone, such
					// as a time skipped by a daylight change, makes it throw, and the catch then
					// returns the input unchanged.
					DateTime retVal = TimeZoneInfo.ConvertTimeToUtc(value, timeZone);
					DateTime.SpecifyKind(retVal, DateTimeKind.Utc);
					return retVal;
				}
				catch (Exception ex)
				{
					Log log = new Log("Utilities");
					log.Warn(ex, "could not get timezone value from timezone: " + timeZone);
				}
			}
			return value;
		}

		/// <summary>
		/// Same rules as ToUTC above, but with a caller-given zone. TranslateAllDatesToUTC uses
		/// this overload.
		/// </summary>
		public static DateTime ToUTC(this DateTime value, TimeZoneInfo userTimezone)
		{
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return value;
			if (value.Kind != DateTimeKind.Unspecified)
			{
				return value;
			}
			
			if (userTimezone != null)
			{
				try
				{
					DateTime retVal = TimeZoneInfo.ConvertTimeToUtc(value, userTimezone);
					DateTime.SpecifyKind(retVal, DateTimeKind.Utc);
					return retVal;
				}
				catch (Exception ex)
				{
					Log log = new Log("Utilities");
					log.Warn(ex, "could not get timezone value from timezone: " + userTimezone);
				}
			}
			return value;
		}
        
        /// <summary>
		/// Determines if the type has Dates somewhere in it (Going through properties with DataMember attributes)
        /// </summary>
        public static bool HasDate(Type t, bool onlyDataMemberAttributes = true)
        {
            // The type goes through GetInnerType before the recursive check, and a fresh visited
            // set is started by CheckHasDate.
            return CheckHasDate(t.GetInnerType(), onlyDataMemberAttributes, null);
        }

        /// <summary>
        /// Per-type results of CheckHasDate, negative ones included, shared across threads. Entries
        /// are only added or overwritten, never removed.
        /// </summary>
        private static ConcurrentDictionary<Type, bool> typesWithDates = new ConcurrentDictionary<Type, bool>();
        
        private static bool CheckHasDate(Type t, bool onlyDataMemberAttributes = true, HashSet<Type> checkedSet = null)
        {

            // DateTime and DateTime? count as dates, and DataPair is treated as date-bearing
            // without looking inside it. Primitives, strings and enums end the search as false
            // before the cache is consulted.
            if (t == typeof(DateTime) || t == typeof(DateTime?))
            {
                return true;
            }

            if (t == typeof(DataPair))
            {
                return true;
            }
            
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum)
            {
                return false;
            }
            bool hasDates = false;
            if (typesWithDates.TryGetValue(t, out hasDates))
            {
                return hasDates;
            }
            // checkedSet holds the member types already visited during one top-level call. It
            // keeps self-referencing types from recursing forever.
            if (checkedSet == null)
            {
                checkedSet = new HashSet<Type>();
            }
            // Each distinct member type is examined at most once per call. For example, for a
            // class with a member Next of its own type and a DateTime member, Next recurses once,
            // its own Next is skipped as already checked, and the DateTime member returns true.
            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(t))
            {
                if (checkedSet.Contains(accessor.DataType.GetInnerType())) 
                    continue;
                checkedSet.Add(accessor.DataType.GetInnerType());
                // With the flag set, only members marked DataMember are followed. The first date
                // found ends the loop.
                if (!onlyDataMemberAttributes || accessor.Target.GetCustomAttribute<DataMemberAttribute>() != null)
                {
                    hasDates = CheckHasDate(accessor.DataType.GetInnerType(), onlyDataMemberAttributes, checkedSet);
                    if (hasDates)
                    {
                        break;
                    }
                }
            }

            // When the members hold no dates, the KnownType-declared types are searched too, since
            // a serialized value may be one of them.
            IEnumerable<KnownTypeAttribute> knownTypes = t.GetCustomAttributes<KnownTypeAttribute>();
            if (!hasDates && knownTypes != null && knownTypes.Count() != 0)
            {
                foreach (KnownTypeAttribute knownType in knownTypes)
                {
                    if (knownType.Type == null && !string.IsNullOrEmpty(knownType.MethodName))
                    {
                        //Can't really get the type... but we don't want DataTables either... so just do a "pretend" it does
                        hasDates = true;
                        break;
                    }

                    if (knownType.Type != null && !checkedSet.Contains(knownType.Type))
                    {
                        checkedSet.Add(knownType.Type);
                        hasDates = CheckHasDate(knownType.Type, onlyDataMemberAttributes, checkedSet);
                        if (hasDates)
                        {
                            break;
                        }
                    }
                }
            }

            // Storing false as well lets later calls for date-free types return at the cache
            // lookup.
            typesWithDates[t] = hasDates;
            return hasDates;
        }

        /// <summary>
        /// Rewrites an object graph in place, converting each date from wall-clock time in timeZone
        /// to UTC, and returns the value. A caller must use the return value for a bare DateTime
        /// argument.
        /// </summary>
        public static object TranslateAllDatesToUTC(object value, TimeZoneInfo timeZone, bool onlyDataMemberProperties = true, HashSet<object> translatedObjects = null)
        {
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return value;
			if (value == null)
            {
                return value;
            }
            if (value is DateTime)
            {
                // The date is first forced to Unspecified so that ToUTC converts it whatever its
                // kind. For example, 09:00 marked Utc with a zone at UTC-5 becomes 14:00 Utc.
                return ((DateTime)(DateTime.SpecifyKind((DateTime)value, DateTimeKind.Unspecified))).ToUTC(timeZone);
            }
            if (value is DateTime?)
            {
                return ((DateTime)(DateTime.SpecifyKind(((DateTime?)value).Value, DateTimeKind.Unspecified))).ToUTC(timeZone);
            }

            if (value.GetType().IsPrimitive || value is string || value.GetType().IsEnum)
            {
                return value;
            }
            

            // Types that HasDate reports as date-free are returned without walking their members.
            if (!HasDate(value.GetType(), onlyDataMemberProperties))
            {
                return value;
            }


            
            // The visited set uses the objects' own equality, so a graph that reaches an object
            // again, including through a cycle, translates it only once.
            if (translatedObjects == null)
            {
                translatedObjects = new HashSet<object>();
            }
            if (translatedObjects.Contains(value))
            {
                return value;
            }
            translatedObjects.Add(value);

            // For an array argument, each element is translated and stored back before the member
            // walk below.
            if (value is Array)
            {
                Array array = value as Array;
                for (int i = 0; i < array.Length; i++)
                {
                    object arrayValue = TranslateAllDatesToUTC(array.GetValue(i), timeZone, onlyDataMemberProperties, translatedObjects);
                    if (value != arrayValue)
                    {
                        array.SetValue(arrayValue, i);
                    }
                }
            }

            

            // Only members that can be both read and written are visited, and with the flag set
            // only DataMember ones.
            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(value.GetType()))
            {

				if (!accessor.CanWrite || !accessor.CanRead) continue;

                if (onlyDataMemberProperties && accessor.Target.GetCustomAttribute<DataMemberAttribute>() == null)
                {
                    continue;
                }


                object objValue = accessor.GetValue(value);



                if (objValue == null)
                {
                    continue;
                }

                // Arrays held by members are updated element by element inside the existing array,
                // so the array itself is never replaced through its setter.
                if (objValue is Array)
                {
                    Array array = objValue as Array;
                    for (int i = 0; i < array.Length; i++)
                    {
                        object arrayValue = TranslateAllDatesToUTC(array.GetValue(i), timeZone, onlyDataMemberProperties, translatedObjects);
                        if (objValue != arrayValue)
                        {
                            array.SetValue(arrayValue, i);
                        }
                    }
                }
                else
                {
                    object newValue = TranslateAllDatesToUTC(objValue, timeZone, onlyDataMemberProperties, translatedObjects);
                    // This is a reference comparison on object. A translated date comes back as a
                    // new box and is written through the setter, while a nested object is changed
                    // in place and returns itself, so its setter is not called.
                    if (objValue != newValue)
                    {
                        accessor.SetValue(value, newValue);
                    }
                }



            }
            return value;
        }

        /// <summary>
        /// Loops through all data members in the "value" and it applies the same when value is a primitive or a DataMember
        /// Changes DateTime.Kind UTC for those whose value is DateTime.Kind == Unspecified
        /// </summary>
        /// <param name="value"></param>
        /// <param name="translatedObjects"></param>
        /// <returns></returns>
        public static object FixDateTimeKindUnspecified(object value, HashSet<object> translatedObjects = null)
        {
            if (value == null)
            {
                return value;
            }
            if (value is DateTime)
            {
                DateTime dateTime = (DateTime)value;
                // DateTime equality ignores Kind, so this catches MinValue of any kind, and the
                // Kind test narrows it to Unspecified. Only that exact value is rewritten, as
                // MinValue marked Utc. Every other date, Unspecified or not, is returned as it is.
                if (dateTime == DateTime.MinValue && dateTime.Kind == DateTimeKind.Unspecified)
                {
                    dateTime = new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                }
                return dateTime;
            }
            if (value is DateTime?)
            {
                DateTime? dateTime = (DateTime?)value;
                // Same rule for a nullable date: a null value or any non-minimum date comes back
                // unchanged.
                if (dateTime.HasValue && dateTime.Value == DateTime.MinValue)
                {
                    if (dateTime.Value.Kind == DateTimeKind.Unspecified)
                    {
                        dateTime = new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    }
                }
                return dateTime;
            }
            if (value.GetType().IsPrimitive || value is string)
            {
                return value;
            }


            // The member walk below always keeps to DataMember members, so HasDate is asked with
            // that same flag.
            if (!HasDate(value.GetType(), true))
            {
                return value;
            }



            if (translatedObjects == null)
            {
                translatedObjects = new HashSet<object>();
            }

            if (translatedObjects.Contains(value))
            {
                return value;
            }

            translatedObjects.Add(value);

            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(value.GetType()))
            {

                if (!accessor.CanWrite || !accessor.CanRead)
                    continue;


                DataMemberAttribute dataMemberAttribute = accessor.Target.GetCustomAttribute<DataMemberAttribute>();
                if (dataMemberAttribute == null)
                {
                    continue;
                }

                object objValue = accessor.GetValue(value);

                if (objValue == null)
                {
                    continue;
                }

                if (objValue is Array)
                {
                    Array array = objValue as Array;
                    for (int i = 0; i < array.Length; i++)
                    {
                        object arrayValue = array.GetValue(i);
                        // Each array element is rewritten in its own slot only when a different
                        // object comes back, as happens for a boxed date.
                        object newValue = FixDateTimeKindUnspecified(arrayValue, translatedObjects);
                        if (arrayValue != newValue)
                        {
                            array.SetValue(newValue, i);
                        }
                    }
                }
                else
                {
                    object newValue=FixDateTimeKindUnspecified(objValue, translatedObjects);
                    if (objValue != newValue)
                    {
                        accessor.SetValue(value, newValue);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// The walk matches TranslateAllDatesToUTC, but each date goes through ToUserTime.
        /// Unspecified and Utc dates are therefore taken as UTC, and Local dates stay unchanged.
        /// Unlike the UTC walk, an array passed directly is not walked element by element.
        /// </summary>
        public static object TranslateAllDatesToUserTime(object value, TimeZoneInfo timeZone, bool onlyDataMemberProperties = true, HashSet<object> translatedObjects = null)
        {
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return value;
            if (value == null)
            {
                return value;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToUserTime(timeZone);
            }
            if (value is DateTime?)
            {
                // A boxed value that reaches this branch is a non-null DateTime, because null was
                // returned earlier.
                return ((DateTime?)value).Value.ToUserTime(timeZone);
            }
            if (value.GetType().IsPrimitive || value is string)
            {
                return value;
            }



            if (!HasDate(value.GetType(), onlyDataMemberProperties))
            {
                return value;
            }

            if (translatedObjects == null)
            {
                translatedObjects = new HashSet<object>();
            }
            if (translatedObjects.Contains(value))//Circular structure - break out of this cycle
            {
                return value;
            }
            translatedObjects.Add(value);

            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(value.GetType()))
            {
				if (!accessor.CanWrite || !accessor.CanRead)
					continue;

				if (onlyDataMemberProperties && accessor.Target.GetCustomAttribute<DataMemberAttribute>() == null)
                {
                    continue;
                }


                object objValue = accessor.GetValue(value);



                if (objValue == null)
                {
                    continue;
                }

                if (objValue is Array)
                {
                    Array array = objValue as Array;
                    for (int i = 0; i < array.Length; i++)
                    {
                        object arrayValue = TranslateAllDatesToUserTime(array.GetValue(i), timeZone, onlyDataMemberProperties, translatedObjects);
                        if (objValue != arrayValue)
                        {
                            array.SetValue(arrayValue, i);
                        }
                    }
                }
                else
                {
                    object newValue = TranslateAllDatesToUserTime(objValue, timeZone, onlyDataMemberProperties, translatedObjects);
                    if (objValue != newValue)
                    {
                        accessor.SetValue(value, newValue);
                    }
                }
            }
            return value;

        }

        /// <summary>
        /// The value is read as UTC, and when no system zone is set it comes back unchanged. A
        /// Local-kind input makes ConvertTimeFromUtc throw ArgumentException.
        /// </summary>
        public static DateTime ToSystemDefaultTime(this DateTime value)
        {
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return value;
			TimeZoneInfo systemTimeZone = DateUtilities.timezones.SystemTimeZone;
			if (systemTimeZone == null) return value;
			return TimeZoneInfo.ConvertTimeFromUtc(value, systemTimeZone);
        }

        /// <summary>
        /// The value argument is not used. BaseUtcOffset ignores daylight saving, so a zone with a
        /// base of -5 hours returns -5 hours in summer as well.
        /// </summary>
        public static TimeSpan UserUtcOffset(this DateTime value)
        {
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return TimeSpan.FromSeconds(0);
			return DateUtilities.timezones.UserTimeZone.BaseUtcOffset;
        }

		public static TimeSpan SystemDefaultUtcOffset(this DateTime value)
		{
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return TimeSpan.FromSeconds(0);
			return  DateUtilities.timezones.SystemTimeZone.BaseUtcOffset;
		}

        /// <summary>
        /// FindSystemTimeZoneById throws TimeZoneNotFoundException for an unknown id. As with the
        /// other offset helpers, the result is the base offset without daylight saving.
        /// </summary>
        public static TimeSpan SpecifiedZoneUtcOffset(this DateTime value, string timeZoneId)
        {
			if (!TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation) return TimeSpan.FromSeconds(0);
			return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId).BaseUtcOffset;
        }

		/// <summary>
		/// Returns whole years, months and days between two dates in either order, borrowing days
		/// and months like written subtraction. The time of day is ignored.
		/// </summary>
		public static Duration GetDatesDuration(DateTime fromDate, DateTime toDate)
		{
			DateTime earlierDate = fromDate;
			DateTime laterDate = toDate;

			if (toDate < fromDate)
			{
				earlierDate = toDate;
				laterDate = fromDate;
			}

			Duration duration = new Duration();

			int overflowDays = 0;

			// caculating the days using an ugly, monkey dick of a hack.
			// Damnit leap years.
			if (earlierDate.Day > laterDate.Day)
			{
				// The borrowed month length is that of the earlier date's month. For example, from
				// January 31 to March 1 of one year, 31 is borrowed: Days = 1 + 31 - 31 = 1, then
				// Months = 3 - (1 + 1) = 1 and Years = 0.
				overflowDays = monthDays[earlierDate.Month - 1];
				if (overflowDays == -1)
				{
					if (DateTime.IsLeapYear(earlierDate.Year))
					{
						overflowDays = 29;
					}
					else
					{
						overflowDays = 28;
					}
				}
			}

			if (overflowDays != 0)
			{
				duration.Days = laterDate.Day + overflowDays - earlierDate.Day;
				overflowDays = 1;
			}
			else
			{
				duration.Days = laterDate.Day - earlierDate.Day;
			}

			// overflowDays now carries a one-month borrow. If the borrowed month start passes the
			// later month, twelve months are borrowed from the year. For example, November 15 of
			// one year to February 10 two years on gives Days = 10 + 30 - 15 = 25, Months = 2 + 12
			// - 12 = 2 and Years = 1.
			if (earlierDate.Month + overflowDays > laterDate.Month)
			{
				duration.Months = laterDate.Month + 12 - (earlierDate.Month + overflowDays);
				overflowDays = 1;
			}
			else
			{
				duration.Months = laterDate.Month - (earlierDate.Month + overflowDays);
				overflowDays = 0;
			}

			duration.Years = laterDate.Year - (earlierDate.Year + overflowDays);
			return duration;
		}
		/// <summary>
		/// Month lengths for GetDatesDuration. February is -1 and is resolved to 28 or 29 from the
		/// earlier date's year.
		/// </summary>
		private static int[] monthDays = new int[12] { 31, -1, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

		/// <summary>
		/// This is a utility interface that must be set in the project-specific startup before being used.
		/// This is a bit odd - Utilities should probably not have to know anything about the DataManager, but it is currently
		/// required for the set/get TimeZone methods of DateUtilities.
		/// </summary>
		public static DateUtilitiesFetcher timezones = new DateUtilitiesFetcher();

		/// <summary>
		/// Cumulative days before each month, indexed 0 to 12, so entry 12 is the year length.
		/// Subtracting neighbouring entries gives a month's length, for example 60 - 31 = 29 for
		/// February in the leap table.
		/// </summary>
		public static int[] DaysToMonth365 = new int[] {  0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 }; 
																						
		public static int[] DaysToMonth366 = new int[] { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335, 366 }; 

		public static long DateToTicks(int year, int month, int day)
		{
			if (year >= 1 && year <= 9999 && month >= 1 && month <= 12)
			{
				int[] daysToMonth = DateTime.IsLeapYear(year) ? DaysToMonth366 : DaysToMonth365;
				// The day must fall within the month's length, taken from the table difference. A
				// bad year, month or day falls through to the exception below.
				if (day >= 1 && day <= daysToMonth[month] - daysToMonth[month - 1])
				{
					int yearsBefore = year - 1;
					// The day count runs from the start of year 1: whole years, plus one day for
					// each leap year (every fourth year, minus centuries, plus every 400th), plus
					// the days before this month in this year, plus the day of the month minus
					// one. It is then multiplied by 864000000000 ticks per day (86400 seconds
					// times 10^7 ticks). For example, year 2, month 1, day 1 gives yearsBefore = 1, so 365
					// days.
					return (yearsBefore * 365 + yearsBefore / 4 - yearsBefore / 100 + yearsBefore / 400 + daysToMonth[month - 1] + day - 1) * 864000000000L;
				}
			}
			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Adds up the time in seconds and multiplies by 10^7 ticks per second. For example,
		/// 1:30:05 gives 5405 seconds, or 54,050,000,000 ticks. The bound of 922337203685 seconds
		/// is long.MaxValue divided by 10^7, which keeps the multiplication from overflowing long.
		/// Negative parts are accepted.
		/// </summary>
		public static long TimeToTicks(int hour, int minute, int second)
		{
			long interval = hour * 3600L + minute * 60L + second;
			if (interval > 922337203685L || interval < -922337203685L)
			{
				throw new ArgumentOutOfRangeException();
			}
			return interval * 10000000L;
		}

		public static long ToBinary(this DateTime self)
		{
			// Ticks are rebuilt from date and time parts and the milliseconds added below, so any
			// precision finer than a millisecond is dropped.
			long ticks = DateUtilities.DateToTicks(self.Year, self.Month, self.Day) + DateUtilities.TimeToTicks(self.Hour, self.Minute, self.Second);
			if (self.Millisecond < 0 || self.Millisecond >= 1000)
			{
				throw new ArgumentOutOfRangeException();
			}

			ticks += self.Millisecond * 10000;
			// 3155378975999999999 is DateTime.MaxValue.Ticks.
			if (ticks < 0 || ticks > 3155378975999999999)
			{
				throw new ArgumentException();
			}
			// The kind (Unspecified 0, Utc 1, Local 2) goes into the top two bits above the 62
			// tick bits. A Local value keeps its clock value rather than being shifted to UTC.
			ticks |= (long)self.Kind << 62;
			return ticks;
		}

		/// <summary>
		/// 2^62 - 1, the low 62 bits that hold ticks in the ToBinary layout.
		/// </summary>
		private const long MASK_TICKS = 4611686018427387903L; 

		public static DateTime FromBinary(long dateData)
		{
			// The cast to ulong before shifting keeps the sign bit from being extended, so bits 62
			// and 63 come back as the kind. The masked ticks then rebuild the date, which
			// round-trips ToBinary's output to millisecond precision.
			DateTimeKind kind = (DateTimeKind)(int)((ulong)dateData >> 62);
			return new DateTime(dateData & MASK_TICKS, kind);
		}

		public static bool IsFileTimeEqualToDBTime(DateTime dateTime1, DateTime dateTime2)
		{
			// Two times match when they are less than one second apart in either direction.
			// Subtract ignores Kind, so a Utc and a Local value with the same clock reading also
			// match.
			if (Math.Abs(dateTime1.Subtract(dateTime2).TotalSeconds) < 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shows the largest nonzero unit among days, hours, minutes and seconds, and adds the next
		/// smaller unit only when the leading count is below 5. For example, 3 days 4 hours gives
		/// "3 days 4 hrs", 6 days 4 hours gives "6 days", and a zero span gives "0 secs". A
		/// negative span fails the greater-than-zero tests and is shown by its seconds part alone.
		/// </summary>
		public static string GetTimeSpanString(TimeSpan span)
		{
			StringBuilder timespanBuilder = new StringBuilder();
			if (span.Days > 0)
			{
				if (span.Days == 1)
				{
					timespanBuilder.AppendFormat("{0} day", span.Days);
				}
				else
				{
					timespanBuilder.AppendFormat("{0} days", span.Days);
				}

				if (span.Days < 5)
				{
					if (span.Hours == 1)
					{
						timespanBuilder.AppendFormat(" {0} hr", span.Hours);
					}
					else
					{
						timespanBuilder.AppendFormat(" {0} hrs", span.Hours);
					}
				}
			}
			else if (span.Hours > 0)
			{
				if (span.Hours == 1)
				{
					timespanBuilder.AppendFormat("{0} hr", span.Hours);
				}
				else
				{
					timespanBuilder.AppendFormat("{0} hrs", span.Hours);
				}

				if (span.Hours < 5)
				{
					if (span.Minutes == 1)
					{
						timespanBuilder.AppendFormat(" {0} min", span.Minutes);
					}
					else
					{
						timespanBuilder.AppendFormat(" {0} mins", span.Minutes);
					}
				}
			}
			else if (span.Minutes > 0)
			{
				if (span.Minutes == 1)
				{
					timespanBuilder.AppendFormat("{0} min", span.Minutes);
				}
				else
				{
					timespanBuilder.AppendFormat("{0} mins", span.Minutes);
				}

				if (span.Minutes < 5)
				{
					if (span.Seconds == 1)
					{
						timespanBuilder.AppendFormat(" {0} sec", span.Seconds);
					}
					else
					{
						timespanBuilder.AppendFormat(" {0} secs", span.Seconds);
					}
				}
			}
			else
			{
				if (span.Seconds == 1)
				{
					timespanBuilder.AppendFormat("{0} sec", span.Seconds);
				}
				else
				{
					timespanBuilder.AppendFormat("{0} secs", span.Seconds);
				}
			}
			return timespanBuilder.ToString();
		}

		#region "CONTROL PARSING"

		/// <summary>
		/// Digit-only inputs are told apart by length: eight digits for a full date, six for a
		/// two-digit year, four for month and day. The keyword patterns below run against the text
		/// with spaces removed, and most are anchored to the whole string.
		/// </summary>
		private static Regex dateWithoutSlashesRegex = new Regex("^[0-9]{8}$");
		private static Regex dateWithTwoDigitYearAndWithoutSlashesRegex = new Regex("^[0-9]{6}$");
		private static Regex dateWithDayAndMonthRegex = new Regex("^[0-9]{4}$");
		private static Regex nowRegex = new Regex("^now$", RegexOptions.IgnoreCase);
		private static Regex midnightRegex = new Regex("^midnight$", RegexOptions.IgnoreCase);
		private static Regex noonRegex = new Regex("^noon$", RegexOptions.IgnoreCase);
		private static Regex xamYesterdayRegex = new Regex("^(0?[0-9]amyesterday|[0-1][0-2]amyesterday)$", RegexOptions.IgnoreCase);
		private static Regex xpmYesterdayRegex = new Regex("^(0?[0-9]pmyesterday|[0-1][0-2]pmyesterday)$", RegexOptions.IgnoreCase);
		private static Regex xamTomorrowRegex = new Regex("^(0?[0-9]amtomorrow|[0-1][0-2]amtomorrow)$", RegexOptions.IgnoreCase);
		private static Regex xpmTomorrowRegex = new Regex("^(0?[0-9]pmtomorrow|[0-1][0-2]pmtomorrow)$", RegexOptions.IgnoreCase);
		/// <summary>
		/// Accepts one digit with an optional leading zero, or two characters from [0-1][0-2]. So
		/// "7am", "07am" and "11am" match, and so does "0am", but GetNumberFromInput finds no hour
		/// in "0am", which makes its branch in ParseTextDate fall through.
		/// </summary>
		private static Regex xamRegex = new Regex("^(0?[0-9]am|[0-1][0-2]am)$", RegexOptions.IgnoreCase);
		private static Regex xpmRegex = new Regex("^(0?[0-9]pm|[0-1][0-2]pm)$", RegexOptions.IgnoreCase);
		private static Regex yesterdayRegex = new Regex("^yesterday$", RegexOptions.IgnoreCase);
		private static Regex todayRegex = new Regex("^today$", RegexOptions.IgnoreCase);
		private static Regex tomorrowRegex = new Regex("^tomorrow$", RegexOptions.IgnoreCase);
		private static Regex lastWeekRegex = new Regex("^lastweek$", RegexOptions.IgnoreCase);
		private static Regex nextWeekRegex = new Regex("^nextweek$", RegexOptions.IgnoreCase);
		private static Regex firstNextMonthRegex = new Regex("^firstofnextmonth$", RegexOptions.IgnoreCase);
		private static Regex nextMonthRegex = new Regex("^nextmonth$", RegexOptions.IgnoreCase);
		private static Regex xHrsAgoRegex = new Regex("^[0-9]+hoursago$", RegexOptions.IgnoreCase);
		private static Regex xHrsLaterRegex = new Regex("^[0-9]+hourslater$", RegexOptions.IgnoreCase);
		private static Regex xDaysAgoRegex = new Regex("^[0-9]+daysago$", RegexOptions.IgnoreCase);
		private static Regex xDaysLaterRegex = new Regex("^[0-9]+dayslater$", RegexOptions.IgnoreCase);
		private static Regex timeStampPM = new Regex("^[0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}PM|[0-9]{1,2}:[0-9]{1,2}PM$", RegexOptions.IgnoreCase);
		private static Regex timeStampAM = new Regex("^[0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}am|[0-9]{1,2}:[0-9]{1,2}am$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Hour values 1 to 24. GetNumberFromInput takes the first match, so for "10pm" it reads 10
		/// through the 1[0-9] branch.
		/// </summary>
		private static string numberRegex = "2[0-4]|1[0-9]|0?[1-9]";

		/// <summary>
		/// The signed offset patterns are unanchored, so they are found anywhere in the text. For
		/// example, "today+2days" fails the anchored today pattern and is read as two days after
		/// the current selection.
		/// </summary>
		private static Regex plusxHrsRegex = new Regex("[+][0-9]+hours?|[+][0-9]+hrs?", RegexOptions.IgnoreCase);
		private static Regex minusxHrsRegex = new Regex("[-][0-9]+hours?|[-][0-9]+hrs?", RegexOptions.IgnoreCase);

		private static Regex plusxDaysRegex = new Regex("[+][0-9]+days?", RegexOptions.IgnoreCase);
		private static Regex minusxDaysRegex = new Regex("[-][0-9]+days?", RegexOptions.IgnoreCase);

		private static Regex plusxWeeksRegex = new Regex("[+][0-9]+weeks?", RegexOptions.IgnoreCase);
		private static Regex minusxWeeksRegex = new Regex("[-][0-9]+weeks?", RegexOptions.IgnoreCase);

		private static Regex plusxMonthsRegex = new Regex("[+][0-9]+months?", RegexOptions.IgnoreCase);
		private static Regex minusxMonthsRegex = new Regex("[-][0-9]+months?", RegexOptions.IgnoreCase);

		/// <summary>
		/// Same parse as the overload below, with the wasFullParse result thrown away.
		/// </summary>
		public static DateTime? ParseTextDate(DateTime? currentSelection, string text, out bool isValidInput, CultureInfo useCultureInfo, string dateTimeFormat = "MM/dd/yyyy, h:mm tt")
		{
			bool wasFullParse;
			return ParseTextDate(currentSelection, text, out isValidInput, out wasFullParse, useCultureInfo, dateTimeFormat);
		}

		/// <summary>
		/// This method will also attempt to gather some relative date information regarding the checks made about the input in relevance to the 
		/// date time format, setting wasFullParse to true if it was able to successfully parse the input without adding any additional 
		/// information in the midst of its parsing, this is useful to know in the circumstances that the datetime format provided has 
		/// more precision and accuracy than the input. 
		/// For example: The format: "MM/DD/YYYY, h:mm tt" would mean probably that you are parsing a user input, 
		/// without setting wasFullParse, you would not be able to know the difference between a success that included only the date, or if
		/// it included both, you can use wasFullParse to know if the input included more information.
		/// </summary>
		/// <param name="currentSelection"></param>
		/// <param name="text"></param>
		/// <param name="isValidInput"></param>
		/// <param name="wasFullParse"></param>
		/// <param name="useCultureInfo"></param>
		/// <param name="dateTimeFormat"></param>
		/// <returns></returns>
		public static DateTime? ParseTextDate(DateTime? currentSelection, string text, out bool isValidInput, out bool wasFullParse, CultureInfo useCultureInfo, string dateTimeFormat = "MM/dd/yyyy, h:mm tt")
		{
			// isValidInput stays true on every path that returns a parsed value. Only the
			// fall-through at the end, reached after no branch matched or after an exception, sets
			// it to false and returns currentSelection unchanged.
			isValidInput = true;
			wasFullParse = false;
			
			DateTime retVal;
			try
			{
				if (DateTime.TryParse(text, useCultureInfo, DateTimeStyles.None, out retVal))
				{
					// A full parse is first tested by round-tripping. With the default format,
					// "03/05/2024, 2:30 PM" formats back to the same text.
					if (retVal.ToString(dateTimeFormat) == text)
					{
						wasFullParse = true;
					}
					else
					{
						// could not convert back to the same thing, we probably lost some detail

						//Try to determine how wasFullParse is missing information
						bool hasDatePart = false;
						bool hasTimePart = false;
						bool includesTimePart = false;

						// The time check counts h, m, s or t in the format. Lowercase m is
						// minutes, so "MM/dd/yyyy" counts as date-only and the default format
						// counts as having a time.
						includesTimePart = dateTimeFormat.Contains('h') || dateTimeFormat.Contains('m') || dateTimeFormat.Contains('s') || dateTimeFormat.Contains('t');

						string formattedText = text.ToLower();
						//Check if we have the year:
						hasDatePart = formattedText.Contains(retVal.ToString("yyyy")) || formattedText.Contains(retVal.ToString("yy"));

						bool hasDateMonth = false;
						if (!(formattedText.Contains(retVal.ToString("MMMM").ToLower()) || formattedText.Contains(retVal.ToString("MMM").ToLower()) || formattedText.Contains(retVal.ToString("MM") /* for a two digit month */)))
						{
							// for as little of a single digit month as we can get away
							hasDateMonth = formattedText.Contains(retVal.Month.ToString());
						}
						else
						{
							hasDateMonth = true;
						}

						bool hasDateDay = false;
						if (!(formattedText.Contains(retVal.ToString("dd")) || formattedText.Contains(retVal.Day.ToString()) /* For On-digit dates */))
						{
							hasDateDay = false;
						}
						else
						{
							hasDateDay = true;
						}

						if (includesTimePart)
						{
							//This REALLY isn't a proper solution, as a full parse really shouldn't depend on whether a user put in seconds or not...so
							//Just assume that we are parsing either 24H or 12H, with optional seconds:
							System.Text.RegularExpressions.Regex twentyFourHourRegex = new System.Text.RegularExpressions.Regex(@"(?<hour>[0-9]{1,2})(:(?<minute>[0-9]{1,2})){0,1}(:(?<second>[0-9]{1,2})){0,1}( *(?<ampm>AM|PM){0,1})");

							// The last number group in the text is taken as the time. For
							// "3/5/2024" the last match is "24", read as hour 24, which does not
							// equal the parsed hour 0. So a date-only input under a format with a
							// time reports wasFullParse false.
							var matches = twentyFourHourRegex.Matches(text).OfType<Match>().LastOrDefault();
							if (matches == null)
							{
								hasTimePart = false;
							}
							else
							{
								int? hour = matches.Groups["hour"].Success ? int.Parse(matches.Groups["hour"].Value) : (int?)null;
								int? minute = matches.Groups["minute"].Success ? int.Parse(matches.Groups["minute"].Value) : (int?)null;
								int? second = matches.Groups["second"].Success ? int.Parse(matches.Groups["second"].Value) : (int?)null;
								string ampm = matches.Groups["ampm"].Success ? matches.Groups["ampm"].Value.ToLower() : (string)null;
								
								// The ampm group is case-sensitive, so it captures only uppercase
								// AM or PM. For "2:30 PM", hour 2 equals 14 - 12, minute 30
								// matches, and a parsed second of zero always matches.
								bool hourMatch =
									hour != null && (
									//PM not specified, parsed hour equals datetime's hour OR
									((ampm == null && hour.Value == retVal.Hour) ||
									//AM specified, parsed hour equals datetime's hour OR
									(ampm == "am" && hour.Value == retVal.Hour) ||
									//PM specified, parsed hour equals datetime's hour
									(ampm == "pm" && hour.Value == retVal.Hour - 12)));

								bool minuteMatch = retVal.Minute == 0 || (minute != null && minute.Value == retVal.Minute);
								bool secondMatch = retVal.Second == 0 || (second != null && second.Value == retVal.Second);
								hasTimePart = hourMatch && minuteMatch && secondMatch;
							}
						}

						wasFullParse = hasDatePart && hasDateMonth && hasDateDay && (!includesTimePart || hasTimePart);
					}
					return retVal;
				}

				// Only space characters are removed. Every keyword and digit pattern below runs
				// against this form.
				string textWithoutWhitespaces = text.Replace(" ", String.Empty);

				Match dataWithoutSlashesMatch = dateWithoutSlashesRegex.Match(textWithoutWhitespaces);
				if (dataWithoutSlashesMatch.Success)
				{
					// Keeps only the M, d and y letters of the format in their order. The default
					// format becomes "MMddyyyy", so "03052024" parses as month 3, day 5.
					string adjustedFormat = new string(dateTimeFormat.Where(c => (c == 'M' || c == 'd' || c == 'y')).ToArray());
					if (DateTime.TryParseExact(dataWithoutSlashesMatch.Value, adjustedFormat, useCultureInfo, DateTimeStyles.None, out retVal))
					{
						return retVal;
					}
				}

				Match dataWithTwoDigitYearWithoutSlashesMatch = dateWithTwoDigitYearAndWithoutSlashesRegex.Match(textWithoutWhitespaces);
				if (dataWithTwoDigitYearWithoutSlashesMatch.Success)
				{
					string adjustedFormat = new string(dateTimeFormat.Where(c => (c == 'M' || c == 'd' || c == 'y')).ToArray());
					// A four-digit year is cut to two by removing two y letters at the first y, so
					// "MMddyyyy" becomes "MMddyy" and "030524" can parse.
					if (!string.IsNullOrEmpty(adjustedFormat) && adjustedFormat.IndexOf("yyyy") > -1)
					{
						var index = adjustedFormat.IndexOf('y');
						adjustedFormat = adjustedFormat.Remove(index, 2);
					}
					if (DateTime.TryParseExact(dataWithTwoDigitYearWithoutSlashesMatch.Value, adjustedFormat, useCultureInfo, DateTimeStyles.None, out retVal))
					{
						return retVal;
					}
				}

				Match dataWithDayAndMonthMatch = dateWithDayAndMonthRegex.Match(textWithoutWhitespaces);
				if (dataWithDayAndMonthMatch.Success)
				{
					// With no year in the format, the parse gives the current year. For example,
					// "0305" with the default format is March 5 of this year.
					string adjustedFormat = new string(dateTimeFormat.Where(c => (c == 'M' || c == 'd')).ToArray());
					if (DateTime.TryParseExact(dataWithDayAndMonthMatch.Value, adjustedFormat, useCultureInfo, DateTimeStyles.None, out retVal))
					{
						return retVal;
					}
				}

				if (nowRegex.Match(textWithoutWhitespaces).Success)
				{
					return Now();
				}

				// Midnight and noon keep the current selection's date. Without a selection they
				// use DateTime.Today, the machine's local date, and not Now().
				if (midnightRegex.Match(textWithoutWhitespaces).Success)
				{
					if (currentSelection != null)
					{
						DateTime temp = currentSelection.Value;
						return new DateTime(temp.Year, temp.Month, temp.Day, 0, 0, 0);
					}
					return DateTime.Today;
				}

				if (noonRegex.Match(textWithoutWhitespaces).Success)
				{
					if (currentSelection != null)
					{
						DateTime temp = (DateTime)currentSelection;
						return new DateTime(temp.Year, temp.Month, temp.Day, 12, 0, 0);
					}
					return DateTime.Today.AddHours(12);
				}

				Match xamYesterDayMatch = xamYesterdayRegex.Match(textWithoutWhitespaces);
				if (xamYesterDayMatch.Success)
				{
					// "7amyesterday" gives 07:00 on the day before Now(), and "12amyesterday"
					// gives 00:00 that day.
					int hrsAm = GetNumberFromInput(numberRegex, xamYesterDayMatch.Value);
					if (hrsAm != -1)
					{
						var d = new DateTime(Now().Year, Now().Month, Now().Day, hrsAm == 12 ? 0 : hrsAm, 0, 0);
						return d.Subtract(new TimeSpan(1, 0, 0, 0));
					}
				}

				Match xpmYesterDayMatch = xpmYesterdayRegex.Match(textWithoutWhitespaces);
				if (xpmYesterDayMatch.Success)
				{
					int hrsPm = GetNumberFromInput(numberRegex, xpmYesterDayMatch.Value);
					if (hrsPm != -1)
					{
						// PM hours below 12 gain 12 and 12 stays noon, so "7pmyesterday" gives
						// 19:00 and "12pmyesterday" gives 12:00 on the previous day.
						return DateTime.Today.AddDays(-1).AddHours(hrsPm < 12 ? hrsPm + 12 : hrsPm);
					}
				}

				Match xamTomorrowMatch = xamTomorrowRegex.Match(textWithoutWhitespaces);
				if (xamTomorrowMatch.Success)
				{
					int hrsAm = GetNumberFromInput(numberRegex, xamTomorrowMatch.Value);
					if (hrsAm != -1)
					{
						var d = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hrsAm == 12 ? 0 : hrsAm, 0, 0);
						return d.AddDays(1);
					}
				}

				Match xpmTomorrowMatch = xpmTomorrowRegex.Match(textWithoutWhitespaces);
				if (xpmTomorrowMatch.Success)
				{
					int hrsPm = GetNumberFromInput(numberRegex, xpmTomorrowMatch.Value);
					if (hrsPm != -1)
					{
						return DateTime.Today.AddDays(1).AddHours(hrsPm < 12 ? hrsPm + 12 : hrsPm);
					}
				}

				if (yesterdayRegex.Match(textWithoutWhitespaces).Success)
				{
					DateTime temp;
					// The day keywords keep the selection's time of day on the new date, or
					// midnight with no selection. CheckAndAddHoursMins can then override the time.
					if (currentSelection != null)
					{
						var current = currentSelection.Value;
						temp = DateTime.Today.Add(new TimeSpan(0, current.Hour, current.Minute, current.Second)).Subtract(new TimeSpan(1, 0, 0, 0));
					}
					else
					{
						temp = DateTime.Today.Subtract(new TimeSpan(1, 0, 0, 0));
					}

					return CheckAndAddHoursMins(textWithoutWhitespaces, temp);
				}

				if (todayRegex.Match(textWithoutWhitespaces).Success)
				{
					DateTime temp;
					if (currentSelection != null)
					{
						var current = currentSelection.Value;
						temp = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, current.Hour, current.Minute, current.Second, 0, DateTime.Today.Kind);
					}
					else
					{
						temp = DateTime.Today.Date;
					}

					return CheckAndAddHoursMins(textWithoutWhitespaces, temp);
				}

				if (tomorrowRegex.Match(textWithoutWhitespaces).Success)
				{
					DateTime temp;
					if (currentSelection != null)
					{
						var current = currentSelection.Value;
						temp = DateTime.Today.Add(new TimeSpan(1, current.Hour, current.Minute, current.Second));
					}
					else
					{
						temp = DateTime.Today.AddDays(1);
					}

					return CheckAndAddHoursMins(textWithoutWhitespaces, temp);
				}

				if (lastWeekRegex.Match(textWithoutWhitespaces).Success)
				{
					DateTime temp;
					if (currentSelection != null)
					{
						var current = currentSelection.Value;
						temp = DateTime.Today.Add(new TimeSpan(0, current.Hour, current.Minute, current.Second)).Subtract(new TimeSpan(7, 0, 0, 0));
					}
					else
					{
						temp = DateTime.Today.AddDays(-7);
					}

					return CheckAndAddHoursMins(textWithoutWhitespaces, temp);
				}

				if (nextWeekRegex.Match(textWithoutWhitespaces).Success)
				{
					DateTime temp;
					if (currentSelection != null)
					{
						var current = currentSelection.Value;
						temp = DateTime.Today.Add(new TimeSpan(7, current.Hour, current.Minute, current.Second));
					}
					else
					{
						temp = DateTime.Today.AddDays(7);
					}

					return CheckAndAddHoursMins(textWithoutWhitespaces, temp);
				}

				if (firstNextMonthRegex.Match(textWithoutWhitespaces).Success)
				{
					// AddMonths clamps the day to the month's length, so January 31 moves to the
					// last day of February.
					var nextMonth = DateTime.Today.AddMonths(1);
					DateTime temp;
					if (currentSelection != null)
					{
						var current = currentSelection.Value;
						temp = new DateTime(nextMonth.Year, nextMonth.Month, 1, current.Hour, current.Minute, current.Second);
					}
					else
					{
						temp = new DateTime(nextMonth.Year, nextMonth.Month, 1, 0, 0, 0);
					}

					return CheckAndAddHoursMins(textWithoutWhitespaces, temp);
				}

				if (nextMonthRegex.Match(textWithoutWhitespaces).Success)
				{
					var nextMonth = DateTime.Today.AddMonths(1);
					DateTime temp;
					if (currentSelection != null)
					{
						var current = currentSelection.Value;
						temp = new DateTime(nextMonth.Year, nextMonth.Month, nextMonth.Day, current.Hour, current.Minute, current.Second);
					}
					else
					{
						temp = nextMonth;
					}

					return CheckAndAddHoursMins(textWithoutWhitespaces, temp);
				}

				Match xHrsAgoMatch = xHrsAgoRegex.Match(textWithoutWhitespaces);
				if (xHrsAgoMatch.Success)
				{
					// "Ago" and "later" counts are applied to Now(), not to the current selection.
					int numHrs = GetNumberFromInput("[0-9]+", xHrsAgoMatch.Value);
					if (numHrs != -1)
					{
						DateTime now = Now();
						var ago = new TimeSpan(0, numHrs, 0, 0);
						return now.Subtract(ago);
					}
				}

				Match xHrsLaterMatch = xHrsLaterRegex.Match(textWithoutWhitespaces);
				if (xHrsLaterMatch.Success)
				{
					int numHrs = GetNumberFromInput("[0-9]+", xHrsLaterMatch.Value);
					if (numHrs != -1)
					{
						return Now().AddHours(numHrs);
					}
				}

				Match xDaysAgoMatch = xDaysAgoRegex.Match(textWithoutWhitespaces);
				if (xDaysAgoMatch.Success)
				{
					int numDays = GetNumberFromInput("[0-9]+", xDaysAgoMatch.Value);
					if (numDays != -1)
					{
						var ago = new TimeSpan(numDays, 0, 0, 0);
						return Now().Subtract(ago);
					}
				}

				Match xDaysLaterMatch = xDaysLaterRegex.Match(textWithoutWhitespaces);
				if (xDaysLaterMatch.Success)
				{
					int numDays = GetNumberFromInput("[0-9]+", xDaysLaterMatch.Value);
					if (numDays != -1)
					{
						return Now().AddDays(numDays);
					}
				}

				// Hour offsets use the current selection or Now(). The day, week and month offsets
				// below fall back to DateTime.Today, so without a selection their result is at
				// midnight. Hours are tried first, and text that matches no pattern in this group
				// moves on to the next one.
				Match plusxHrsMatch = plusxHrsRegex.Match(textWithoutWhitespaces);
				if (plusxHrsMatch.Success)
				{
					int numHrs = GetNumberFromInput("[0-9]+", plusxHrsMatch.Value);
					if (numHrs != -1)
					{
						if (currentSelection != null)
						{
							return currentSelection.Value.AddHours(numHrs);
						}
						return Now().AddHours(numHrs);
					}
				}

				Match minusxHrsMatch = minusxHrsRegex.Match(textWithoutWhitespaces);
				if (minusxHrsMatch.Success)
				{
					int numHrs = GetNumberFromInput("[0-9]+", minusxHrsMatch.Value);
					if (numHrs != -1)
					{
						if (currentSelection != null)
						{
							return currentSelection.Value.AddHours(-numHrs);
						}
						return Now().AddHours(-numHrs);
					}
				}

				Match plusxDaysMatch = plusxDaysRegex.Match(textWithoutWhitespaces);
				if (plusxDaysMatch.Success)
				{
					int numDays = GetNumberFromInput("[0-9]+", plusxDaysMatch.Value);
					if (numDays != -1)
					{
						if (currentSelection != null)
						{
							return currentSelection.Value.AddDays(numDays);
						}
						return DateTime.Today.AddDays(numDays);
					}
				}

				Match minusxDaysMatch = minusxDaysRegex.Match(textWithoutWhitespaces);
				if (minusxDaysMatch.Success)
				{
					int numDays = GetNumberFromInput("[0-9]+", minusxDaysMatch.Value);
					if (numDays != -1)
					{
						if (currentSelection != null)
						{
							return currentSelection.Value.AddDays(-numDays);
						}
						return DateTime.Today.AddDays(-numDays);
					}
				}

				Match plusxWeeksMatch = plusxWeeksRegex.Match(textWithoutWhitespaces);
				if (plusxWeeksMatch.Success)
				{
					int numWeeks = GetNumberFromInput("[0-9]+", plusxWeeksMatch.Value);
					if (numWeeks != -1)
					{
						if (currentSelection != null)
						{
							// A count too large for the date range makes AddDays throw. The catch
							// below then logs it, and the input is reported as invalid.
							return currentSelection.Value.AddDays(numWeeks * 7);
						}
						return DateTime.Today.AddDays(numWeeks * 7);
					}
				}

				Match minusxWeeksMatch = minusxWeeksRegex.Match(textWithoutWhitespaces);
				if (minusxWeeksMatch.Success)
				{
					int numWeeks = GetNumberFromInput("[0-9]+", minusxWeeksMatch.Value);
					if (numWeeks != -1)
					{
						if (currentSelection != null)
						{
							return currentSelection.Value.AddDays(-numWeeks * 7);
						}
						return DateTime.Today.AddDays(-numWeeks * 7);
					}
				}

				Match plusxMonthsMatch = plusxMonthsRegex.Match(textWithoutWhitespaces);
				if (plusxMonthsMatch.Success)
				{
					int numMonths = GetNumberFromInput("[0-9]+", plusxMonthsMatch.Value);
					if (numMonths != -1)
					{
						if (currentSelection != null)
						{
							return currentSelection.Value.AddMonths(numMonths);
						}
						return DateTime.Today.AddMonths(numMonths);
					}
				}

				Match minusxMonthsMatch = minusxMonthsRegex.Match(textWithoutWhitespaces);
				if (minusxMonthsMatch.Success)
				{
					int numMonths = GetNumberFromInput("[0-9]+", minusxMonthsMatch.Value);
					if (numMonths != -1)
					{
						if (currentSelection != null)
						{
							return currentSelection.Value.AddMonths(-numMonths);
						}
						return DateTime.Today.AddMonths(-numMonths);
					}
				}

				Match xamMatch = xamRegex.Match(textWithoutWhitespaces);
				if (xamMatch.Success)
				{
					int hrs = GetNumberFromInput(numberRegex, xamMatch.Value);
					if (hrs != -1)
					{
						if (currentSelection != null)
						{
							var d = currentSelection.Value;
							// A bare "9am" or "9pm" sets that hour on the selection's date, or on
							// today's date with no selection, with minutes and seconds at zero.
							return new DateTime(d.Year, d.Month, d.Day, hrs == 12 ? 0 : hrs, 0, 0);
						}
						return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hrs == 12 ? 0 : hrs, 0, 0);
					}
				}

				Match xpmMatch = xpmRegex.Match(textWithoutWhitespaces);
				if (xpmMatch.Success)
				{
					int hrs = GetNumberFromInput(numberRegex, xpmMatch.Value);
					if (hrs != -1)
					{
						if (currentSelection != null)
						{
							var d = currentSelection.Value;
							return new DateTime(d.Year, d.Month, d.Day, hrs < 12 ? hrs + 12 : hrs, 0, 0);
						}
						return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hrs < 12 ? hrs + 12 : hrs, 0, 0);
					}
				}
            }
			catch (Exception e)
			{
				// Parse failures, including out-of-range DateTime constructions from the keyword
				// branches, end here and fall through to the invalid result.
				new Log("DateUtilities").Warn(e, "Unable to parse date: " + text);
			}

			isValidInput = false;
			return currentSelection;
		}

		/// <summary>
		/// Returns the first regex match parsed as int, or -1 when nothing matches. If the matched
		/// digits overflow int, TryParse leaves 0 instead, so such an input acts as zero.
		/// </summary>
		private static int GetNumberFromInput(string pattern, string input)
		{
			var startTag = -1;

			// usual regex stuff
			var regex = new Regex(pattern);

			var mTAgs = regex.Match(input);
			if (mTAgs.Success)
			{
				int.TryParse(mTAgs.Value, out startTag);
			}

			return startTag;
		}

		/// <summary>
		/// Sets the time of day on dateTime from the first form found in the text. The order is an
		/// AM timestamp, a PM timestamp, a bare "Npm", a bare "Nam", an "at" 24-hour time, and then
		/// a letter followed by digits. If none of them match, the date is returned unchanged.
		/// </summary>
		private static DateTime CheckAndAddHoursMins(string textWithoutWhitespaces, DateTime dateTime)
		{
			int mins = 0;
			int secs = 0;
			int hrs = 0;
            Regex hhMMssRegex = new Regex("[a-z][0-9][0-9]|[a-z][0-9]|:[0-9][0-9]");
			Regex generic24hrRegex = new Regex(@"at[0,1,2][0-9]:[0-5][0-9]:[0-5][0-9]|at[0-9]:[0-5][0-9]:[0-5][0-9]|at[0,1,2][0-9]:[0-9]:[0-5][0-9]|at[0,1,2][0-9]:[0-5][0-9]:[0-9]|at[0-9]:[0-9]:[0-5][0-9]|at[0-9]:[0-5][0-9]:[0-9]|at[0,1,2][0-9]:[0-5][0-9]|at[0,1,2][0-9]:[0-9]:[0-9]|at[0,1,2][0-9]:[0-9]|at[0-9]:[0-5][0-9]|at[0-9]:[0-9]:[0-9]|at[0-9]:[0-9]|at2[0-3]|at1[0-9]|at[0-9]");

			var xpmMatch = xpmRegex.Match(textWithoutWhitespaces);
			var xamMatch = xamRegex.Match(textWithoutWhitespaces);
			var hhmmssMatch = hhMMssRegex.Match(textWithoutWhitespaces);
			var genric24HruMatch = generic24hrRegex.Match(textWithoutWhitespaces);
			var timeStampAMMatch = timeStampAM.Match(textWithoutWhitespaces);
			var timeStampPMMatch = timeStampPM.Match(textWithoutWhitespaces);

			// "9:15am" splits into "9" and "15am". The suffix is removed before parsing, which
			// gives 09:15, and "12:05am" gives 00:05.
			if (timeStampAMMatch.Success)
			{
				var amTimeStampParts = timeStampAMMatch.Value.Split(new string[] { ":" }, StringSplitOptions.None);
				hrs = int.Parse(amTimeStampParts[0]);
				if (amTimeStampParts.Length > 1 && !string.IsNullOrEmpty(amTimeStampParts[1]))
				{
					var value = amTimeStampParts[1];
					if (value.IndexOf("am", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						value = value.ToLower().Replace("am", "");
					}

					mins = int.Parse(value);
				}

				if (amTimeStampParts.Length > 2 && !string.IsNullOrEmpty(amTimeStampParts[2]))
				{
					var value = amTimeStampParts[2];
					if (value.IndexOf("am", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						value = value.ToLower().Replace("am", "");
					}

					secs = int.Parse(value);
				}

				dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hrs == 12 ? 0 : hrs, mins, secs);
			}
			else if (timeStampPMMatch.Success)
			{
				var pmTimeStampParts = timeStampPMMatch.Value.Split(new string[] { ":" }, StringSplitOptions.None);
				hrs = int.Parse(pmTimeStampParts[0]);
				if (pmTimeStampParts.Length > 1 && !string.IsNullOrEmpty(pmTimeStampParts[1]))
				{
					var value = pmTimeStampParts[1];
					if (value.IndexOf("pm", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						value = value.ToLower().Replace("pm", "");
					}

					mins = int.Parse(value);
				}

				if (pmTimeStampParts.Length > 2 && !string.IsNullOrEmpty(pmTimeStampParts[2]))
				{
					var value = pmTimeStampParts[2];
					if (value.IndexOf("pm", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						value = value.ToLower().Replace("pm", "");
					}

					secs = int.Parse(value);
				}

				// PM hours below 12 gain 12, so "1:05:30pm" gives 13:05:30.
				dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hrs < 12 ? hrs + 12 : hrs, mins, secs);
			}
			else if (xpmMatch.Success)
			{
				int getHr = GetNumberFromInput(numberRegex, xpmMatch.Value);
				if (getHr != -1)
				{
					dateTime = new DateTime(dateTime.Year,
						dateTime.Month,
						dateTime.Day,
						getHr < 12 ? getHr + 12 : getHr,
						mins,
						secs);
				}
			}
			else if (xamMatch.Success)
			{
				int getHr = GetNumberFromInput(numberRegex, xamMatch.Value);
				if (getHr != -1)
				{
					dateTime = new DateTime(dateTime.Year,
						dateTime.Month,
						dateTime.Day,
						getHr == 12 ? 0 : getHr,
						mins,
						secs);
				}
			}
			else if (genric24HruMatch.Success)
			{
				var hhmmssParts = genric24HruMatch.Value.Split(new string[] { ":" }, StringSplitOptions.None);
				// The "at" prefix is cut off before the hour is parsed. For example, "at14:30"
				// gives hour 14 and minutes 30.
				hrs = int.Parse(hhmmssParts[0].Substring(2));
				if (hhmmssParts.Length > 1 && !String.IsNullOrEmpty(hhmmssParts[1]))
				{
					mins = int.Parse(hhmmssParts[1]);
				}
				if (hhmmssParts.Length > 2 && !String.IsNullOrEmpty(hhmmssParts[2]))
				{
					secs = int.Parse(hhmmssParts[2]);
				}
				dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hrs, mins, secs);
			}
			else if (hhMMssRegex.Match(textWithoutWhitespaces).Success)
			{
				// The first match is a letter followed by one or two digits, read as the hour. The
				// next two matches are read as minutes and seconds, so "d14:30" gives 14:30.
				// Values outside the valid range make the DateTime constructor throw.
				hrs = int.Parse(hhmmssMatch.Value.Substring(1));
				var matchMins = hhmmssMatch.NextMatch();
				if (matchMins.Success)
				{
					mins = int.Parse(matchMins.Value.Substring(1));
				}
				var matchSecs = matchMins.NextMatch();
				if (matchSecs.Success)
				{
					secs = int.Parse(matchSecs.Value.Substring(1));
				}
				dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hrs, mins, secs);
			}

			return dateTime;
		}

		/// <summary>
		/// Steps back at most six days to the Sunday that starts the week, and removes the time of
		/// day.
		/// </summary>
		private static DateTime FindFirstDayOfWeek(DateTime date)
		{
			while (date.DayOfWeek != DayOfWeek.Sunday)
			{
				date = date.Subtract(TimeSpan.FromDays(1));
			}

			return date.Date;
		}

		#endregion

		/// <summary>
		/// Returns a time pattern with a leading space, ready to be appended to a date pattern.
		/// Default and the 24-hour option give the same pattern, and any other value gives an empty
		/// string.
		/// </summary>
		public static string GetFormatsString(this TimeFormats timeFormats)
		{
			string formatPreview = "";
			switch (timeFormats)
			{
				case TimeFormats.Default:
					{
						formatPreview += " H:mm:ss";
						break;
					}
				case TimeFormats.Use24HourFormat:
					{
						formatPreview += " H:mm:ss";
						break;
					}
				case TimeFormats.Use12HourFormat: 
					{
						formatPreview += " h:mm:ss tt";
						break;
					}
			}
			return formatPreview;
		}

		public static string GetFormatsString(this DateFormats dateFormats)
		{
			string strPattern = DEFAULT_DATE_FORMAT;
			switch(dateFormats)
			{
				case DateFormats.Long:
					{
						// Long follows the current culture's long date pattern. Every value not
						// named here keeps the M/d/yyyy default.
						strPattern = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
						break;
					}
				case DateFormats.ShortDateWithFullMonthname:
					{
						strPattern = "dd-MMMM-yyyy";
						break;
					}
				case DateFormats.ShortDateWithShortMonthname:
					{
						strPattern = "dd-MMM-yyyy";
						break;
					}
				default: break;
			}
			return strPattern;
		}

		public static DateTime GetDateTimeFromMicrosoftJsonDateString(string dateString)
		{
			if (String.IsNullOrEmpty(dateString))
			{
				return DateTime.MinValue;
			}

			DateTime zeroTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Removes the first six and last two characters of the "/Date(...)/" wrapper and reads
			// the rest as milliseconds since the Unix epoch, in UTC. For example,
			// "/Date(86400000)/" is one day after the epoch. A suffix such as a zone offset makes
			// long.Parse throw. A string shorter than eight characters makes Substring throw.
			var milliseconds = long.Parse(dateString.Substring(6, dateString.Length - 8));
			return zeroTime.AddMilliseconds(milliseconds);
		}

		#region Quarter Methods
		/// <summary>
		/// Each step jumps to the first day of the next quarter, so the day and the time of day are
		/// dropped. For example, May 20 plus one quarter is July 1, and plus two is October 1. A
		/// count of zero or less returns the date unchanged.
		/// </summary>
		public static DateTime AddQuarters(this DateTime date, int quarters)
		{
			for(var i=1; i<=quarters; i++)
			{
				var presentQuarter = GetQuarter(date);
				int year = date.Year;
				switch(presentQuarter)
				{
					case 1:
						date = new DateTime(year, 4, 1);
						break;
					case 2:
						date = new DateTime(year, 7, 1);
						break;
					case 3:
						date = new DateTime(year, 10, 1);
						break;
					case 4:
						date = new DateTime(year + 1, 1, 1);
						break;
				}
			}
			return date;
		}

		/// <summary>
		/// Each step jumps to the first day of the previous quarter. For example, May 20 minus one
		/// is January 1, and February 10 minus one is October 1 of the year before.
		/// </summary>
		public static DateTime SubstractQuarters(this DateTime date, int quarters)
		{
			for (var i = 1; i <= quarters; i++)
			{
				var presentQuarter = GetQuarter(date);
				int year = date.Year;
				switch (presentQuarter)
				{
					case 1:
						date = new DateTime(year-1, 10, 1);
						break;
					case 2:
						date = new DateTime(year, 1, 1);
						break;
					case 3:
						date = new DateTime(year, 4, 1);
						break;
					case 4:
						date = new DateTime(year, 7, 1);
						break;
				}
			}
			return date;
		}

		/// <summary>
		/// Months 1 to 3 are quarter 1 and so on. Anything past September falls to quarter 4.
		/// </summary>
		public static int GetQuarter(this DateTime date)
		{
			if (date.Month >= 1 && date.Month <= 3)
				return 1;
			if (date.Month >= 4 && date.Month <= 6)
				return 2;
			if (date.Month >= 7 && date.Month <= 9)
				return 3;
			return 4;
		}

		public static DateTime GetQuarterStartDate(this DateTime date)
		{
			var presentQuarter = GetQuarter(date);
			int year = date.Year;
			switch (presentQuarter)
			{
				case 1:
					return new DateTime(year, 1, 1);
				case 2:
					return new DateTime(year, 4, 1);
				case 3:
					return new DateTime(year, 7, 1);
				default:
					return new DateTime(year, 10, 1);
			}
		}

		/// <summary>
		/// End dates are at midnight at the start of the quarter's last day, not at its end.
		/// </summary>
		public static DateTime GetQuarterEndDate(this DateTime date)
		{
			var presentQuarter = GetQuarter(date);
			int year = date.Year;
			switch (presentQuarter)
			{
				case 1:
					return new DateTime(year, 3, 31);
				case 2:
					return new DateTime(year, 6, 30);
				case 3:
					return new DateTime(year, 9, 30);
				default:
					return new DateTime(year, 12, 31);
			}
		}

		#endregion

		#region Date Range Methods
		/// <summary>
		/// A range given as a start day and a count of days that includes that start day.
		/// </summary>
		public class DateRange
		{
			public DateTime FromDate { get; set; }
			public int NumberOfDays { get; set; }
		}

		/// <summary>
		/// Ranges are built from DateTime.Now, the machine's local clock. ThisQuarter in the second
		/// quarter spans April 1 to June 30, which is 90 whole days plus one, or 91. Values with no
		/// case, such as Rolling, return FromDate at DateTime.MinValue and zero days.
		/// </summary>
		public static DateRange GetDateRange(DateRangeTypes range)
		{
			var currentDateTime = DateTime.Now.Date;
			var currentYear = DateTime.Now.Year;
			var retVal = new DateRange();

			switch (range)
			{
				case DateRangeTypes.Yesterday:
					retVal.FromDate = currentDateTime.Subtract(TimeSpan.FromDays(1));
					retVal.NumberOfDays = 1;
					break;
				case DateRangeTypes.Today:
					retVal.FromDate = currentDateTime;
					retVal.NumberOfDays = 1;
					break;
				case DateRangeTypes.ThisYear:
					retVal.FromDate = new DateTime(currentYear, 1, 1);
					var endOfYear = new DateTime(currentYear, 12, 31);
					// Both dates are at midnight, so TotalDays is a whole number, and adding one
					// counts the last day. This gives 365 or 366.
					retVal.NumberOfDays = Convert.ToInt32(endOfYear.Subtract(retVal.FromDate).TotalDays) + 1;
					break;
				case DateRangeTypes.NextYear:
					retVal.FromDate = new DateTime(currentYear + 1, 1, 1);
					var nextYear = new DateTime(currentYear + 1, 12, 31);
					retVal.NumberOfDays = Convert.ToInt32(nextYear.Subtract(retVal.FromDate).TotalDays) + 1;
					break;
				case DateRangeTypes.LastYear:
					retVal.FromDate = new DateTime(currentYear - 1, 1, 1);
					var lastYear = new DateTime(currentYear - 1, 12, 31);
					retVal.NumberOfDays = Convert.ToInt32(lastYear.Subtract(retVal.FromDate).TotalDays) + 1;
					break;
				case DateRangeTypes.ThisWeek:
					// Weeks start on Sunday, as FindFirstDayOfWeek defines.
					retVal.FromDate = FindFirstDayOfWeek(currentDateTime);
					retVal.NumberOfDays = 7;
					break;
				case DateRangeTypes.LastWeek:
					var lastWeek = FindFirstDayOfWeek(currentDateTime);
					retVal.FromDate = lastWeek.Subtract(TimeSpan.FromDays(7));
					retVal.NumberOfDays = 7;
					break;
				case DateRangeTypes.NextWeek:
					var nextWeek = FindFirstDayOfWeek(currentDateTime);
					retVal.FromDate = nextWeek.Add(TimeSpan.FromDays(7));
					retVal.NumberOfDays = 7;
					break;
				case DateRangeTypes.ThisQuarter:
					retVal.FromDate = DateTime.Now.Date.GetQuarterStartDate();
					retVal.NumberOfDays = Convert.ToInt32(DateTime.Now.Date.GetQuarterEndDate().Subtract(retVal.FromDate).TotalDays) + 1;
					break;
				case DateRangeTypes.NextQuarter:
					retVal.FromDate = DateTime.Now.Date.GetQuarterStartDate().AddQuarters(1);
					retVal.NumberOfDays = Convert.ToInt32(retVal.FromDate.GetQuarterEndDate().Subtract(retVal.FromDate).TotalDays) + 1;
					break;
				case DateRangeTypes.LastQuarter:
					retVal.FromDate = DateTime.Now.Date.GetQuarterStartDate().SubstractQuarters(1);
					retVal.NumberOfDays = Convert.ToInt32(retVal.FromDate.GetQuarterEndDate().Subtract(retVal.FromDate).TotalDays) + 1;
					break;
				case DateRangeTypes.ThisMonth:
					retVal.FromDate = new DateTime(currentYear, currentDateTime.Month, 1);
					retVal.NumberOfDays = DateTime.DaysInMonth(currentYear, currentDateTime.Month);
					break;
				case DateRangeTypes.NextMonth:
					if (currentDateTime.Month == 12)
					{
						retVal.FromDate = new DateTime(currentYear + 1, 1, 1);
						retVal.NumberOfDays = DateTime.DaysInMonth(currentYear + 1, 1);
					}
					else
					{
						retVal.FromDate = new DateTime(currentYear, currentDateTime.Month + 1, 1);
						retVal.NumberOfDays = DateTime.DaysInMonth(currentYear, currentDateTime.Month + 1);
					}
					break;
				case DateRangeTypes.LastMonth:
					if (currentDateTime.Month == 1)
					{
						retVal.FromDate = new DateTime(currentYear - 1, 12, 1);
						retVal.NumberOfDays = DateTime.DaysInMonth(currentYear - 1, 12);
					}
					else
					{
						retVal.FromDate = new DateTime(currentYear, currentDateTime.Month - 1, 1);
						retVal.NumberOfDays = DateTime.DaysInMonth(currentYear, currentDateTime.Month - 1);
					}
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Gets the end date for a given date range. start date is considered to be inclusive,
		/// and end date is calculated accordingly. If in case the end date is equal to the start date with "NumberOfDays"
		/// defined as 1, then the end date would be same as the start date.
		/// </summary>
		/// <param name="dateRange"></param>
		/// <returns></returns>
		public static DateTime GetEndDate(this ReportDateRange dateRange)
		{
			int noOfDays = 0;

			// Rolling ranges add NumberOfRollingDays as it stands, while other ranges add the
			// count minus one. A rolling value of 7 therefore ends 7 days after FromDate, and a
			// one-day Today range ends on its own start date.
			if (dateRange.DateRange == DateRangeTypes.Rolling)
			{
				noOfDays = dateRange.NumberOfRollingDays;
			}
			else
			{
				noOfDays = dateRange.NumberOfDays - 1;
			}

			var fromDate = dateRange.FromDate;
			var endDate = fromDate.AddDays(noOfDays);

			// The time is set to 23:59:59 so the end covers the whole last day to the second.
			return new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
		}
		#endregion

		public static bool IsPlainDate(DateTime dateTime)
		{
			// True only when every tick of the time of day is zero, that is, exactly midnight.
			return dateTime.TimeOfDay.TotalSeconds == 0;
		}

		public static string TimespanToDescription(this TimeSpan ts)
		{
			// Spans under one second, negative ones included, have no description.
			if (ts.TotalSeconds < 1)
				return null;

			if (ts.TotalDays < 1)
			{
				// The comparisons are inclusive, so exactly 1 hour gives "1h 0m" and exactly 1
				// minute gives "1m".
				if (ts.TotalHours >= 1)
					return (((int)ts.TotalHours) + "h " + ts.Minutes + "m");
				else if (ts.Minutes >= 1)
					return ts.Minutes + "m";
				else
					return ts.Seconds + "s";
			}
			else
			{
				// From one day up, days alone are shown, except that a span under two days with
				// more than one hour adds its hours. For example, 1 day 5 hours gives "1d 5h", 1
				// day 1 hour gives "1d", and 3 days 5 hours gives "3d".
				if (ts.TotalDays < 2 && ts.Hours > 1)
					return (((int)ts.TotalDays) + "d " + ts.Hours + "h");
				else
					return (((int)ts.TotalDays) + "d");
			}
		}
	}
}
