/*
 * Filter that keeps entity rows created before a cutoff of now minus Days days.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class OlderThanXDaysFilter : EntityFilterBase
    {
        private int days;

        [PropertyClassification(new string[] { "Settings" }, "Days", 0)]
        [WritableValue]
        public int Days
        {
            get { return this.days; }
            set
            {
                if (this.days == value)
                    return;
                this.days = value;
                this.OnPropertyChanged("Days");
            }
        }

        protected override string OnField
        {
            get => "created_on_date";
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (this.GetCurrentTableName(statement) == null)
                return;
            // With Days = 30 only rows created more than 30 days before now pass, and LessThan
            // excludes the cutoff itself; Days = 0 compares against the current time, and a
            // negative value moves the cutoff into the future.
            var time = DateUtilities.Now().AddDays(-Days);
            statement.WhereConditions.WhereConditions.Add(
                new FieldWhereCondition(this.getFullFieldName(statement, this.OnField), QueryMatchType.LessThan, time));
        }
    }
}
