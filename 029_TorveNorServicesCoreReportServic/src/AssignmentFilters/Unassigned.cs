/*
 * When ShowUnassigned is on, limits assignments to those whose is_assigned column is false or
 * null; when it is off, Apply adds no condition.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class Unassigned : BaseORMReportFilter<Assignment>
    {
        private const string IS_ASSIGNED = "is_assigned";
        
        public override void Apply(CompositeSelectStatement statement)
        {
            // With the setting off, the method returns before touching the statement, so the
            // report is left unfiltered.
            if (ShowUnassigned == false) return;
            
            string leaseToIdField = $"{this.TableName}.{IS_ASSIGNED}";
            OrWhereSet isAssignedSet = new OrWhereSet();
            isAssignedSet.WhereConditions.Add(new FieldWhereCondition(leaseToIdField, QueryMatchType.Equals, false));
            // A null is_assigned also counts as unassigned, because an equality test against false
            // alone would not match null rows.
            isAssignedSet.WhereConditions.Add(new FieldWhereCondition(leaseToIdField, QueryMatchType.IsNull, null));
            statement.WhereConditions.WhereConditions.Add(isAssignedSet);
        }

        /// <summary>
        /// Starts as false, so the filter has no effect until the setting is turned on.
        /// </summary>
        private bool showUnassigned = false;
        [PropertyClassification(new []{"Settings"}, "Show unassigned", 1)]
        [WritableValue]
        public bool ShowUnassigned
        {
            get { return showUnassigned; }
            set { if(showUnassigned != value) { showUnassigned = value; OnPropertyChanged("ShowUnassigned"); } }
        }
    }
}
