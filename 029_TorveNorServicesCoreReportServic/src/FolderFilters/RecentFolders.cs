/*
 * Turns a folder report into the current user's recently used folders, newest access first. Apply
 * joins the recent-item table to the folder table, adds a view-permission join for
 * non-administrators, limits recent items to the user's own and sorts by last access. Table and
 * key names come from the ORM entity attributes of the folder and recent-item types, not from
 * literals.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    [Writable()]
    public class RecentFolders : BaseORMReportFilter<TorveNor.ServiceLayer.Services.Folder.Folder>
    {
        #region IReportFilter Members

        public override void Apply(CompositeSelectStatement statement)
        {
            // The account id is read once and used for the admin check, the permission join and
            // the user filter, so all three refer to the same user.
            String userId = UserContextHolder.GetCurrent().GetAccount().AccountID;
            String folderTableName = ORMEntityAttribute.Of(typeof(TorveNor.ServiceLayer.Services.Folder.Folder)).GetTableName(typeof(TorveNor.ServiceLayer.Services.Folder.Folder));
            String folderKeyName = ORMEntityAttribute.Of(typeof(TorveNor.ServiceLayer.Services.Folder.Folder)).GetKeyName(typeof(TorveNor.ServiceLayer.Services.Folder.Folder));
            String recentItemTableName = ORMEntityAttribute.Of(typeof(TorveNor.ServiceLayer.Services.RecentItem)).GetTableName(typeof(TorveNor.ServiceLayer.Services.RecentItem));

            //add recentItem tables, joined by folderid and recentItem.folderId
            CompositeSelectStatement.TableDefinition recentItemTable = new CompositeSelectStatement.TableDefinition(recentItemTableName);
            recentItemTable.AllFields = false;
            // This is an inner join, so folders with no recent-item row drop out. The recent-item
            // table must have a column named like the folder key, because the same key name
            // qualifies both sides.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Inner, recentItemTable, 
                new AndWhereSet(
                    new FieldWhereCondition(String.Format("{0}.{1}", folderTableName, folderKeyName), QueryMatchType.EqualsField, String.Format("{0}.{1}", recentItemTableName, folderKeyName))
                )));
            
            //make sure it's a folder the user has permission to view
            if (!AccountService.IsAdmin(userId))
            {
                CompositeSelectStatement.TableDefinition folderPermsTable = new CompositeSelectStatement.TableDefinition("vwGetFolderPerms");
                folderPermsTable.AllFields = false;
                // The folder's security_folder_id, not its own key, is matched against the view's
                // folder_id, and the view row must belong to this account with can_view true.
                // Because the join is inner, folders that fail any of these are removed.
                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Inner, folderPermsTable, new AndWhereSet(
                    new FieldWhereCondition(String.Format("{0}.{1}", folderTableName, "security_folder_id"), QueryMatchType.EqualsField, "vwGetFolderPerms.folder_id"),
                    new FieldWhereCondition("vwGetFolderPerms.account_id", QueryMatchType.Equals, userId){FieldConverter = new KeyFieldConverter()},
                    new FieldWhereCondition("vwGetFolderPerms.can_view", QueryMatchType.Equals, true)
                )));
            }
            
            //ensure the recent items are for the current user
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(String.Format("{0}.{1}", recentItemTableName, "user_id"), QueryMatchType.Equals, userId){FieldConverter = new KeyFieldConverter()});
            
            //put the most recently accessed folders at the top of the list
            statement.OrderBy.Add("last_access_date", ORMResultOrder.Descending);
        }

        #endregion
    }
}
