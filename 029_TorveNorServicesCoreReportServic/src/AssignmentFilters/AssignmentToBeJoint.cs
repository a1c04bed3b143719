/*
 * Attaches assignments to a report whose statement already has a table with a state column, acting
 * as both filter and field source. FilterApplies offers it only when such a table exists and the
 * assignment table is not yet joined. Apply then inner-joins the assignments whose
 * entity_folder_id matches that table's primary key, optionally only those valid in the row's
 * current state. It also links each assignment to its accounts through the cross-reference
 * subquery and entity_account. ReportFields lists the ORM-mapped Assignment columns plus the
 * account email address and id.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Linq;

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
        /// Resolved once per instance from the Assignment ORM mapping; every join condition and
        /// field lookup in Apply uses this name for the assignment table.
        /// </summary>
        private string extensionTable = ORMEntityAttribute.Of(typeof(Assignment)).GetTableName(typeof(Assignment));

        public override void Apply(CompositeSelectStatement statement)
        {
            // Without a primary table there is nothing to join onto, so the statement is left
            // unchanged.
            if (statement.PrimaryTable == null)
                return;

            // When several tables carry a state column, only the first one returned is joined
            // against.
            CompositeSelectStatement.TableDefinition[] primaryTableDefinition = statement.GetTablesWithField("state");
            if (primaryTableDefinition.Length < 1)
                throw new Exception("Statement doesnot contain any table with field state");

            // The checks here and below throw instead of skipping, because FilterApplies confirms
            // only that a state column exists, not that the table maps to an ORM type with a key.
            Type tableType = new ORMEntityAttribute().GetTypeFromTableName(primaryTableDefinition[0].TableName);
            if (tableType == null)
                throw new Exception("Table does not have a corresponding ORM type");

            string tableKeyName = ORMEntityAttribute.Of(tableType).GetKeyName(tableType);
            if (string.IsNullOrEmpty(tableKeyName))
                throw new Exception("Table does not contain any primary key"); 

            string primaryTableKey = string.Format("{0}.{1}", primaryTableDefinition[0].TableName, tableKeyName);
            string extensionTableKey = string.Format("{0}.{1}", ExtensionTable, "entity_folder_id");

            // For example, a state-table row whose key is K joins every assignment whose
            // entity_folder_id is K; the comparison goes through a KeyFieldConverter.
            FieldToFieldWhereCondition joinField = new FieldToFieldWhereCondition(primaryTableKey, extensionTableKey, QueryMatchType.Equals);
            joinField.FieldConverter = new KeyFieldConverter();

            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Inner, new
                CompositeSelectStatement.TableDefinition(ExtensionTable), new AndWhereSet(joinField)));

            // With OnlyPresentState on, an assignment is kept only when its
            // valid_only_in_folder_state equals that row's state. With it off, assignments for
            // every state are joined.
            if (OnlyPresentState)
                statement.WhereConditions.WhereConditions.Add(new FieldToFieldWhereCondition(string.Format("{0}.{1}", ExtensionTable,
                    "valid_only_in_folder_state"), string.Format("{0}.{1}", primaryTableDefinition[0].TableName, "state"),
                    QueryMatchType.Equals));

            string xrefField = string.Format("{0}.{1}", ExtensionTable, XREF_FIELD);
            string tableField = string.Format("{0}.{1}", XREF_TABLE, XREF_FIELD);

            // The subquery's own columns stay out of the select list, and the left join keeps
            // assignments that have no assigned account.
            CompositeSelectStatement.TableDefinition xrefTableDef = new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), XREF_TABLE) { IsSubQuery = true };
            xrefTableDef.AllFields = false;
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Left, xrefTableDef, new AndWhereSet(
                    new FieldToFieldWhereCondition(xrefField, tableField, QueryMatchType.Equals))));

            // When entity_account is itself the primary table it is not joined a second time under
            // the same name, and the two account columns are not added here.
            if (statement.PrimaryTable.TableName != ACCOUNT_TABLE)
            {
                string xrefAccountField = string.Format("{0}.{1}", XREF_TABLE, ACCOUNT_ID);
                string accountField = string.Format("{0}.{1}", ACCOUNT_TABLE, ACCOUNT_ID);

                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftOuter,
                    new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE, ACCOUNT_TABLE), new AndWhereSet(
                        new FieldToFieldWhereCondition(xrefAccountField, accountField, QueryMatchType.Equals))));

                CompositeSelectStatement.FieldDefinitionCollection accountFields = statement.GetTableDefinition(ACCOUNT_TABLE).Fields;
                accountFields.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_FIELD, false));
                accountFields.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_ID, false));
            }

            CompositeSelectStatement.FieldDefinitionCollection fields = statement.GetTableDefinition(ExtensionTable).Fields;
            // Distinct is set because the joins can repeat identical rows. Only exact duplicates
            // collapse, so an assignment with two different accounts still gives two rows.
            statement.Distinct = true;
            // Each Assignment member with an ORMFieldAttribute becomes a selected column of the
            // joined assignment table.
            DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(typeof(Assignment), true, false, false);
            foreach (DataMemberAccessor accessor in accessors)
            {
                ORMFieldAttribute ormField = ORMFieldAttribute.Of(accessor);

                if (ormField != null)
                {
                    fields.Add(new CompositeSelectStatement.FieldDefinition(ormField.GetFieldName(accessor), false));
                }
            }
        }

        /// <summary>
        /// Returns false when no table has a state column to join against. It also returns false
        /// when the assignment table is already on the statement, so the filter is not offered a
        /// second time for the same query.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            if (jSelect.TablesExistWithField("state") == false)
                return false;

            if (jSelect.TableExists(extensionTable))
                return false;

            return true;
        }

        /// <summary>
        /// Defaults to true, so only assignments valid in the present state are joined unless this
        /// is turned off.
        /// </summary>
        bool onlyPresentState = true;

        [WritableValue]
        [PropertyClassification(new String[] { "Settings" }, "Only Present State", 1)]
        public bool OnlyPresentState
        {
            get
            {
                return onlyPresentState;
            }

            set
            {
                // Unlike the other settings in this folder, this setter raises the change
                // notification even when the value is unchanged.
                onlyPresentState = value;
                OnPropertyChanged("OnlyPresentState");
            }
        }

        protected string ExtensionTable
        {
            get
            {
                return extensionTable;
            }
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fieldsCollection = new List<ReportFieldData>();
                DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(typeof(Assignment), false, false, false);

                foreach (DataMemberAccessor accessor in accessors)
                {
                    ORMFieldAttribute ormField = ORMFieldAttribute.Of(accessor);
                    if (ormField != null)
                    {
                        // A PropertyClassification on the member supplies a display name that
                        // replaces the column name in the label, while the column name itself
                        // still addresses the data.
                        PropertyClassificationAttribute overrideAttrib = PropertyClassificationAttribute.Of(accessor.Target);

                        string fieldName = ormField.GetFieldName(accessor);
                        string name = (overrideAttrib != null) ? overrideAttrib.OverridePropertyName : fieldName;
                        // Enum members are reported as string columns; all other members keep
                        // their own data type.
                        Type type = (accessor.DataType.IsEnum) ? typeof(string) : accessor.DataType;

                        fieldsCollection.Add(new ReportFieldData(this.ExtensionTable, fieldName, StringUtils.CapitalizeString(name, '_', " "), type));
                    }
                }

                // The account columns are listed even when entity_account is the primary table and
                // Apply skips its join.
                fieldsCollection.Add(new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_FIELD, StringUtils.CapitalizeString(ACCOUNT_FIELD, '_', " "), typeof(string)));
                fieldsCollection.Add(new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_ID, StringUtils.CapitalizeString(ACCOUNT_ID, '_', " "), typeof(string)));


                return fieldsCollection.ToArray();
            }
        }

        /// <summary>
        /// The display name is the Assignment type name passed through SplitCamelCaseString.
        /// </summary>
        public override string ToString()
        {
            return typeof(Assignment).Name.SplitCamelCaseString(false);
        }
    }
}
