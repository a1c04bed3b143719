/*
 * Restricts a report query to entities whose folder the folder_parent_xref table lists as a child
 * of a given folder. The folder id is passed in by the FilterAwareFolder base through
 * UpdateStatementForFolder. The filter adds an inner join to the xref table rather than a where
 * clause, so entity rows with no matching xref row drop out of the result.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class EntitiesFromCurrentSubfolders : FilterAwareFolder
    {
        private const string XREF_TABLE = "folder_parent_xref";

        /// <summary>
        /// The join condition pairs the current table's OnField column with the xref child column
        /// and fixes the xref parent column to folderId. Both comparisons go through
        /// KeyFieldConverter.
        /// </summary>
        protected override void UpdateStatementForFolder(CompositeSelectStatement statement, string folderId)
        {
            var modActualiteit = GetCurrentTableName(statement);

            var tblAField = $"{modActualiteit}.{OnField}";
            var tblBField = $"{XREF_TABLE}.{"child_folder_id"}";

            WhereCondition whereCondA = new FieldToFieldWhereCondition(tblAField, tblBField, QueryMatchType.Equals)
                                        {FieldConverter = new KeyFieldConverter()};

            WhereCondition whereCondB = new FieldWhereCondition($"{XREF_TABLE}.{"folder_id"}", QueryMatchType.Equals, folderId)
                                        {FieldConverter = new KeyFieldConverter()};

            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                                                                        CompositeSelectStatement.JoinType.InnerJoin,
                                                                        new CompositeSelectStatement.TableDefinition(XREF_TABLE),
                                                                        new AndWhereSet(whereCondA, whereCondB)));
        }

        public override string ToString()
        {
            return "For Current's Subfolders";
        }
    }
}
