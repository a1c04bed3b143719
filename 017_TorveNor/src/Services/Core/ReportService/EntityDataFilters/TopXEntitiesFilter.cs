/*
 * Report filter that limits the statement's result set to Count rows through MaxResultSetSize,
 * with no ordering of its own.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class TopXEntitiesFilter : EntityFilterBase
    {
        /// <summary>
        /// Starts at 0, the same value that ResetToDefault sets.
        /// </summary>
        private int count;

        protected override string OnField
        {
            get { return "created_on_date"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var currentTableName = GetCurrentTableName(statement);
            if (currentTableName == null)
            {
                return;
            }

            // Count is copied as it is, including 0 or a negative value. With no current table,
            // the size is left unchanged.
            statement.MaxResultSetSize = Count;
        }


        [PropertyClassification(new[] { "Settings" }, "Count", 0)]
        [WritableValue]
        public int Count
        {
            get { return count; }
            set
            {
                if (count != value)
                {
                    count = value;
                    OnPropertyChanged("Count");
                }
            }
        }


        public override void ResetToDefault()
        {
            Count = 0;
        }
    }
}
