/*
 * Builds Oracle SQL text for the mapper's driver layer: data-dictionary queries that list or look
 * up tables, views, columns, procedures, arguments, primary keys and triggers, and DDL that
 * creates, alters, renames or drops tables, columns, indexes and triggers. Nothing is executed
 * here; each method only formats and returns a string, and none depends on earlier calls. Where a
 * schema name is optional, a null or empty schema selects the current user's USER_* views, while a
 * given schema selects the ALL_* views filtered by owner. Name matching lowercases both the
 * dictionary column and the argument, so lookups ignore case. Database-level operations return an
 * empty string, and the identity-column methods throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    class OracleScriptStorage : IScriptStorage
    {
        /// <summary>
        /// Logger under the "Database" category; in this class only the two identity-column methods
        /// write to it, just before they throw.
        /// </summary>
        private Log log = new Log("Database");

        /// <summary>
        /// Oracle trigger bodies refer to the row being inserted through the :new pseudo-record, so
        /// this alias stands where other drivers name an inserted-rows table.
        /// </summary>
        public string GetAliasInsertedTable()
        {
            return ":new";
        }

        /// <summary>
        /// This and the other database-level script methods down to the log-shrink one return an
        /// empty string rather than null, so a caller receives no SQL text for these operations on
        /// Oracle.
        /// </summary>
        public string GetCheckDataBaseScript(string databaseName)
        {
            return String.Empty;
        }

        public string GetCreateDataBaseScript(string databaseName)
        {
            return String.Empty;
        }

        public string GetDatabaseSizeScript(string databaseName)
        {
            return String.Empty;
        }

        public string GetBackupDatabaseToFileScript(string dbName, string filePath)
        {
            return String.Empty;
        }

        public string GetRenameDatabaseScript(string oldDatabaseName, string newDatabaseName)
        {
            return String.Empty;
        }

        public string GetGetDatabaseFilePathScript()
        {
            return String.Empty;
        }

        public string GetCopyDatabaseScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            return String.Empty;
        }

        public string GetRestoreDatabaseWithNewNameScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath)
        {
            return string.Empty;
        }

        public string GetSetDatabaseRecoveryModelScript(string databaseName, DatabaseRecoveryModelEnum model)
        {
            return string.Empty;
        }

        public string GetShrinkDatabaseLogFileScript(string databaseName, int sizeMbs)
        {
            return string.Empty;
        }

        /// <summary>
        /// With a schema the table is qualified as schema.table; the cascade clause lets Oracle
        /// drop the table even when other tables' foreign keys reference it.
        /// </summary>
        public string GetDropTableScript(string tableName, string schemaName)
        {
            return String.IsNullOrEmpty(schemaName)
                ? string.Format("drop table {0} cascade constraint", tableName)
                : string.Format("drop table {0}.{1} cascade constraint", schemaName, tableName);
        }

        /// <summary>
        /// Lists every table visible to the session except those owned by a fixed list of excluded
        /// owners; ora_database_name is returned as TABLE_CATALOG so the rows have the same
        /// catalog/schema/name shape as the other listing queries.
        /// </summary>
        public string GetTables()
        {
            return "select TABLE_NAME, owner as TABLE_SCHEMA, ora_database_name as TABLE_CATALOG from all_tables" + System.Environment.NewLine +
                    "where owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')" + System.Environment.NewLine;
        }

        /// <summary>
        /// Returns the full dictionary row; without a schema only tables owned by the current user
        /// are searched, because USER_TABLES holds nothing else.
        /// </summary>
        public string GetTable(string tableName, string schemaName)
        {
            if (String.IsNullOrEmpty(schemaName))
                return String.Format("SELECT * FROM USER_TABLES " +
                                    " WHERE lower(TABLE_NAME) = '{0}'", tableName.ToLower());
            else
                return String.Format("SELECT * FROM ALL_TABLES " +
                                    " WHERE " +
                                    "  lower(OWNER) = '{0}' AND lower(TABLE_NAME) = '{1}'",
                                    schemaName.ToLower(), tableName.ToLower());
        }
        /// <summary>
        /// The query yields a single COUNT value, so the caller reads zero for a missing table and
        /// a positive count otherwise; with a schema the count covers only that owner.
        /// </summary>
        public string DoesTableExist(string name, string schemaName)
        {
            if (String.IsNullOrEmpty(schemaName))
                return String.Format("SELECT COUNT (*) FROM USER_TABLES " +
                                    " WHERE lower(TABLE_NAME) = '{0}'",
                                    name.ToLower());
            else
                return String.Format("SELECT COUNT(*) FROM ALL_TABLES " +
                                    " WHERE lower(TABLE_NAME) = '{0}' AND lower(OWNER) = '{1}' ",
                                    name.ToLower(), schemaName.ToLower());
        }

        /// <summary>
        /// Same pattern as the table check, against USER_VIEWS or ALL_VIEWS.
        /// </summary>
        public string DoesViewExist(string name, string schemaName)
        {
            if (String.IsNullOrEmpty(schemaName))
                return String.Format("SELECT COUNT(*) FROM USER_VIEWS WHERE lower(VIEW_NAME) = '{0}'",
                    name.ToLower());
            else
                return String.Format("SELECT COUNT(*) FROM ALL_VIEWS WHERE lower(VIEW_NAME) = '{0}' AND lower(OWNER) = '{1}'",
                        name.ToLower(), schemaName.ToLower());
        }

        /// <summary>
        /// Tables whose names start with BIN$ are Oracle recycle-bin copies of dropped tables, so
        /// they are filtered out here and in the other column and key queries.
        /// </summary>
        public string GetColumns()
        {
            return "select utc.*, owner as TABLE_SCHEMA, ora_database_name as TABLE_CATALOG from ALL_TAB_COLUMNS utc where table_name not like 'BIN$%' and" + System.Environment.NewLine +
                        "owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')" + System.Environment.NewLine;
        }
        /// <summary>
        /// Matches table and column by lowercased name; a null tableName or columnName throws
        /// NullReferenceException on ToLower before any SQL is built.
        /// </summary>
        public string GetColumn(string columnName, string tableName, string schemaName)
        {
            if (String.IsNullOrEmpty(schemaName))
                return String.Format("select * from USER_TAB_COLUMNS where table_name not like 'BIN$%' and lower(table_name) = '{0}' and lower(column_name) = '{1}'",
                        tableName.ToLower(), columnName.ToLower());
            else
                return String.Format("SELECT * FROM ALL_TAB_COLUMNS " +
                                     " WHERE " +
                                     "  lower(OWNER) = '{0}' AND lower(TABLE_NAME) = '{1}' AND lower(COLUMN_NAME) = '{2}' AND TABLE_NAME not like 'BIN$%' ",
                                     schemaName.ToLower(), tableName.ToLower(), columnName.ToLower());
        }

        /// <summary>
        /// Returns every column row of one table, excluding recycle-bin names, from
        /// USER_TAB_COLUMNS or, with a schema, from ALL_TAB_COLUMNS filtered by owner.
        /// </summary>
        public string GetColumns(string tableName, string schemaName)
        {
            if (String.IsNullOrEmpty(schemaName))
                return String.Format("select * from USER_TAB_COLUMNS where table_name not like 'BIN$%' " + System.Environment.NewLine +
                                      "and lower(table_name) = '{0}'",
                                      tableName.ToLower());
            else
                return String.Format("SELECT * FROM ALL_TAB_COLUMNS " +
                                      " WHERE " + System.Environment.NewLine +
                                     "  lower(OWNER) = '{0}' AND lower(TABLE_NAME) = '{1}' AND TABLE_NAME not like 'BIN$%' ",
                                     schemaName.ToLower(), tableName.ToLower());
        }

        /// <summary>
        /// Only OBJECT_TYPE PROCEDURE rows are returned, so package members and functions listed
        /// under other types are left out; the excluded-owner list here has one more entry than the
        /// table and view lists.
        /// </summary>
        public string GetProcedures()
        {
            return "select OBJECT_NAME AS ROUTINE_NAME, OWNER as ROUTINE_SCHEMA, ora_database_name AS ROUTINE_CATALOG " + System.Environment.NewLine +
                  "from ALL_PROCEDURES where OBJECT_TYPE = 'PROCEDURE'" + System.Environment.NewLine +
                  " and owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES', 'APEX_040000')" + System.Environment.NewLine;
        }

        /// <summary>
        /// Reads argument rows from USER_ARGUMENTS or ALL_ARGUMENTS by procedure name only, so
        /// overloaded or same-named routines return all their arguments together.
        /// </summary>
        public string GetParameters(string procedureName, string schemaName)
        {
            if (String.IsNullOrEmpty(schemaName))
            {
                return String.Format("select * from user_arguments where lower(object_name) = '{0}'",
                                    procedureName.ToLower());
            }
            else
                return String.Format("select * from all_arguments where lower(owner) = '{0}' and lower(object_name) = '{1}'",
                                    schemaName.ToLower(), procedureName.ToLower());
        }

        /// <summary>
        /// Uses USER_CONSTRAINTS, so only primary keys owned by the current user are listed;
        /// constraint_type 'P' marks primary-key constraints, and each key column yields its own
        /// row.
        /// </summary>
        public string GetPrimaryKeys()
        {
            return "select cons.TABLE_NAME , cons.OWNER as TABLE_SCHEMA, cols.column_name, ora_database_name as TABLE_CATALOG " + System.Environment.NewLine +
                    "from USER_CONSTRAINTS cons, user_cons_columns cols" + System.Environment.NewLine +
                   "where cons.constraint_name = cols.constraint_name and cons.constraint_type = 'P'" + System.Environment.NewLine +
                   "and cons.TABLE_NAME not like 'BIN$%'  " + System.Environment.NewLine;
        }

        /// <summary>
        /// With a schema the join also matches owner, since constraint names are only unique per
        /// owner in the ALL_* views; without one the USER_* views already hold a single owner.
        /// </summary>
        public string GetPrimaryKeys(string tableName, string schemaName)
        {
            if (String.IsNullOrEmpty(schemaName))
            {
                return String.Format("SELECT  cols.column_name" + System.Environment.NewLine +
                                        "FROM USER_CONSTRAINTS cons, user_cons_columns cols" + System.Environment.NewLine +
                                        "WHERE lower(cols.table_name) = '{0}'" + System.Environment.NewLine +
                                        "AND cons.constraint_name = cols.constraint_name and cons.constraint_type = 'P'" + System.Environment.NewLine,
                                            tableName.ToLower());
            }
            else
                return String.Format("SELECT  cols.column_name" + System.Environment.NewLine + 
                                    "FROM all_constraints cons, all_cons_columns cols" + System.Environment.NewLine +
                                    "WHERE lower(cols.table_name) = '{0}' " + System.Environment.NewLine +
                                    "AND cons.constraint_name = cols.constraint_name AND cons.owner = cols.owner " + System.Environment.NewLine +
                                    "AND cons.constraint_type = 'P' and lower(cons.owner) = '{1}'" + System.Environment.NewLine,
                                    tableName.ToLower(), schemaName.ToLower());
        }

        /// <summary>
        /// Every call logs a warning and then throws NotImplementedException, so no script is ever
        /// returned.
        /// </summary>
        public string GetIdentityColumn(string tableName, string schemaName)
        {
            log.Warn("Oracle does support the identity column");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same as the identity-column lookup: a warning is logged and NotImplementedException is
        /// thrown on every call.
        /// </summary>
        public string GetLastInsertedID(string tableName, string schemaName)
        {
            log.Warn("Oracle does support the identity column");
            throw new NotImplementedException();
        }

        public string GetTriggers(string tableName, string schemaName)
        {
            if (String.IsNullOrEmpty(schemaName))
            {
               // The separators inside this query are tab characters, which Oracle treats as
               // whitespace.
               string sql =  " select\ttrigger_name as TRIGGER_NAME  from\tuser_triggers where lower(table_name) = '{0}'";
               // The null-conditional means a null table name formats to nothing instead of
               // throwing, unlike the schema branch below.
               return string.Format(sql, tableName?.ToLower());
            }
            else
            {
                var sql = " select trigger_name as TRIGGER_NAME  from\tall_triggers where lower(table_name) = '{0}' and lower(owner) = '{1}'";
                return string.Format(sql, tableName.ToLower(), schemaName.ToLower());
            }
        }

        /// <summary>
        /// Only field.Name is read from the field; the table name is used as given and never
        /// schema-qualified.
        /// </summary>
        public string GetRenameField(string tableName, string oldName, TableStructure.TableFieldStructure field)
        {
            return String.Format("alter table {0} rename column {1} to {2}",
                                tableName, oldName, field.Name);
        }
        
        public string GetRenameTable(string schemaName, string oldName, string newName)
        {
            if (String.IsNullOrEmpty(schemaName))
                return String.Format("ALTER TABLE {0} RENAME TO {1}",
                                     oldName, newName);
            else
                return String.Format("ALTER TABLE {0}.{1} RENAME TO {2}",
                                     schemaName, oldName, newName);
        }

        /// <summary>
        /// A trailing space follows the trigger name in the unqualified form; Oracle ignores it.
        /// </summary>
        public string GetDropTrigger(string schemaName, string triggerName)
        {
            if (!String.IsNullOrEmpty(schemaName))
                return String.Format("DROP TRIGGER {0}.{1}",
                                    schemaName, triggerName);
            else
                return String.Format("DROP TRIGGER {0} ",
                                    triggerName);
        }

        /// <summary>
        /// Builds one statement with columns separated by ", ". Example: fields A NUMBER nullable
        /// and B VARCHAR2(10) not null with default "'x'" give "CREATE TABLE T (A NUMBER NULL , B
        /// VARCHAR2(10) DEFAULT 'x'" followed by a line break and "NOT NULL )".
        /// </summary>
        public string GetCreateTable(TableStructure table)
        {
            string script = String.Format("CREATE TABLE {0} (", table.TableName);

            foreach (TableStructure.TableFieldStructure field in table.Fields)
            {
                script += String.Format("{0} {1} ", field.Name, field.FieldDBType);

                // A default is written only when it is a non-empty string, copied verbatim, so any
                // quoting must already be in the value; non-string defaults are dropped.
                if (field.DefaultValue != null && field.DefaultValue is string && (field.DefaultValue as string) != "")
                    script += "DEFAULT " + field.DefaultValue.ToString() + System.Environment.NewLine;

                script += (field.Nullable) ? "NULL " : "NOT NULL ";

                // The comma is skipped for the last field; IndexOf returns the first matching
                // entry, so the check relies on each field appearing once in the list.
                if (table.Fields.IndexOf(field) != table.Fields.Count - 1)
                    script += ", ";
            }

            script += ")";
            return script;
        }

        /// <summary>
        /// Primary and unique indexes are created as table constraints named after the index, while
        /// any other index becomes a plain CREATE INDEX.
        /// </summary>
        public string GetCreateIndex(TableStructure.TableIndex index, string tableName)
        {
            string script;

            if (index.IndexIsPrimary)
                script = String.Format("ALTER TABLE {0} add CONSTRAINT {1} PRIMARY KEY ( ", tableName, index.IndexName);
            else if (index.IndexIsUnique)
                script = String.Format("ALTER TABLE {0} add CONSTRAINT {1} UNIQUE ( ", tableName, index.IndexName);
            else
                script = String.Format("CREATE INDEX {0} ON {1} (", index.IndexName, tableName);

            // Joins the field names with ", "; an empty Fields array leaves the parentheses empty.
            for (int i = 0; i < index.Fields.Length; i++)
            {
                script += index.Fields[i];
                if (i != index.Fields.Length - 1)
                    script += ", ";
            }
            script += ")";

            return script;
        }

        /// <summary>
        /// The nullability keyword comes after any default, which matches the order Oracle's column
        /// definition accepts.
        /// </summary>
        public string GetCreateColumn(TableStructure.TableFieldStructure field, string tableName)
        {
            string script = String.Format("ALTER TABLE {0} ADD {1} {2} ", tableName, field.Name, field.FieldDBType);
            if (field.DefaultValue != null && field.DefaultValue is string && (field.DefaultValue as string) != "")
                script += "DEFAULT " + field.DefaultValue.ToString();

            script += (field.Nullable) ? " NULL " : " NOT NULL ";

            return script;
        }

        public string GetCreateColumns(TableStructure.TableFieldStructure[] fields, string tableName)
        {
            // Format places {3} (default) before {2} (nullability). The default condition is the
            // negation of the single-column rule, giving "" for null, non-string or empty values;
            // e.g. X NUMBER nullable without default becomes "X NUMBER  NULL ".
            string cols = string.Join(",", fields.Select(f => string.Format("{0} {1} {3} {2}", f.Name, f.FieldDBType, f.Nullable ? "NULL " : "NOT NULL ", f.DefaultValue == null || !(f.DefaultValue is string) || !((string)f.DefaultValue != "") ? "" : "DEFAULT " + f.DefaultValue.ToString())));
            // Oracle's parenthesized ADD form adds all the columns in one ALTER TABLE statement.
            return string.Format("ALTER TABLE {0} ADD ( {1} ) ", tableName, cols);
        }

        /// <summary>
        /// Mirrors the create logic: primary and unique indexes were made as constraints, so they
        /// are removed with ALTER TABLE ... DROP CONSTRAINT, and other indexes with DROP INDEX.
        /// </summary>
        public string GetDropIndexStatement(TableStructure.TableIndex index, string tableName)
        {
            string script = String.Format("DROP INDEX {0}", index.IndexName);
            if (index.IndexIsPrimary || index.IndexIsUnique)
                script = String.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", tableName, index.IndexName);
            return script;
        }
        public string GetViews()
        {
            return "select view_name as TABLE_NAME, owner as TABLE_SCHEMA,  ora_database_name as TABLE_CATALOG from all_views" + System.Environment.NewLine +
                    "where owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')";
        }

        /// <summary>
        /// UNION also removes any duplicate rows across the view and table halves.
        /// </summary>
        public string GetTablesAndViews()
        {
            return "select view_name as TABLE_NAME, owner as TABLE_SCHEMA, ora_database_name as TABLE_CATALOG from all_views" + System.Environment.NewLine +
                    "where  owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')" + System.Environment.NewLine +
                    "union" + System.Environment.NewLine +
                    "select TABLE_NAME, owner as TABLE_SCHEMA, ora_database_name as TABLE_CATALOG from all_tables" + System.Environment.NewLine +
                    "where owner not in ( 'SYS','SYSTEM', 'CTXSYS','XDB', 'MDSYS','HR', 'DBSNMP', 'OUTLN','APPQOSSYS', 'FLOWS_FILES')" + System.Environment.NewLine;
        }

        /// <summary>
        /// Keeps generated identifiers within 30 characters. Example: a 28-character name with
        /// suffix "PK" gives 31 characters, sizeToRemove is 1, Remove keeps 26 name characters, and
        /// the result is 29 characters long.
        /// </summary>
        public string GetIdentifierName(string name, string sufix)
        {
            string s = name + "_" + sufix;
            if (s.Length <= 30)
                return s;
            else
            {
                int sizeToRemove = s.Length - 30;
                // When the suffix alone reaches the limit, the start index becomes negative and
                // String.Remove throws ArgumentOutOfRangeException: a name of length 1 with a
                // 30-character suffix gives 1 - 2 - 1 = -2.
                s = name.Remove(name.Length - sizeToRemove - 1) + "_" + sufix;
                return s;
            }
        }

        public string GetCurrentShema()
        {
            // sys_context with 'userenv' and 'current_schema' returns the schema that unqualified
            // names resolve to for this session, selected from dual as a single row.
            return "select sys_context('userenv','current_schema') SCHEMA_NAME from dual";
        }
    }
}
