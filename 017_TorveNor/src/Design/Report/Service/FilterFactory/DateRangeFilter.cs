using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// Keeps the rows whose date field falls in the date range, from its start date through the
    /// last second of its end date. Without a range the filter does not narrow the rows.
    /// </summary>
    [Writable]
    public class DateRangeFilter : GenericFieldFilter
    {
        [WritableValue]
        private ReportDateRange dateRange;

        public DateRangeFilter()
        {
        }

        public DateRangeFilter(ReportFieldData field) : base(field)
        {
        }

        [PropertyClassification(new string[] { "Settings" }, "Date Range", 1)]
        public ReportDateRange DateRange
        {
            get { return this.dateRange; }
            set
            {
                this.dateRange = value;
                OnPropertyChanged("DateRange");
            }
        }

        public override void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            if (this.dateRange == null)
                return;

            string f = this.GetPrefixedFieldName(statement);
            whereSet.WhereConditions.Add(new AndWhereSet(new FieldWhereCondition(f, QueryMatchType.GreaterThanOrEqualTo, this.dateRange.FromDate),
                                                         new FieldWhereCondition(f, QueryMatchType.LessThanOrEqualTo, this.dateRange.GetEndDate())));
        }

        public override DataPair[] GetFilterValues()
        {
            return new DataPair[] { new DataPair(this.Name, this.dateRange) };
        }

        public override void ResetToDefault()
        {
            this.DateRange = null;
        }
    }
}
