/*
 * Report filter that keeps entities whose folder the folder_parent_xref table lists as a child of
 * the chosen folder. Apply does this with an inner join on the xref table rather than a where
 * clause. The join matches the current table's entity_folder_id to the xref child column and the
 * xref parent column to SelectedFolderId.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class EntitiesFromSubfolders : EntityFilterBase
    {
        private const string XREF_TABLE = "folder_parent_xref";

        private string selectedFolderId = string.Empty;

        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var modActualiteit = GetCurrentTableName(statement);
            // Without a table name or a folder id no join is added, so the filter leaves all rows
            // in.
            if (modActualiteit == null || string.IsNullOrEmpty(SelectedFolderId))
            {
                return;
            }

            var tblAField = $"{modActualiteit}.{OnField}";
            var tblBField = $"{XREF_TABLE}.{"child_folder_id"}";

            WhereCondition whereCondA = new FieldToFieldWhereCondition(tblAField, tblBField, QueryMatchType.Equals)
                                        {FieldConverter = new KeyFieldConverter()};

            // Both join conditions go through KeyFieldConverter, as in EntitiesFromFolder.
            WhereCondition whereCondB = new FieldWhereCondition($"{XREF_TABLE}.{"folder_id"}", QueryMatchType.Equals, SelectedFolderId)
                                        {FieldConverter = new KeyFieldConverter()};

            // Because this is an inner join, an entity with no xref row under the chosen folder is
            // dropped. An entity stored in the chosen folder itself stays only if the xref table
            // pairs that folder with itself.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                                                                        CompositeSelectStatement.JoinType.InnerJoin,
                                                                        new CompositeSelectStatement.TableDefinition(XREF_TABLE),
                                                                        new AndWhereSet(whereCondA, whereCondB)));
        }


        [PropertyClassification(new[] { "Settings" }, "Select folder", 0)]
        [FolderPickerEditor]
        [WritableValue]
        public string SelectedFolderId
        {
            get { return selectedFolderId; }
            set
            {
                // A change notification is raised only when the id actually changes.
                if (selectedFolderId != value)
                {
                    selectedFolderId = value;
                    OnPropertyChanged("SelectedFolderId");
                }
            }
        }


        public override string ToString()
        {
            return "For Subfolders";
        }

        public override void ResetToDefault()
        {
            SelectedFolderId = string.Empty;
        }
    }
}
