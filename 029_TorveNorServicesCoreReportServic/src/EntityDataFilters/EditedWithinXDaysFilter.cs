/*
 * Keeps only rows whose modified_date is after now minus Days days: the same rule as the
 * created-date filter, but on the edit timestamp.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable()]
    public class EditedWithinXDaysFilter : EntityFilterBase
    {
        int days;

        protected override string OnField
        {
            get { return "modified_date"; }
        }

        [WritableValue()]
        [PropertyClassification(new string[] { "Settings" }, "Days", 0)]
        public int Days
        {
            get { return days; }
            set 
            {
                if (!(days == value))
                {
                    days = value;
                    this.OnPropertyChanged("Days");
                }
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (GetCurrentTableName(statement) == null)
                return;

            // Example: Days 30 sets the cutoff thirty days back from the current moment, and rows
            // must be strictly newer. With the default 0, only rows modified after the moment of
            // Apply pass; a negative value pushes the cutoff ahead.
            var dateToFilterFrom = DateUtilities.Now().AddDays(-Days);
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.GreaterThan, dateToFilterFrom));
        }
    }
}
