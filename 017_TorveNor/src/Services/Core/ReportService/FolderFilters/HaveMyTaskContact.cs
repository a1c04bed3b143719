/*
 * Keeps only folders on which the signed-in account is listed in task_contact. It uses one inner
 * join that matches entity_folder.folder_id to task_contact.entity_folder_id and
 * task_contact.account_id to the current account.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;

namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    [Writable]
    public class HaveMyTaskContact : BaseORMReportFilter<Folder>
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            // The contact's account_id column is compared with the user's account id.
            string taskContactTableName = "task_contact";
            // Both conditions sit in the join, so folders with no contact row for this account are
            // dropped. The account is read when Apply runs, which ties the statement to the
            // current user.
            statement.JoinList.Add(new JoinDefinition(JoinType.InnerJoin, new TableDefinition(taskContactTableName), new AndWhereSet(
                new FieldToFieldWhereCondition("entity_folder.folder_id", String.Format("{0}.{1}", taskContactTableName, "entity_folder_id"), QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                },
                new FieldWhereCondition(String.Format("{0}.{1}", taskContactTableName, "account_id"), QueryMatchType.Equals, UserContextHolder.GetCurrent().GetAccount().AccountID)
                {
                    FieldConverter = new KeyFieldConverter()
                }
            )));
        }
    }
}
