/*
 * Turns a folder report into the current user's recently accessed folders, newest first. It inner
 * joins the recent-item table on the folder key. For users who are not administrators, it also
 * inner joins vwGetFolderPerms so that only folders whose security_folder_id the account can view
 * remain. Finally it limits recent items to the user's own rows and sorts by last_access_date
 * descending.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;


namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    [Writable]
    public class RecentFolders : BaseORMReportFilter<Folder>
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            string accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;
            string folderTable = ORMEntityAttribute.Of(typeof(Folder)).GetTableName(typeof(Folder));
            string folderIdName = ORMEntityAttribute.Of(typeof(Folder)).GetKeyName(typeof(Folder));

            string recentTable = ORMEntityAttribute.Of(typeof(RecentItem)).GetTableName(typeof(RecentItem));
            TableDefinition recentTableData = new TableDefinition(recentTable);
            // With AllFields off, no recent-item columns are selected, so the join only filters
            // rows.
            recentTableData.AllFields = false;

            // EqualsToOtherField treats the value as a column name. Both sides use the folder key
            // name, so the recent-item table needs a column with that same name.
            statement.JoinList.Add(new JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, recentTableData, new AndWhereSet(
                new FieldWhereCondition(string.Format("{0}.{1}", folderTable, folderIdName), QueryMatchType.EqualsToOtherField, string.Format("{0}.{1}", recentTable, folderIdName))
                )));
            // Administrators skip the permission join and see all their recent folders.
            if (!AccountService.IsAdmin(accountId))
            {
                TableDefinition accountTable = new TableDefinition("vwGetFolderPerms");
                accountTable.AllFields = false;
                statement.JoinList.Add(new JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, accountTable, new AndWhereSet(
                    new FieldWhereCondition(string.Format("{0}.{1}", folderTable, "security_folder_id"), QueryMatchType.EqualsToOtherField, "vwGetFolderPerms.folder_id"),
                    new FieldWhereCondition("vwGetFolderPerms.account_id", QueryMatchType.Equals, accountId)
                    {
                        FieldConverter = new KeyFieldConverter()
                    },
                    new FieldWhereCondition("vwGetFolderPerms.can_view", QueryMatchType.Equals, true)
                    )));
            }
            // The user_id filter goes in WHERE. Together with the inner join, this drops folders
            // that have no recent-item row for this user.
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(string.Format("{0}.{1}", recentTable, "user_id"), QueryMatchType.Equals, accountId)
            {
                FieldConverter = new KeyFieldConverter()
            });
            // The sort column is unqualified, so it is resolved by name in the generated query.
            statement.OrderBy.Add("last_access_date", ORMResultOrder.Descending);
        }
    }
}
