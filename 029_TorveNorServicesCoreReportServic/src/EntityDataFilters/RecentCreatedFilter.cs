/*
 * Filter that orders entity rows newest first by creation date and, unless Limit is zero, caps the
 * result at the first Limit rows.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class RecentCreatedFilter : EntityFilterBase
    {
        /// <summary>
        /// Defaults to the 20 most recent rows.
        /// </summary>
        private int limit = 20;

        [PropertyClassification(new string[] { "Settings" }, "Recent Count", 0)]
        [WritableValue]
        public int Limit
        {
            get { return this.limit; }
            set
            {
                if (this.limit == value)
                    return;
                this.limit = value;
                this.OnPropertyChanged("Limit");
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
            // The descending order is added even when Limit is 0, so a zero limit still sorts but
            // sets no cap.
            statement.OrderBy.Add(this.getFullFieldName(statement, this.OnField), ORMResultOrder.Desc);
            if (this.Limit != 0)
                statement.Top = new int?(this.Limit);
        }
    }
}
