/*
 * Keeps rows whose entity_folder_id is the chosen folder or one of the child folders recorded for
 * it in folder_parent_xref, written as a single raw SQL condition. It builds the same predicate as
 * the current-folder variant, but takes the id from its own SelectedFolderId setting.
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
    public class EntitiesFromFolderAndSubfolders : EntityFilterBase
    {
        private string selectedFolderId = String.Empty;
        [WritableValue()]
        [FolderPickerEditor()]
        [PropertyClassification(new string[] { "Settings" }, "Select folder", 0)]
        public string SelectedFolderId
        {
            get { return selectedFolderId; }
            set
            {
                if (selectedFolderId != value)
                {
                    selectedFolderId = value;
                    this.OnPropertyChanged("SelectedFolderId");
                }
            }
        }

        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // A missing table name or an unset folder leaves the statement unchanged, so no rows
            // are removed.
            if (GetCurrentTableName(statement) == null || String.IsNullOrEmpty(SelectedFolderId))
                return;

            String folderFullName = this.getFullFieldName(statement, this.OnField);
            // Single quotes are doubled before the id goes into the quoted literal, e.g. x'y
            // becomes x''y; {0} is the qualified folder column and is used twice.
            String safeFolderId = SelectedFolderId.Replace("'", "''");
            var lwc = new LiteralWhereCondition(String.Format("( {0} = '{1}' or {0} in (select child_folder_id from folder_parent_xref where folder_id = '{1}'))", folderFullName, safeFolderId));

            statement.WhereConditions.WhereConditions.Add(lwc);
        }

        public override string ToString()
        {
            return "For Folder and Subfolders";
        }
    }
}
