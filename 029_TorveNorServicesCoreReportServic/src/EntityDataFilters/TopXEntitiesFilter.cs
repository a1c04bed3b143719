/*
 * Filter that sets the statement's maximum result set size to Count; unlike the recent-created
 * filter, it adds no ordering and never reads its created_on_date column.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class TopXEntitiesFilter : EntityFilterBase
    {
        private int count;

        [PropertyClassification(new string[] { "Settings" }, "Count", 0)]
        [WritableValue]
        public int Count
        {
            get { return this.count; }
            set
            {
                if (this.count == value)
                    return;
                this.count = value;
                this.OnPropertyChanged("Count");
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
            // Count is passed through as is, including its default of 0; its value is not checked
            // here.
            statement.MaxResultSetSize = this.Count;
        }
    }
}
