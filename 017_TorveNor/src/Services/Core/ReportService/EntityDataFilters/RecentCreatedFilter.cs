/*
 * Report filter that orders rows by created_on_date, newest first, and caps the result at Limit
 * rows through the statement's Top value.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class RecentCreatedFilter : EntityFilterBase
    {
        /// <summary>
        /// A new filter starts at 20, so it returns the 20 newest rows. ResetToDefault sets 0
        /// instead.
        /// </summary>
        private int limit = 20;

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

            statement.OrderBy.Add(getFullFieldName(statement, OnField), ORMResultOrder.Descending);
            // A Limit of 0 keeps the descending order but leaves Top as it was, so no cap is set
            // here.
            if (Limit != 0)
            {
                statement.Top = Limit;
            }
        }


        [PropertyClassification(new[] {"Settings"}, "Recent Count", 0)]
        [WritableValue]
        public int Limit
        {
            get { return limit; }
            set
            {
                if (limit != value)
                {
                    limit = value;
                    OnPropertyChanged("Limit");
                }
            }
        }


        public override void ResetToDefault()
        {
            Limit = 0;
        }
    }
}
