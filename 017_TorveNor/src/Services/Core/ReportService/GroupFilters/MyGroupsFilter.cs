/*
 * Restricts a Group report to the groups the current user belongs to. It inner-joins
 * account_group_join on group_id with the report's own table, then requires the link's account_id
 * to equal the current account's ID, using a key converter for the comparison.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.GroupFilters
{
    [Writable]
    public class MyGroupsFilter : BaseORMReportFilter<Group>
    {
        private const string ACCOUNT_GROUP_TABLE = "account_group_join";

        private const string GROUP_ID = "group_id";

        public override void Apply(CompositeSelectStatement statement)
        {
            // TableName is the report's group table from the base filter. The join links its
            // group_id to the membership table's group_id.
            var fromFieldname = $"{TableName}.{GROUP_ID}";
            var toFieldname = $"{ACCOUNT_GROUP_TABLE}.{GROUP_ID}";
            var onCondition = new FieldToFieldWhereCondition(fromFieldname, toFieldname, QueryMatchType.Equals);
            var join = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition(ACCOUNT_GROUP_TABLE), new AndWhereSet(new[] { onCondition }));
            statement.JoinList.Add(join);

            // The current account is read on each Apply, so the filter follows whichever user is
            // running the report.
            var accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;
            string accountIdFilter = $"{ACCOUNT_GROUP_TABLE}.account_id";
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(accountIdFilter, QueryMatchType.Equals, accountId)
            {
                FieldConverter = new KeyFieldConverter()
            });
        }

    }
}
