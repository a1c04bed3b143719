/*
 * Base for merge field extensions that compute a result from two date-typed data fields, a start
 * and an end, chosen in the settings. Subclasses call GetPeriod, which reads both dates from the
 * merge data and returns end minus start. GetValidationIssues checks whichever of the two paths is
 * set.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Text.FieldExtensions
{
    public abstract class AbstractPeriodTextMergeFieldExtension : AbstractTextMergeFieldExtension
    {
        private string startDate;
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Start Date", 0)]
        [RequiredProperty("Start Date is required")]
        [TextMergeFieldSelector(new Type[] { typeof(DateTime) })]
        public string StartDate
        {
            get { return startDate; }
            set 
            {
                startDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        private string endDate;
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "End Date", 1)]
        [RequiredProperty("End Date is required")]
        [TextMergeFieldSelector(new Type[] { typeof(DateTime) })]
        public string EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                OnPropertyChanged("EndDate");
            }
        }
        

        //--------------------------------------------------------------------------------------------------------------
        protected TimeSpan GetPeriod(DataPair[] data)
        {
            // The end date is read before the start date, so when both are missing the exception
            // names the end field. The span is negative when the end is earlier: a start 36 hours
            // after the end gives -1.12:00:00.
            return GetEndDate(data) - GetStartDate(data);
        }
        //--------------------------------------------------------------------------------------------------------------   
        protected DateTime GetStartDate(DataPair[] data)
        {
            return GetDate(this.StartDate, data);
        }
        protected DateTime GetEndDate(DataPair[] data)
        {
            return GetDate(this.EndDate, data);
        } 
        //--------------------------------------------------------------------------------------------------------------
        private DateTime GetDate(string key, DataPair[] data)
        {
            // Looks the key up through the owning TextMerge. A missing key throws a
            // LoggedException naming it, and a value that is found but null converts to
            // DateTime.MinValue.
            object val;
            if (this.TextMerge.TryToGetDataFieldValue(data, key, out val, true))
                return Convert.ToDateTime(val);
            else
                throw new LoggedException(string.Format("'{0}' is not found in data", key));
        }

        //--------------------------------------------------------------------------------------------------------------
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

             // Each path is checked only when it is set, and the two checks add their issues
             // independently.
             if (!string.IsNullOrEmpty(StartDate))
            {
                issues.AddRange(GetValidationIssuesForDataPath(StartDate, "StartDate", new Type[] {typeof(DateTime) }));
            }
             if (!string.IsNullOrEmpty(EndDate))
             {
                 issues.AddRange(GetValidationIssuesForDataPath(EndDate, "EndDate", new Type[] { typeof(DateTime) }));
             }

            return issues.ToArray();
        }
    }
}
