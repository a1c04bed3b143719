/*
 * Keeps only folders that have a current assignment linked to the signed-in account. The first
 * inner join brings in entity_assignment rows for the folder that have is_current true. The second
 * joins a subquery from AssignmentSQLHelper, aliased account_assignment_xref, on assignment_id and
 * restricts it to the current account. The second join refers to entity_assignment, so the first
 * join must come first. Table and column names are literal, so the folder table is expected to be
 * named entity_folder.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;
namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    [Writable]
    public class HaveCurrentAssignments : BaseORMReportFilter<Folder>
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            // is_current is tested inside the join condition, so non-current assignments never
            // match and cannot keep a folder.
            statement.JoinList.Add(new JoinDefinition(JoinType.InnerJoin, new TableDefinition("entity_assignment"), new AndWhereSet(
                new FieldToFieldWhereCondition("entity_assignment.entity_folder_id", "entity_folder.folder_id", QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                },
            new FieldWhereCondition("entity_assignment.is_current", QueryMatchType.Equals, true))));

            // IsSubQuery makes the definition a derived table from the helper's SQL under the
            // given alias. The account id is read when Apply runs, so the built statement is
            // specific to the current user.
            statement.JoinList.Add(new JoinDefinition(JoinType.InnerJoin,
                    new TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), "account_assignment_xref") { IsSubQuery = true },
                    new AndWhereSet
                    (
                      new FieldToFieldWhereCondition("entity_assignment.assignment_id", "account_assignment_xref.assignment_id", QueryMatchType.Equals)
                      {
                          FieldConverter = new KeyFieldConverter()
                      },
                    new FieldWhereCondition("account_assignment_xref.account_id", QueryMatchType.Equals, UserContextHolder.GetCurrent().GetAccount().AccountID)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                    )
                    ));
        }
    }
}
