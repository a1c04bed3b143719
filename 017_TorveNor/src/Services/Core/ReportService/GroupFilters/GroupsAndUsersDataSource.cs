/*
 * Builds a query that lists accounts together with the names of their groups. It inner-joins
 * entity_account (alias acc) to account_group_join (agj) and then to entity_group (grp), so
 * accounts in no group and groups with no members are left out, and an account in two groups
 * appears twice. ReportFields merges the Account and Group field metadata and renames the group's
 * entity_name to group_name. Apply reads that list to choose the selected columns and maps
 * group_name back to entity_name. FilterApplies accepts only statements with no primary table yet,
 * because Apply replaces it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.ServiceLayer.Services.Accounts;

using System.Collections.Generic;

namespace TorveNor.Services.Core.ReportService.GroupFilters
{
    [Writable]
    public class GroupsAndUsersDataSource : ReportFilterSourceBase
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            if (statement == null)
            {
                statement = new CompositeSelectStatement();
            }

            // Overwrites any primary table already on the statement. The acc alias is what the
            // join conditions and the field table names refer to.
            statement.PrimaryTable = new CompositeSelectStatement.TableDefinition("entity_account");
            statement.PrimaryTable.AliasName = "acc";
            
            // The agj join must come before the grp join, because grp's ON condition compares
            // against agj.group_id.
            statement.JoinList.Add(GetAccountToGroupJoin());
            statement.JoinList.Add(GetGroupJoin());
            /*
            SELECT acc.*, grp.entity_name as group_name
            FROM entity_account AS acc INNER JOIN account_group_join AS agj ON acc.account_id = agj.account_id
            INNER JOIN entity_group AS grp ON grp.group_id = agj.group_id
             * */

            CompositeSelectStatement.TableDefinition groupTable = statement.GetTableDefinition("grp");
            // Field selection is driven by ReportFields, so a field added there is selected
            // automatically. Fields whose table name is neither grp nor acc are skipped.
            foreach(ReportFieldData field in ReportFields)
            {
                if(field.TableName == "grp")
                {
                    // group_name exists only in the renamed metadata. The real column is
                    // entity_name, selected under the alias group_name so it does not clash with
                    // the account's own entity_name.
                    if(field.Name == "group_name")
                    {
                        groupTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "group_name", true));
                    }
                    else
                    {
                        groupTable.Fields.Add(new CompositeSelectStatement.FieldDefinition(field.Name));
                    }
                }
                else if(field.TableName == "acc")
                {
                    statement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition(field.Name));
                }
            }
        }

        /// <summary>
        /// Joins entity_group as grp by matching grp.group_id to the link table's group_id.
        /// </summary>
        private CompositeSelectStatement.JoinDefinition GetGroupJoin()
        {
            CompositeSelectStatement.JoinType joinType = CompositeSelectStatement.JoinType.InnerJoin;
            CompositeSelectStatement.TableDefinition joinedTableDef = new CompositeSelectStatement.TableDefinition("entity_group", "grp");
            var onConditions = new[] {new FieldToFieldWhereCondition("grp.group_id", "agj.group_id", QueryMatchType.Equals) };
            var andSet = new AndWhereSet(onConditions);
            return new CompositeSelectStatement.JoinDefinition(joinType, joinedTableDef, andSet);
        }

        /// <summary>
        /// Joins the account-to-group link table as agj by matching the account_id of acc.
        /// </summary>
        private CompositeSelectStatement.JoinDefinition GetAccountToGroupJoin()
        {
            CompositeSelectStatement.JoinType joinType = CompositeSelectStatement.JoinType.InnerJoin;
            CompositeSelectStatement.TableDefinition joinedTableDef = new CompositeSelectStatement.TableDefinition("account_group_join", "agj");
            var onConditions = new[] { new FieldToFieldWhereCondition("acc.account_id", "agj.account_id", QueryMatchType.Equals) };
            var andSet = new AndWhereSet(onConditions);
            return new CompositeSelectStatement.JoinDefinition(joinType, joinedTableDef, andSet);
        }

        /// <summary>
        /// Both types expose an entity_name column, so one of them is renamed to keep the names
        /// distinct. For example, acc's entity_name keeps its name and is shown as "Account Name",
        /// while grp's becomes group_name, shown as "Group Name".
        /// </summary>
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fieldData = new List<ReportFieldData>();
                fieldData.AddRange(ReportFieldsHelper.GetReportFieldDataForTypeAndTable(typeof(Account), "acc"));
                fieldData.AddRange(ReportFieldsHelper.GetReportFieldDataForTypeAndTable(typeof(Group), "grp"));

                foreach (ReportFieldData data in fieldData)
                {
                    if (data.Name == "entity_name")
                    {
                        // Only acc and grp entries are in the list, so the else branch handles the
                        // group's field.
                        if (data.TableName == "acc")
                        {
                            data.DefaultDisplayName = "Account Name";
                        }
                        else
                        {
                            data.Name = "group_name";
                            data.DefaultDisplayName = "Group Name";
                        }
                    }
                }
                return fieldData.ToArray();
            }
        }
        
        /// <summary>
        /// Accepts an empty statement, meaning one with no primary table or a blank table name. Any
        /// statement that already has a primary table is rejected.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable == null || string.IsNullOrEmpty(jSelect.PrimaryTable.TableName);
        }
    }
}
