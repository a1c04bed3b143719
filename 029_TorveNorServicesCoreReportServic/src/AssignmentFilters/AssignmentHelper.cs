/*
 * Builds a SQL query that lists every assignment_id and account_id pair reachable through five
 * routes: direct account assignment, group membership, groups linked by group_link_xref, role
 * accounts and role groups. A nolock table hint is spliced after most table names when the
 * database driver and settings allow it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    public class AssignmentHelper
    {
        public static string GetSQLForAssignmentXref()
        {
            // The hint stays empty unless the driver supports read-uncommitted and the NoLockReads
            // setting is on.
            string withNoLock = "";
            if (DynamicORM.DatabaseDriver.DoesSupportReadUncommited && Settings.GetSettings().NoLockReads)
                withNoLock = " (nolock) ";

            // UNION drops duplicate pairs, so an account reached by several routes yields one row
            // per assignment.
            string sql = @" SELECT assignment_id, account_id FROM
    assigned_to_account " + withNoLock + @"
 UNION
 SELECT ag.assignment_id, gj.account_id 
 FROM
    assigned_to_group ag" + withNoLock + "," + @"
    account_group_join gj" + withNoLock + @"
 WHERE ag.group_id = gj.group_id
 UNION 
 SELECT pgi.assignment_id, account_id from account_group_join aj inner join 
 (SELECT ag.assignment_id, publishing_group_id from assigned_to_group ag inner join group_link_xref aj on target_group_id = ag.group_id ) as pgi on aj.group_id = pgi.publishing_group_id 
 UNION
 SELECT ar.assignment_id, arc.account_id
 FROM assigned_to_role ar" + withNoLock + "," + @"
 assignment_role_account_join arc" + withNoLock + @"
 WHERE ar.assigned_to_role=arc.assignment_role_id
 UNION
 SELECT ar.assignment_id,ag.account_id from
 assigned_to_role ar " + withNoLock + "," + @"
 assignment_role_group_join argj " + withNoLock + "," + @"
 account_group_join ag" + withNoLock + @"
 WHERE ar.assigned_to_role=argj.assignment_role_id and argj.group_id=ag.group_id
";
    return sql;
}
    }
}
