/*
 * Produces script text as strings for a driver: metadata queries over databases, tables, views,
 * columns, procedures, keys and triggers, and DDL and maintenance scripts for creating, renaming,
 * dropping, backing up, copying and restoring.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public interface IScriptStorage
	{
		string GetAliasInsertedTable();

		// Database
	    string GetCheckDataBaseScript(string databaseName);
	    string GetCreateDataBaseScript(string databaseName);
        string GetDatabaseSizeScript(string databaseName);
        string GetSetDatabaseRecoveryModelScript(string databaseName, DatabaseRecoveryModelEnum model);
        string GetShrinkDatabaseLogFileScript(string databaseName, int sizeMbs);

		// Tables/Views
		string GetTables();
		string GetViews();
        string GetTablesAndViews();
		string GetTable(string tableName, string schemaName);
		string DoesTableExist(string name, string schemaName);
        string DoesViewExist(string name, string schemaName);

		// Columns
		string GetColumns();
		string GetColumns(string tableName, string schemaName);
		string GetColumn(string columnName, string tableName, string schemaName);

		//Procedures
		string GetProcedures();
		string GetParameters(string procedureName, string schemaName);

		// Keys
		string GetPrimaryKeys();
		string GetPrimaryKeys(string tableName, string schemaName);
		string GetIdentityColumn(string tableName, string schemaName);
		string GetLastInsertedID(string tableName, string schemaName);

		// Triggers
		string GetTriggers(string tableName, string schemaName);

        // Backup/Recovery
        string GetRenameTable(string schemaName, string oldName, string newName);
        string GetDropTrigger(string schemaName, string triggerName);
        string GetCurrentShema();
        /// <summary>
        /// The field's new definition comes as a TableFieldStructure, not just a new name.
        /// </summary>
        string GetRenameField(string tableName, string oldName, TableStructure.TableFieldStructure field);

	    string GetCreateTable(TableStructure table);
        string GetCreateIndex(TableStructure.TableIndex index, string tableName);
		string GetCreateColumn(TableStructure.TableFieldStructure field, string tableName);
        /// <summary>
        /// One script for several fields of the same table.
        /// </summary>
        string GetCreateColumns(TableStructure.TableFieldStructure[] fields, string tableName);
	    string GetDropIndexStatement(TableStructure.TableIndex index, string tableName);

	    string GetBackupDatabaseToFileScript(string dbName, string filePath);
	    string GetRenameDatabaseScript(string oldDatabaseName, string newDatabaseName);
	    /// <summary>
	    /// Copy and restore take the same four strings in the same order, with the new database
	    /// name before the old one.
	    /// </summary>
	    string GetCopyDatabaseScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath);
	    string GetRestoreDatabaseWithNewNameScript(string backupPath, string newDatabaseName, string oldDatabaseName, string restorePath);
	    string GetDropTableScript(string tableName, string schemaName);
	}
}
