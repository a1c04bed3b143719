/*
 * Describes and queries the folder_parent_xref table, which pairs each folder with every folder
 * below it. This lets subtree questions be answered with one filtered select. GetTableStructure
 * declares the two key columns and their indexes. IsParent and GetAllChildrenOrderbyNestingLevel
 * both go through GetChildFolderIds. That method always filters on folder_id and ANDs in any extra
 * conditions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The folder_parent_xref table: one row for every folder (folder_id) and each folder below
    /// it at any depth (child_folder_id). The database keeps it up to date when folders are
    /// added, moved or deleted.
    /// </summary>
    public static class FolderParentXref
    {
        private const string TABLE_NAME = "folder_parent_xref";

        public static string GetTableName()
        {
            return TABLE_NAME;
        }

        public static TableStructure GetTableStructure()
        {
            TableStructure tableStruct = new TableStructure() { TableName = TABLE_NAME };
            // Both columns are non-nullable and take their SQL type from KeyFieldConverter, the
            // same converter used by the where conditions below.
            tableStruct.Fields.Add(new TableStructure.TableFieldStructure("folder_id", typeof(string),
                                   new KeyFieldConverter().GetSqlDataType(), false, null));
            tableStruct.Fields.Add(new TableStructure.TableFieldStructure("child_folder_id", typeof(string),
                                   new KeyFieldConverter().GetSqlDataType(), false, null));

            // The unique primary index on the pair forbids duplicate folder/child rows. The second
            // index serves lookups by child_folder_id alone, which the primary index does not
            // cover because folder_id leads it.
            tableStruct.Indexes.Add(new TableStructure.TableIndex(new string[] { "folder_id", "child_folder_id" }, true) { IndexIsPrimary = true });
            tableStruct.Indexes.Add(new TableStructure.TableIndex(new string[] { "child_folder_id" }, false));
            return tableStruct;
        }

        /// <summary>
        /// True when childFolderId is somewhere below parentFolderId.
        /// </summary>
        public static bool IsParent(string parentFolderId, string childFolderId)
        {
            // A null or empty ID returns false without touching the database.
            if (string.IsNullOrEmpty(parentFolderId) || string.IsNullOrEmpty(childFolderId))
            {
                return false;
            }
            // Adds child_folder_id = childFolderId to the folder_id filter, so any returned row
            // means the pair exists. For example, if C sits under B under A, the row (A, C) exists
            // and IsParent("A", "C") is true.
            return GetChildFolderIds(parentFolderId, new FieldWhereCondition("child_folder_id", QueryMatchType.Equals, childFolderId) { FieldConverter = new KeyFieldConverter() }).Length > 0;
        }

        /// <summary>
        /// Every folder below the folder, ordered by nesting level (nearest first when ascending).
        /// </summary>
        public static Folder[] GetAllChildrenOrderbyNestingLevel(string folderId, ORMResultOrder order = ORMResultOrder.Ascending)
        {
            string[] childIds = GetChildFolderIds(folderId);
            if (childIds.Length == 0)
            {
                return new Folder[0];
            }
            // Some IDs may not come back from Fetch. A null array and null entries are both
            // tolerated and dropped before sorting.
            Folder[] children = new ORM<Folder>().Fetch(childIds) ?? new Folder[0];
            IEnumerable<Folder> found = children.Where(f => f != null);
            // Ascending puts the lowest NestingLevel, the nearest children, first. Descending puts
            // the deepest folders first.
            return (order == ORMResultOrder.Descending ? found.OrderByDescending(f => f.NestingLevel) : found.OrderBy(f => f.NestingLevel)).ToArray();
        }

        private static string[] GetChildFolderIds(string folderId, params WhereCondition[] more)
        {
            List<WhereCondition> conditions = new List<WhereCondition>
            {
                new FieldWhereCondition("folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() }
            };
            conditions.AddRange(more);
            // Selects only child_folder_id, under a single AND of the folder_id condition and any
            // extra conditions.
            DataSet result = new DynamicORM().RunQuery(new SimpleSelectStatement(TABLE_NAME,
                new AbstractWhereSet[] { new AndWhereSet(conditions.ToArray()) },
                new List<string>(new string[] { "child_folder_id" })));
            if (result == null || result.Tables.Count == 0)
            {
                return new string[0];
            }
            // Rows with a null child ID are skipped and duplicates removed, so callers get each
            // descendant at most once.
            return result.Tables[0].Rows.Cast<DataRow>()
                .Where(r => !r.IsNull("child_folder_id"))
                .Select(r => r["child_folder_id"].ToString())
                .Distinct()
                .ToArray();
        }
    }
}
