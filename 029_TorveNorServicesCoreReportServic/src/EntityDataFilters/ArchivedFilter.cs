/*
 * Adds an optional condition on the archived column to a report's select statement, driven by the
 * ShowArchived setting. Both Apply overloads end in the one that takes a where set, so the
 * condition can go into the statement's top-level conditions or into a nested group the caller
 * passes in.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Utilities;
namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable()]
    public class ArchivedFilter : EntityFilterBase, TorveNor.Design.Report.ISqlReportFilterWithGroupSupport
    {
        private bool showArchived = false;

        protected override string OnField
        {
            get { return "archived"; }
        }
        [WritableValue()]
        [PropertyClassification(new string[] { "Settings" }, "Show archived", 0)]
        public bool ShowArchived
        {
            get { return showArchived; }
            set 
            {
                // Only a real change stores the value and raises the change notice; setting the
                // same value again does nothing.
                if (!(showArchived == value))
                {
                    showArchived = value;
                    this.OnPropertyChanged("ShowArchived");
                }
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            Apply(statement, statement.WhereConditions);
        }

        public void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet)
        {
            if (GetCurrentTableName(statement) == null)
                return;

            // When false, no condition is added, so archived rows are not excluded; when true,
            // only rows with archived equal to true remain.
            if (ShowArchived)
                whereSet.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, true));
        }
    }
}
