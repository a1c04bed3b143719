/*
 * Restricts report rows to those whose folder is a child of the folder chosen in SelectedFolderId,
 * using an inner join to folder_parent_xref instead of a where condition. It mirrors the
 * current-subfolders variant, but reads the folder id from its own setting and checks for an unset
 * id first.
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
    public class EntitiesFromSubfolders : EntityFilterBase
    {
        private const string XREF_TABLE = "folder_parent_xref";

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
            // The table name is fetched once and used both to decide whether to act and to qualify
            // the join field.
            String datasourceTableName = GetCurrentTableName(statement);
            if (datasourceTableName == null || String.IsNullOrEmpty(SelectedFolderId))
                return;

            String sourceDatasourceJoinField = String.Format("{0}.{1}", datasourceTableName, this.OnField);
            String xrefTableChildFolderId = String.Format("{0}.{1}", XREF_TABLE, "child_folder_id");

            var joinWhereDatasource = new FieldToFieldWhereCondition(sourceDatasourceJoinField, xrefTableChildFolderId, QueryMatchType.Equals)
            {
                FieldConverter = new KeyFieldConverter()
            };
            var joinWhereXref = new FieldWhereCondition(String.Format("{0}.{1}", XREF_TABLE, "folder_id"), QueryMatchType.Equals, SelectedFolderId)
            {
                FieldConverter = new KeyFieldConverter()
            };

            // The ON clause pairs the row's folder with child_folder_id and pins the
            // cross-reference's folder_id to the chosen folder. The inner join then removes every
            // row with no matching entry, so the chosen folder's own rows appear only if it is
            // listed as its own child.
            var andSet = new AndWhereSet(joinWhereDatasource, joinWhereXref);
            var join = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Inner, new CompositeSelectStatement.TableDefinition(XREF_TABLE), andSet);
            statement.JoinList.Add(join);
        }

        public override string ToString()
        {
            return "For Subfolders";
        }
    }
}
