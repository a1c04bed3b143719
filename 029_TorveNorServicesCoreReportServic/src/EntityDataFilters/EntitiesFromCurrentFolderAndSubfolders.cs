/*
 * Given a folder id handed in through the base class hook, builds a raw SQL condition that keeps
 * rows whose folder field is that folder or any child listed for it in folder_parent_xref.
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
    public class EntitiesFromCurrentFolderAndSubfolders : FilterAwareFolder
    {
        protected override void UpdateStatementForFolder(CompositeSelectStatement statement, string folderId)
        {
            String folderFullName = this.getFullFieldName(statement, this.OnField);
            // A null id becomes empty, and each single quote is doubled so the value stays inside
            // the quoted literal, e.g. a'b turns into a''b.
            String safeFolderId = (folderId ?? String.Empty).Replace("'", "''");
            LiteralWhereCondition lwc = new LiteralWhereCondition(String.Format("( {0} = '{1}' or {0} in (select child_folder_id from folder_parent_xref where folder_id = '{1}'))", folderFullName, safeFolderId));

            statement.WhereConditions.WhereConditions.Add(lwc);
        }

        public override string ToString()
        {
            return "For Current Folder and Subfolders";
        }
    }
}
