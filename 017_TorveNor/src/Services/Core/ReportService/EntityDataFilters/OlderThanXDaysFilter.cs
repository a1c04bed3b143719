/*
 * Report filter that keeps rows whose created_on_date is at or before a cutoff. The cutoff is set
 * Days before the current time, as given by DateUtilities.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class OlderThanXDaysFilter : EntityFilterBase
    {
        private int days;

        protected override string OnField
        {
            // This field name matches created_on_date used by the recent and top-count
            // filters.
            get { return "created_on_date"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var currentTableName = GetCurrentTableName(statement);
            if (currentTableName == null)
            {
                return;
            }

            // The cutoff is computed each time Apply runs. With Days set to 7 and the time now at
            // noon, rows created up to noon seven days earlier pass. Days set to 0 makes the
            // cutoff the present moment, and a negative Days moves it into the future.
            var date = DateUtilities.Now().AddDays(-Days);
            statement.WhereConditions.WhereConditions.Add(
                new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.LessThanOrEqualTo, date));
        }

        [PropertyClassification(new[] { "Settings" }, "Days", 0)]
        [WritableValue]
        public int Days
        {
            get { return days; }
            set
            {
                if (days != value)
                {
                    days = value;
                    OnPropertyChanged("Days");
                }
            }
        }

        public override void ResetToDefault()
        {
            // With zero days, every row created up to now passes.
            Days = 0;
        }
    }
}
