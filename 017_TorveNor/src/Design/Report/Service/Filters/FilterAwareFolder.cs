using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.Service.Filters
{
    /// <summary>
    /// "For Current Folder": limits the rows to the entities of the folder the report is shown in. The host sets
    /// FolderId; subclasses change the condition in UpdateStatementForFolder.
    /// </summary>
    [Writable]
    public class FilterAwareFolder : EntityFilterBase, IFolderAwareFilter
    {
        public string FolderId { get; set; }

        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        /// <summary>
        /// Without a current folder no condition is added.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            if (string.IsNullOrEmpty(FolderId))
            {
                return;
            }
            UpdateStatementForFolder(statement, FolderId);
        }

        /// <summary>
        /// Keeps the rows whose folder column equals the folder id.
        /// </summary>
        protected virtual void UpdateStatementForFolder(CompositeSelectStatement statement, string folderId)
        {
            if (GetCurrentTableName(statement) == null)
            {
                return;
            }
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, folderId)
            {
                FieldConverter = new KeyFieldConverter()
            });
        }

        public override string ToString()
        {
            return "For Current Folder";
        }
    }
}
