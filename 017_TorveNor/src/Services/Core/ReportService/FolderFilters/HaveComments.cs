/*
 * Folder report filter that, when ShowHaveComments is on, keeps only folders that have at least
 * one comment. It does this with an inner join from the folder key to the comment table's
 * entity_folder_id. The setter raises a change notification only when the value actually changes.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Comment;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    [Writable]
    public class HaveComments : BaseORMReportFilter<Folder>
    {
        private const string XREF_FIELD = "entity_folder_id";
        private bool showHaveComments;

        public override void Apply(CompositeSelectStatement statement)
        {
            // The bool defaults to false, so until the setting is turned on the statement is left
            // untouched.
            if (!this.ShowHaveComments)
                return;

            string tableName = ORMEntityAttribute.Of(typeof(Comment)).GetTableName(typeof(Comment));
            string primaryKeyName = ORMEntityAttribute.Of(typeof(Folder)).GetKeyName(typeof(Folder));
            // For example, this yields "<folder table>.<folder key> = <comment
            // table>.entity_folder_id".
            string sPath = string.Format("{0}.{1}", this.TableName, primaryKeyName);
            string ePath = string.Format("{0}.{1}", tableName, XREF_FIELD);
            WhereCondition tableJoinWhereCondition = new FieldToFieldWhereCondition(sPath, ePath, QueryMatchType.Equals)
            {
                FieldConverter = new KeyFieldConverter()
            };
            // The inner join returns one row per comment. A folder with three comments would give
            // three rows, and Distinct collapses them into one.
            statement.Distinct = true;
            statement.JoinList.Add(new JoinDefinition(JoinType.InnerJoin, new TableDefinition(tableName), new AndWhereSet(
                tableJoinWhereCondition)));
        }

        [PropertyClassification(new string[] { "Settings" }, "Show folders that have comments", 1)]
        [WritableValue]
        public bool ShowHaveComments
        {
            get => this.showHaveComments;
            set
            {
                // Same-value assignments are ignored, so listeners are not notified needlessly.
                if (this.showHaveComments != value)
                {
                    this.showHaveComments = value;
                    this.OnPropertyChanged("ShowHaveComments");
                }
            }
        }
    }
}
