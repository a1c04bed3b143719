/*
 * Groups report rows into date buckets taken from one DateTime field, such as hour of day, month
 * or year, and turns each bucket into a matrix dimension. GetGroupingFunction maps each row's date
 * to a key built on DateTime.MinValue, so ByMonth merges the same month across years while ByYear
 * and ByMonthAndYear keep the year. ProcessDimension groups and optionally sorts the keys, labels
 * them with GetStringForDate, and adds average, total and percent summaries as configured; rows
 * with no date form one extra bucket. FieldDisplayName and the OnPropertyChanged override keep
 * display name and field name in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;


namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// Group by Date Value, e.g. Month, Year, Day of the Week, etc.
    /// </summary>
    [DataContract]
    [DimensionTypeRestriction(typeof(DateTime))]
    public class ByDateValueDimension : AbstractDimension
    {
        public const string DefaultDimensionName = "Date Dimension";

        /// <summary>
        /// Title of the source field; the FieldDisplayName setter overwrites it with the display
        /// name.
        /// </summary>
        protected string fieldTitle;
        /// <summary>
        /// Display name shown in the editor; resolved against ReportFields to and from fieldName.
        /// </summary>
        protected string fieldDisplayName;
        /// <summary>
        /// Label for the bucket of rows whose date is missing; a blank value suppresses that bucket
        /// entirely.
        /// </summary>
        protected string nullFieldName = "Unspecified";
        /// <summary>
        /// By default, rows with a missing date go into a bucket placed after all the date buckets.
        /// </summary>
        protected UnspecifiedValueBehavior nullValueBehavior = UnspecifiedValueBehavior.SortToEnd;

        #region Properties
        private DateCalculationType calculationType;
        private string dateFormatString;
        private bool showAdvancedOptions;
        /// <summary>
        /// When true, ProcessDimension adds an AveragePerCalculator summary after each date bucket.
        /// </summary>
        private bool includeAverageCountPerDay;
        /// <summary>
        /// Label used for each of those average summaries.
        /// </summary>
        private string averageCountPerDay = "Avg Per Day";

        public ByDateValueDimension()
        {
            DimensionTypeName = DefaultDimensionName;
            HideFieldNameProperty = true;
        }

        /// <summary>
        /// Assigns backing fields directly, so no property-change notices fire and the display name
        /// is not resolved here. DimensionTitle becomes the calculation type's name, e.g. ByMonth.
        /// </summary>
        public ByDateValueDimension(string fieldName, string fieldTitle, DateCalculationType calculationType, string dateFormat = null, SortOrder sortMethod = SortOrder.None) : this()
        {
            this.fieldName = fieldName;
            this.fieldTitle = fieldTitle;
            this.calculationType = calculationType;
            this.dateFormatString = dateFormat;
            this.sortMethod = sortMethod;
            this.DimensionTitle = this.calculationType.ToString();
        }

        [DataMember]
        [PropertyHidden]
        public string FieldTitle
        {
            get
            {
                return this.fieldTitle;
            }
            set
            {
                if (this.fieldTitle != value)
                {
                    this.fieldTitle = value;
                    OnPropertyChanged("FieldTitle");
                }
            }
        }

        [PropertyClassification(0, "Field", new string[] {"Edit"})]
        [SelectStringEditor("AvailableFields", SelectStringEditorType.DropdownList, true)]
        //This is just overriding the "field name" dropdown to Display Names (which causes the UI to add validation here)
        [EmptyStringRule("Field is required")]
        public string FieldDisplayName
        {
            get
            {
                return this.fieldDisplayName;
            }
            set
            {
                // Also copies the value into fieldTitle and looks up the report field with this
                // display name to set fieldName; if no field matches, fieldName keeps its old
                // value.
                if (this.fieldDisplayName != value)
                {
                    this.fieldDisplayName = value;
                    this.fieldTitle = value;
                    //Find the name of the field
                    if (ReportFields != null)
                    {
                        // Matches on DefaultDisplayName; if two fields share a display name, the
                        // first one wins.
                        ReportFieldData chosenField = ReportFields.FirstOrDefault(item => item.DefaultDisplayName == this.fieldDisplayName);
                        if (chosenField != null)
                        {
                            // Writes the backing field rather than a property, so no FieldName
                            // notice is raised from this line.
                            fieldName = chosenField.Name;
                        }
                    }
                    OnPropertyChanged("FieldDisplayName");
                }
            }
        }

        [PropertyHidden(true)]
        public override string[] AvailableFields
        {
            get
            {
                string[] options = new string[0];
                if (ReportFields != null)
                {
                    // Offers only fields typed DateTime or DateTime?, sorted by display name; with
                    // no ReportFields the list is empty.
                    options = ReportFields.Where(f => typeof(DateTime?).IsAssignableFrom(f.DataType)).OrderBy(f => f.DefaultDisplayName).Select(f => f.DefaultDisplayName).ToArray();
                }
                return options;
            }
        }

        [DataMember]
        [PropertyClassification(10, "Null field behavior", new string[] { "Edit" })]
        public UnspecifiedValueBehavior NullValueBehavior
        {
            get
            {
                return this.nullValueBehavior;
            }
            set
            {
                if (this.nullValueBehavior != value)
                {
                    this.nullValueBehavior = value;
                    OnPropertyChanged("NullValueBehavior");
                }
            }
        }

        [DataMember]
        [PropertyClassification(11, "Null field value", new string[] { "Edit" })]
        [PropertyHiddenByValue("NullValueBehavior", UnspecifiedValueBehavior.Ignore, true)]
        public string NullFieldName
        {
            get
            {
                return this.nullFieldName;
            }
            set
            {
                if (this.nullFieldName != value)
                {
                    this.nullFieldName = value;
                    OnPropertyChanged("NullFieldName");
                }
            }
        }

        [PropertyClassification(1, "Sort", new string[] { "Edit" })]
        public SortOrder Sorting
        {
            get
            {
                return this.SortMethod;
            }
            set
            {
                // Forwards to SortMethod and raises Sorting on every assignment, even when the
                // value is unchanged.
                this.SortMethod = value;
                OnPropertyChanged("Sorting");
            }
        }

        [DataMember]
        [PropertyClassification(1, "Type", new string[] { "Edit" })]
        public DateCalculationType CalculationType
        {
            get
            {
                return this.calculationType;
            }
            set
            {
                if (calculationType != value)
                {
                    this.calculationType = value;
                    OnPropertyChanged("CalculationType");
                }
                // Runs on every assignment, even an unchanged one, so the title always matches the
                // current calculation type.
                this.DimensionTitle = calculationType.ToString();
            }
        }

        [DataMember]
        [PropertyHidden]
        public string DateFormatString
        {
            get
            {
                return dateFormatString;
            }
            set
            {
                if (this.dateFormatString != value)
                {
                    this.dateFormatString = value;
                    OnPropertyChanged("DateFormatString");
                }
            }
        }

        [DataMember]
        [PropertyClassification(4, "Show Advanced Options", new string[] { "Edit" })]
        public bool ShowAdvancedOptions
        {
            get
            {
                return this.showAdvancedOptions;
            }
            set
            {
                if (this.showAdvancedOptions != value)
                {
                    this.showAdvancedOptions = value;
                    OnPropertyChanged("ShowAdvancedOptions");
                }
            }
        }

        [DataMember]
        [PropertyClassification(5, "Include Average Count Per Day", new string[] { "Edit" })]
        [PropertyHiddenByValue("ShowAdvancedOptions", true)]
        public bool IncludeAverageCountPerDay
        {
            get
            {
                return this.includeAverageCountPerDay;
            }
            set
            {
                if (this.includeAverageCountPerDay != value)
                {
                    this.includeAverageCountPerDay = value;
                    OnPropertyChanged("IncludeAverageCountPerDay");
                }
            }
        }

        [DataMember]
        [PropertyClassification(6, "Average Count Per Day", new string[] { "Edit" })]
        [PropertyHiddenByValue("ShowAdvancedOptions", true)]
        [PropertyHiddenByValue("IncludeAverageCountPerDay", true)]
        public string AverageCountPerDay
        {
            get
            {
                return this.averageCountPerDay;
            }
            set
            {
                if (this.averageCountPerDay != value)
                {
                    this.averageCountPerDay = value;
                    OnPropertyChanged("AverageCountPerDay");
                }
            }
        }
        #endregion

        #region Methods

        public override string Initialize(string fieldName)
        {
            this.FieldName = fieldName;
            // With no field given, picks the first date field by display name, and the
            // FieldDisplayName setter then resolves fieldName. If there is no date field, the
            // choice is null.
            if (this.FieldName == null)
            {
                FieldDisplayName = AvailableFields.FirstOrDefault();
            }
            return Id;
        }

        /// <summary>
        /// Make sure the field display name is set to the correct fields in the rule set.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            // A new field name or field list re-derives the display name from the field with a
            // matching Name.
            if (propertyName == "FieldName" || propertyName == "ReportFields")
            {
                //Find the field and set the display name
                if (fieldName != null && this.ReportFields != null)
                {
                    // The first match supplies the display name; if none matches, the old display
                    // name is kept.
                    ReportFieldData chosenField = ReportFields.FirstOrDefault(item => item.Name == this.fieldName);
                    if (chosenField != null)
                    {
                        // Sets the backing field directly so the FieldDisplayName setter's reverse
                        // lookup and fieldTitle copy do not run.
                        fieldDisplayName = chosenField.DefaultDisplayName;
                        base.OnPropertyChanged("FieldDisplayName");
                    }
                }
            }

            // Forwarded whether or not the lookup above applied.
            base.OnPropertyChanged(propertyName);
        }

        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            List<DataDimension> dataDimensions = new List<DataDimension>();


            List<DataRow> allRows = new List<DataRow>();
            // A null row array is treated as empty.
            if (fromRows != null)
            {
                allRows.AddRange(fromRows);
            }
            // Drops rows whose field is DBNull or a null DateTime; the unspecified bucket at the
            // end picks those up.
            var selectedRows = allRows.Where(r => r[this.FieldName] != System.DBNull.Value && ((DateTime?)r[this.FieldName]).HasValue);

            // Each group key is the bucket date from GetGroupingFunction. Under ByMonth, every row
            // in March of any year shares the key 1 March of year 1.
            var rowsGroupedByDate = selectedRows.GroupBy(GetGroupingFunction(this.fieldName, this.calculationType));

            // With SortOrder.None the groups keep the order in which each key first appears among
            // the rows, as GroupBy yields them.
            switch (this.SortMethod)
            {
                case SortOrder.Ascending:
                    rowsGroupedByDate = rowsGroupedByDate.OrderBy(group => group.Key);
                    break;
                case SortOrder.Descending:
                    rowsGroupedByDate = rowsGroupedByDate.OrderByDescending(group => group.Key);
                    break;
            }
            
            // The index i is each group's position after sorting, which the percent step below
            // relies on.
            for (int i = 0; i < rowsGroupedByDate.Count(); i++)
            {
                var group = rowsGroupedByDate.ElementAt(i);
                // The group's rows are copied once and shared by the selection and every summary
                // for this bucket.
                var rows = group.ToArray();
                string dimDisplayString = GetStringForDate(group.Key, this.calculationType, this.dateFormatString);
                // Child selection dimensions take the parent's calculator; at top level they get
                // none.
                dataDimensions.Add(new DataDimension(Id, dimDisplayString, rows, dataParent, this, dataParent == null ? null : dataParent.Calculator, DataDimensionType.DataSelection, null, IsHidden));
                if (this.includeAverageCountPerDay)
                {
                    // Units stays 1 for hour, day-of-month, day-of-week and week-of-month buckets,
                    // so their average equals the row count.
                    int units = 1;

                    switch (this.calculationType)
                    {
                        case DateCalculationType.ByYear:
                            // Leap years are not distinguished; a year bucket always divides by
                            // 365.
                            units = 365;
                            break;
                        case DateCalculationType.ByWeek:
                            units = 7;
                            break;
                        case DateCalculationType.ByMonth:
                            // ByMonth keys lie in year 1, so days are counted in that year and
                            // February always gives 28. Example: March gives 31.
                            units = DateTime.DaysInMonth(group.Key.Year, group.Key.Month);
                            break;
                        case DateCalculationType.ByMonthAndYear:
                            // This key keeps the real year, so February 2024 gives 29 days.
                            units = DateTime.DaysInMonth(group.Key.Year, group.Key.Month);
                            break;
                        case DateCalculationType.ByHourOfDay:
                        case DateCalculationType.ByDayOfMonth:
                        case DateCalculationType.ByDayOfWeek:
                        case DateCalculationType.ByWeekOfMonth:
                            break;
                        default:
                            // A calculation type not listed above is rejected here, but only when
                            // averages are requested.
                            throw new ArgumentOutOfRangeException();
                    }

                    // Example: 62 rows in a March bucket under ByMonth give 62 / 31 = 2 per day.
                    dataDimensions.Add(new DataDimension(Id, AverageCountPerDay, rows, dataParent, null, new AveragePerCalculator(units), DataDimensionType.Summary, null, IsHidden));
                }

                if (TotalDimension)
                    dataDimensions.Add(new DataDimension(Id, GetTotalFieldName(dimDisplayString), rows, dataParent, null, null, DataDimensionType.Summary, null, IsHidden));

                if (ComputePercentageDimension)
                {
                    // Under ChangeFromFirst or ChangeFromPrior, the first group after sorting gets
                    // no percent summary, since there is no earlier group to compare it with.
                    if ((PercentCalculationType == Matrix.PercentCalculationType.ChangeFromFirst || PercentCalculationType == Matrix.PercentCalculationType.ChangeFromPrior) && i == 0)
                    {
                        // skip 
                    }
                    else
                    {
                        dataDimensions.Add(new DataDimension(Id, GetPercentFieldName(dimDisplayString), rows, dataParent, null, DimensionPercentCalculator.GetInstance(this.PercentCalculationType), DataDimensionType.Summary, this.PercentFormatString, IsHidden));
                    }
                } 
            }

            // Rows without a date become a bucket only when the behavior is not Ignore and a
            // non-blank label is set. This bucket gets no average, total or percent summaries.
            if (NullValueBehavior != UnspecifiedValueBehavior.Ignore && !string.IsNullOrWhiteSpace(NullFieldName))
            {
                // The inverse of the filter above, so each row lands in exactly one of the two
                // sets.
                DataRow[] rows = allRows.Where(r => r[this.FieldName] == System.DBNull.Value ||  !((DateTime?)r[this.FieldName]).HasValue).ToArray();
                if (rows != null && rows.Length > 0)
                {
                    DataDimension dim = new DataDimension(Id, NullFieldName, rows, dataParent, this, dataParent == null ? null : dataParent.Calculator, DataDimensionType.DataSelection, null, IsHidden);
                    if (this.NullValueBehavior == UnspecifiedValueBehavior.SortToBeginning)
                    {
                        // Inserted ahead of every date bucket and its summaries.
                        dataDimensions.Insert(0, dim);
                    }
                    else if (this.NullValueBehavior == UnspecifiedValueBehavior.SortToEnd)
                    {
                        dataDimensions.Add(dim);
                    }
                }
            }
            return dataDimensions;
        }

        /// <summary>
        /// Returns a key selector that maps a row's date to a DateTime built on DateTime.MinValue
        /// (1 January of year 1), keeping only the parts the calculation type groups by. For a type
        /// not listed it returns null.
        /// </summary>
        private static Func<DataRow, DateTime> GetGroupingFunction(string fieldName, DateCalculationType calcType)
        {
            Func<DataRow, DateTime> groupingFunc = null;
            switch (calcType)
            {
                case DateCalculationType.ByHourOfDay:
                    // Example: 14:30 on any date gives 1 January of year 1 at 14:00.
                    groupingFunc = row => DateTime.MinValue.AddHours(((DateTime)row[fieldName]).Hour);
                    break;
                case DateCalculationType.ByDayOfMonth:
                    // Example: the 15th of any month gives 15 January of year 1.
                    groupingFunc = row => DateTime.MinValue.AddDays(((DateTime)row[fieldName]).Day - 1);
                    break;
                case DateCalculationType.ByWeek:
                    groupingFunc = row => DateTime.MinValue.AddWeeks(((DateTime)row[fieldName]).WeekOfYear() - 1);
                    break;
                case DateCalculationType.ByMonthAndYear:
                    groupingFunc = row =>
                    {
                        var dt = (DateTime)row[fieldName];
                        // Example: July 2023 gives 1 July 2023, so the same month in different
                        // years stays separate.
                        return DateTime.MinValue.AddYears(dt.Year - 1).AddMonths(dt.Month - 1);
                    };
                    break;
                case DateCalculationType.ByMonth:
                    groupingFunc = row => DateTime.MinValue.AddMonths(((DateTime)row[fieldName]).Month - 1);
                    break;
                case DateCalculationType.ByDayOfWeek:
                    // Shifts the week to start on Monday: Monday (1) becomes 0 and Sunday (0)
                    // becomes 6. Since 1 January of year 1 is a Monday, each key falls on the same
                    // weekday as its source date, so the dddd format prints the right name.
                    groupingFunc = row => DateTime.MinValue.AddDays(((int) ((DateTime)row[fieldName]).DayOfWeek + 6) % 7);
                    break;
                case DateCalculationType.ByWeekOfMonth:
                    groupingFunc = row => DateTime.MinValue.AddWeeks(((DateTime)row[fieldName]).WeekOfMonth() - 1);
                    break;
                case DateCalculationType.ByYear:
                    // Example: any date in 2023 gives 1 January 2023.
                    groupingFunc = row => DateTime.MinValue.AddYears(((DateTime)row[fieldName]).Year - 1);
                    break;
            }

            return groupingFunc;
        }

        /// <summary>
        /// Builds the label for a bucket key. A caller-supplied format wins; otherwise each type
        /// has a default format, and week types with no format print a week number.
        /// </summary>
        private static string GetStringForDate(DateTime date, DateCalculationType calcType, string dateTimeFormat)
        {
            string displayString = null;
            string format = null;
            if (string.IsNullOrWhiteSpace(dateTimeFormat))
            {
                switch (calcType)
                {
                    case DateCalculationType.ByHourOfDay:
                        // The leading space makes H and d custom specifiers: alone, d would be the
                        // standard short date pattern and H is no standard format. The space also
                        // appears in the output, e.g. " 14".
                        format = " H";
                        break;
                    case DateCalculationType.ByDayOfMonth:
                        format = " d";
                        break;
                    case DateCalculationType.ByMonth:
                        format = "MMMM";
                        break;
                    case DateCalculationType.ByDayOfWeek:
                        format = "dddd";
                        break;
                    case DateCalculationType.ByMonthAndYear:
                        format = "MMM yy";
                        break;
                    case DateCalculationType.ByYear:
                        format = "yyyy";
                        break;
                }
            }
            else
            {
                format = dateTimeFormat;
            }

            if (string.IsNullOrWhiteSpace(dateTimeFormat) && (calcType == DateCalculationType.ByWeekOfMonth || calcType == DateCalculationType.ByWeek))
            {
                // Week buckets without a custom format show a week number computed again from the
                // key date.
                displayString = calcType == DateCalculationType.ByWeekOfMonth ? date.WeekOfMonth().ToString() : date.WeekOfYear().ToString();
            }
            else
            {
                // For week types given a custom format, the key date itself is formatted.
                displayString = date.ToString(format);
            }

            return displayString;
        }
        #endregion

        public override string[] GetResultSetFields()
        {
            // Only the selected date field is needed from the result set; no field is requested if
            // none is chosen yet.
            if (this.fieldName != null)
            {
                return new string[] { this.fieldName };
            }
            else
            {
                return new string[] { };
            }
        }
    }
}
