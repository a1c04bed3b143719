/*
 * Filters a report's date field by one of several operators: a window of Value around now, a span
 * starting at today's midnight, a fixed pair of boundaries when IncludeSelectedDays is on, or a
 * one-sided comparison against now minus Value. Apply turns these settings into where conditions
 * on the SQL statement, and IncludeRow evaluates comparable tests on rows already in memory, so
 * both need changing together. The attributed properties drive a settings editor. Which boundary
 * editors are offered depends on Operator, IncludeSelectedDays and DisplayType, and three pairs of
 * editor properties all read and write the same two boundary fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory {
    public class DateTimeRangeFilter : GenericFieldFilter<TimeSpan, DateTimeRangeMatchType>, ICustomFilter {

        private bool includeSelectedDays;
        private DateDisplayType displayType;
        /// <summary>
        /// These fields back the two boundaries. A bound left at DateTime.MinValue is treated as
        /// unset by Apply and IncludeRow.
        /// </summary>
        private DateTime lowerBoundary;
        private DateTime upperBoundary;

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Include Selected Days", 1)]
        [PropertyHiddenByValue("Operator", DateTimeRangeMatchType.BetweenDay, false)]
        public bool IncludeSelectedDays
        {
            get { return includeSelectedDays; }
            set
            {
                // PropertyChanged is raised only on a real change, so assigning the same flag
                // again sends no notification.
                if (includeSelectedDays != value)
                {
                    includeSelectedDays = value;
                    OnPropertyChanged("IncludeSelectedDays");
                }
            }
        }

        /// <summary>
        /// This override only attaches editor attributes, and the span itself is stored by the base
        /// class.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Timespan Data", 2)]
        [PropertyHiddenByValue("IncludeSelectedDays", true, true)]
        public override TimeSpan Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Display Type", 2)]
        [PropertyHiddenByValue("Operator", DateTimeRangeMatchType.BetweenDay, false)]
        [PropertyHiddenByValue("IncludeSelectedDays", true, false)]
        [Report.Service.Attributes.NoRuntimeEditable]
        public DateDisplayType DisplayType
        {
            get { return displayType; }
            set
            {
                // Unlike the other setters, this one notifies even when the value is unchanged. It
                // also signals ShowValue so that state depending on the display type refreshes.
                displayType = value;
                OnPropertyChanged("DisplayType");
                OnPropertyChanged("ShowValue");
            }
        }

        /// <summary>
        /// This is the calendar-editor view of LowerBoundary. Setting it raises this property's
        /// change event and, when the value differs, LowerBoundary's as well.
        /// </summary>
        [CalendarEditor]
        [PropertyHiddenByValue("Operator", DateTimeRangeMatchType.BetweenDay, false)]
        [PropertyHiddenByValue("IncludeSelectedDays", true, false)]
        [PropertyHiddenByValue("DisplayType", DateDisplayType.Calendar, false)]
        [PropertyClassification(new string[] { "Settings" }, "Start Date", 3)]
        public DateTime ByCalendarLowerBoundary
        {
            get
            {
                return LowerBoundary;
            }
            set
            {
                LowerBoundary = value;
                OnPropertyChanged("ByCalendarLowerBoundary");
            }
        }

        [CalendarEditor]
        [PropertyHiddenByValue("Operator", DateTimeRangeMatchType.BetweenDay, false)]
        [PropertyHiddenByValue("IncludeSelectedDays", true, false)]
        [PropertyHiddenByValue("DisplayType", DateDisplayType.Calendar, false)]
        [PropertyClassification(new string[] { "Settings" }, "End Date", 4)]
        public DateTime ByCalendarUpperBoundary
        {
            get
            {
                return UpperBoundary;
            }
            set
            {
                UpperBoundary = value;
                OnPropertyChanged("ByCalendarUpperBoundary");
            }
        }

        /// <summary>
        /// The Picker and Calendar variants are aliases over the same two fields, and each variant
        /// is tied to one DisplayType. Whichever editor is offered therefore writes the bounds that
        /// Apply reads.
        /// </summary>
        [DateEditor]
        [PropertyHiddenByValue("Operator", DateTimeRangeMatchType.BetweenDay, false)]
        [PropertyHiddenByValue("IncludeSelectedDays", true, false)]
        [PropertyHiddenByValue("DisplayType", DateDisplayType.Picker, false)]
        [PropertyClassification(new string[] { "Settings" }, "Start Date", 3)]
        public DateTime ByDateLowerBoundary
        {
            get
            {
                return LowerBoundary;
            }
            set
            {
                LowerBoundary = value;
                OnPropertyChanged("ByDateLowerBoundary");
            }
        }

        [DateEditor]
        [PropertyHiddenByValue("Operator", DateTimeRangeMatchType.BetweenDay, false)]
        [PropertyHiddenByValue("IncludeSelectedDays", true, false)]
        [PropertyHiddenByValue("DisplayType", DateDisplayType.Picker, false)]
        [PropertyClassification(new string[] { "Settings" }, "End Date", 4)]
        public DateTime ByDateUpperBoundary
        {
            get
            {
                return UpperBoundary;
            }
            set
            {
                UpperBoundary = value;
                OnPropertyChanged("ByDateUpperBoundary");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("Operator", DateTimeRangeMatchType.BetweenDay, false)]
        [PropertyHiddenByValue("IncludeSelectedDays", true, false)]
        [PropertyHiddenByValue("DisplayType", DateDisplayType.DateTimePicker, false)]
        [PropertyClassification(new string[] { "Settings" }, "Start Date", 3)]
        public DateTime LowerBoundary
        {
            get
            {
                // An unset bound is returned as tick zero marked UTC. DateTime equality ignores
                // Kind, so this value still equals DateTime.MinValue, and the unset checks in
                // Apply and IncludeRow keep working.
                if (this.lowerBoundary == DateTime.MinValue)
                {
                    return new DateTime(0, DateTimeKind.Utc);
                }

                return this.lowerBoundary;
            }
            set
            {
                if(this.lowerBoundary != value)
                {
                    this.lowerBoundary = value;
                    OnPropertyChanged("LowerBoundary");
                }
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("Operator", DateTimeRangeMatchType.BetweenDay, false)]
        [PropertyHiddenByValue("IncludeSelectedDays", true, false)]
        [PropertyHiddenByValue("DisplayType", DateDisplayType.DateTimePicker, false)]
        [PropertyClassification(new string[] { "Settings" }, "End Date", 4)]
        public DateTime UpperBoundary
        {
            get
            {
                if (this.upperBoundary == DateTime.MinValue)
                {
                    return new DateTime(0, DateTimeKind.Utc);
                }

                return this.upperBoundary;
            }
            set
            {
                if (this.upperBoundary != value)
                {
                    this.upperBoundary = value;
                    OnPropertyChanged("UpperBoundary");
                }
            }
        }

        /// <summary>
        /// The defaults are today's midnight through tomorrow's midnight, with a zero span and
        /// selected days off.
        /// </summary>
        public DateTimeRangeFilter() {
            this.Value = default(TimeSpan);
            this.IncludeSelectedDays = false;
            this.LowerBoundary = DateTime.Today;
            this.UpperBoundary = LowerBoundary.AddDays(1).Date;
        }

        /// <summary>
        /// This sets the same defaults as the parameterless constructor, after the base class has
        /// stored the field and operator.
        /// </summary>
        public DateTimeRangeFilter(ReportFieldData field, DateTimeRangeMatchType oper) : base(field, oper) 
        {
            this.Value = default(TimeSpan);
            this.IncludeSelectedDays = false;
            this.LowerBoundary = DateTime.Today;
            this.UpperBoundary = LowerBoundary.AddDays(1).Date;
        }

        /// <summary>
        /// One filter is offered for each timespan operator. The BeforeDays and AfterDays filters
        /// come from DaysFilterFactory instead.
        /// </summary>
        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data) {
            yield return new DateTimeRangeFilter(data, DateTimeRangeMatchType.BetweenDay);
            yield return new DateTimeRangeFilter(data, DateTimeRangeMatchType.OlderThanTimespan);
            yield return new DateTimeRangeFilter(data, DateTimeRangeMatchType.WithinTimespan);
            yield return new DateTimeRangeFilter(data, DateTimeRangeMatchType.YoungerThanTimespan);
        }

        /// <summary>
        /// The other filter must also share this generic base and operator. As a result, a
        /// BetweenDay filter and a WithinTimespan filter on the same field are not equal.
        /// </summary>
        public override bool FilterEquals(IReportFilter f) {
            GenericFieldFilter<TimeSpan, DateTimeRangeMatchType> gFilter = f as GenericFieldFilter<TimeSpan, DateTimeRangeMatchType>;

            return base.FilterEquals(f)
                && gFilter != null
                && gFilter.Operator == Operator;
        }

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet) {

            // Every condition below uses this field name, with whatever prefix the statement
            // requires.
            string f = this.GetPrefixedFieldName(statement);

            if(this.Operator == DateTimeRangeMatchType.WithinTimespan)
            {
                // This builds a window of Value on both sides of now. For example, with Value at 2
                // hours and now at 12:00, rows from 10:00 through 14:00 inclusive are kept.
                DateTime now = DateUtilities.Now();
                AndWhereSet dateRange = new AndWhereSet(new FieldWhereCondition(f, QueryMatchType.GreaterThanOrEqualTo, (now - this.Value)),
                                                       new FieldWhereCondition(f, QueryMatchType.LessThanOrEqualTo, (now + this.Value)));
                whereSet.WhereConditions.Add(dateRange);
            }
            else if (this.Operator == DateTimeRangeMatchType.BetweenDay)
            {
                if(this.IncludeSelectedDays)
                {
                    List<WhereCondition> conditions = new List<WhereCondition>();

                    if(LowerBoundary != DateTime.MinValue)
                    {
                        // Date-only display types drop the time of the lower bound, so the range
                        // starts at midnight. DateTimePicker keeps the exact time.
                        DateTime dateToUse = DisplayType == DateDisplayType.DateTimePicker ? LowerBoundary : LowerBoundary.Date;
                        conditions.Add(new FieldWhereCondition(f, QueryMatchType.GreaterThanOrEqualTo, dateToUse));
                    }

                    if (UpperBoundary != DateTime.MinValue)
                    {
                        // For date-only display, the upper bound is stretched to the last second
                        // of its day, so a bound at midnight becomes 23:59:59 the same day.
                        DateTime dateToUse = DisplayType == DateDisplayType.DateTimePicker ? UpperBoundary : UpperBoundary.AddDays(1).AddSeconds(-1);
                        conditions.Add(new FieldWhereCondition(f, QueryMatchType.LessThanOrEqualTo, dateToUse));
                    }

                    // When both bounds are unset, no condition is added and every row passes.
                    if(conditions.Count() > 0)
                    {
                        AndWhereSet dateRange = new AndWhereSet(conditions.ToArray());
                        whereSet.WhereConditions.Add(dateRange);
                    }
                }
                else
                {
                    // This is today's midnight taken from the current time. With Value at 1 day,
                    // rows from today's midnight through tomorrow's midnight inclusive are kept.
                    DateTime date = new DateTime(DateUtilities.Now().Year, DateUtilities.Now().Month, DateUtilities.Now().Day);
                    AndWhereSet dateRange = new AndWhereSet(new FieldWhereCondition(f, QueryMatchType.GreaterThanOrEqualTo, date),
                                                           new FieldWhereCondition(f, QueryMatchType.LessThanOrEqualTo, date + this.Value));
                    whereSet.WhereConditions.Add(dateRange);
                }
            }
            else
            {
                // The cutoff is now minus Value. With Value at 7 days, OlderThanTimespan and
                // BeforeDays keep rows strictly earlier than the cutoff, and YoungerThanTimespan
                // and AfterDays keep rows strictly later. Any other operator falls through to an
                // equality match.
                DateTime now = (DateUtilities.Now() - this.Value);
                var qMatch = QueryMatchType.Equals;
                switch (this.Operator) {
                    case DateTimeRangeMatchType.OlderThanTimespan:
                    case DateTimeRangeMatchType.BeforeDays:
                        qMatch = QueryMatchType.LessThan;
                        break;
                    case DateTimeRangeMatchType.YoungerThanTimespan:
                    case DateTimeRangeMatchType.AfterDays:
                        qMatch = QueryMatchType.GreaterThan;
                        break;
                }

                whereSet.WhereConditions.Add(new FieldWhereCondition(f, qMatch, now));
            }
        }

        /// <summary>
        /// The filter applies only when the definition's available fields include this filter's
        /// field. A null field list counts as not applicable.
        /// </summary>
        public virtual bool Applies(ReportDefinition definition) {
            var allFields = definition.GetAvailableFields(true);
            return allFields != null && allFields.Contains(this.Field);
        }

        /// <summary>
        /// Null and empty cells never match. Any other cell must hold a DateTime, or the cast
        /// throws.
        /// </summary>
        public bool IncludeRow(DataRow row) {
            var cellValue = row.IsNull(Field.Name) ? null : row[Field.Name];
            if(cellValue == null || cellValue == DBNull.Value || cellValue.ToString() == string.Empty) { 
                return false;
            }

            var cell = (DateTime)cellValue;
            var now = DateUtilities.Now();

            if(Operator == DateTimeRangeMatchType.BetweenDay) {
                // Without selected days, BetweenDay keeps rows from today's midnight to midnight
                // plus Value, as Apply does.
                now = new DateTime(now.Year, now.Month, now.Day);
            } else if (Operator == DateTimeRangeMatchType.BeforeDays || Operator == DateTimeRangeMatchType.AfterDays) {
                // This branch and the one below compute the same cutoff, now minus Value.
                now = (DateUtilities.Now() - Value);
            } else { 
                now = now - Value;
            }

            switch (Operator) {
                case DateTimeRangeMatchType.BetweenDay:
                    // The boundaries get the same day widening as in Apply, and an unset upper
                    // bound leaves the range open at the top.
                    var lower = (DisplayType == DateDisplayType.DateTimePicker ? LowerBoundary : LowerBoundary.Date);
                    var upper = (DisplayType == DateDisplayType.DateTimePicker ? UpperBoundary : UpperBoundary.AddDays(1).AddSeconds(-1));
                    return IncludeSelectedDays ? cell >= lower && (UpperBoundary == DateTime.MinValue || cell <= upper) : cell >= now && cell <= now + Value;
                case DateTimeRangeMatchType.OlderThanTimespan:
                    // Here the cutoff itself is kept for OlderThanTimespan and
                    // YoungerThanTimespan, while BeforeDays and AfterDays exclude it.
                    return cell <= now;
                case DateTimeRangeMatchType.WithinTimespan:
                    // Within is the two-sided window around now that Apply builds; now already
                    // holds the lower end here.
                    return cell >= now && cell <= now + Value + Value;
                case DateTimeRangeMatchType.BeforeDays:
                    return cell < now;
                case DateTimeRangeMatchType.YoungerThanTimespan:
                    return cell >= now;
                case DateTimeRangeMatchType.AfterDays:
                    return cell > now;
                // An operator not listed keeps no rows.
                default:
                    return false;
            }
        }

        private bool IsBetweenInterval(DateTime value)
        {
            DateDisplayType displayType = DisplayType;
            DateTime low = LowerBoundary;
            DateTime upper = UpperBoundary;

            return value >= low && value <= upper;
        }

        /// <summary>
        /// The settings are reported as label and value pairs: first the selected-days flag, then
        /// both raw boundary fields when that flag is on, and otherwise the filter's name with its
        /// span.
        /// </summary>
        public override ServiceLayer.Services.ContextData.DataPair[] GetFilterValues()
        {
            List<DataPair> pairs = new List<DataPair>();

            var includeProp = this.GetType().GetProperty("IncludeSelectedDays");    
            pairs.Add(new DataPair(TorveNor.Design.Report.Service.Attributes.RuntimeEditableNameAttribute.GetLabel(this, includeProp), IncludeSelectedDays));

            if (IncludeSelectedDays)
            {
                var lowerProp = this.GetType().GetProperty("LowerBoundary");
                pairs.Add(new DataPair(TorveNor.Design.Report.Service.Attributes.RuntimeEditableNameAttribute.GetLabel(this, lowerProp), lowerBoundary));

                var upperProp = this.GetType().GetProperty("UpperBoundary");
                pairs.Add(new DataPair(TorveNor.Design.Report.Service.Attributes.RuntimeEditableNameAttribute.GetLabel(this, upperProp), upperBoundary));
            }
            else
            {
                pairs.Add(new DataPair(Name, Value));
            }


            return pairs.ToArray();
        }

        /// <summary>
        /// Only the span is reset, so the boundaries, display type and selected-days flag keep
        /// their values.
        /// </summary>
        public override void ResetToDefault()
        {
            Value = default(TimeSpan);
        }
    }
}
