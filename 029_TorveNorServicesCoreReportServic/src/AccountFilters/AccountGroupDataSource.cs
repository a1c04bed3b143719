/*
 * Builds a report query that lists accounts together with the groups they belong to. Apply makes
 * the account table the primary table and inner-joins account_group_join on account_id. It then
 * inner-joins entity_group on group_id and selects every ORM-mapped Account column plus the
 * group's group_id. ReportFields adds a matching group_id entry to the base field list, so the
 * report describes the extra column the query selects. Because both joins are inner, an account
 * with no group row is left out, and an account in several groups yields one row per group.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.Data;

namespace TorveNor.Services.Core.ReportService.AccountFilters;

[Writable]
public class AccountGroupDataSource : BaseORMReportSource<Account>
{
    private const string GROUP_TABLE = "entity_group";
    private const string ACCOUNT_GROUP_JOIN_TABLE = "account_group_join";
    private const string ACCOUNT_ID = "account_id";
    private const string GROUP_ID = "group_id";

    public AccountGroupDataSource()
    {
        ExposeActions = true;
    }

    public override void Apply(CompositeSelectStatement statement)
    {
        // AddFieldList later finds this table by the name taken from Account's ORM mapping, so
        // that lookup only reaches this definition when TableName is the same name.
        var primaryTable = new CompositeSelectStatement.TableDefinition(this.TableName);
        statement.PrimaryTable = primaryTable;
        primaryTable.AllFields = true;

        // Join to account_group_join table
        string accountGroupLeft = $"{this.TableName}.{ACCOUNT_ID}";
        string agjIdOnAccount = $"{ACCOUNT_GROUP_JOIN_TABLE}.{ACCOUNT_ID}";
        statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
            CompositeSelectStatement.JoinType.Inner,
            new CompositeSelectStatement.TableDefinition(ACCOUNT_GROUP_JOIN_TABLE),
            new AndWhereSet(
                new FieldToFieldWhereCondition(accountGroupLeft, agjIdOnAccount, QueryMatchType.Equals))));

        // Join entity_group table to account_group_join
        string entityTableGroupIdLeft = $"{GROUP_TABLE}.{GROUP_ID}";
        string agjIdOnGroup = $"{ACCOUNT_GROUP_JOIN_TABLE}.{GROUP_ID}";
        // This join comes after the join-table join because its ON condition reads
        // account_group_join.group_id, which must already be in the join chain.
        statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
            CompositeSelectStatement.JoinType.Inner,
            new CompositeSelectStatement.TableDefinition(GROUP_TABLE),
            new AndWhereSet(
                new FieldToFieldWhereCondition(entityTableGroupIdLeft, agjIdOnGroup, QueryMatchType.Equals))));

        // Add the fields
        AddFieldList(typeof(Account), statement);
        // The group table definition exists only because of the join added above, so this lookup
        // has to follow it.
        CompositeSelectStatement.FieldDefinitionCollection entityGroupTableFields = statement.GetTableDefinition(GROUP_TABLE).Fields;
        entityGroupTableFields.Add(new CompositeSelectStatement.FieldDefinition(GROUP_ID, true));
    }

    /// <summary>
    /// Reads the ORM entity mapping of tableType to get its table name, then walks the type's data
    /// members and adds the mapped column name of each member that carries an ORM field attribute;
    /// members without one are skipped.
    /// </summary>
    private void AddFieldList(Type tableType, CompositeSelectStatement jSelect)
    {
        ORMEntityAttribute entityMapping = ORMEntityAttribute.Of(tableType);
        string tableName = entityMapping.GetTableName(tableType);
        CompositeSelectStatement.FieldDefinitionCollection definitionFields = jSelect.GetTableDefinition(tableName).Fields;

        DataMemberAccessor[] dataMembersOfReportClass =
            DataUtilities.GetDataMemberAccessorsForClass(tableType, false, false, false);

        foreach (var dataMember in dataMembersOfReportClass)
        {
            ORMFieldAttribute fieldAttr = ORMFieldAttribute.Of(dataMember);
            if (fieldAttr != null)
            {
                definitionFields.Add(
                    new CompositeSelectStatement.FieldDefinition(
                        fieldAttr.GetFieldName(dataMember),
                        true));
            }
        }
    }

    [PropertyHidden]
    public override ReportFieldData[] ReportFields
    {
        // Each read builds a new array: it copies the base fields and appends one string-typed
        // entry for entity_group.group_id, labelled by running CapitalizeString on the column name
        // with '_' as separator and a space as replacement.
        get
        {
            var fields = new System.Collections.Generic.List<ReportFieldData>();
            fields.AddRange(base.ReportFields);
            fields.Add(new ReportFieldData(
                GROUP_TABLE,
                GROUP_ID,
                StringUtils.CapitalizeString(GROUP_ID, '_', " "),
                typeof(string)));
            return fields.ToArray();
        }
    }
}
