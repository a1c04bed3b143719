/*
 * Builds a generic date filter on a report field. It can add SQL where-conditions to a select
 * statement (Apply) or test rows already in memory (IncludeRow), with the comparison chosen by a
 * DateTimeMatchType operator. The filter value lives in the base Value, and DateTimeValue reads
 * and writes that same storage. CalendarValue keeps its own copy and pushes it into Value only in
 * calendar mode. DisplayType decides which of these is shown and which editor attribute
 * GetFilterValues uses to convert Value for output. The default-by-time settings recompute Value
 * from the current time whenever the offset or the direction changes, and CreateFilters yields one
 * instance per supported operator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// T is the stored value type; IsNullable, taken from typeof(T), switches every default between
    /// null and today's date at midnight.
    /// </summary>
    public class BaseDateTimeFieldFilter<T> : GenericFieldFilter<T, DateTimeMatchType>, ICustomFilter, IReportFilter
    {
        /// <summary>
        /// Selected editor mode; read by Apply, ShowValue, CalendarValue, UpdateValueByTime and
        /// GetFilterValues.
        /// </summary>
        private DateDisplayType displayType;
        /// <summary>
        /// Kept apart from base.Value and copied into Value only when DisplayType is Calendar at
        /// the moment it is set.
        /// </summary>
        private T calendarValue;

        private bool defineDefaultDateByTime = false;
        /// <summary>
        /// Offset from the current time used by UpdateValueByTime; it starts at zero, which would
        /// give the current time itself.
        /// </summary>
        private TimeSpan defaultDateByTime = new TimeSpan(0, 0, 0);
        /// <summary>
        /// When true and Value is null, Apply adds nothing and IncludeRow returns true for every
        /// operator other than IsEmpty and IsNotEmpty.
        /// </summary>
        [WritableValue]
        private bool noFilterValueAllowsAllData;

        private ComputeDateType computeDefaultDateType;

        /// <summary>
        /// Starts with null for a nullable T and with today's date at midnight otherwise. Setting
        /// the property through reflection lets a DateTime or null be assigned to the T-typed Value
        /// without a compile-time conversion; ResetToDefault repeats the same rule.
        /// </summary>
        public BaseDateTimeFieldFilter()
        {
            if (IsNullable)
                GetType().GetProperty("Value").SetValue(this, null);
            else
                GetType().GetProperty("Value").SetValue(this, DateUtilities.Now().Date);
        }

        /// <summary>
        /// Gives the same default as the parameterless constructor, after the base constructor has
        /// run with the field and operator.
        /// </summary>
        public BaseDateTimeFieldFilter(ReportFieldData field, DateTimeMatchType oper)
            : base(field, oper)
        {
            if (IsNullable)
                GetType().GetProperty("Value").SetValue(this, null);
            else
                GetType().GetProperty("Value").SetValue(this, DateUtilities.Now().Date);
        }

        /// <summary>
        /// The empty-check operators take no comparison value, so the value editor is hidden for
        /// them; ShowValue and UpdateValueByTime also depend on this.
        /// </summary>
        protected override bool IsValueVisible
        {
            get
            {
                return Operator != DateTimeMatchType.IsNotEmpty && Operator != DateTimeMatchType.IsEmpty;
            }
        }

        /// <summary>
        /// Equal only when the base comparison holds, f is a GenericFieldFilter with the same T and
        /// the operators match; the as-cast yields null for other filter types, which gives false.
        /// </summary>
        public override bool FilterEquals(IReportFilter f)
        {
            var filter = f as GenericFieldFilter<T, DateTimeMatchType>;
            return base.FilterEquals(f) && filter != null && filter.Operator == this.Operator;
        }

        /// <summary>
        /// Adds conditions for the field's prefixed name to whereSet; nothing at all is added when
        /// "show all data" is on and Value is null.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            if ((NoFilterValueAllowsAllData && Value == null) == false)
            {
                // The empty checks, a report without a database driver and a null value are all
                // handed to the base implementation with the same statement and where-set.
                if (Operator == DateTimeMatchType.IsNotEmpty
                    || Operator == DateTimeMatchType.IsEmpty
                    || Report.DatabaseDriver == null
                    || Value == null)
                {
                    base.Apply(statement, whereSet);
                    return;
                }

                string fieldname = this.GetPrefixedFieldName(statement);

                TimeTranslation timeTranslation = Report.TimeTranslation;
                string timeZoneId = Report.SpecifiedTimeZone;

                // A nullable filter starts from DateTime.MinValue and a non-nullable one from
                // today. Value is non-null past the check above, so the date is parsed from
                // Value's string form.
                DateTime filtervalue = IsNullable ? DateTime.MinValue : DateUtilities.Now().Date;
                if (!IsNullable || Value != null)
                    filtervalue = Convert.ToDateTime(Value.ToString());

                // A value equal to DateTime.MinValue adds no condition.
                if (filtervalue != DateTime.MinValue)
                {
                    // In DateTimePicker mode the comparisons use the exact instant; otherwise they
                    // use the day around it.
                    bool isDateTime = DisplayType == DateDisplayType.DateTimePicker;

                    bool timezonetranslation = ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation;
                    DateTime translatedDate = GetTranslatedDate(filtervalue, timeTranslation, timeZoneId);
                    // Without time-zone translation the day runs from midnight to one second
                    // before the next midnight, so 14:30 gives dayMin 00:00:00 and dayMax
                    // 23:59:59. With translation, the translated instant itself is the lower bound
                    // and 24 hours later is the upper bound, so 14:30 gives 14:30 to 14:30 the
                    // next day.
                    DateTime dayMin = timezonetranslation ? translatedDate : translatedDate.Date;
                    DateTime dayMax = timezonetranslation
                        ? translatedDate.AddDays(1)
                        : translatedDate.Date.AddDays(1).AddSeconds(-1);

                    // Equals brackets the field between two bounds, which are both the exact
                    // instant in DateTimePicker mode. GreaterThan and LessThanOrEqualTo compare
                    // against the upper bound, and LessThan and GreaterThanOrEqualTo against the
                    // lower bound. Any other operator adds nothing.
                    switch (Operator)
                    {
                        case DateTimeMatchType.Equals:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(fieldname, QueryMatchType.GreaterThanOrEqualTo, isDateTime ? translatedDate : dayMin));
                            whereSet.WhereConditions.Add(new FieldWhereCondition(fieldname, QueryMatchType.LessThanOrEqualTo, isDateTime ? translatedDate : dayMax));
                            break;
                        case DateTimeMatchType.DoesNotEqual:
                            // The two conditions are OR-ed inside their own set, so a row passes
                            // if it lies before dayMin or at or after dayMax, whatever the display
                            // mode.
                            var exclude = new OrWhereSet(
                                new FieldWhereCondition(fieldname, QueryMatchType.LessThan, dayMin),
                                new FieldWhereCondition(fieldname, QueryMatchType.GreaterThanOrEqualTo, dayMax));
                            whereSet.WhereConditions.Add(exclude);
                            break;
                        case DateTimeMatchType.GreaterThan:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(fieldname, QueryMatchType.GreaterThan, isDateTime ? translatedDate : dayMax));
                            break;
                        case DateTimeMatchType.GreaterThanOrEqualTo:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(fieldname, QueryMatchType.GreaterThanOrEqualTo, isDateTime ? translatedDate : dayMin));
                            break;
                        case DateTimeMatchType.LessThan:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(fieldname, QueryMatchType.LessThan, isDateTime ? translatedDate : dayMin));
                            break;
                        case DateTimeMatchType.LessThanOrEqualTo:
                            whereSet.WhereConditions.Add(new FieldWhereCondition(fieldname, QueryMatchType.LessThanOrEqualTo, isDateTime ? translatedDate : dayMax));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns day unchanged when time-zone translation is off. Otherwise day is read as UTC
        /// and converted to the user's zone, and the wall-clock result goes to DateUtilities.ToUTC
        /// with the user's, the system's or the named zone. For SpecifiedTimeZone with a null id,
        /// or for any other translation value, the original day is returned.
        /// </summary>
        private static DateTime GetTranslatedDate(DateTime day, TimeTranslation translation, string timeZoneId)
        {
            DateTime translatedDay = day;
            if (ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation)
            {
                var tmpTimeZone = TimeZoneInfo.ConvertTimeFromUtc(translatedDay, DateUtilities.timezones.UserTimeZone);
                // Clearing the kind leaves a plain wall-clock time before it is passed to ToUTC
                // together with an explicit zone.
                tmpTimeZone = DateTime.SpecifyKind(tmpTimeZone, DateTimeKind.Unspecified);
                switch (translation)
                {
                    case TimeTranslation.UsersTimezone:
                        translatedDay = DateUtilities.ToUTC(tmpTimeZone, DateUtilities.timezones.UserTimeZone);
                        break;
                    case TimeTranslation.SystemTimezone:
                        translatedDay = DateUtilities.ToUTC(tmpTimeZone, DateUtilities.timezones.SystemTimeZone);
                        break;
                    case TimeTranslation.SpecifiedTimeZone:
                        if (timeZoneId != null)
                            translatedDay = DateUtilities.ToUTC(tmpTimeZone, TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
                        break;
                }
            }

            return translatedDay;
        }

        /// <summary>
        /// Overridden only to carry the editor and visibility attributes; get and set pass straight
        /// through to the base.
        /// </summary>
        [PropertyHiddenByValue("ShowValue", true)]
        [PropertyClassification(new[] { "Settings" }, "Value", 2)]
        [DateEditor]
        [WritableValue]
        public override T Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        /// <summary>
        /// Shares base.Value with Value, so editing either one changes both; GetFilterValues uses
        /// its editor attribute in DateTimePicker mode.
        /// </summary>
        [PropertyHiddenByValue("DisplayType", DateDisplayType.DateTimePicker)]
        [PropertyClassification(new[] { "Settings" }, "Value", 2)]
        [DateTimeEditor]
        public T DateTimeValue
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        /// <summary>
        /// True only for comparison operators in Picker mode.
        /// </summary>
        public bool ShowValue => IsValueVisible && DisplayType == DateDisplayType.Picker;

        [PropertyHiddenByValue("IsValueVisible", true)]
        [PropertyClassification(new[] { "Settings" }, "Display Type", 1)]
        [WritableValue]
        [NoRuntimeEditable]
        public DateDisplayType DisplayType
        {
            get
            {
                return this.displayType;
            }

            // Also announces ShowValue, which is derived from DisplayType and raises no notice of
            // its own.
            set
            {
                this.displayType = value;
                this.OnPropertyChanged("DisplayType");
                this.OnPropertyChanged("ShowValue");
            }
        }

        [PropertyHiddenByValue("DisplayType", DateDisplayType.Calendar)]
        [PropertyClassification(new[] { "Settings" }, "Value", 2)]
        [CalendarEditor]
        [WritableValue]
        public T CalendarValue
        {
            get
            {
                return this.calendarValue;
            }

            // The value is always stored here but reaches Value only while in Calendar mode;
            // switching DisplayType later does not copy it across.
            set
            {
                this.calendarValue = value;
                if (DisplayType == DateDisplayType.Calendar)
                {
                    Value = value;
                }

                this.OnPropertyChanged("CalendarValue");
            }
        }

        /// <summary>
        /// Only gates UpdateValueByTime. Turning it on does not recompute the value by itself; that
        /// happens on the next change of DefaultDateByTime or ComputeDefaultDateType.
        /// </summary>
        [PropertyHiddenByValue("IsValueVisible", true)]
        [PropertyClassification(new[] { "Settings", "Default Date" }, "Define Default Date By Time", 0)]
        [WritableValue]
        [NoRuntimeEditable]
        public bool DefineDefaultDateByTime
        {
            get { return defineDefaultDateByTime; }
            set { defineDefaultDateByTime = value; OnPropertyChanged("DefineDefaultDateByTime"); }
        }

        [PropertyHiddenByValue("DefineDefaultDateByTime", true)]
        [PropertyHiddenByValue("IsValueVisible", true)]
        [PropertyClassification(new[] { "Settings", "Default Date" }, "Time", 1)]
        [WritableValue]
        [NoRuntimeEditable]
        public TimeSpan DefaultDateByTime
        {
            get { return defaultDateByTime; }
            // Stores the offset first, because UpdateValueByTime is passed the stored field.
            set
            {
                defaultDateByTime = value;
                OnPropertyChanged("DefaultDateByTime");
                UpdateValueByTime(this.defaultDateByTime);
            }
        }

        /// <summary>
        /// Drives the null-or-today default in the constructors, Apply, IncludeRow and
        /// ResetToDefault.
        /// </summary>
        [PropertyHidden]
        public bool IsNullable
        {
            get
            {
                return typeof(T).IsNullable();
            }
        }

        [PropertyHiddenByValue("IsNullable", false, true)]
        [PropertyClassification(new[] { "Settings" }, "Show all data when filter value empty", 10)]
        [NoRuntimeEditable]
        public bool NoFilterValueAllowsAllData
        {
            get
            {
                return noFilterValueAllowsAllData;
            }

            set
            {
                noFilterValueAllowsAllData = value;
                this.OnPropertyChanged("NoFilterValueAllowsAllData");
            }
        }

        /// <summary>
        /// Sets the value to now plus time for InFuture and to now minus time for any other
        /// ComputeDateType. With a 2-hour offset at 10:00 that is 12:00 or 08:00, and unlike the
        /// constructor default the time of day is kept. Does nothing for the empty-check operators
        /// or when DefineDefaultDateByTime is off.
        /// </summary>
        private void UpdateValueByTime(TimeSpan time)
        {
            if (this.IsValueVisible && DefineDefaultDateByTime)
            {
                // In Calendar mode the CalendarValue setter forwards the value to Value itself.
                if (DisplayType == DateDisplayType.Calendar)
                {
                    GetType().GetProperty("CalendarValue").SetValue(this,
                        (computeDefaultDateType == ComputeDateType.InFuture)
                            ? DateUtilities.Now() + time
                            : DateUtilities.Now() - time);
                }
                else
                {
                    GetType().GetProperty("Value").SetValue(this,
                            (computeDefaultDateType == ComputeDateType.InFuture)
                                ? DateUtilities.Now() + time
                                : DateUtilities.Now() - time);
                    // Both Value and DateTimeValue read base.Value, so both are announced.
                    OnPropertyChanged("Value");
                    OnPropertyChanged("DateTimeValue");
                }
            }
        }

        [PropertyHiddenByValue("IsValueVisible", true)]
        [PropertyHiddenByValue("DefineDefaultDateByTime", true)]
        [PropertyClassification(new[] { "Settings", "Default Date" }, "Compute Default Date By Time", 3)]
        [EnumEditor(SelectStringEditorType.RadioList, true)]
        [WritableValue]
        [NoRuntimeEditable]
        public ComputeDateType ComputeDefaultDateType
        {
            get { return this.computeDefaultDateType; }
            // Recomputes with the current offset, so the default switches direction as soon as the
            // choice changes.
            set
            {
                this.computeDefaultDateType = value;
                OnPropertyChanged("ComputeDefaultDateType");
                UpdateValueByTime(this.defaultDateByTime);
            }
        }

        /// <summary>
        /// Yields eight filters for the same field, one per operator, in this order; as an iterator
        /// it builds each one only when the caller enumerates to it.
        /// </summary>
        public static IEnumerable<IReportFilter> CreateFilters(ReportFieldData data)
        {
            yield return new BaseDateTimeFieldFilter<T>(data, DateTimeMatchType.GreaterThan);
            yield return new BaseDateTimeFieldFilter<T>(data, DateTimeMatchType.GreaterThanOrEqualTo);
            yield return new BaseDateTimeFieldFilter<T>(data, DateTimeMatchType.LessThan);
            yield return new BaseDateTimeFieldFilter<T>(data, DateTimeMatchType.LessThanOrEqualTo);
            yield return new BaseDateTimeFieldFilter<T>(data, DateTimeMatchType.IsNotEmpty);
            yield return new BaseDateTimeFieldFilter<T>(data, DateTimeMatchType.IsEmpty);
            yield return new BaseDateTimeFieldFilter<T>(data, DateTimeMatchType.DoesNotEqual);
            yield return new BaseDateTimeFieldFilter<T>(data, DateTimeMatchType.Equals);
        }

        /// <summary>
        /// True when the field is in the array from GetAvailableFields(true); a null array gives
        /// false, and Contains relies on ReportFieldData's equality.
        /// </summary>
        public virtual bool Applies(ReportDefinition definition)
        {
            ReportFieldData[] fields = definition.GetAvailableFields(true);
            return fields != null && fields.Contains(Field);
        }

        /// <summary>
        /// In-memory counterpart of Apply for one DataRow, reading the column named after the
        /// field. The empty checks accept null, DBNull or a value whose text is empty, and they run
        /// before the "show all data" shortcut.
        /// </summary>
        public bool IncludeRow(DataRow row)
        {
            object fieldData = row.IsNull(Field.Name) ? null : row[Field.Name];

            if (Operator == DateTimeMatchType.IsEmpty)
                return fieldData == null || fieldData == DBNull.Value || fieldData.ToString() == string.Empty;

            if (Operator == DateTimeMatchType.IsNotEmpty)
                return fieldData != null && fieldData != DBNull.Value && fieldData.ToString() != string.Empty;

            // With "show all data" on and no value, Apply adds no condition, so every row is kept.
            if (NoFilterValueAllowsAllData && Value == null)
                return true;

            if (fieldData == null)
                return false;

            // The row value is cast to DateTime and cut to its day, so a row at 09:15 gives
            // fieldMin 00:00 that day and fieldMax 00:00 the next day.
            DateTime fieldMin = ((DateTime)fieldData).Date;
            DateTime fieldMax = fieldMin.AddHours(24);

            DateTime filtervalue = DateTime.MinValue;
            if (!IsNullable || Value != null)
                filtervalue = Convert.ToDateTime(Value.ToString());

            // A nullable filter with no value, and "show all data" off, excludes every row here.
            if (DateTime.MinValue == filtervalue)
                return false;

            // Most cases compare the filter's date with the row's day, so GreaterThan keeps rows
            // on later days and LessThan keeps rows on earlier days. LessThanOrEqualTo and Equals
            // use the full filter value: with a filter of 14:30, Equals keeps a row from the same
            // day because 14:30 lies in [fieldMin, fieldMax).
            switch (Operator)
            {
                case DateTimeMatchType.GreaterThan:
                    return filtervalue.Date < fieldMin;
                case DateTimeMatchType.GreaterThanOrEqualTo:
                    return filtervalue.Date <= fieldMin;
                case DateTimeMatchType.LessThan:
                    return filtervalue.Date > fieldMin;
                case DateTimeMatchType.LessThanOrEqualTo:
                    return filtervalue >= fieldMin;
                case DateTimeMatchType.Equals:
                    return filtervalue < fieldMax && filtervalue >= fieldMin;
                case DateTimeMatchType.DoesNotEqual:
                    return filtervalue.Date > fieldMin || filtervalue.Date < fieldMin;
            }
            // IsEmpty and IsNotEmpty have already returned, so this is reached only for operator
            // values the switch does not list.
            return false;
        }

        /// <summary>
        /// Chooses a property by display mode: Value when ShowValue is true, else CalendarValue in
        /// Calendar mode, else DateTimeValue in DateTimePicker mode. That property's
        /// PropertyEditorAttribute is looked up with inherit set, but the object converted is
        /// always Value. The result holds one pair keyed by Name, or is empty when no mode matches
        /// or the attribute is missing.
        /// </summary>
        public override DataPair[] GetFilterValues()
        {
            List<DataPair> retList = new List<DataPair>();
            PropertyInfo settingValue = null;
            if (ShowValue)
                settingValue = GetType().GetProperty("Value");
            else if (DisplayType == DateDisplayType.Calendar)
                settingValue = GetType().GetProperty("CalendarValue");
            else if (DisplayType == DateDisplayType.DateTimePicker)
                settingValue = GetType().GetProperty("DateTimeValue");

            if (settingValue != null)
            {
                PropertyEditorAttribute attribute = settingValue.GetCustomAttribute<PropertyEditorAttribute>(true);
                if (attribute != null)
                {
                    object newValue = attribute.Convert(attribute.TypeOverride, Value);
                    retList.Add(new DataPair(Name, newValue));
                }
            }

            return retList.ToArray();
        }

        /// <summary>
        /// Restores only the value default used by the constructors; display mode, calendar value
        /// and the default-by-time settings keep their current values.
        /// </summary>
        public override void ResetToDefault()
        {
            if (IsNullable)
                GetType().GetProperty("Value").SetValue(this, null);
            else
                GetType().GetProperty("Value").SetValue(this, DateUtilities.Now().Date);
        }
    }
}
