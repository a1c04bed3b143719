/*
 * Narrows the date-range filter to the BeforeDays and AfterDays operators. It exposes the span to
 * the editor as an integer Days value and hides the raw TimeSpan.
 */
using TorveNor.Data.ORMapper;
using System;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.Service.FilterFactory {
    public class DaysDateFilter : DateTimeRangeFilter {

        [WritableValue]
        [PropertyHidden()]
        public override TimeSpan Value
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

        [PropertyClassification(new string[] { "Settings" }, "Days", 0)]
        public virtual int Days
        {
            // Reading returns whole days only, so a span of 36 hours reads as 1, while writing
            // sets an exact day count.
            get { return Value.Days; }
            set { Value = TimeSpan.FromDays(value); }
        }

        public override string ToString() {
            // A set name takes priority. Otherwise the label is built from the field, saying
            // Before only for BeforeDays and After for any other operator.
            if (!string.IsNullOrEmpty(name)) {
                return name;
            }

            if(Field != null) {
                return string.Format("{0} {1} Days Filter", Field.DefaultDisplayName ?? StringUtils.CapitalizeString(Field.Name, '_', " "), ((Operator == DateTimeRangeMatchType.BeforeDays) ? "Before" : "After"));
            }
            return base.ToString();
        }

        public DaysDateFilter() : base() {
        }

        public DaysDateFilter(ReportFieldData field, DateTimeRangeMatchType oper) : base(field, oper) {
        }

        public override bool FilterEquals(IReportFilter f) {
            DaysDateFilter dFilter = f as DaysDateFilter;

            return base.FilterEquals(f)
                && dFilter != null
                && dFilter.Operator == Operator;
        }
    }
}
