/*
 * Report filter that matches a date field against a calendar range relative to the current moment,
 * such as today, this week or next month, chosen by its operator and not by a stored value.
 * CreateFilters yields one instance per range. MinDateTime and MaxDateTime build a half-open
 * range, inclusive start and exclusive end, from DateUtilities.Now(). Both pass their result
 * through DoDateTimeTranslation, which may shift the midnight boundary by a UTC offset depending
 * on the settings and the report. Apply turns that range into two SQL conditions joined by AND,
 * and IncludeRow tests in-memory rows against the same bounds, recomputed on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class SpecifiedDecisionsDateFilter : GenericFieldFilter<Date, SpecifiedDateType>, ICustomFilter, IReportFilter
    {
        public SpecifiedDecisionsDateFilter() : base()
        {
            // Value is seeded with today but never enters the range calculation; the operator
            // alone decides which dates match.
            Value = new Date(DateUtilities.Now().Date);
        }

        public SpecifiedDecisionsDateFilter(ReportFieldData field, SpecifiedDateType oper) : base(field, oper)
        {
            Value = new Date(DateUtilities.Now().Date);
        }

        public override bool FilterEquals(IReportFilter f)
        {
            // Equality needs the base comparison, the same generic shape and the same operator, so
            // ThisWeek and NextWeek on one field are different filters.
            return base.FilterEquals(f) && f is GenericFieldFilter<Date, SpecifiedDateType> &&
                (f as GenericFieldFilter<Date, SpecifiedDateType>).Operator == this.Operator;
        }

        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            // Twelve filters are produced, one per relative range, all bound to the same field.
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.Today);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.Tomorrow);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.Yesterday);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.LastWeek);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.ThisWeek);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.NextWeek);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.LastMonth);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.ThisMonth);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.NextMonth);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.LastYear);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.ThisYear);
            yield return new SpecifiedDecisionsDateFilter(data, SpecifiedDateType.NextYear);
        }

        // no value fields
        protected override bool IsValueVisible { get { return false; } }

        public virtual bool Applies(ReportDefinition definition)
        {
            ReportFieldData[] fields = definition.GetAvailableFields(true);
            return fields != null && fields.Contains(Field);
        }

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            if (this.Report.DatabaseDriver == null)
            {
                // Without a database driver the base implementation handles the filter, and no
                // range conditions are built here.
                base.Apply(statement, whereSet);
                return;
            }
            else
            {
                //get the full qualified field name
                string name = GetPrefixedFieldName(statement);

                //calculate the appropriate range
                DateTime min = MinDateTime(this.Operator);
                DateTime max = MaxDateTime(this.Operator);

                //create a where set
                AndWhereSet set = new AndWhereSet(
                    new FieldWhereCondition(name, QueryMatchType.GreaterThanOrEqualTo, min),
                    new FieldWhereCondition(name, QueryMatchType.LessThan, max)
                );

                //add the set
                whereSet.WhereConditions.Add(set);
            }
        }

        private DateTime DoDateTimeTranslation(DateTime day)
        {
            // When translation is switched off in the settings, every bound is plain local
            // midnight and the report's translation mode is ignored.
            if (!Settings.GetSettings().UseTimeZoneTranslation)
            {
                // check the settings, we may ignore this entirely
                return day.Date;
            }

            //check translation type
            TimeTranslation transType = this.Report.TimeTranslation;

            // Each mode adds a UTC offset to the day's midnight, and the offset is looked up for
            // the boundary day itself, not for today. Any other mode, or SpecifiedTimeZone with no
            // zone set, falls through to untranslated midnight.
            if (transType == TimeTranslation.UsersTimezone)
            {
                //translate from the current user's timezone
                return day.Date.Add(DateUtilities.UserUtcOffset(day.Date));
            }
            else if (transType == TimeTranslation.SystemTimezone)
            {
                //translate from the current system's timezone
                return day.Date.Add(DateUtilities.SystemDefaultUtcOffset(day.Date));
            }
            else if (transType == TimeTranslation.SpecifiedTimeZone)
            {
                //check if we have a timezone
                if (this.Report.SpecifiedTimeZone != null)
                {
                    //translate from the specified timezone
                    return day.Date.Add(DateUtilities.SpecifiedZoneUtcOffset(day.Date, this.Report.SpecifiedTimeZone));
                }
            }

            //return without DT
            return day.Date;
        }

        /// <summary>
        /// Steps back one day at a time until it reaches Sunday, at most six steps: a Wednesday
        /// returns the Sunday three days earlier, and a Sunday returns itself. The time of day is
        /// dropped only at the end.
        /// </summary>
        private DateTime FindFirstDayOfWeek(DateTime date)
        {
            //weeks start on Sunday
            while (date.DayOfWeek != DayOfWeek.Sunday)
            {
                date = date.Subtract(TimeSpan.FromDays(1));
            }
            return date.Date;
        }

        /// <summary>
        /// Returns the minimum date time for a given specified date type,
        /// at the start of the first day of the range,
        /// so for "today", returns today at hour 0, minute 0.
        ///
        /// The result is translated according to the report's time zone setting.
        /// </summary>
        /// <param name="op">The specified date type</param>
        /// <returns>The minimum date time</returns>
        private DateTime MinDateTime(SpecifiedDateType op)
        {
            // Now() still carries its time of day, but each case below replaces it with a midnight
            // or first-of-period value, and DoDateTimeTranslation takes .Date again in any case.
            DateTime time = DateUtilities.Now();
            switch (op)
            {
                case SpecifiedDateType.Today:
                    time = time.Date;
                    break;
                case SpecifiedDateType.Yesterday:
                    time = time.Date.AddDays(-1);
                    break;
                case SpecifiedDateType.Tomorrow:
                    time = time.Date.AddDays(1);
                    break;
                case SpecifiedDateType.LastWeek:
                    // Last week starts seven days before this week's Sunday, and next week starts
                    // seven days after it.
                    time = FindFirstDayOfWeek(time).Subtract(TimeSpan.FromDays(7));
                    break;
                case SpecifiedDateType.ThisWeek:
                    time = FindFirstDayOfWeek(time);
                    break;
                case SpecifiedDateType.NextWeek:
                    time = FindFirstDayOfWeek(time).AddDays(7);
                    break;
                case SpecifiedDateType.LastMonth:
                    // In January the previous month is December of the year before; in any other
                    // month only the month number drops by one.
                    if (time.Month == 1)
                    {
                        time = new DateTime(time.Year - 1, 12, 1);
                    }
                    else
                    {
                        time = new DateTime(time.Year, time.Month - 1, 1);
                    }
                    break;
                case SpecifiedDateType.ThisMonth:
                    time = new DateTime(time.Year, time.Month, 1);
                    break;
                case SpecifiedDateType.NextMonth:
                    // In December the next month is January of the following year, so the year
                    // must roll over.
                    if (time.Month == 12)
                    {
                        time = new DateTime(time.Year + 1, 1, 1);
                    }
                    else
                    {
                        time = new DateTime(time.Year, time.Month + 1, 1);
                    }
                    break;
                case SpecifiedDateType.LastYear:
                    time = new DateTime(time.Year - 1, 1, 1);
                    break;
                case SpecifiedDateType.ThisYear:
                    time = new DateTime(time.Year, 1, 1);
                    break;
                case SpecifiedDateType.NextYear:
                    time = new DateTime(time.Year + 1, 1, 1);
                    break;
            }
            return DoDateTimeTranslation(time);
        }

        /// <summary>
        /// Returns the maximum date time for a given specified date type,
        /// at the start of a day,
        /// so for "this week", returns the first day of next week at hour 0, minute 0.
        ///
        /// The result is translated according to the report's time zone setting.
        /// </summary>
        /// <param name="op">The specified date type</param>
        /// <returns>The maximum date time</returns>
        private DateTime MaxDateTime(SpecifiedDateType op)
        {
            // The end bound is exclusive: each case returns the first midnight after the range,
            // which is why Yesterday ends at today's midnight and LastMonth ends on the first of
            // the current month.
            DateTime time = DateUtilities.Now().Date;
            switch (op)
            {
                case SpecifiedDateType.Today:
                    // Today, Yesterday and Tomorrow end at the midnight after their day, so the
                    // range is the whole day.
                    time = time.Date.AddDays(1);
                    break;
                case SpecifiedDateType.Yesterday:
                    time = time.Date;
                    break;
                case SpecifiedDateType.Tomorrow:
                    time = time.Date.AddDays(2);
                    break;
                case SpecifiedDateType.LastWeek:
                    // Last week ends where this week begins, at this week's Sunday; this week ends
                    // one week later and next week two weeks later.
                    time = FindFirstDayOfWeek(time);
                    break;
                case SpecifiedDateType.ThisWeek:
                    time = FindFirstDayOfWeek(time).AddDays(7);
                    break;
                case SpecifiedDateType.NextWeek:
                    time = FindFirstDayOfWeek(time).AddDays(14);
                    break;
                case SpecifiedDateType.LastMonth:
                    time = new DateTime(time.Year, time.Month, 1);
                    break;
                case SpecifiedDateType.ThisMonth:
                    if (time.Month == 12)
                    {
                        time = new DateTime(time.Year + 1, 1, 1);
                    }
                    else
                    {
                        time = new DateTime(time.Year, time.Month + 1, 1);
                    }
                    break;
                case SpecifiedDateType.NextMonth:
                    // Next month ends two months ahead, so the year rolls over for both November
                    // and December: November gives January 1 of next year, and December gives
                    // February 1 of next year.
                    if (time.Month == 12)
                    {
                        time = new DateTime(time.Year + 1, 2, 1);
                    }
                    else if (time.Month == 11)
                    {
                        time = new DateTime(time.Year + 1, 1, 1);
                    }
                    else
                    {
                        time = new DateTime(time.Year, time.Month + 2, 1);
                    }
                    break;
                case SpecifiedDateType.LastYear:
                    // Last year ends at January 1 of this year, this year at January 1 of next
                    // year, and next year two years ahead.
                    time = new DateTime(time.Year, 1, 1);
                    break;
                case SpecifiedDateType.ThisYear:
                    time = new DateTime(time.Year + 1, 1, 1);
                    break;
                case SpecifiedDateType.NextYear:
                    time = new DateTime(time.Year + 2, 1, 1);
                    break;
            }
            // Start and end pass through the same translation, so each bound shifts by the offset
            // for its own day.
            return DoDateTimeTranslation(time);
        }

        public bool IncludeRow(DataRow row)
        {
            object value = row.IsNull(Field.Name) ? null : row[Field.Name];
            // A missing or empty cell never matches any range.
            if (value == null || value == DBNull.Value || value.ToString() == string.Empty)
            {
                return false;
            }else if (value is Date)
            {
                // Only cells holding the Date type are tested, and any other type returns false
                // below; both bounds are recomputed for every row from the current clock and
                // settings.
                Date d = (Date)value;
                // The lower bound is inclusive and the upper bound exclusive, as in Apply.
                return d.Value >= MinDateTime(this.Operator) && d.Value < MaxDateTime(this.Operator);
            }
            return false;
        }

        public override void ResetToDefault()
        {
            // Resetting Value has no effect on matching, because the operator, and so the range,
            // stays as it is.
            Value = new Date(DateUtilities.Now().Date);
        }
    }
}
