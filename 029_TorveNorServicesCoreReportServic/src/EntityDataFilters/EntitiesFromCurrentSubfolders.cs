/*
 * Narrows a report to rows in the subfolders of a folder id supplied through the base class hook.
 * It does this by adding an inner join to folder_parent_xref rather than a where condition.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable()]
    public class EntitiesFromCurrentSubfolders : FilterAwareFolder
    {
        private const string XREF_TABLE = "folder_parent_xref";

        protected override void UpdateStatementForFolder(CompositeSelectStatement statement, string folderId)
        {
            String datasourceTableName = GetCurrentTableName(statement);
            String sourceDatasourceJoinField = String.Format("{0}.{1}", datasourceTableName, this.OnField);
            String xrefTableChildFolderId = String.Format("{0}.{1}", XREF_TABLE, "child_folder_id");

            var joinWhereDatasource = new FieldToFieldWhereCondition(sourceDatasourceJoinField, xrefTableChildFolderId, QueryMatchType.Equals)
            {
                FieldConverter = new KeyFieldConverter()
            };
            var joinWhereXref = new FieldWhereCondition(String.Format("{0}.{1}", XREF_TABLE, "folder_id"), QueryMatchType.Equals, folderId)
            {
                FieldConverter = new KeyFieldConverter()
            };

            // Together the two conditions form the join's ON clause: the row's folder must be a
            // child_folder_id in the cross-reference, and that entry's folder_id must be the given
            // folder. Because the join is inner, rows with no such entry drop out, so the folder
            // itself only appears if the cross-reference lists it as its own child.
            var andSet = new AndWhereSet(joinWhereDatasource, joinWhereXref);
            var join = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Inner, new CompositeSelectStatement.TableDefinition(XREF_TABLE), andSet);
            statement.JoinList.Add(join);
        }

        public override string ToString()
        {
            return "For Current's Subfolders";
        }
    }
}
