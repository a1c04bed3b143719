/*
 * Turns a date read from merge data into text for text merge fields. The abstract base stores the
 * path of a DateTime field, checks that path during validation and reads and converts its value at
 * merge time. The day, month and year extensions each format that one date with the current
 * culture. The three "between dates" extensions instead format what their shared base's GetPeriod
 * returns, as whole days, as whole hours or as its default string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text
{
    public abstract class AbstractDateTextMergeFieldExtension : AbstractTextMergeFieldExtension
    {
        /// <summary>
        /// Data path of the date value; null until the designer sets it.
        /// </summary>
        private string dateField;
        [WritableValue]
        [RequiredProperty("Date is required")]
        [PropertyClassification(new string[] { "Settings" }, "Date", 1)]
        [TextMergeFieldSelector(typeof(DateTime))]
        public string DateField
        {
            get
            {
                return this.dateField;
            }
            set
            {
                this.dateField = value;
                // Raised after the field is stored, so listeners read the new path.
                this.OnPropertyChanged("DateField");
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>(base.GetValidationIssues());
            // An empty path skips the path check, so only the base issues are returned.
            if (!string.IsNullOrEmpty(DateField))
                issues.AddRange(GetValidationIssuesForDataPath(DateField, "DateField", typeof(DateTime)));
            return issues.ToArray();
        }

        protected DateTime? GetDateTime(string key, DataPair[] data)
        {
            DateTime? result;
            object obj;
            // A missing key throws instead of returning null, so callers always get a value when
            // this returns. A found null converts to DateTime.MinValue, and a string is parsed
            // with the current culture.
            if (this.TextMerge.TryToGetDataFieldValue(data, key, out obj, true))
                result = Convert.ToDateTime(obj);
            else
                throw new Exception(String.Format("'{0}' is not found in data", key));
            return result;
        }
    }

    public class GetDayOfWeekFieldExtension : AbstractDateTextMergeFieldExtension
    {
        public override string GetMergeText(DataPair[] data)
        {
            string result = null;
            DateTime? dateTime = GetDateTime(DateField, data);
            if (dateTime.HasValue)
                result = DateTimeFormatInfo.CurrentInfo.GetDayName(dateTime.Value.DayOfWeek);
            return result;
        }

        public override string Name
        {
            get
            {
                return "Get Day Of Week";
            }
        }
    }

    public class GetMonthFromDateFieldExtension : AbstractDateTextMergeFieldExtension
    {
        public override string GetMergeText(DataPair[] data)
        {
            string result = null;
            DateTime? dateTime = GetDateTime(DateField, data);
            if (dateTime.HasValue)
                result = DateTimeFormatInfo.CurrentInfo.GetMonthName(dateTime.Value.Month);
            return result;
        }

        public override string Name
        {
            get
            {
                return "Get Month From Date";
            }
        }
    }

    public class GetYearFromDateFieldExtension : AbstractDateTextMergeFieldExtension
    {
        public override string GetMergeText(DataPair[] data)
        {
            string result = null;
            DateTime? dateTime = GetDateTime(DateField, data);
            if (dateTime.HasValue)
                result = dateTime.Value.Year.ToString(CultureInfo.CurrentCulture);
            return result;
        }

        public override string Name
        {
            get
            {
                return "Get Year From Date";
            }
        }
    }

    public class GetTimespanBetweenDatesFieldExtension : AbstractPeriodTextMergeFieldExtension
    {
        public override string GetMergeText(DataPair[] data)
        {
            return GetPeriod(data).ToString();
        }

        public override string Name { get { return "Get Time Between Dates"; } }
    }

    public class GetDaysBetweenDatesFieldExtension : AbstractPeriodTextMergeFieldExtension
    {
        public override string GetMergeText(DataPair[] data)
        {
            // Math.Round rounds halves to even, so 2.5 days gives "2" and 3.5 days gives "4".
            return Math.Round(GetPeriod(data).TotalDays).ToString(CultureInfo.CurrentCulture);
        }

        public override string Name { get { return "Get Days Between Dates"; } }
    }

    public class GetHoursBetweenDatesFieldExtension : AbstractPeriodTextMergeFieldExtension
    {
        public override string GetMergeText(DataPair[] data)
        {
            // The same half-to-even rounding applies, so 1.5 hours gives "2" and 0.5 hours gives
            // "0".
            return Math.Round(GetPeriod(data).TotalHours).ToString(CultureInfo.CurrentCulture);
        }

        public override string Name { get { return "Get Hours Between Dates"; } }
    }
}
