/*
 * Base for calculated columns that measure the time from one date field to another in the same
 * row. Each date keeps two values: the name the user picked, which the property shows, and the
 * field name it resolves to, which GetUsedFields and TimeSpanCalculator read. Subclasses choose
 * the unit by passing a TimeMetric, and the result is a double or null.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// A calculated column holding the time between two date fields of the row, in one unit.
    /// </summary>
    [DataContract]
    public abstract class AbstractTimeBetween : InlineField
    {
        /// <summary>
        /// Resolved field name read from the row; null when the picked name did not resolve.
        /// </summary>
        [WritableValue]
        private string dateColumn1;

        /// <summary>
        /// Name as picked in the editor, returned by DateColumn1.
        /// </summary>
        [WritableValue]
        private string dateColumn1Name;

        [WritableValue]
        private string dateColumn2;

        [WritableValue]
        private string dateColumn2Name;

        [DataMember]
        [SelectStringEditor(nameof(DateReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(1, "First field", new string[] { " Data" })]
        public string DateColumn1
        {
            get { return this.dateColumn1Name; }
            set
            {
                this.dateColumn1Name = value;
                // The resolved name replaces the old one even when it is null, so a name that
                // fails to resolve makes the column compute null.
                ReportFieldData fieldData = SetCalcColumnAndSetupSourceColumn(value);
                this.dateColumn1 = (fieldData == null ? null : fieldData.Name);
                OnPropertyChanged("DateColumn1");
            }
        }

        [DataMember]
        [SelectStringEditor(nameof(DateReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(2, "Second field", new string[] { " Data" })]
        public string DateColumn2
        {
            get { return this.dateColumn2Name; }
            set
            {
                this.dateColumn2Name = value;
                ReportFieldData fieldData = SetCalcColumnAndSetupSourceColumn(value);
                this.dateColumn2 = (fieldData == null ? null : fieldData.Name);
                OnPropertyChanged("DateColumn2");
            }
        }

        public override Type DataType
        {
            get { return typeof(double); }
        }

        public override string[] GetUsedFields()
        {
            // Holds the resolved names, so an unresolved date gives a null entry.
            return new string[] { this.dateColumn1, this.dateColumn2 };
        }

        /// <summary>
        /// The second date minus the first, in the given unit; null when a field is not set or a
        /// cell holds no date.
        /// </summary>
        protected object TimeSpanCalculator(DataRow row, TimeMetric metric)
        {
            if (row == null || string.IsNullOrEmpty(this.dateColumn1) || string.IsNullOrEmpty(this.dateColumn2) ||
                !row.Table.Columns.Contains(this.dateColumn1) || !row.Table.Columns.Contains(this.dateColumn2))
            {
                return null;
            }

            // A DBNull or any other non-DateTime cell gives null instead of an error.
            if (!(row[this.dateColumn1] is DateTime first) || !(row[this.dateColumn2] is DateTime second))
            {
                return null;
            }

            // Negative when the second date is earlier. A first date at 10:00 and a second at
            // 16:00 the next day give 30 hours: 1.25 days, 30 hours or 1800 minutes.
            TimeSpan between = second - first;
            switch (metric)
            {
                case TimeMetric.Days:
                    return between.TotalDays;
                case TimeMetric.Hours:
                    return between.TotalHours;
                case TimeMetric.Minutes:
                    return between.TotalMinutes;
                case TimeMetric.Seconds:
                    return between.TotalSeconds;
                // Any other metric falls back to milliseconds.
                default:
                    return between.TotalMilliseconds;
            }
        }
    }
}
