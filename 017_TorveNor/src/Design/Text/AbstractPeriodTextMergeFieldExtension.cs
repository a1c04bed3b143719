/*
 * Base class for merge field extensions that work on a date range taken from merge data. StartDate
 * and EndDate store data field keys, not dates. Subclasses call GetStartDate, GetEndDate or
 * GetPeriod with the current DataPair array to resolve those keys into DateTime values. Validation
 * extends the base checks with a DateTime data-path check for each key that is set.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using System;

namespace TorveNor.Design.Text
{
    public abstract class AbstractPeriodTextMergeFieldExtension:AbstractTextMergeFieldExtension
    {
        /// <summary>
        /// Key of the data field for the period start; it is resolved to a date only when
        /// GetStartDate runs.
        /// </summary>
        private string startDate;
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Start Date", 0)]
        [RequiredProperty("Start Date is required")]
        [TextMergeFieldSelector(typeof(DateTime))]
        public string StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
                // The notification carries the property name as a string, so it must stay in step
                // if the property is renamed.
                OnPropertyChanged("StartDate");
            }
        }

        private string endDate;
        [RequiredProperty("End Date is required")]
        [TextMergeFieldSelector(typeof(DateTime))]
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "End Date", 1)]
        public string EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
                OnPropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// End minus start, so the result is negative when the end comes first; for example, start
        /// 1 Mar 10:00 and end 3 Mar 10:00 give 2 days.
        /// </summary>
        protected TimeSpan GetPeriod(DataPair[] data)
        {
            return GetEndDate(data) - GetStartDate(data);
        }

        protected DateTime GetStartDate(DataPair[] data)
        {
            return GetDate(StartDate, data);
        }

        protected DateTime GetEndDate(DataPair[] data)
        {
            return GetDate(EndDate, data);
        }

        private DateTime GetDate(string key, DataPair[] data)
        {
            object obj;
            // A key missing from the data throws, and a value Convert.ToDateTime cannot parse also
            // throws.
            if (TextMerge.TryToGetDataFieldValue(data, key, out obj, true))
            {
                DateTime startDateTime = Convert.ToDateTime(obj);
                return startDateTime;
            }
            else
            {
                throw new Exception(string.Format("'{0}' is not found in data", key));
            }
        }
        public override ValidationIssue[] GetValidationIssues()
        {
            System.Collections.Generic.List<ValidationIssue> list = new System.Collections.Generic.List<ValidationIssue>(base.GetValidationIssues());
            // Empty keys are skipped here, so only keys that are set get the DateTime data-path
            // check.
            if (!string.IsNullOrEmpty(this.StartDate))
                list.AddRange(this.GetValidationIssuesForDataPath(this.StartDate, "StartDate", typeof(System.DateTime)));
            if (!string.IsNullOrEmpty(this.EndDate))
                list.AddRange(this.GetValidationIssuesForDataPath(this.EndDate, "EndDate", typeof(System.DateTime)));
            return list.ToArray();
        }
    }
}
