/*
 * Builds the MySQL text that the ORM runs: trigger scripts that mirror entity and folder rows into
 * entity_header_data, database-level scripts, information_schema queries, and DDL for tables,
 * columns and indexes. Every trigger goes through GetHeaderUpsertTrigger or GetHeaderDeleteTrigger
 * and then GetTrigger. GetTrigger names the trigger from the table plus an ait, aut or adt suffix,
 * so a table has at most one trigger per event and a rebuilt trigger replaces the old one.
 * Identifiers pass through Quote and string values through Literal, and schema-scoped queries fall
 * back to the current database when no schema is given. Operations MySQL cannot do in SQL return
 * an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// The SQL of the MySQL driver. MySQL has one trigger per table, timing and event, so insert
    /// and update each get their own trigger; trigger scripts are written between the driver's
    /// DELIMITER $$ and DELIMITER ; markers. Entity triggers keep entity_header_data in step with
    /// the entity tables. The folder security procedures (RebuildACRForSecurityChildren and the
    /// like) are called only when the database has them.
    /// </summary>
    internal class MYSQLScriptStorage : IScriptStorage
    {
        /// <summary>
        /// Switches the client's statement delimiter, so the semicolons inside a trigger body do
        /// not end the CREATE TRIGGER statement early.
        /// </summary>
        private const string BeginScript = "DELIMITER $$\n";

        /// <summary>
        /// Ends each statement while the $$ delimiter is active; GetTrigger puts one after DROP
        /// TRIGGER and one after CREATE TRIGGER.
        /// </summary>
        private const string Delimiter = "$$\n";

        /// <summary>
        /// Restores the semicolon delimiter at the end of every trigger script, so later statements
        /// in the same run end normally again.
        /// </summary>
        private const string EndScript = "DELIMITER ;\n";

        /// <summary>
        /// MySQL's limit on identifier length; GetIdentifierName cuts trigger names to it.
        /// </summary>
        private const int MaxIdentifierLength = 64;

        /// <summary>
        /// Written as a ready SQL list to follow NOT IN, so the server's own schemas drop out of
        /// every schema-wide listing.
        /// </summary>
        private const string ExcludedSchemas = "('mysql', 'information_schema', 'performance_schema', 'sys')";

        /// <summary>
        /// The columns of entity_header_data that every entity trigger writes, with the values they
        /// take from the entity row (NEW): {0} is the key column, {1} the type name expression, {2}
        /// the short type name expression and {3} the table name.
        /// </summary>
        private static readonly string[][] EntityHeaderColumns = new string[][]
        {
            new[] { "id", "NEW.`{0}`" },
            new[] { "entity_name", "NEW.entity_name" },
            new[] { "entity_description", "NEW.entity_description" },
            new[] { "created_by", "NEW.created_by" },
            new[] { "archived", "NEW.archived" },
            new[] { "archived_date", "NEW.archived_date" },
            new[] { "archived_by", "NEW.archived_by" },
            new[] { "modified_by", "NEW.modified_by" },
            new[] { "created_on_date", "NEW.created_on_date" },
            new[] { "modified_date", "NEW.modified_date" },
            new[] { "entity_type_name", "{1}" },
            new[] { "entity_type_short_name", "{2}" },
            new[] { "state", "NEW.state" },
            new[] { "table_name", "{3}" },
            new[] { "extension_type_name", "NEW.extension_id_type" },
            new[] { "all_tags_data", "NEW.all_tags_data" },
            new[] { "deleted", "NEW.deleted" },
            new[] { "deleted_by", "NEW.deleted_by" },
            new[] { "deleted_on", "NEW.deleted_on" }
        };

        /// <summary>
        /// The columns that entities in folders write besides the entity columns.
        /// </summary>
        private static readonly string[][] FolderEntityHeaderColumns = new string[][]
        {
            new[] { "entity_folder_id", "NEW.entity_folder_id" },
            new[] { "administrator_view_only", "NEW.administrator_view_only" },
            new[] { "hidden", "NEW.hidden" }
        };

        #region Triggers

        /// <summary>
        /// Row triggers in MySQL see the written row as NEW, which is also the alias all the upsert
        /// triggers here read from.
        /// </summary>
        public string GetAliasInsertedTable()
        {
            return "NEW";
        }

        /// <summary>
        /// Entity, folder entity, account, element registration and assignment deletes all build
        /// the same trigger: remove the header row whose id is the deleted row's key, with nothing
        /// run after it.
        /// </summary>
        public string GetEntityDeleteTrigger(string tableName, string pkName)
        {
            return GetHeaderDeleteTrigger(tableName, pkName, null);
        }

        /// <summary>
        /// Insert and update differ only in suffix and timing and run the same upsert, so an update
        /// on a row that has no header row yet still creates one.
        /// </summary>
        public string GetEntityInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, EntityHeaderColumns, notIndexed, null, "ait", "AFTER INSERT");
        }

        public string GetEntityUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, EntityHeaderColumns, notIndexed, null, "aut", "AFTER UPDATE");
        }

        public string GetFolderEntityDeleteTrigger(string tableName, string pkName)
        {
            return GetHeaderDeleteTrigger(tableName, pkName, null);
        }

        /// <summary>
        /// Folder entities write the entity columns plus entity_folder_id, administrator_view_only
        /// and hidden.
        /// </summary>
        public string GetFolderEntityInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, FolderColumns(), notIndexed, null, "ait", "AFTER INSERT");
        }

        public string GetFolderEntityUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, FolderColumns(), notIndexed, null, "aut", "AFTER UPDATE");
        }

        public string GetAccountDeleteTrigger(string tableName, string pkName)
        {
            return GetHeaderDeleteTrigger(tableName, pkName, null);
        }

        public string GetElementRegistrationDeleteTrigger(string tableName, string pkName)
        {
            return GetHeaderDeleteTrigger(tableName, pkName, null);
        }

        public string GetAssignmentDeleteTrigger(string tableName, string pkName)
        {
            return GetHeaderDeleteTrigger(tableName, pkName, null);
        }

        /// <summary>
        /// Assignments write the folder column set and never pass notIndexed, so their header row
        /// is always written.
        /// </summary>
        public string GetAssignmentUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, FolderColumns(), false, null, "aut", "AFTER UPDATE");
        }

        public string GetAssignmentInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, FolderColumns(), false, null, "ait", "AFTER INSERT");
        }

        /// <summary>
        /// Removes what refers to the deleted folder: its header row, the rows of the referring
        /// tables (table name to column) and its parent links.
        /// </summary>
        public string GetFolderDeleteTrigger(string tableName, string pkName, Dictionary<string, string> ref_tables)
        {
            // Runs AFTER DELETE, so the folder row is gone and its key is read from OLD.
            string body = string.Format("DELETE FROM entity_header_data WHERE entity_header_data.id = OLD.{0};", Quote(pkName)) + Environment.NewLine;
            // A null map is treated as empty, which leaves only the header delete and the
            // parent-link delete.
            foreach (KeyValuePair<string, string> reference in ref_tables ?? new Dictionary<string, string>())
            {
                // Each key is a table name and its value the column holding the folder id; for
                // example, "docs" mapped to "folder_id" with pkName "id" gives DELETE FROM `docs`
                // WHERE `folder_id` = OLD.`id`.
                body += string.Format("DELETE FROM {0} WHERE {1} = OLD.{2};", Quote(reference.Key), Quote(reference.Value), Quote(pkName)) + Environment.NewLine;
            }
            // Links are removed on both sides: where the deleted folder is the parent and where it
            // is the child.
            body += string.Format("DELETE FROM folder_parent_xref WHERE folder_id = OLD.{0} OR child_folder_id = OLD.{0};", Quote(pkName)) + Environment.NewLine;
            return GetTrigger(tableName, "adt", "AFTER DELETE", body);
        }

        /// <summary>
        /// Updates the header row, then the parent links when the folder moved and the security
        /// when its parent or permission inheritance changed.
        /// </summary>
        public string GetFolderUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // <=> is MySQL's null-safe equality, so a change from NULL to a folder, or back,
            // counts as a move; with plain = the comparison would give NULL and the block would be
            // skipped.
            string after =
                "IF NOT (NEW.entity_folder_id <=> OLD.entity_folder_id) THEN" + Environment.NewLine +
                CallIfPresent("ReviseFolderParentByMoveFolder", "NEW." + Quote(pkName) + ", NEW.entity_folder_id") +
                "END IF;" + Environment.NewLine +
                "IF NOT (NEW.inherit_permissions <=> OLD.inherit_permissions) OR NOT (NEW.entity_folder_id <=> OLD.entity_folder_id) THEN" + Environment.NewLine +
                CallIfPresent("RebuildUseInSecurityForFolder", "NEW." + Quote(pkName)) +
                CallIfPresent("RebuildACRForSecurityChildren", "NEW." + Quote(pkName)) +
                "END IF;" + Environment.NewLine;
            // The header upsert runs first and the move and security blocks run after it, in the
            // order they are built above.
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, FolderColumns(), false, after, "aut", "AFTER UPDATE");
        }

        /// <summary>
        /// Writes the header row, then the parent links of the new folder.
        /// </summary>
        public string GetFolderInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // The procedure check runs each time the trigger fires, so a procedure created later
            // is called without rebuilding the trigger.
            string after = CallIfPresent("ReviseFolderParentForNewFolder", "NEW." + Quote(pkName));
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, FolderColumns(), false, after, "ait", "AFTER INSERT");
        }

        public string GetFolderAccessDeleteTrigger(string tableName, string pkName)
        {
            // The rebuild takes the folder of the removed row from OLD, after that row's header
            // row has been deleted.
            string after = CallIfPresent("RebuildACRForSecurityChildren", "OLD.entity_folder_id");
            return GetHeaderDeleteTrigger(tableName, pkName, after);
        }

        /// <summary>
        /// The header row is written, then the security of the folder's security children is
        /// rebuilt.
        /// </summary>
        public string GetFolderAccessInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            string after = CallIfPresent("RebuildACRForSecurityChildren", "NEW.entity_folder_id");
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, FolderColumns(), false, after, "ait", "AFTER INSERT");
        }

        public string GetFolderAccessUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // Every update rebuilds, whichever columns changed; only the folder update trigger
            // compares OLD with NEW.
            string after = CallIfPresent("RebuildACRForSecurityChildren", "NEW.entity_folder_id");
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, FolderColumns(), false, after, "aut", "AFTER UPDATE");
        }

        /// <summary>
        /// Returns a fresh array on each call, with the entity columns first; names and values are
        /// both built from this one array, so their orders always match.
        /// </summary>
        private static string[][] FolderColumns()
        {
            return EntityHeaderColumns.Concat(FolderEntityHeaderColumns).ToArray();
        }

        /// <summary>
        /// The header row is inserted, or updated when it is there. With notIndexed, a row whose
        /// do_not_index_content is set has no header row.
        /// </summary>
        private string GetHeaderUpsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, string[][] columns, bool notIndexed, string after, string suffix, string timing)
        {
            // Column names come from the first entry of each pair, in array order.
            string columnNames = string.Join(", ", columns.Select(c => c[0]));
            // Fills the value templates. The key name has its backticks doubled so it fits inside
            // NEW.`{0}`, the type names are pasted in as SQL expressions with null becoming NULL,
            // and the table name becomes a string literal. For example, pkName "doc_id" and table
            // "docs" give NEW.`doc_id` and 'docs'.
            string values = string.Join(", ", columns.Select(c => string.Format(c[1], pkName.Replace("`", "``"), entityTypeName ?? "NULL", entityTypeShortName ?? "NULL", Literal(tableName))));
            // Every column except id is refreshed from the value the insert tried to write, for
            // example "state = VALUES(state)", so a matched row keeps its id.
            string updates = string.Join(", ", columns.Where(c => c[0] != "id").Select(c => c[0] + " = VALUES(" + c[0] + ")"));

            // ON DUPLICATE KEY UPDATE lets one statement serve both a first write and a rewrite,
            // which is why the insert and update triggers share it.
            string upsert = string.Format("INSERT INTO entity_header_data ({0}) VALUES ({1})", columnNames, values) + Environment.NewLine +
                            string.Format("ON DUPLICATE KEY UPDATE {0};", updates) + Environment.NewLine;
            string body;
            if (notIndexed)
            {
                // COALESCE makes a NULL flag count as not set; when the flag is set, any header
                // row left from before is removed instead of written.
                body = "IF COALESCE(NEW.do_not_index_content, 0) THEN" + Environment.NewLine +
                       string.Format("  DELETE FROM entity_header_data WHERE entity_header_data.id = NEW.{0};", Quote(pkName)) + Environment.NewLine +
                       "ELSE" + Environment.NewLine +
                       upsert +
                       "END IF;" + Environment.NewLine;
            }
            else
            {
                body = upsert;
            }
            // Follow-up statements run after the header row is written or removed, inside the same
            // trigger body.
            body += after ?? string.Empty;
            return GetTrigger(tableName, suffix, timing, body);
        }

        private string GetHeaderDeleteTrigger(string tableName, string pkName, string after)
        {
            // Deletes read the key from OLD, because a delete trigger has no NEW row.
            string body = string.Format("DELETE FROM entity_header_data WHERE entity_header_data.id = OLD.{0};", Quote(pkName)) + Environment.NewLine +
                          (after ?? string.Empty);
            return GetTrigger(tableName, "adt", "AFTER DELETE", body);
        }

        /// <summary>
        /// The trigger of the table for the timing (made again when it is there).
        /// </summary>
        private string GetTrigger(string tableName, string suffix, string timing, string body)
        {
            // Names follow the pattern table_suffix, for example "docs_ait".
            string triggerName = GetIdentifierName(tableName, suffix);
            // The name depends only on the table and suffix, so DROP before CREATE makes a rerun
            // replace that table's trigger for the event instead of failing.
            return BeginScript +
                   string.Format("DROP TRIGGER IF EXISTS {0}", Quote(triggerName)) + Delimiter +
                   string.Format("CREATE TRIGGER {0} {1} ON {2} FOR EACH ROW" + Environment.NewLine +
                                 "BEGIN" + Environment.NewLine +
                                 "{3}" +
                                 "END", Quote(triggerName), timing, Quote(tableName), body) + Delimiter +
                   EndScript;
        }

        /// <summary>
        /// Calls the named procedure with the arguments when the database has it.
        /// </summary>
        private static string CallIfPresent(string procedureName, string arguments)
        {
            // The name is matched as a literal against the routines of the current database and
            // called as a quoted identifier; the arguments are pasted as written, for example
            // "NEW.`id`".
            return string.Format("IF EXISTS (SELECT 1 FROM information_schema.routines WHERE routine_schema = DATABASE() AND routine_name = {0}) THEN CALL {1}({2}); END IF;",
                       Literal(procedureName), Quote(procedureName), arguments) + Environment.NewLine;
        }

        private static string GetIdentifierName(string tableName, string suffix)
        {
            string name = tableName + "_" + suffix;
            // The end of the name is kept so the suffix survives: a 70-character table name plus
            // "_ait" is 74 characters, so the first 10 are dropped.
            return name.Length <= MaxIdentifierLength ? name : name.Substring(name.Length - MaxIdentifierLength);
        }

        #endregion

        #region Database

        /// <summary>
        /// Gives 1 when the database is there, else 0.
        /// </summary>
        public string GetCheckDataBaseScript(string databaseName)
        {
            // The count is 1 or 0 because schema names are unique in schemata.
            return string.Format("SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = {0}", Literal(databaseName));
        }

        public string GetCreateDataBaseScript(string databaseName)
        {
            // There is no IF NOT EXISTS, so creating a database that already exists fails.
            return string.Format("CREATE DATABASE {0}", Quote(databaseName));
        }

        /// <summary>
        /// Size in MB of the data and indexes of the database's tables.
        /// </summary>
        public string GetDatabaseSizeScript(string databaseName)
        {
            // Sums the data and index bytes over the schema's tables and divides by 1048576 (1024
            // × 1024). COALESCE gives 0 when there are no tables, and the cast returns an integer.
            return string.Format("SELECT CAST(COALESCE(SUM(data_length + index_length), 0) / 1048576 AS SIGNED) FROM information_schema.tables WHERE table_schema = {0}", Literal(databaseName));
        }

        /// <summary>
        /// MySQL has no recovery models.
        /// </summary>
        public string GetSetDatabaseRecoveryModelScript(string databaseName, DatabaseRecoveryModelEnum model)
        {
            // Here and in the methods below, an empty string is returned where there is no SQL to
            // run.
            return string.Empty;
        }

        /// <summary>
        /// MySQL purges its binary logs itself.
        /// </summary>
        public string GetShrinkDatabaseLogFileScript(string databaseName, int sizeMbs)
        {
            return string.Empty;
        }

        /// <summary>
        /// MySQL backs up with mysqldump, not with SQL.
        /// </summary>
        public string GetBackupDatabaseToFileScript(string dbName, string filePath)
        {
            return string.Empty;
        }

        /// <summary>
        /// MySQL cannot rename a database with SQL.
        /// </summary>
        public string GetRenameDatabaseScript(string oldDatabaseName, string newDatabaseName)
        {
            return string.Empty;
        }

        public string GetDropDatabaseScript(string databaseName)
        {
            // IF EXISTS keeps a drop of a missing database from failing.
            return string.Format("DROP DATABASE IF EXISTS {0}", Quote(databaseName));
        }

        /// <summary>
        /// MySQL copies a database with mysqldump, not with SQL.
        /// </summary>
        public string GetCopyDatabaseScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            return string.Empty;
        }

        /// <summary>
        /// MySQL restores backups with the mysql client, not with SQL.
        /// </summary>
        public string GetRestoreDatabaseWithNewNameScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            return string.Empty;
        }

        #endregion

        #region Schema queries

        public string GetTables()
        {
            // The type list is pasted into IN (...) as it stands, so each entry carries its own
            // quotes.
            return GetTablesOfType("'BASE TABLE'");
        }

        public string GetViews()
        {
            return GetTablesOfType("'VIEW'");
        }

        public string GetTablesAndViews()
        {
            return GetTablesOfType("'BASE TABLE', 'VIEW'");
        }

        private static string GetTablesOfType(string types)
        {
            // The aliases fix the result column names in upper case.
            return "SELECT table_name AS TABLE_NAME, table_schema AS TABLE_SCHEMA, table_catalog AS TABLE_CATALOG " +
                   "FROM information_schema.tables WHERE table_type IN (" + types + ") AND table_schema NOT IN " + ExcludedSchemas;
        }

        public string GetTable(string tableName, string schemaName)
        {
            // Schema picks the named schema or, when none is given, the connection's current
            // database.
            return string.Format("SELECT * FROM information_schema.tables WHERE table_name = {0} AND table_schema = {1}", Literal(tableName), Schema(schemaName));
        }

        public string DoesTableExist(string name, string schemaName)
        {
            // Counting only BASE TABLE rows keeps a view with the same name from counting as a
            // table.
            return string.Format("SELECT COUNT(*) FROM information_schema.tables WHERE table_type = 'BASE TABLE' AND table_name = {0} AND table_schema = {1}", Literal(name), Schema(schemaName));
        }

        public string DoesViewExist(string name, string schemaName)
        {
            return string.Format("SELECT COUNT(*) FROM information_schema.views WHERE table_name = {0} AND table_schema = {1}", Literal(name), Schema(schemaName));
        }

        public string GetColumns()
        {
            // Ordered so each table's columns come together, in declaration order.
            return "SELECT * FROM information_schema.columns WHERE table_schema NOT IN " + ExcludedSchemas + " ORDER BY table_schema, table_name, ordinal_position";
        }

        public string GetColumns(string tableName, string schemaName)
        {
            return string.Format("SELECT * FROM information_schema.columns WHERE table_name = {0} AND table_schema = {1} ORDER BY ordinal_position", Literal(tableName), Schema(schemaName));
        }

        public string GetColumn(string columnName, string tableName, string schemaName)
        {
            return string.Format("SELECT * FROM information_schema.columns WHERE table_name = {0} AND table_schema = {1} AND column_name = {2}", Literal(tableName), Schema(schemaName), Literal(columnName));
        }

        public string GetProcedures()
        {
            return "SELECT routine_name AS ROUTINE_NAME, routine_schema AS ROUTINE_SCHEMA, routine_catalog AS ROUTINE_CATALOG, specific_name AS SPECIFIC_NAME " +
                   "FROM information_schema.routines WHERE routine_type = 'PROCEDURE' AND routine_schema NOT IN " + ExcludedSchemas;
        }

        /// <summary>
        /// The parameter list of the procedure as written in its definition (param_list).
        /// </summary>
        public string GetParameters(string procedureName, string schemaName)
        {
            // Returns the definition text of the parameters as one value, not one row per
            // parameter.
            return string.Format("SELECT param_list FROM mysql.proc WHERE name = {0} AND db = {1} AND type = 'PROCEDURE'", Literal(procedureName), Schema(schemaName));
        }

        public string GetPrimaryKeys()
        {
            // MySQL names every primary key constraint PRIMARY, and that name picks the key
            // columns out of key_column_usage.
            return "SELECT table_name AS TABLE_NAME, table_schema AS TABLE_SCHEMA, table_catalog AS TABLE_CATALOG, column_name AS COLUMN_NAME " +
                   "FROM information_schema.key_column_usage WHERE constraint_name = 'PRIMARY' AND table_schema NOT IN " + ExcludedSchemas;
        }

        public string GetPrimaryKeys(string tableName, string schemaName)
        {
            // Ordered by position within the key, so a composite key comes back in its column
            // order.
            return string.Format("SELECT column_name AS COLUMN_NAME FROM information_schema.key_column_usage " +
                                 "WHERE constraint_name = 'PRIMARY' AND table_name = {0} AND table_schema = {1} ORDER BY ordinal_position", Literal(tableName), Schema(schemaName));
        }

        /// <summary>
        /// The auto_increment column of the table.
        /// </summary>
        public string GetIdentityColumn(string tableName, string schemaName)
        {
            // MySQL allows one auto_increment column per table; LIMIT 1 caps the result at one
            // row.
            return string.Format("SELECT column_name AS COLUMN_NAME FROM information_schema.columns " +
                                 "WHERE table_name = {0} AND table_schema = {1} AND extra LIKE '%auto_increment%' ORDER BY ordinal_position LIMIT 1", Literal(tableName), Schema(schemaName));
        }

        /// <summary>
        /// The auto_increment value the connection made last.
        /// </summary>
        public string GetLastInsertedID(string tableName, string schemaName)
        {
            // LAST_INSERT_ID is kept per connection, so the table and schema arguments are not
            // used and the query must run on the connection that did the insert.
            return "SELECT LAST_INSERT_ID() AS LastValue";
        }

        /// <summary>
        /// Appended to an insert, so the batch gives the identity the insert made.
        /// </summary>
        public string GetLastScopedInsertedID()
        {
            // The leading semicolon ends the insert it is appended to, so the batch must allow
            // several statements.
            return "; SELECT LAST_INSERT_ID()";
        }

        public string GetTriggers(string tableName, string schemaName)
        {
            // Filters on both the event table and the schema, so triggers on a same-named table in
            // another schema are left out.
            return string.Format("SELECT trigger_name AS TRIGGER_NAME FROM information_schema.triggers WHERE event_object_table = {0} AND event_object_schema = {1}", Literal(tableName), Schema(schemaName));
        }

        public string GetCurrentShema()
        {
            return "SELECT DATABASE() AS SCHEMA_NAME";
        }

        #endregion

        #region Structure

        public string GetRenameTable(string schemaName, string oldName, string newName)
        {
            // With a schema, both names are qualified with it, so the table stays in that schema.
            return string.Format("RENAME TABLE {0} TO {1}", QualifiedName(schemaName, oldName), QualifiedName(schemaName, newName));
        }

        public string GetDropTrigger(string schemaName, string triggerName)
        {
            return string.Format("DROP TRIGGER IF EXISTS {0}", QualifiedName(schemaName, triggerName));
        }

        /// <summary>
        /// CHANGE COLUMN takes the whole new definition of the renamed column.
        /// </summary>
        public string GetRenameField(string tableName, string oldName, TableStructure.TableFieldStructure field)
        {
            // field.Name is the new name. Type, default and nullability all come from field, so
            // anything field leaves out, such as a default, is lost from the column.
            return string.Format("ALTER TABLE {0} CHANGE COLUMN {1} {2}", Quote(tableName), Quote(oldName), GetColumnDefinition(field));
        }

        public string GetCreateTable(TableStructure table)
        {
            // Columns appear in the order of table.Fields; no key or index is declared here, and
            // GetCreateIndex makes them.
            return string.Format("CREATE TABLE {0} ({1})", Quote(table.TableName), string.Join(", ", table.Fields.Select(GetColumnDefinition)));
        }

        public string GetCreateIndex(TableStructure.TableIndex index, string tableName)
        {
            string fields = string.Join(", ", index.Fields.Select(Quote));
            // MySQL's primary key always has the name PRIMARY, so the index name is not used for
            // it.
            if (index.IndexIsPrimary)
                return string.Format("ALTER TABLE {0} ADD PRIMARY KEY ({1})", Quote(tableName), fields);

            // For example, a unique index "ix_name" on field "name" of table "t" gives CREATE
            // UNIQUE INDEX `ix_name` ON `t` (`name`).
            return string.Format("CREATE {0}INDEX {1} ON {2} ({3})", index.IndexIsUnique ? "UNIQUE " : string.Empty, Quote(index.IndexName), Quote(tableName), fields);
        }

        public string GetCreateColumn(TableStructure.TableFieldStructure field, string tableName)
        {
            return string.Format("ALTER TABLE {0} ADD COLUMN {1}", Quote(tableName), GetColumnDefinition(field));
        }

        public string GetCreateColumns(TableStructure.TableFieldStructure[] fields, string tableName)
        {
            // All the columns are added in one ALTER TABLE, with one comma-separated ADD COLUMN
            // clause each.
            return string.Format("ALTER TABLE {0} {1}", Quote(tableName), string.Join(", ", fields.Select(f => "ADD COLUMN " + GetColumnDefinition(f))));
        }

        public string GetDropIndexStatement(TableStructure.TableIndex index, string tableName)
        {
            // A primary key is dropped through its table, not by index name.
            if (index.IndexIsPrimary)
                return string.Format("ALTER TABLE {0} DROP PRIMARY KEY", Quote(tableName));

            return string.Format("DROP INDEX {0} ON {1}", Quote(index.IndexName), Quote(tableName));
        }

        public string GetDropTableScript(string tableName, string schemaName)
        {
            return string.Format("DROP TABLE IF EXISTS {0}", QualifiedName(schemaName, tableName));
        }

        /// <summary>
        /// MySQL has no sequences; a table with an auto_increment key starting at initialValue
        /// stands for one.
        /// </summary>
        public string GetSequenceCreationScript(string sequenceName, int initialValue)
        {
            // IF NOT EXISTS keeps a second call from resetting the counter; AUTO_INCREMENT sets
            // the first id the table hands out.
            return string.Format("CREATE TABLE IF NOT EXISTS {0} (id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY) AUTO_INCREMENT = {1}", Quote(sequenceName), initialValue);
        }

        public string GetNextIDSequenceNumberScript(string sequenceName)
        {
            // Each call inserts an empty row so the auto_increment yields the next number, then
            // reads it back with LAST_INSERT_ID in the same batch. Numbers are not reused, and the
            // rows stay in the table.
            return string.Format("INSERT INTO {0} () VALUES (); SELECT LAST_INSERT_ID()", Quote(sequenceName));
        }

        /// <summary>
        /// Name, type, default and nullability of a column. String defaults are quoted; other
        /// defaults are written as they are.
        /// </summary>
        private static string GetColumnDefinition(TableStructure.TableFieldStructure field)
        {
            string definition = Quote(field.Name) + " " + field.FieldDBType;
            // A null default, or an empty string default, writes no DEFAULT clause.
            if (field.DefaultValue != null && !(field.DefaultValue is string && (string)field.DefaultValue == string.Empty))
            {
                // Chooses by the field's declared type: strings are quoted and escaped, and other
                // values are formatted with the invariant culture, so 1.5 stays "1.5" whatever the
                // local culture.
                definition += " DEFAULT " + (field.FieldType == typeof(string)
                    ? Literal(field.DefaultValue.ToString())
                    : Convert.ToString(field.DefaultValue, CultureInfo.InvariantCulture));
            }
            // Nullability is always stated explicitly, so a column never falls back to MySQL's
            // default for it.
            return definition + (field.Nullable ? " NULL" : " NOT NULL");
        }

        #endregion

        private static string Quote(string identifier)
        {
            // Surrounding backticks are trimmed first so an already quoted name is not quoted
            // twice, and inner ones are doubled: "`docs`" gives `docs` and "a`b" gives `a``b`.
            return "`" + (identifier ?? string.Empty).Trim('`').Replace("`", "``") + "`";
        }

        private static string Literal(string value)
        {
            // Backslashes are doubled before the quotes because MySQL treats backslash as an
            // escape character in strings; "it's" gives 'it''s'.
            return "'" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        private static string Schema(string schemaName)
        {
            // DATABASE() is the connection's current database.
            return string.IsNullOrEmpty(schemaName) ? "DATABASE()" : Literal(schemaName);
        }

        private static string QualifiedName(string schemaName, string name)
        {
            // Without a schema, the bare quoted name resolves in the current database.
            return string.IsNullOrEmpty(schemaName) ? Quote(name) : Quote(schemaName) + "." + Quote(name);
        }
    }
}
