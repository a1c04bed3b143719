/*
 * Limits an assignment report to current assignments. When ShowOnlyCurrent is set, Apply adds the
 * condition is_current equals true on the assignment table; when it is cleared, Apply adds
 * nothing.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class CurrentAssignments : BaseORMReportFilter<Assignment>
    {
        private const string IS_CURRENT = "is_current";

        public override void Apply(CompositeSelectStatement statement)
        {
            if (ShowOnlyCurrent)
            {
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(string.Format("{0}.{1}", TableName, IS_CURRENT), QueryMatchType.Equals, true));
            }
        }

        [WritableValue]
        private bool ShowCurrent = true;

        [PropertyClassification(new string[] { "Settings" }, "Show current", 1)]
        public bool ShowOnlyCurrent
        {
            get
            {
                return ShowCurrent;
            }
            set
            {
                if (ShowCurrent != value)
                {
                    ShowCurrent = value;
                    OnPropertyChanged("ShowOnlyCurrent");
                }
            }
        }

    }
}
