/*
 * Builds raw SQL that maps each assignment to the accounts it effectively reaches, and defines the
 * data contract used to change an assignment's assignees. Both xref builders union four sources:
 * accounts assigned directly, group assignments expanded to group members, role assignments
 * expanded to role accounts, and role groups expanded to their members. They then subtract with
 * EXCEPT the pairs listed in the account and group exclusion tables that the ExcludeAssignTo
 * entities store. One builder covers all assignments and the other filters every branch to one
 * escaped assignment ID. The no-lock hint is inserted only when the driver supports
 * read-uncommitted and the NoLockReads setting is on.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public static class AssignmentSQLHelper
    {
        #region Table and field names
        public const string XREF_TABLE = "account_assignment_xref";
        public const string XREF_EXCLUDE_TABLE = "account_assignment_exclude_xref";
        public const string ASSIGNMENT_ID_FIELD = "assignment_id";
        #endregion

        /// <summary>
        /// Returns (assignment_id, account_id) pairs for every assignment. A group assignment
        /// reaches the members of the assigned group itself. Through group_link_xref, it also
        /// reaches the members of any publishing group linked to that target group. UNION removes
        /// duplicates, so an account reached both directly and through a group appears once.
        /// </summary>
        public static String GetSQLForAssignmentXref()
        {
            // Stays empty unless both conditions below hold, so the query text differs only by the
            // inserted hint.
            String readUncommited = "";
            if (DynamicORM.DatabaseDriver.DoesSupportReadUncommited && Settings.GetSettings().NoLockReads)
            {
                // The surrounding spaces keep the hint apart from the table name before it and the
                // alias or comma after it.
                readUncommited = " (nolock) ";
            }
            // Each fragment ends with a newline so adjacent pieces never run together. EXCEPT is
            // appended last and has the same precedence as UNION, so it subtracts from the result
            // of the whole union chain, not just the final SELECT.
            return " SELECT assignment_id, account_id FROM" + System.Environment.NewLine +
                                               "    assigned_to_account " + readUncommited + System.Environment.NewLine +
                                               " UNION" + System.Environment.NewLine +
                                               " SELECT ag.assignment_id, gj.account_id " + System.Environment.NewLine +
                                               " FROM" + System.Environment.NewLine +
                                               "    assigned_to_group ag" + readUncommited + "," + System.Environment.NewLine +
                                               "    account_group_join gj" + readUncommited + System.Environment.NewLine +
                                               " WHERE ag.group_id = gj.group_id" + System.Environment.NewLine +
                                               " UNION " + System.Environment.NewLine +
                                               " SELECT pgi.assignment_id, account_id from account_group_join aj inner join " + System.Environment.NewLine +
                                               " (SELECT ag.assignment_id, publishing_group_id from assigned_to_group ag inner join group_link_xref aj on target_group_id = ag.group_id ) as pgi on aj.group_id = pgi.publishing_group_id " + System.Environment.NewLine +
                                               " UNION" + System.Environment.NewLine +
                                               " SELECT ar.assignment_id, arc.account_id" + System.Environment.NewLine +
                                               " FROM assigned_to_role ar" + readUncommited + "," + System.Environment.NewLine +
                                               " assignment_role_account_join arc" + readUncommited + System.Environment.NewLine +
                                               " WHERE ar.assigned_to_role=arc.assignment_role_id" + System.Environment.NewLine +
                                               " UNION" + System.Environment.NewLine +
                                               " SELECT ar.assignment_id,ag.account_id from" + System.Environment.NewLine +
                                               " assigned_to_role ar " + readUncommited + "," + System.Environment.NewLine +
                                               " assignment_role_group_join argj " + readUncommited + "," + System.Environment.NewLine +
                                               " account_group_join ag" + readUncommited + System.Environment.NewLine +
                                               " WHERE ar.assigned_to_role=argj.assignment_role_id and argj.group_id=ag.group_id" + System.Environment.NewLine +
                                               GetExceptWithExcludeXRef();
        }

        /// <summary>
        /// Same shape as GetSQLForAssignmentXref, but every branch is filtered to assignmentId.
        /// Here the group and role-group branches resolve accounts only through group_link_xref,
        /// from the target group to the members of its publishing group. The exclusion subquery is
        /// not filtered by assignment, but EXCEPT removes only matching (assignment_id, account_id)
        /// pairs, so other assignments' exclusions leave this result unchanged.
        /// </summary>
        public static String GetSQLAssignmentXrefForAssignment(String assignmentId)
        {
            String readUncommited = "";
            if (DynamicORM.DatabaseDriver.DoesSupportReadUncommited && Settings.GetSettings().NoLockReads)
            {
                readUncommited = " (nolock) ";
            }
            // The ID is embedded as a quoted literal in four WHERE clauses, so it is escaped once
            // and reused.
            String escapedAssignmentId = EscapeSqlLiteral(assignmentId);
            return " SELECT assignment_id, account_id FROM" + System.Environment.NewLine +
                                               "    assigned_to_account " + readUncommited + System.Environment.NewLine +
                                               " WHERE assignment_id = '" + escapedAssignmentId + "'" + System.Environment.NewLine +
                                               " UNION" + System.Environment.NewLine +
                                               " SELECT ag.assignment_id, gj.account_id " + System.Environment.NewLine +
                                               " FROM" + System.Environment.NewLine +
                                               "    assigned_to_group ag" + readUncommited + "," + System.Environment.NewLine +
                                               "    account_group_join gj" + readUncommited + "," + System.Environment.NewLine +
                                               "    group_link_xref gl" + readUncommited + System.Environment.NewLine +
                                               " WHERE ag.group_id = gl.target_group_id and gl.publishing_group_id = gj.group_id" + System.Environment.NewLine +
                                               " AND ag.assignment_id = '" + escapedAssignmentId + "'" + System.Environment.NewLine +
                                               " UNION" + System.Environment.NewLine +
                                               " SELECT ar.assignment_id, arc.account_id" + System.Environment.NewLine +
                                               " FROM assigned_to_role ar" + readUncommited + "," + System.Environment.NewLine +
                                               "assignment_role_account_join arc" + readUncommited + System.Environment.NewLine +
                                               " WHERE ar.assigned_to_role=arc.assignment_role_id" + System.Environment.NewLine +
                                               " AND ar.assignment_id = '" + escapedAssignmentId + "'" + System.Environment.NewLine +
                                               " UNION" + System.Environment.NewLine +
                                               " SELECT ar.assignment_id,ag.account_id from" + System.Environment.NewLine +
                                               " assigned_to_role ar " + readUncommited + "," + System.Environment.NewLine +
                                               " assignment_role_group_join argj " + readUncommited + "," + System.Environment.NewLine +
                                               " account_group_join ag " + readUncommited + "," + System.Environment.NewLine +
                                               " group_link_xref gl" + readUncommited + System.Environment.NewLine +
                                               " WHERE ar.assigned_to_role=argj.assignment_role_id and argj.group_id=  gl.target_group_id  and gl.publishing_group_id = ag.group_id" + System.Environment.NewLine +
                                               " AND ar.assignment_id = '" + escapedAssignmentId + "'" + System.Environment.NewLine +
                                               GetExceptWithExcludeXRef();
        }

        /// <summary>
        /// Doubles every single quote so the value cannot end its quoted literal early: a'b becomes
        /// a''b. A null value is returned as null.
        /// </summary>
        private static String EscapeSqlLiteral(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The parentheses make EXCEPT take the exclusion query, with its own UNIONs, as one
        /// operand.
        /// </summary>
        private static String GetExceptWithExcludeXRef()
        {
            return "EXCEPT (" + GetExcludeXRef() + ")";
        }

        /// <summary>
        /// Lists the pairs to exclude: accounts excluded directly, members of excluded groups, and
        /// members of publishing groups linked to an excluded target group. This mirrors how group
        /// assignments are expanded. No lock hint is applied here.
        /// </summary>
        private static String GetExcludeXRef()
        {
            return @"SELECT assignment_id, account_id from assign_to_account_exclude aex 
                     UNION
                     SELECT ag.assignment_id, gj.account_id FROM assign_to_group_exclude ag, account_group_join gj
                     WHERE ag.group_id = gj.group_id
                     UNION 
                     SELECT pgi.assignment_id, account_id from account_group_join aj inner join 
                     (SELECT ag.assignment_id, publishing_group_id from assign_to_group_exclude ag 
                     inner join group_link_xref aj on target_group_id = ag.group_id ) as pgi on aj.group_id = pgi.publishing_group_id";
        }

        /// <summary>
        /// Returns (account_id, related account) pairs from account_relation. Relations to a single
        /// account are kept when to_account_id is not empty. Relations to a group are expanded to
        /// each member account of that group.
        /// </summary>
        public static String GetManagerAccounts()
        {
            return @"SELECT account_id, to_account_id
                        FROM account_relation WHERE to_account_id <> ''
                        UNION
                        SELECT account_relation.account_id, account_group_join.account_id
                        FROM account_relation
                        inner join account_group_join on account_group_join.group_id = account_relation.to_group_id";

        }
    }

    /// <summary>
    /// Data contract carrying a requested change of assignees (accounts, groups, roles), folder
    /// rights, priority and notification text. A member the sender omits deserializes to its
    /// default, so any array may be null.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ChangeAssignmentDto
    {
        [System.Runtime.Serialization.DataMember]
        public string[] AccountIDs { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string[] GroupIDs { get; set; }
        /// <summary>
        /// Values of AssignmentFolderRights; AssignmentFolderRightsHelper.GetAll lists every
        /// defined one.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public AssignmentFolderRights[] Permissions { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string[] Roles { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Priority { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string NotificationMessage { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool NotifyOnlyNewAssignees { get; set; }
    }
}
