/*
 * Keeps the group_link_xref table in step with changes to groups and group links, and reads target
 * groups back from it. Every method creates a fresh DynamicORM. The change hooks either delete
 * rows directly or call a stored procedure, passing IDs through KeyFieldConverter, while
 * TargetGroupIds runs a select. GroupLink calls OnAddGroupLink after saving and OnDeleteGroupLink
 * after deleting.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class GroupLinkXref
    {
        public static string TableName = "group_link_xref";
        static Log log = new Log("GroupLinkXref");


        /// <summary>
        /// Removes every cross-reference row in which the group appears on either side, target or
        /// publishing, using a single OR condition.
        /// </summary>
        public static void OnDeleteGroup(string group_id)
        {
            DeleteStatement delete = new DeleteStatement();
            delete.TableName = TableName;
            delete.WhereSets.Add(
                new OrWhereSet(
                    new FieldWhereCondition("target_group_id", QueryMatchType.Equals, group_id) { FieldConverter = new KeyFieldConverter() },
                    new FieldWhereCondition("publishing_group_id", QueryMatchType.Equals, group_id) { FieldConverter = new KeyFieldConverter() }
                    )
                );

            DynamicORM orm = new DynamicORM();
            orm.RunUpdateQuery(delete);
        }

        /// <summary>
        /// Parameter names differ per procedure (gr_id here, g_id for add, gl_id for links) and
        /// must match the names the procedures declare.
        /// </summary>
        public static void OnUndeleteGroup(string group_id)
        {
            DynamicORM orm = new DynamicORM();
            orm.RunUpdateQuery(
                new ExecuteStoredProcedureNoReturn("OnUndeleteGroup",
                new ProcedureParam("gr_id", group_id, typeof(string)) { TypeConverter = new KeyFieldConverter() }
                )
                );
        }

        public static void OnAddGroup(string group_id)
        {
            DynamicORM orm = new DynamicORM();
            orm.RunUpdateQuery(
                new ExecuteStoredProcedureNoReturn("OnAddGroup",
                new ProcedureParam("g_id", group_id, typeof(string)) { TypeConverter = new KeyFieldConverter() }
                )
                );
        }

        public static void OnAddGroupLink(string id)
        {
            DynamicORM orm = new DynamicORM();
            orm.RunUpdateQuery(
                new ExecuteStoredProcedureNoReturn("OnAddGroupLink",
                new ProcedureParam("gl_id", id, typeof(string)) { TypeConverter = new KeyFieldConverter() }
                )
                );
        }

        /// <summary>
        /// This takes the two group IDs instead of a link ID, so it still works when called after
        /// the link row has been deleted, as GroupLink.AfterDelete does.
        /// </summary>
        public static void OnDeleteGroupLink(string publishing_id, string target_id)
        {
            DynamicORM orm = new DynamicORM();
            orm.RunUpdateQuery(
                new ExecuteStoredProcedureNoReturn("OnDeleteGroupLink",
                new ProcedureParam("target_id", target_id, typeof(string)) { TypeConverter = new KeyFieldConverter() },
                new ProcedureParam("publishing_id", publishing_id, typeof(string)) { TypeConverter = new KeyFieldConverter() }
                )
                );
        }


        /// <summary>
        /// Returns the distinct target group IDs linked from the given publishing group, leaving
        /// out rows where a group targets itself. For example, with rows (P,A), (P,A), (P,P) and
        /// (Q,B), querying P gives [A].
        /// </summary>
        public static string[] TargetGroupIds(string groupId)
        {
            string tableName = GroupLinkXref.TableName;

            SimpleSelectStatement selectStatement = new SimpleSelectStatement(
                tableName,
                new AbstractWhereSet[]
                {
                    new AndWhereSet(
                        new WhereCondition[] { 
                            new FieldWhereCondition(
                                "publishing_group_id",
                                QueryMatchType.Equals,
                                groupId
                            ) { FieldConverter = new KeyFieldConverter() },
                            new FieldWhereCondition(
                                "target_group_id",
                                QueryMatchType.DoesNotEqual,
                                groupId
                            ) { FieldConverter = new KeyFieldConverter() }
                        }
                    )
                },
                new List<string>(
                    new String[] { 
                        "target_group_id"
                    }
                )
            );
            DynamicORM orm = new DynamicORM();
            DataSet ds = orm.RunQuery(selectStatement);

            List<string> returnResult = new List<string>();
            // A null or table-less result gives an empty array rather than null.
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // Each row is expected to hold a string in target_group_id, because the value
                    // is cast directly.
                    returnResult.Add((string)row["target_group_id"]);
                }
            }
            return returnResult.Distinct().ToArray();
        }
    }
}
