/*
 * Each member returns SQL or DDL text for one provider and takes no connection, leaving execution
 * to the caller. The texts cover triggers for entity, folder, account, assignment and access
 * tables and scripts to create, size, recover, back up, copy and restore databases. They also
 * cover metadata queries over tables, views, columns, procedures and keys, and DDL built from
 * TableStructure pieces. IORMDatabaseInterface exposes an instance through ScriptStorage, and its
 * connection-string methods pair with several of these, such as GetDatabaseSizeMb with
 * GetDatabaseSizeScript.
 */
using System.Collections.Generic;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface IScriptStorage
    {
        /// <summary>
        /// Delete triggers take only the table and key names, while insert and update triggers also
        /// take the entity type's full and short names.
        /// </summary>
        string GetEntityDeleteTrigger(string tableName, string pkName);

        /// <summary>
        /// notIndexed defaults to false, so calls that leave it out ask for the indexed form.
        /// </summary>
        string GetEntityInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false);

        string GetEntityUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false);

        string GetFolderEntityDeleteTrigger(string tableName, string pkName);

        string GetFolderEntityInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false);

        string GetFolderEntityUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName, bool notIndexed = false);

        /// <summary>
        /// Account and element registration tables get only a delete trigger here; assignment,
        /// folder, folder access, entity and folder entity tables get delete, insert and update.
        /// </summary>
        string GetAccountDeleteTrigger(string tableName, string pkName);

        string GetElementRegistrationDeleteTrigger(string tableName, string pkName);

        string GetAssignmentDeleteTrigger(string tableName, string pkName);

        string GetAssignmentUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName);

        string GetAssignmentInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName);

        /// <summary>
        /// Unlike the other delete triggers, this one also takes a string-to-string dictionary of
        /// further tables.
        /// </summary>
        string GetFolderDeleteTrigger(string tableName, string pkName, Dictionary<string, string> ref_tables);

        string GetFolderUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName);

        string GetFolderInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName);

        string GetFolderAccessDeleteTrigger(string tableName, string pkName);

        string GetFolderAccessInsertTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName);

        string GetFolderAccessUpdateTrigger(string tableName, string pkName, string entityTypeName, string entityTypeShortName);

        string GetAliasInsertedTable();

        /// <summary>
        /// Database-level scripts take a database name, not a connection, so they fit a
        /// server-level connection such as the serverConnectionString from ParseConnectionString.
        /// </summary>
        string GetCheckDataBaseScript(string databaseName);

        string GetCreateDataBaseScript(string databaseName);

        string GetDatabaseSizeScript(string databaseName);

        string GetSetDatabaseRecoveryModelScript(string databaseName, DatabaseRecoveryModelEnum model);

        string GetShrinkDatabaseLogFileScript(string databaseName, int sizeMbs);

        /// <summary>
        /// Metadata queries come in two forms: the parameterless ones cover every object of their
        /// kind, and those taking tableName and schemaName narrow to one table.
        /// </summary>
        string GetTables();

        string GetViews();

        string GetTablesAndViews();

        string GetTable(string tableName, string schemaName);

        string DoesTableExist(string name, string schemaName);

        string DoesViewExist(string name, string schemaName);

        string GetColumns();

        string GetColumns(string tableName, string schemaName);

        string GetColumn(string columnName, string tableName, string schemaName);

        string GetProcedures();

        string GetParameters(string procedureName, string schemaName);

        string GetPrimaryKeys();

        string GetPrimaryKeys(string tableName, string schemaName);

        string GetIdentityColumn(string tableName, string schemaName);

        /// <summary>
        /// GetLastInsertedID names a table, while GetLastScopedInsertedID takes nothing, so its
        /// result can only come from the session it runs in.
        /// </summary>
        string GetLastInsertedID(string tableName, string schemaName);

        string GetLastScopedInsertedID();

        string GetTriggers(string tableName, string schemaName);

        string GetRenameTable(string schemaName, string oldName, string newName);

        string GetDropTrigger(string schemaName, string triggerName);

        /// <summary>
        /// Spelled GetCurrentShema here while IORMDatabaseInterface spells GetCurrentSchema;
        /// implementers must use this spelling.
        /// </summary>
        string GetCurrentShema();

        string GetRenameField(string tableName, string oldName, TableStructure.TableFieldStructure field);

        string GetCreateTable(TableStructure table);

        string GetCreateIndex(TableStructure.TableIndex index, string tableName);

        string GetCreateColumn(TableStructure.TableFieldStructure field, string tableName);

        /// <summary>
        /// Takes an array, so several columns go into one script instead of one call per column.
        /// </summary>
        string GetCreateColumns(TableStructure.TableFieldStructure[] fields, string tableName);

        string GetDropIndexStatement(TableStructure.TableIndex index, string tableName);

        string GetBackupDatabaseToFileScript(string dbName, string filePath);

        string GetRenameDatabaseScript(string oldDatabaseName, string newDatabaseName);

        string GetDropDatabaseScript(string databaseName);

        /// <summary>
        /// Copy and restore scripts take both the old and the new database name, plus separate
        /// backup and restore paths.
        /// </summary>
        string GetCopyDatabaseScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath);

        string GetRestoreDatabaseWithNewNameScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath);

        string GetDropTableScript(string tableName, string schemaName);

        /// <summary>
        /// The creation script takes a starting value; the next-number script must be given the
        /// same sequence name.
        /// </summary>
        string GetSequenceCreationScript(string sequenceName, int initialValue);

        string GetNextIDSequenceNumberScript(string sequenceName);
    }
}
