/*
 * Joins assignments onto a report whose statement already holds a table with a state column, so
 * each row can carry its attached assignments. FilterApplies accepts a statement only when such a
 * table exists and the assignment table is not yet present. Apply takes the first table with a
 * state field, finds its ORM type and key, and inner-joins the assignment table where that key
 * equals the assignment's folder id. It can also require the assignment's valid state to equal the
 * row's current state. It then left-joins the cross-reference and, unless the account table is
 * primary, the account table, and selects every mapped assignment column plus account email and
 * id.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Services.Core.ReportService.FolderFilters;
using TorveNor.Utilities.Data;
using System;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class AssignmentToBeJoint : ReportFilterSourceBase
    {
        private const string XREF_TABLE = "account_assignment_xref";
        private const string ACCOUNT_TABLE = "entity_account";
        private const string ACCOUNT_FIELD = "email_address";
        private const string XREF_FIELD = "assignment_id";
        private const string ACCOUNT_ID = "account_id";

        /// <summary>
        /// Resolved once per instance from the ORM mapping of Assignment; every join, condition and
        /// field added below is qualified with it.
        /// </summary>
        private string extensionTable = ORMEntityAttribute.Of(typeof(Assignment)).GetTableName(typeof(Assignment));
        /// <summary>
        /// Defaults to true, so new instances keep only assignments that are valid in the row's
        /// present state.
        /// </summary>
        private bool onlyPresentState = true;

        public AssignmentToBeJoint()
        {
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // With no primary table there is nothing to join onto, so the statement is returned
            // untouched.
            if (statement.PrimaryTable == null)
            {
                return;
            }

            // When several tables carry a state field, only the first one GetTablesWithField
            // returns is used for the join.
            CompositeSelectStatement.TableDefinition[] stateTable = statement.GetTablesWithField("state");

            // This check and the two that follow throw rather than return: there is no state
            // table, no ORM type for that table's name, or no primary key on the type.
            if (stateTable.Length == 0)
            {
                throw new Exception("Statement doesnot contain any table with field state");
            }

            Type fromType = new ORMEntityAttribute().GetTypeFromTableName(stateTable[0].TableName);

            if(fromType == null)
            {
                throw new Exception("Table does not have a corresponding ORM type");
            }

            string primaryKeyName = ORMEntityAttribute.Of(fromType).GetKeyName(fromType);

            if (string.IsNullOrEmpty(primaryKeyName))
            {
                throw new Exception("Table does not contain any primary key");
            }

            // The condition carries a KeyFieldConverter for comparing the state table's primary
            // key with entity_folder_id; because this is an inner join, rows with no matching
            // assignment are dropped.
            WhereCondition assignmentCondition = new FieldToFieldWhereCondition(string.Format("{0}.{1}", stateTable[0].TableName, primaryKeyName), string.Format("{0}.{1}", extensionTable, "entity_folder_id"), QueryMatchType.Equals) { FieldConverter = new KeyFieldConverter() };
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition(extensionTable), new AndWhereSet(assignmentCondition)));
            
            if (OnlyPresentState)
            {
                // This compares the assignment's valid_only_in_folder_state with the row's state
                // as a where condition, so an assignment valid in one state is dropped for a row
                // that is currently in another.
                statement.WhereConditions.WhereConditions.Add(new FieldToFieldWhereCondition(string.Format("{0}.{1}", extensionTable, "valid_only_in_folder_state"), string.Format("{0}.state", stateTable[0].TableName), QueryMatchType.Equals));
            }

            string tableField = string.Format("{0}.{1}", extensionTable, XREF_FIELD);
            string xrefField = string.Format("{0}.{1}", XREF_TABLE, XREF_FIELD);

            CompositeSelectStatement.TableDefinition table = new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), XREF_TABLE){IsSubQuery = true};
            // With AllFields off the subquery contributes only the join and no selected columns.
            table.AllFields = false;
            // Left join keeps every assignment, once per matching xref row, which can repeat the same assignment; Distinct below
            // removes exact duplicate rows.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, table, new AndWhereSet(new FieldToFieldWhereCondition(tableField, xrefField, QueryMatchType.Equals))));

            // When the account table is already the primary table it is not joined a second time,
            // and its email and id fields are not added here.
            if (statement.PrimaryTable.TableName != ACCOUNT_TABLE)
            {
                string toAccountTableField = string.Format("{0}.{1}", XREF_TABLE, ACCOUNT_ID);
                string accountTableAccountIdField = string.Format("{0}.{1}", ACCOUNT_TABLE, ACCOUNT_ID);
                statement.JoinList.Add(
                    new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.LeftJoin,
                        new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE, ACCOUNT_TABLE),
                    new AndWhereSet(new FieldToFieldWhereCondition(toAccountTableField, accountTableAccountIdField, QueryMatchType.Equals))));

                // The lookup finds the account join just added, which is registered under the
                // alias ACCOUNT_TABLE.
                CompositeSelectStatement.TableDefinition accountTable = statement.GetTableDefinition(ACCOUNT_TABLE);
                CompositeSelectStatement.FieldDefinitionCollection accountTableFields = accountTable.Fields;
                accountTableFields.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_FIELD, false));
                accountTableFields.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_ID, false));
            }
            // The assignment table definition exists because of the inner join added earlier in
            // this method.
            CompositeSelectStatement.FieldDefinitionCollection fields = statement.GetTableDefinition(extensionTable).Fields;
            statement.Distinct = true;
            
            // Every assignment member with an ORM field attribute becomes a selected column;
            // members without one are skipped.
            foreach (DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(typeof(Assignment), true, false, false))
            {
                ORMFieldAttribute orm = ORMFieldAttribute.Of(dma);
                if (orm != null)
                {
                    fields.Add(new CompositeSelectStatement.FieldDefinition(orm.GetFieldName(dma), false));
                }
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // A statement without a state column has nothing for Apply to join against.
            if (!jSelect.TablesExistWithField("state"))
                return false;
            // Declining when the assignment table is already in the statement keeps Apply from
            // adding it a second time.
            if (jSelect.TableExists(extensionTable))
                return false;
            return true;
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Only Present State", 1)]
        public bool OnlyPresentState
        {
            get
            {
                return onlyPresentState;
            }
            set
            {
                // The setter assigns and notifies every time, even when the value is unchanged.
                onlyPresentState = value;
                OnPropertyChanged("OnlyPresentState");
            }
        }

        protected string ExtensionTable
        {
            get { return extensionTable; }
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                IEnumerable<DataMemberAccessor> accessors = DataUtilities.GetDataMemberAccessorsForClass(typeof(Assignment), false, false, false);

                List<ReportFieldData> data = new List<ReportFieldData>();

                foreach (DataMemberAccessor dma in accessors)
                {
                    ORMFieldAttribute orm = ORMFieldAttribute.Of(dma);

                    if (orm != null)
                    {
                        // The display label uses the override name when a PropertyClassification
                        // attribute is present, and otherwise the database field name; the field
                        // key stays the database name either way.
                        PropertyClassificationAttribute propertyClass = PropertyClassificationAttribute.Of(dma.Target);

                        string memberName = orm.GetFieldName(dma);
                        
                        string rawName = (propertyClass == null) ? memberName : propertyClass.OverridePropertyName;
                        
                        // Enum members are reported with type string rather than their enum type.
                        Type dataType = (dma.DataType.IsEnum) ? typeof(string) : dma.DataType;

                        data.Add(new ReportFieldData(ExtensionTable, memberName, StringUtils.CapitalizeString(rawName, '_', " "), dataType));
                    }
                }

                // The account columns are listed in every case, since Apply either joins the
                // account table or finds it as the primary table.
                data.Add(new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_FIELD, StringUtils.CapitalizeString(ACCOUNT_FIELD, '_', " "), typeof(string)));
                data.Add(new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_ID, StringUtils.CapitalizeString(ACCOUNT_ID, '_', " "), typeof(string)));

                return data.ToArray();
            }
        }

        public override string ToString()
        {
            // The display name is the Assignment type name split at camel-case boundaries.
            string typeName = typeof(Assignment).Name;
            return StringUtils.SplitCamelCaseString(typeName, false);

        }
    }
}
