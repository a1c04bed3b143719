/*
 * Subtracts the second of two date columns from the first and renders the resulting TimeSpan as
 * text. Each column setter passes the chosen name through SetCalcColumnAndSetupSourceColumn and
 * stores the Name of the field data it returns, so the stored value can differ from the one
 * assigned. SpecifyAdvancedFormat selects one of three fixed layouts, and any other value uses the
 * custom Format string. GetUsedFields reports both columns.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    public class GetTimesBetween : InlineField
    {
        [DataMember]
        [SelectStringEditor("DateReportColumns")]
        [PropertyClassification(1, "First field", new string[] { " Data" })]
        public string DateColumn1
        {
            get
            {
                return this.dateColumn1;
            }
            set
            {
                // The stored name comes from the returned field data rather than from value, and a
                // null result stores null; DateColumn2 works the same way.
                ReportFieldData fieldData = SetCalcColumnAndSetupSourceColumn(value);
                this.dateColumn1 = (fieldData == null ? null : fieldData.Name);
                OnPropertyChanged("DateColumn1");
            }
        }

        [WritableValue]
        private string dateColumn1;

        [DataMember]
        [SelectStringEditor("DateReportColumns")]
        [PropertyClassification(2, "Second field", new string[] { " Data" })]
        public string DateColumn2
        {
            get
            {
                return this.dateColumn2;
            }
            set
            {
                ReportFieldData fieldData = SetCalcColumnAndSetupSourceColumn(value);
                this.dateColumn2 = (fieldData == null ? null : fieldData.Name);
                OnPropertyChanged("DateColumn2");
            }
        }

        [WritableValue]
        private string dateColumn2;

        [DataMember]
        [PropertyClassification(3, "Specify Advanced Format", new string[] { " Data" })]
        public TimeSpanFormat SpecifyAdvancedFormat
        {
            get { return specifyAdvancedFormat; }
            set
            {
                specifyAdvancedFormat = value;
                OnPropertyChanged("SpecifyAdvancedFormat");
            }
        }

        [WritableValue]
        private TimeSpanFormat specifyAdvancedFormat;

        [DataMember]
        [PropertyHiddenByValue("SpecifyAdvancedFormat", TimeSpanFormat.Custom)]
        [PropertyClassification(1, "Advanced Format", new string[] { " Data" })]
        public string Format
        {
            get { return format; }
            set { format = value; OnPropertyChanged("Format"); }
        }

        /// <summary>
        /// A custom TimeSpan format with an escaped colon. Here hh is only the hours component, so
        /// 26 hours 5 minutes shows as "02:05".
        /// </summary>
        [WritableValue]
        private string format = @"hh\:mm";

        public override object Calc(DataRow row)
        {
            // If either column is unset, Calc returns an empty string without reading the row.
            if (string.IsNullOrEmpty(this.dateColumn1) || string.IsNullOrEmpty(this.dateColumn2))
            {
                return string.Empty;
            }

            object dataField1 = row[this.DateColumn1];
            object dataField2 = row[this.DateColumn2];
            var output = string.Empty;
            // Both values must be DateTime; otherwise the output stays empty.
            if (dataField1 != null && typeof(DateTime?).IsAssignableFrom(dataField1.GetType()) && dataField2 != null && typeof(DateTime?).IsAssignableFrom(dataField2.GetType()))
            {
                // The first date minus the second, so the span is negative when the first date is
                // earlier.
                TimeSpan timeSpan = ((DateTime?)dataField1).Value - ((DateTime?)dataField2).Value;

                if (this.SpecifyAdvancedFormat == TimeSpanFormat.HoursAndMinutes)
                {
                    // Days are folded into hours and minutes are not padded, so 1 day 2 hours 5
                    // minutes gives "26:5".
                    output = (timeSpan.Days*24 + timeSpan.Hours).ToString() + ":" + timeSpan.Minutes.ToString();
                }
                else if (this.SpecifyAdvancedFormat == TimeSpanFormat.HoursMinutesAndSeconds)
                {
                    output = (timeSpan.Days * 24 + timeSpan.Hours).ToString() + ":" + timeSpan.Minutes.ToString() + ":" + timeSpan.Seconds.ToString();
                }
                else if (this.SpecifyAdvancedFormat == TimeSpanFormat.DaysHoursMinutesAndSeconds)
                {
                    // The general long format, which depends on culture, for example
                    // "1:02:05:00.0000000".
                    output = timeSpan.ToString("G");
                }
                else
                {
                    // Reached for Custom and for any value not listed above; a bad pattern gives
                    // "Invalid format" instead of throwing.
                    try
                    {
                        output = timeSpan.ToString(this.Format);
                    }
                    catch (FormatException)
                    {
                        output = "Invalid format";
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Matches Calc, which returns a string on every path.
        /// </summary>
        public override Type DataType
        {
            get
            {
                return typeof(String);
            }
        }

        /// <summary>
        /// An entry is null when its column is unset.
        /// </summary>
        public override string[] GetUsedFields()
        {
            return new string[] { this.dateColumn1, this.dateColumn2 };
        }
    }
}
