/*
 * Builds a report query that lists accounts together with the groups they belong to. Apply makes
 * the source table primary and inner-joins account_group_join on account_id, then entity_group on
 * group_id. It then selects every ORM-mapped Account field plus group_id. ReportFields adds a
 * matching Group Id column description to the base fields. Because both joins are inner joins,
 * accounts in no group are left out, and an account in several groups appears once per group.
 */
using System;
using System.Collections.Generic;

using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Data;

namespace TorveNor.Services.Core.ReportService.AccountFilters
{
    [Writable]
    public class AccountGroupDataSource : BaseORMReportSource<Account>
    {
        /// <summary>
        /// Table and column names used to build the two join conditions and the extra group column.
        /// </summary>
        private const string GROUP_TABLE = "entity_group";
        private const string ACCOUNT_GROUP_JOIN_TABLE = "account_group_join";
        private const string ACCOUNT_ID = "account_id";
        private const string GROUP_ID = "group_id";
        public AccountGroupDataSource()
        {
            this.ExposeActions = true;
        }

        #region BaseORMReportSource Methods
        public override void Apply(CompositeSelectStatement statement)
        {
            // Set primary table
            CompositeSelectStatement.TableDefinition jTable = new CompositeSelectStatement.TableDefinition(this.TableName);
            statement.PrimaryTable = jTable;
            jTable.AllFields = true;


            // join account
            string leftJoinTable = string.Format("{0}.{1}", this.TableName, ACCOUNT_ID);
            string rightJoinTable = string.Format("{0}.{1}", ACCOUNT_GROUP_JOIN_TABLE, ACCOUNT_ID);
            // The join condition reads TableName.account_id = account_group_join.account_id.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition(ACCOUNT_GROUP_JOIN_TABLE), new AndWhereSet(new FieldToFieldWhereCondition(leftJoinTable, rightJoinTable, QueryMatchType.Equals))));


            // join group
            string leftJoinGroupTable = string.Format("{0}.{1}", GROUP_TABLE, GROUP_ID);
            string rightJoinGroupTable = string.Format("{0}.{1}", ACCOUNT_GROUP_JOIN_TABLE, GROUP_ID);
            // This join refers to account_group_join, so it must follow the join that adds that
            // table.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition(GROUP_TABLE), new AndWhereSet(new FieldToFieldWhereCondition(leftJoinGroupTable, rightJoinGroupTable, QueryMatchType.Equals))));


            // add account fields
            AddFieldList(typeof(Account), statement);

            // add group fields
            statement.GetTableDefinition(GROUP_TABLE).Fields.Add(new CompositeSelectStatement.FieldDefinition(GROUP_ID, true));
        }

        /// <summary>
        /// Looks up the table by the Account type's ORM table name. It can only find a table
        /// already in the statement, which here means this.TableName has to equal that name.
        /// </summary>
        private void AddFieldList(Type tableType, CompositeSelectStatement jSelect)
        {
            string tableName = ORMEntityAttribute.Of(tableType).GetTableName(tableType);
            CompositeSelectStatement.FieldDefinitionCollection fieldsToRetrieve = jSelect.GetTableDefinition(tableName).Fields;

            DataMemberAccessor[] fields = DataUtilities.GetDataMemberAccessorsForClass(tableType, false, false, false);

            foreach (DataMemberAccessor field in fields)
            {
                // Members without an ORMFieldAttribute are not database columns and are skipped.
                ORMFieldAttribute fieldInfo = ORMFieldAttribute.Of(field);
                if (fieldInfo != null)
                {
                    fieldsToRetrieve.Add(new CompositeSelectStatement.FieldDefinition(fieldInfo.GetFieldName(field), true));
                }
            }
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get 
            { 
                List<ReportFieldData> baseReportFs = new List<ReportFieldData>();
                baseReportFs.AddRange(base.ReportFields);
                // The label is built from group_id by CapitalizeString, splitting on '_' and
                // joining with a space.
                baseReportFs.Add(new ReportFieldData(GROUP_TABLE, GROUP_ID, StringUtils.CapitalizeString(GROUP_ID, '_', " "), typeof(string)));
                return baseReportFs.ToArray();
            }
        }

        #endregion
    }
}
