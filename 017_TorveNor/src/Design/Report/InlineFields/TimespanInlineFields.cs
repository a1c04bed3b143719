/*
 * Inline fields that read a TimeSpan column and present it as total seconds, total minutes, the
 * constant c format or a user-supplied pattern. The abstract base resolves the chosen column to
 * its underlying name and converts each row's value, accepting either a TimeSpan or a long tick
 * count. Each subclass formats that value and returns null when none was found.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    [KnownType(typeof(TimespanTotalSecondsField))]
    [KnownType(typeof(TimespanTotalMinutesField))]
    [KnownType(typeof(TimespanCustomFormatField))]
    [KnownType(typeof(TimespanConstantFormatField))]
    public abstract class AbstractTimespanInlineField : InlineField
    {
        [WritableValue]
        protected string dbColumnName;

        [WritableValue]
        protected string columnName;

        [DataMember]
        [SelectStringEditor(nameof(TimespanReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Field", new string[] { " Data" })]

        public string ColumnName
        {
            get { return columnName; }
            // dbColumnName keeps its previous value when the lookup finds no field, and the change
            // is announced under the name Column.
            set {
                columnName = value;
                var @field = SetCalcColumnAndSetupSourceColumn(value);
                if (@field != null)
                {
                    dbColumnName = @field.Name;
                }
                OnPropertyChanged("Column");
            }
        }

        public override string[] GetUsedFields()
        {
            return new string[] { dbColumnName };
        }

        /// <summary>
        /// DBNull and other types fail both casts and give null. Example: a long of 900000000 ticks
        /// becomes 1 minute 30 seconds.
        /// </summary>
        protected TimeSpan? GetTimeSpanDataFromRow(DataRow row)
        {
            TimeSpan? timespan = null;
            if (row != null && dbColumnName != null && row.Table.Columns.Contains(dbColumnName))
            {
                timespan = row[dbColumnName] as TimeSpan?;
                if (!timespan.HasValue)
                {
                    long? ticks = row[dbColumnName] as Nullable<long>;
                    if (ticks.HasValue)
                        timespan = TimeSpan.FromTicks((long)ticks);
                }
            }

            return timespan;
        }
    }

    [DataContract]
    public class TimespanTotalSecondsField : AbstractTimespanInlineField
    {
        /// <summary>
        /// For 1 minute 30 seconds this returns 90.0.
        /// </summary>
        public override object Calc(DataRow row)
        {
            TimeSpan? timespan = GetTimeSpanDataFromRow(row);
            if (timespan != null)
            {
                return ((TimeSpan)timespan).TotalSeconds;
            }
            return null;
        }
        public override Type DataType
        {
            get { return typeof(double); }
        }
    }

    [DataContract]
    public class TimespanTotalMinutesField : AbstractTimespanInlineField
    {
        /// <summary>
        /// For 1 minute 30 seconds this returns 1.5.
        /// </summary>
        public override object Calc(DataRow row)
        {
            TimeSpan? timespan = GetTimeSpanDataFromRow(row);
            if (timespan != null)
            {
                return ((TimeSpan)timespan).TotalMinutes;
            }
            return null;
        }
        public override Type DataType
        {
            get { return typeof(double); }
        }

    }


    [DataContract]
    public class TimespanConstantFormatField : AbstractTimespanInlineField
    {
        /// <summary>
        /// For 1 minute 30 seconds the invariant c format gives 00:01:30.
        /// </summary>
        public override object Calc(DataRow row)
        {
            TimeSpan? timespan = GetTimeSpanDataFromRow(row);
            if (timespan != null)
            {
                return ((TimeSpan)timespan).ToString("c");
            }
            return null;
        }
        public override Type DataType
        {
            get { return typeof(string); }
        }

    }


    [DataContract]
    public class TimespanCustomFormatField : AbstractTimespanInlineField
    {
        [DataMember]
        public string FormatText { get; set; }

        /// <summary>
        /// Fixed sample pattern shown read-only; the setter discards its input, so deserialising
        /// leaves the sample intact.
        /// </summary>
        [DataMember]
        [ReadonlyEditor()]
        public string Example
        {
            get { return "hh\\:mm\\:ss"; }
            set { }
        }

        /// <summary>
        /// An empty pattern falls back to the general short format, for example 0:01:30. Otherwise
        /// the pattern is applied as given, and a pattern TimeSpan cannot read throws
        /// FormatException.
        /// </summary>
        public override object Calc(DataRow row)
        {
            TimeSpan? timespan = GetTimeSpanDataFromRow(row);
            if (timespan != null)
            {
                if (string.IsNullOrEmpty(FormatText))
                    return ((TimeSpan)timespan).ToString("g");

                return ((TimeSpan)timespan).ToString(FormatText);
            }
            return null;
        }
        public override Type DataType
        {
            get { return typeof(string); }
        }

    }


}
