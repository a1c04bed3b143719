/*
 * Filters report rows by the lease state of their assignment after the query has run, checking
 * each row's assignment_id against the object lock service. It is registered as the Leased element
 * under Assignment Filters and applies to any report that offers an assignment_id field. The
 * LeaseFilterType setting selects All, Unleased, or another mode that also keeps rows the caller
 * has locked.
 */
using System;
using System.Data;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ObjectLockService;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [AutoRegisterReportElement("Leased", new[] { "Assignment Filters" })]
    [Writable]
    public class NotLeasedAssignments : AbstractCustomFilter
    {
        // Defaults to Unleased, so a newly added filter hides every locked row.
        [WritableValue] private LeaseFilterType leaseFilterType = LeaseFilterType.Unleased;

        [PropertyClassification("Lease Type")]
        public LeaseFilterType LeaseFilterType
        {
            get => leaseFilterType;
            set => leaseFilterType = value;
        }

        public override bool Applies(ReportDefinition definition)
        {
            // Checked by field name only, so any report exposing assignment_id qualifies, whatever
            // its source.
            return definition.GetAvailableFields().FirstOrDefault(c => c.Name == "assignment_id") != null;
        }

        public override bool IncludeRow(DataRow row)
        {
            if (LeaseFilterType == LeaseFilterType.All) return true;

            // A value that is not a string, such as DBNull, becomes null here, and the row is kept
            // without a lock check.
            var fieldValue = row["assignment_id"] as string;
            if (fieldValue is null) return true;

            // Unleased keeps only unlocked rows; the other choice also keeps rows locked by the
            // caller. "By me" is checked under the current user context, not the root one.
            return LeaseFilterType == LeaseFilterType.Unleased
                ? !ObjectLockService.Instance.IsLocked(UserContextHolder.GetRootUserContext(), fieldValue)
                : !ObjectLockService.Instance.IsLocked(UserContextHolder.GetRootUserContext(), fieldValue)
                  || ObjectLockService.Instance.IsLockedByMe(UserContextHolder.GetCurrent(), fieldValue);
        }
    }
}
