/*
 * Optionally limits an assignment report to rows whose is_current column is true, controlled by a
 * ShowOnlyCurrent setting that is on by default.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class CurrentAssignments : BaseORMReportFilter<Assignment>
    {
        private const string IS_CURRENT = "is_current";

        /// <summary>
        /// This private field holds the stored value; ShowOnlyCurrent only wraps it for editing.
        /// </summary>
        [WritableValue]
        private bool ShowCurrent = true;

        public override void Apply(CompositeSelectStatement statement)
        {
            // When the setting is off, Apply adds nothing, so both current and past assignments
            // pass.
            if (ShowOnlyCurrent)
            {
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(string.Format("{0}.{1}", this.TableName, IS_CURRENT), QueryMatchType.Equals, true));
            }
        }

        [PropertyClassification(new[] { "Settings" }, "Show current", 1)]
        public bool ShowOnlyCurrent
        {
            get { return this.ShowCurrent; }
            set
            {
                // A change notification is raised only when a new value is set.
                if (ShowCurrent != value)
                {
                    ShowCurrent = value;
                    OnPropertyChanged("ShowOnlyCurrent");
                }
            }
        }
    }
}
