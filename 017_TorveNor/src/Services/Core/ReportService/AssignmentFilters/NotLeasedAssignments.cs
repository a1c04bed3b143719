/*
 * Filters report rows after the query by the lease state of each row's assignment. Applies accepts
 * a report definition only if one of its available fields is named assignment_id. IncludeRow then
 * checks that column in each row against the object lock service. LeaseFilterType picks the rule
 * and starts at Unleased.
 */
using System;
using System.Data;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ObjectLockService;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    [AutoRegisterReportElement("Leased", new string[] { "Assignment Filters" })]
    public class NotLeasedAssignments : AbstractCustomFilter
    {
        [WritableValue]
        private LeaseFilterType leaseFilterType = LeaseFilterType.Unleased; 
        [PropertyClassification("Lease Type")]
        public LeaseFilterType LeaseFilterType
        {
            get
            {
                return this.leaseFilterType;
            }
            set
            {
                this.leaseFilterType = value;
            }
        }

        public override bool Applies(ReportDefinition definition)
        {
            ReportFieldData assignmentIdData = definition.GetAvailableFields(true).FirstOrDefault(c => c.Name == "assignment_id");

            if (assignmentIdData == null)
            {
                return false;
            }
            return true;
        }

        public override bool IncludeRow(DataRow row)
        {
            if (this.LeaseFilterType == LeaseFilterType.All)
            {
                return true;
            }

            // The as cast yields null for a database null or a non-string value, and such rows are
            // kept rather than dropped.
            string assignmentId = row["assignment_id"] as string;
            if (assignmentId == null)
            {
                return true;
            }

            if (this.LeaseFilterType == LeaseFilterType.Unleased)
            {
                // Unleased keeps a row only when the assignment is not locked, and the check is
                // made under the root user context.
                return !ObjectLockService.Instance.IsLocked(UserContextHolder.GetRootUserContext(), assignmentId);
            }
            else
            {
                // Any mode other than All or OnlyNotLeased keeps unlocked rows and rows locked by
                // the current user.
                return !ObjectLockService.Instance.IsLocked(UserContextHolder.GetRootUserContext(), assignmentId) || ObjectLockService.Instance.IsLockedByMe(UserContextHolder.GetCurrent(), assignmentId);
            }
        }
    }
}
