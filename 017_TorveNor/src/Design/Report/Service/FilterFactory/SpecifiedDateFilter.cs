using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// Filter that keeps the rows whose date field falls in a period relative to now (yesterday,
    /// this week, next month, last year ...) or, for Range, between two given dates. The period
    /// is worked out when the report runs, so a saved report always shows the current period.
    /// Periods are half-open: from the period's first moment up to (not including) the next
    /// period's first moment; weeks start on the culture's first day of the week.
    /// </summary>
    public class SpecifiedDateFilter : GenericFieldFilter<DateTime?, SpecifiedDateType>, ICustomFilter, IReportFilter
    {
        [WritableValue]
        private DateTime lowerBoundary;

        [WritableValue]
        private DateTime upperBoundary;

        public SpecifiedDateFilter() : base()
        {
        }

        public SpecifiedDateFilter(ReportFieldData field, SpecifiedDateType oper) : base(field, oper)
        {
        }

        /// <summary>
        /// The single value is not used: the periods are relative, and a Range has its own first
        /// and last day (LowerBoundary, UpperBoundary).
        /// </summary>
        protected override bool IsValueVisible
        {
            get { return false; }
        }

        /// <summary>
        /// The first day of a Range filter.
        /// </summary>
        [DateEditor]
        [PropertyClassification(new string[] { "Settings" }, "From", 1)]
        [PropertyHiddenByValue("Operator", SpecifiedDateType.Range, false)]
        public DateTime LowerBoundary
        {
            get { return this.lowerBoundary; }
            set
            {
                this.lowerBoundary = value;
                OnPropertyChanged("LowerBoundary");
            }
        }

        /// <summary>
        /// The last day of a Range filter (the whole day is included).
        /// </summary>
        [DateEditor]
        [PropertyClassification(new string[] { "Settings" }, "To", 2)]
        [PropertyHiddenByValue("Operator", SpecifiedDateType.Range, false)]
        public DateTime UpperBoundary
        {
            get { return this.upperBoundary; }
            set
            {
                this.upperBoundary = value;
                OnPropertyChanged("UpperBoundary");
            }
        }

        public override bool FilterEquals(IReportFilter f)
        {
            return base.FilterEquals(f) && f is SpecifiedDateFilter &&
                (f as SpecifiedDateFilter).Operator == this.Operator;
        }

        /// <summary>
        /// One filter per relative period; Range is added by the designer when a user asks for it.
        /// </summary>
        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.Today);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.Tomorrow);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.Yesterday);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.LastWeek);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.ThisWeek);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.NextWeek);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.LastMonth);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.ThisMonth);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.NextMonth);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.LastYear);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.ThisYear);
            yield return new SpecifiedDateFilter(data, SpecifiedDateType.NextYear);
        }

        public virtual bool Applies(ReportDefinition definition)
        {
            ReportFieldData[] fields = definition.GetAvailableFields(true);
            return fields != null && fields.Contains(Field);
        }

        /// <summary>
        /// The period of the operator as [start, end); null for a Range whose days are not set.
        /// </summary>
        public Tuple<DateTime, DateTime> GetPeriod(DateTime now)
        {
            DateTime today = now.Date;
            DayOfWeek firstDay = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            DateTime weekStart = today.AddDays(-(((int)today.DayOfWeek - (int)firstDay + 7) % 7));
            DateTime monthStart = new DateTime(today.Year, today.Month, 1);
            DateTime yearStart = new DateTime(today.Year, 1, 1);

            switch (Operator)
            {
                case SpecifiedDateType.Yesterday:
                    return Tuple.Create(today.AddDays(-1), today);
                case SpecifiedDateType.Today:
                    return Tuple.Create(today, today.AddDays(1));
                case SpecifiedDateType.Tomorrow:
                    return Tuple.Create(today.AddDays(1), today.AddDays(2));
                case SpecifiedDateType.LastWeek:
                    return Tuple.Create(weekStart.AddDays(-7), weekStart);
                case SpecifiedDateType.ThisWeek:
                    return Tuple.Create(weekStart, weekStart.AddDays(7));
                case SpecifiedDateType.NextWeek:
                    return Tuple.Create(weekStart.AddDays(7), weekStart.AddDays(14));
                case SpecifiedDateType.LastMonth:
                    return Tuple.Create(monthStart.AddMonths(-1), monthStart);
                case SpecifiedDateType.ThisMonth:
                    return Tuple.Create(monthStart, monthStart.AddMonths(1));
                case SpecifiedDateType.NextMonth:
                    return Tuple.Create(monthStart.AddMonths(1), monthStart.AddMonths(2));
                case SpecifiedDateType.LastYear:
                    return Tuple.Create(yearStart.AddYears(-1), yearStart);
                case SpecifiedDateType.ThisYear:
                    return Tuple.Create(yearStart, yearStart.AddYears(1));
                case SpecifiedDateType.NextYear:
                    return Tuple.Create(yearStart.AddYears(1), yearStart.AddYears(2));
                case SpecifiedDateType.Range:
                    if (LowerBoundary == default(DateTime) && UpperBoundary == default(DateTime))
                        return null;
                    DateTime from = LowerBoundary.Date;
                    DateTime to = UpperBoundary.Date.AddDays(1);
                    return from <= to ? Tuple.Create(from, to) : Tuple.Create(to.AddDays(-1), from.AddDays(1));
                default:
                    return null;
            }
        }

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            Tuple<DateTime, DateTime> period = GetPeriod(DateUtilities.Now());
            if (period == null)
                return;

            string name = GetPrefixedFieldName(statement);
            whereSet.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.GreaterThanOrEqualTo, period.Item1));
            whereSet.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.LessThan, period.Item2));
        }

        public bool IncludeRow(DataRow row)
        {
            Tuple<DateTime, DateTime> period = GetPeriod(DateUtilities.Now());
            if (period == null)
                return true;
            if (row.IsNull(Field.Name))
                return false;

            object fieldValue = row[Field.Name];
            DateTime fieldDate;
            if (fieldValue is DateTime dateTime)
                fieldDate = dateTime;
            else if (!DateTime.TryParse(Convert.ToString(fieldValue, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out fieldDate))
                return false;

            return fieldDate >= period.Item1 && fieldDate < period.Item2;
        }

        /// <summary>
        /// Clears the days of a Range; the relative periods have nothing to reset.
        /// </summary>
        public override void ResetToDefault()
        {
            LowerBoundary = default(DateTime);
            UpperBoundary = default(DateTime);
        }
    }
}
