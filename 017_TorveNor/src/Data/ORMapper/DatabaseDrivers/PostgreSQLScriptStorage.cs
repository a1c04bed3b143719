/*
 * Builds the PostgreSQL SQL text for an ORM driver: triggers that keep entity_header_data in step
 * with entity tables, database-wide commands, information_schema queries for reading the schema,
 * and DDL for tables, columns, indexes and sequences. Every public trigger method passes its
 * columns and extra PL/pgSQL to GetHeaderUpsertTrigger or GetHeaderDeleteTrigger. Those build the
 * body, and GetTrigger wraps it in a function, a drop and a create, separated by the delimiter.
 * Identifiers always go through Quote and values through Literal, which double embedded quote
 * characters. Schema and QualifiedName fall back to the session's current schema when none is
 * given. The class keeps no state; each method only returns text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// The SQL of the PostgreSQL driver. Triggers are PL/pgSQL trigger functions, one per table and
    /// kind, each followed by its CREATE TRIGGER; the statements of a script are separated by the
    /// driver's GO delimiter. Entity triggers keep entity_header_data in step with the entity
    /// tables. The folder security procedures (RebuildACRForSecurityChildren and the like) are
    /// called only when the database has them.
    /// </summary>
    internal class PostgreSQLScriptStorage : IScriptStorage
    {
        /// <summary>
        /// GO is not PostgreSQL syntax, so a script that holds it cannot run as one batch. Each
        /// piece between delimiters is a statement of its own, and GetTrigger relies on this to
        /// separate the function, the drop and the create.
        /// </summary>
        private const string Delimiter = "\nGO\n";

        /// <summary>
        /// PostgreSQL cuts identifiers longer than 63 characters, so GetIdentifierName shortens
        /// trigger and function names to this length itself. The result is predictable, and the
        /// drop and the create use the same name.
        /// </summary>
        private const int MaxIdentifierLength = 63;

        /// <summary>
        /// Pasted into NOT IN clauses together with NOT LIKE 'pg\_%'. The backslash makes the
        /// underscore literal, so pg_toast and pg_temp_3 are excluded but a schema named pgadmin is
        /// kept.
        /// </summary>
        private const string ExcludedSchemas = "('pg_catalog', 'information_schema')";

        /// <summary>
        /// The columns of entity_header_data that every entity trigger writes, with the values they
        /// take from the entity row (NEW): {0} is the key column, {1} the type name expression, {2}
        /// the short type name expression and {3} the table name.
        /// </summary>
        private static readonly string[][] EntityHeaderColumns = new string[][]
        {
            new[] { "id", "NEW.\"{0}\"" },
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

        /// <summary>
        /// Run once when a database is made: the trigger functions of the folders and folder
        /// access rights, and delete_entity_trigger, which they use.
        /// </summary>
        public static string GetPostDBCreatedInitializationScript()
        {
            // Dollar quoting ($del_entity$) lets the function body hold quote characters without
            // escaping. The setup functions follow after a newline, not after the GO delimiter.
            return "CREATE OR REPLACE FUNCTION delete_entity_trigger(entity_id text) RETURNS void AS $del_entity$ BEGIN " +
                   "DELETE FROM entity_header_data WHERE entity_header_data.id = entity_id; END; $del_entity$ LANGUAGE plpgsql;" +
                   Environment.NewLine +
                   PostgresSQLFunctionsForTriggers.GetAllFunctionsForSettingUpDatabase();
        }

        #region Triggers

        /// <summary>
        /// NEW is the row variable that a PL/pgSQL row trigger gives for the inserted or updated
        /// row.
        /// </summary>
        public string GetAliasInsertedTable()
        {
            return "NEW";
        }

        public string GetEntityDeleteTrigger(string tableName, string pkName)
        {
            return GetHeaderDeleteTrigger(tableName, pkName, null);
        }

        /// <summary>
        /// One trigger covers insert and update: the header row is inserted, or updated when it is
        /// there. With notIndexed, a row whose do_not_index_content is set has no header row.
        /// </summary>
        public string GetEntityInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            // Gets the default suffix iut and the timing AFTER INSERT OR UPDATE. One function
            // therefore serves both events.
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, EntityHeaderColumns, notIndexed, null);
        }

        public string GetEntityUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            // Empty because the trigger from GetEntityInsertTrigger already fires on update. A
            // second trigger would write the header row twice.
            return string.Empty;
        }

        public string GetFolderEntityDeleteTrigger(string tableName, string pkName)
        {
            return GetHeaderDeleteTrigger(tableName, pkName, null);
        }

        public string GetFolderEntityInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            // Concat keeps the entity columns first and the three folder columns after them, so
            // names and values stay paired.
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, EntityHeaderColumns.Concat(FolderEntityHeaderColumns).ToArray(), notIndexed, null);
        }

        public string GetFolderEntityUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false)
        {
            // Empty for the same reason as GetEntityUpdateTrigger: the iut trigger already covers
            // updates.
            return string.Empty;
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
        /// Covers insert and update of assignments, which are entities in folders.
        /// </summary>
        public string GetAssignmentUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // For assignments the update method carries the combined trigger and the insert method
            // returns nothing, the reverse of the entity methods. Only one of each pair should
            // produce SQL, since both would get the iut name.
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, EntityHeaderColumns.Concat(FolderEntityHeaderColumns).ToArray(), false, null);
        }

        public string GetAssignmentInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // Empty, because the trigger from GetAssignmentUpdateTrigger also fires on insert.
            return string.Empty;
        }

        /// <summary>
        /// Removes what refers to the deleted folder: its header row, the rows of the referring
        /// tables (table name to column) and its parent links.
        /// </summary>
        public string GetFolderDeleteTrigger(string tableName, string pkName, Dictionary<string, string> ref_tables)
        {
            // OLD is the deleted row. The header row goes first, then each referring table, then
            // the parent links.
            string body = string.Format("DELETE FROM entity_header_data WHERE entity_header_data.id = OLD.{0};", Quote(pkName)) + Environment.NewLine;
            // A null map deletes only the header and parent-link rows. For example, with pkName
            // id, the pair folder_access → entity_folder_id adds DELETE FROM "folder_access" WHERE
            // "entity_folder_id" = OLD."id";
            foreach (KeyValuePair<string, string> reference in ref_tables ?? new Dictionary<string, string>())
            {
                body += string.Format("DELETE FROM {0} WHERE {1} = OLD.{2};", Quote(reference.Key), Quote(reference.Value), Quote(pkName)) + Environment.NewLine;
            }
            // Links are removed in both directions: where the folder is the parent and where it is
            // the child.
            body += string.Format("DELETE FROM folder_parent_xref WHERE folder_id = OLD.{0} OR child_folder_id = OLD.{0};", Quote(pkName)) + Environment.NewLine;
            return GetTrigger(tableName, "dt", "AFTER DELETE", body);
        }

        /// <summary>
        /// Updates the header row, then the parent links when the folder moved and the security
        /// when its parent or permission inheritance changed.
        /// </summary>
        public string GetFolderUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // IS DISTINCT FROM treats NULLs as comparable. A move from no parent (NULL) to a
            // parent therefore counts as a change, whereas <> would yield NULL and skip the block.
            // Parent links are rebuilt before security, and each call runs only when its function
            // exists.
            string after =
                "IF NEW.entity_folder_id IS DISTINCT FROM OLD.entity_folder_id THEN" + Environment.NewLine +
                CallIfPresent(PostgresSQLFunctionsForTriggers.MOVECONST_SP_REBUILD_FOLDER_PARENT_FOR_MOVE_FOLDER, "NEW." + Quote(pkName) + ", NEW.entity_folder_id") +
                "END IF;" + Environment.NewLine +
                "IF NEW.inherit_permissions IS DISTINCT FROM OLD.inherit_permissions OR NEW.entity_folder_id IS DISTINCT FROM OLD.entity_folder_id THEN" + Environment.NewLine +
                CallIfPresent("RebuildUseInSecurityForFolder", "NEW." + Quote(pkName)) +
                CallIfPresent(PostgresSQLFunctionsForTriggers.MOVECONST_SP_REBUILD_ACR_FOR_SEC_CHILDREN, "NEW." + Quote(pkName)) +
                "END IF;" + Environment.NewLine;
            // Has its own suffix aut and the timing AFTER UPDATE, separate from the ait insert
            // trigger, because this body compares NEW with OLD, and OLD has no earlier values on
            // insert.
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, EntityHeaderColumns.Concat(FolderEntityHeaderColumns).ToArray(), false, after, "aut", "AFTER UPDATE");
        }

        /// <summary>
        /// Writes the header row, then the parent links of the new folder.
        /// </summary>
        public string GetFolderInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // Runs after the header upsert, so the new folder's header row already exists when its
            // parent links are built.
            string after = CallIfPresent("ReviseFolderParentForNewFolder", "NEW." + Quote(pkName));
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, EntityHeaderColumns.Concat(FolderEntityHeaderColumns).ToArray(), false, after, "ait", "AFTER INSERT");
        }

        public string GetFolderAccessDeleteTrigger(string tableName, string pkName)
        {
            // Uses OLD.entity_folder_id so the folder that lost the access row has its security
            // children rebuilt.
            string after = CallIfPresent(PostgresSQLFunctionsForTriggers.MOVECONST_SP_REBUILD_ACR_FOR_SEC_CHILDREN, "OLD.entity_folder_id");
            return GetHeaderDeleteTrigger(tableName, pkName, after);
        }

        /// <summary>
        /// Covers insert and update: the header row is written, then the security of the folder's
        /// security children is rebuilt.
        /// </summary>
        public string GetFolderAccessInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            string after = CallIfPresent(PostgresSQLFunctionsForTriggers.MOVECONST_SP_REBUILD_ACR_FOR_SEC_CHILDREN, "NEW.entity_folder_id");
            // With the default iut suffix and timing, the rebuild also runs when an access row is
            // updated.
            return GetHeaderUpsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, EntityHeaderColumns.Concat(FolderEntityHeaderColumns).ToArray(), false, after);
        }

        public string GetFolderAccessUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName)
        {
            // Empty, because the trigger from GetFolderAccessInsertTrigger also fires on update.
            return string.Empty;
        }

        /// <summary>
        /// Builds an upsert of one header row from the column table, an optional early exit for
        /// rows not indexed, and the optional extra PL/pgSQL in after. The result goes to
        /// GetTrigger with the given suffix and timing.
        /// </summary>
        private string GetHeaderUpsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, string[][] columns, bool notIndexed, string after, string suffix = "iut", string timing = "AFTER INSERT OR UPDATE")
        {
            string columnNames = string.Join(", ", columns.Select(c => c[0]));
            // In each value template, {0} becomes pkName with its double quotes doubled, placed
            // inside NEW."…". {1} and {2} are inserted as SQL text unchanged, or NULL when null.
            // {3} becomes the table name as a string literal. For example, pkName id and table
            // docs give NEW."id" and 'docs'.
            string values = string.Join(", ", columns.Select(c => string.Format(c[1], pkName.Replace("\"", "\"\""), entityTypeName ?? "NULL", entityTypeShortName ?? "NULL", Literal(tableName))));
            // EXCLUDED is the row that was offered for insert. Every column except id is copied
            // from it, as in entity_name = EXCLUDED.entity_name.
            string updates = string.Join(", ", columns.Where(c => c[0] != "id").Select(c => c[0] + " = EXCLUDED." + c[0]));

            string body = string.Empty;
            if (notIndexed)
            {
                // COALESCE treats a NULL flag as false, so such rows are still indexed. RETURN
                // NULL leaves the function before the upsert and before the after text runs. In an
                // AFTER trigger the returned value is ignored.
                body += "IF COALESCE(NEW.do_not_index_content, false) THEN" + Environment.NewLine +
                        string.Format("  DELETE FROM entity_header_data WHERE entity_header_data.id = NEW.{0};", Quote(pkName)) + Environment.NewLine +
                        "  RETURN NULL;" + Environment.NewLine +
                        "END IF;" + Environment.NewLine;
            }
            // ON CONFLICT (id) needs a unique index or constraint on entity_header_data.id.
            // Because of the upsert, an insert whose header row already exists updates it instead
            // of failing.
            body += string.Format("INSERT INTO entity_header_data ({0}) VALUES ({1})", columnNames, values) + Environment.NewLine +
                    string.Format("ON CONFLICT (id) DO UPDATE SET {0};", updates) + Environment.NewLine;
            // Appended after the upsert, so the calls it holds see the header row already written.
            body += after ?? string.Empty;
            return GetTrigger(tableName, suffix, timing, body);
        }

        private string GetHeaderDeleteTrigger(string tableName, string pkName, string after)
        {
            // Any after text runs once the header row is gone. For folder access it is the rebuild
            // of security children.
            string body = string.Format("DELETE FROM entity_header_data WHERE entity_header_data.id = OLD.{0};", Quote(pkName)) + Environment.NewLine +
                          (after ?? string.Empty);
            return GetTrigger(tableName, "dt", "AFTER DELETE", body);
        }

        /// <summary>
        /// The trigger function and the trigger (made again when it is there) for the table.
        /// </summary>
        private string GetTrigger(string tableName, string suffix, string timing, string body)
        {
            // The table docs with suffix iut gives the trigger docs_iut and the function
            // docs_iut_fn, so every table and kind has its own pair.
            string triggerName = GetIdentifierName(tableName, suffix);
            string functionName = GetIdentifierName(tableName, suffix + "_fn");
            // CREATE OR REPLACE keeps the function if it exists. The drop before CREATE TRIGGER
            // lets the script run again on a table that already has the trigger.
            return string.Format("CREATE OR REPLACE FUNCTION {0}() RETURNS trigger AS $trigger_body$" + Environment.NewLine +
                                 "BEGIN" + Environment.NewLine +
                                 "{1}" +
                                 "RETURN NULL;" + Environment.NewLine +
                                 "END; $trigger_body$ LANGUAGE plpgsql", Quote(functionName), body) +
                   Delimiter +
                   string.Format("DROP TRIGGER IF EXISTS {0} ON {1}", Quote(triggerName), Quote(tableName)) +
                   Delimiter +
                   string.Format("CREATE TRIGGER {0} {1} ON {2} FOR EACH ROW EXECUTE PROCEDURE {3}()", Quote(triggerName), timing, Quote(tableName), Quote(functionName)) +
                   // Ends with a delimiter, so statements a trigger attribute appends run on their own.
                   Delimiter;
        }

        /// <summary>
        /// Calls the named function with the arguments when the database has it.
        /// </summary>
        private static string CallIfPresent(string functionName, string arguments)
        {
            // to_regproc returns NULL instead of raising an error when no such function exists.
            // The name is quoted before it is made a literal so that case is kept:
            // to_regproc('"RebuildUseInSecurityForFolder"'). PERFORM discards the function's
            // result.
            return string.Format("IF to_regproc({0}) IS NOT NULL THEN PERFORM {1}({2}); END IF;", Literal(Quote(functionName)), Quote(functionName), arguments) + Environment.NewLine;
        }

        private static string GetIdentifierName(string tableName, string suffix)
        {
            string name = tableName + "_" + suffix;
            // Keeps the end of the name, so the suffix survives. A name of 70 characters loses its
            // first 7.
            return name.Length <= MaxIdentifierLength ? name : name.Substring(name.Length - MaxIdentifierLength);
        }

        #endregion

        #region Database

        /// <summary>
        /// Gives 1 when the database is there, else 0.
        /// </summary>
        public string GetCheckDataBaseScript(string databaseName)
        {
            // The cast to int turns COUNT's bigint into an int. The database name is compared as a
            // value, so it is a literal, not a quoted identifier.
            return string.Format("SELECT COUNT(*)::int FROM pg_database WHERE datname = {0}", Literal(databaseName));
        }

        public string GetCreateDataBaseScript(string databaseName)
        {
            // PostgreSQL does not allow CREATE DATABASE inside a transaction block, so it has to
            // run as a statement of its own.
            return string.Format("CREATE DATABASE {0}", Quote(databaseName));
        }

        /// <summary>
        /// Size in MB.
        /// </summary>
        public string GetDatabaseSizeScript(string databaseName)
        {
            // Integer division truncates the size: 1,572,864 bytes is 1.5 MB but gives 1.
            return string.Format("SELECT (pg_database_size({0}) / 1048576)::int", Literal(databaseName));
        }

        /// <summary>
        /// PostgreSQL has no recovery models.
        /// </summary>
        public string GetSetDatabaseRecoveryModelScript(string databaseName, DatabaseRecoveryModelEnum model)
        {
            return string.Empty;
        }

        /// <summary>
        /// PostgreSQL recycles its write-ahead log itself.
        /// </summary>
        public string GetShrinkDatabaseLogFileScript(string databaseName, int sizeMbs)
        {
            return string.Empty;
        }

        /// <summary>
        /// PostgreSQL backs up with pg_dump, not with SQL.
        /// </summary>
        public string GetBackupDatabaseToFileScript(string dbName, string filePath)
        {
            return string.Empty;
        }

        public string GetRenameDatabaseScript(string oldDatabaseName, string newDatabaseName)
        {
            // The renamed database cannot be the one the session is connected to.
            return string.Format("ALTER DATABASE {0} RENAME TO {1}", Quote(oldDatabaseName), Quote(newDatabaseName));
        }

        public string GetDropDatabaseScript(string databaseName)
        {
            // IF EXISTS makes the statement succeed without effect when the database is missing.
            return string.Format("DROP DATABASE IF EXISTS {0}", Quote(databaseName));
        }

        /// <summary>
        /// The copy is made from the old database as a template; no backup file is involved.
        /// </summary>
        public string GetCopyDatabaseScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            // PostgreSQL copies a template only when no other session is connected to the old
            // database.
            return string.Format("CREATE DATABASE {0} WITH TEMPLATE {1}", Quote(newDatabaseName), Quote(oldDatabaseName));
        }

        /// <summary>
        /// PostgreSQL restores backups with pg_restore, not with SQL.
        /// </summary>
        public string GetRestoreDatabaseWithNewNameScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            return string.Empty;
        }

        #endregion

        #region Schema queries

        public string GetTables()
        {
            // The argument is a ready list of quoted literals, pasted unchanged into the IN
            // clause.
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
            // The aliases are in double quotes so PostgreSQL keeps them in upper case rather than
            // folding them to lower case.
            return "SELECT table_name AS \"TABLE_NAME\", table_schema AS \"TABLE_SCHEMA\", table_catalog AS \"TABLE_CATALOG\" " +
                   "FROM information_schema.tables WHERE table_type IN (" + types + ") AND table_schema NOT IN " + ExcludedSchemas +
                   " AND table_schema NOT LIKE 'pg\\_%'";
        }

        public string GetTable(string tableName, string schemaName)
        {
            // Schema gives current_schema() when no schema name is passed, so the lookup follows
            // the session's schema.
            return string.Format("SELECT * FROM information_schema.tables WHERE table_name = {0} AND table_schema = {1}", Literal(tableName), Schema(schemaName));
        }

        public string DoesTableExist(string name, string schemaName)
        {
            // Counts base tables only. A view of the same name gives 0 here and is found by
            // DoesViewExist.
            return string.Format("SELECT COUNT(*) FROM information_schema.tables WHERE table_type = 'BASE TABLE' AND table_name = {0} AND table_schema = {1}", Literal(name), Schema(schemaName));
        }

        public string DoesViewExist(string name, string schemaName)
        {
            return string.Format("SELECT COUNT(*) FROM information_schema.views WHERE table_name = {0} AND table_schema = {1}", Literal(name), Schema(schemaName));
        }

        public string GetColumns()
        {
            // Sorted by schema, table and position, so the columns of each table come together and
            // in their declared order.
            return "SELECT * FROM information_schema.columns WHERE table_schema NOT IN " + ExcludedSchemas +
                   " AND table_schema NOT LIKE 'pg\\_%' ORDER BY table_schema, table_name, ordinal_position";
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
            return "SELECT routine_name AS \"ROUTINE_NAME\", routine_schema AS \"ROUTINE_SCHEMA\", routine_catalog AS \"ROUTINE_CATALOG\", specific_name AS \"SPECIFIC_NAME\" " +
                   "FROM information_schema.routines WHERE routine_schema NOT IN " + ExcludedSchemas + " AND routine_schema NOT LIKE 'pg\\_%'";
        }

        public string GetParameters(string procedureName, string schemaName)
        {
            // The filter is on specific_name, not routine_name. A name from the SPECIFIC_NAME
            // column of GetProcedures matches it, and overloads are kept apart.
            return string.Format("SELECT p.* FROM information_schema.parameters p INNER JOIN information_schema.routines r " +
                                 "ON r.specific_name = p.specific_name AND r.specific_schema = p.specific_schema " +
                                 "WHERE r.specific_name = {0} AND r.routine_schema = {1} ORDER BY p.ordinal_position", Literal(procedureName), Schema(schemaName));
        }

        public string GetPrimaryKeys()
        {
            // The join matches constraint name, schema and table together, so key columns pair
            // only with their own constraint.
            return "SELECT kcu.table_name AS \"TABLE_NAME\", kcu.table_schema AS \"TABLE_SCHEMA\", kcu.table_catalog AS \"TABLE_CATALOG\", kcu.column_name AS \"COLUMN_NAME\" " +
                   "FROM information_schema.table_constraints tc INNER JOIN information_schema.key_column_usage kcu " +
                   "ON kcu.constraint_name = tc.constraint_name AND kcu.constraint_schema = tc.constraint_schema AND kcu.table_name = tc.table_name " +
                   "WHERE tc.constraint_type = 'PRIMARY KEY' AND tc.table_schema NOT IN " + ExcludedSchemas;
        }

        public string GetPrimaryKeys(string tableName, string schemaName)
        {
            // Sorting by ordinal_position gives the columns of a composite key in key order.
            return string.Format("SELECT kcu.column_name AS \"COLUMN_NAME\" " +
                                 "FROM information_schema.table_constraints tc INNER JOIN information_schema.key_column_usage kcu " +
                                 "ON kcu.constraint_name = tc.constraint_name AND kcu.constraint_schema = tc.constraint_schema AND kcu.table_name = tc.table_name " +
                                 "WHERE tc.constraint_type = 'PRIMARY KEY' AND tc.table_name = {0} AND tc.table_schema = {1} ORDER BY kcu.ordinal_position", Literal(tableName), Schema(schemaName));
        }

        /// <summary>
        /// The identity or serial column of the table.
        /// </summary>
        public string GetIdentityColumn(string tableName, string schemaName)
        {
            // Identity columns have is_identity YES. Serial columns instead show a default that
            // starts with nextval(. LIMIT 1 takes the first one by position.
            return string.Format("SELECT column_name AS \"COLUMN_NAME\" FROM information_schema.columns " +
                                 "WHERE table_name = {0} AND table_schema = {1} AND (is_identity = 'YES' OR column_default LIKE 'nextval(%') ORDER BY ordinal_position LIMIT 1", Literal(tableName), Schema(schemaName));
        }

        /// <summary>
        /// The value a sequence of the session gave last.
        /// </summary>
        public string GetLastInsertedID(string tableName, string schemaName)
        {
            // lastval has no table argument. It gives the latest nextval of the session, and it
            // raises an error when the session has not called nextval yet.
            return "SELECT lastval() AS \"LastValue\"";
        }

        /// <summary>
        /// Appended to an insert, so the batch gives the identity the insert made.
        /// </summary>
        public string GetLastScopedInsertedID()
        {
            // The leading semicolon ends the insert, so the lastval query runs as a second
            // statement in the same batch.
            return "; SELECT lastval()";
        }

        public string GetTriggers(string tableName, string schemaName)
        {
            // information_schema.triggers has one row per event, so an INSERT OR UPDATE trigger
            // would appear twice without DISTINCT.
            return string.Format("SELECT DISTINCT trigger_name AS \"TRIGGER_NAME\" FROM information_schema.triggers WHERE event_object_table = {0} AND event_object_schema = {1}", Literal(tableName), Schema(schemaName));
        }

        public string GetCurrentShema()
        {
            return "SELECT current_schema() AS \"SCHEMA_NAME\"";
        }

        #endregion

        #region Structure

        public string GetRenameTable(string schemaName, string oldName, string newName)
        {
            // RENAME TO takes a bare name, and the table stays in its schema.
            return string.Format("ALTER TABLE {0} RENAME TO {1}", QualifiedName(schemaName, oldName), Quote(newName));
        }

        /// <summary>
        /// Triggers belong to tables in PostgreSQL; the trigger of that name is dropped from the
        /// table that has it.
        /// </summary>
        public string GetDropTrigger(string schemaName, string triggerName)
        {
            return string.Format("DO $drop_trigger$ DECLARE r record; BEGIN " +
                                 "FOR r IN SELECT DISTINCT event_object_schema AS s, event_object_table AS t FROM information_schema.triggers WHERE trigger_name = {0}{1} LOOP " +
                                 "EXECUTE format('DROP TRIGGER IF EXISTS %I ON %I.%I', {0}, r.s, r.t); END LOOP; END $drop_trigger$",
                                 Literal(triggerName),
                                 string.IsNullOrEmpty(schemaName) ? string.Empty : " AND event_object_schema = " + Literal(schemaName));
        }

        public string GetRenameField(string tableName, string oldName, TableStructure.TableFieldStructure field)
        {
            // Only the table name is used, so the table is found through the search path.
            return string.Format("ALTER TABLE {0} RENAME COLUMN {1} TO {2}", Quote(tableName), Quote(oldName), Quote(field.Name));
        }

        public string GetCreateTable(TableStructure table)
        {
            // Only columns are created here. Keys and indexes are added afterwards through
            // GetCreateIndex.
            return string.Format("CREATE TABLE {0} ({1})", Quote(table.TableName), string.Join(", ", table.Fields.Select(GetColumnDefinition)));
        }

        /// <summary>
        /// Primary keys are table constraints; other indexes are made with CREATE INDEX.
        /// </summary>
        public string GetCreateIndex(TableStructure.TableIndex index, string tableName)
        {
            string fields = string.Join(", ", index.Fields.Select(Quote));
            if (index.IndexIsPrimary)
                return string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY ({2})", Quote(tableName), Quote(index.IndexName), fields);

            // A unique index named ix_a on docs with fields a and b gives CREATE UNIQUE INDEX
            // "ix_a" ON "docs" ("a", "b").
            return string.Format("CREATE {0}INDEX {1} ON {2} ({3})", index.IndexIsUnique ? "UNIQUE " : string.Empty, Quote(index.IndexName), Quote(tableName), fields);
        }

        public string GetCreateColumn(TableStructure.TableFieldStructure field, string tableName)
        {
            return string.Format("ALTER TABLE {0} ADD COLUMN {1}", Quote(tableName), GetColumnDefinition(field));
        }

        public string GetCreateColumns(TableStructure.TableFieldStructure[] fields, string tableName)
        {
            // All ADD COLUMN clauses go into one ALTER TABLE, so PostgreSQL applies them together
            // or not at all.
            return string.Format("ALTER TABLE {0} {1}", Quote(tableName), string.Join(", ", fields.Select(f => "ADD COLUMN " + GetColumnDefinition(f))));
        }

        public string GetDropIndexStatement(TableStructure.TableIndex index, string tableName)
        {
            // A primary key was created as a constraint, so it must be dropped as one; DROP INDEX
            // cannot remove it.
            if (index.IndexIsPrimary)
                return string.Format("ALTER TABLE {0} DROP CONSTRAINT IF EXISTS {1}", Quote(tableName), Quote(index.IndexName));

            // Index names are not qualified with the table, so the index is looked up through the
            // search path.
            return string.Format("DROP INDEX IF EXISTS {0}", Quote(index.IndexName));
        }

        public string GetDropTableScript(string tableName, string schemaName)
        {
            // CASCADE also drops the objects that depend on the table, such as views and foreign
            // keys.
            return string.Format("DROP TABLE IF EXISTS {0} CASCADE", QualifiedName(schemaName, tableName));
        }

        public string GetSequenceCreationScript(string sequenceName, int initialValue)
        {
            // IF NOT EXISTS leaves an existing sequence at its current value, and initialValue
            // then has no effect.
            return string.Format("CREATE SEQUENCE IF NOT EXISTS {0} START WITH {1}", Quote(sequenceName), initialValue);
        }

        public string GetNextIDSequenceNumberScript(string sequenceName)
        {
            // The name is quoted inside the literal, as in nextval('"OrderSeq"'), so a mixed-case
            // sequence name is not folded to lower case.
            return string.Format("SELECT nextval({0})", Literal(Quote(sequenceName)));
        }

        /// <summary>
        /// Name, type, default and nullability of a column. String defaults are quoted; other
        /// defaults (numbers, the true and false of booleans) are written as they are.
        /// </summary>
        private static string GetColumnDefinition(TableStructure.TableFieldStructure field)
        {
            // FieldDBType is written unchanged, so it must already be a PostgreSQL type.
            string definition = Quote(field.Name) + " " + field.FieldDBType;
            // A null default or an empty string default leaves out the DEFAULT clause.
            if (field.DefaultValue != null && !(field.DefaultValue is string && (string)field.DefaultValue == string.Empty))
            {
                // The invariant culture writes 1.5 as 1.5 and never as 1,5. A boolean becomes True
                // or False, which PostgreSQL reads as its keywords regardless of case.
                definition += " DEFAULT " + (field.FieldType == typeof(string)
                    ? Literal(field.DefaultValue.ToString())
                    : Convert.ToString(field.DefaultValue, CultureInfo.InvariantCulture));
            }
            // NULL is written explicitly, so every definition states its nullability.
            return definition + (field.Nullable ? " NULL" : " NOT NULL");
        }

        #endregion

        private static string Quote(string identifier)
        {
            // Surrounding double quotes are removed first, so the name "Orders" does not get
            // quoted twice. Quotes inside are doubled: My"Tab becomes "My""Tab".
            return "\"" + (identifier ?? string.Empty).Trim('"').Replace("\"", "\"\"") + "\"";
        }

        private static string Literal(string value)
        {
            // Single quotes are doubled, so O'Brien becomes 'O''Brien'.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        private static string Schema(string schemaName)
        {
            // Returns an SQL expression rather than a literal when the name is empty, so the
            // comparison follows the session's current schema.
            return string.IsNullOrEmpty(schemaName) ? "current_schema()" : Literal(schemaName);
        }

        private static string QualifiedName(string schemaName, string name)
        {
            // Without a schema, only the quoted name is returned, and the search path decides
            // which table is meant.
            return string.IsNullOrEmpty(schemaName) ? Quote(name) : Quote(schemaName) + "." + Quote(name);
        }
    }
}
