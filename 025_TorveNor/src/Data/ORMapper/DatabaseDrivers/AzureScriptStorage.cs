/*
 * Azure-specific SQL text layered on the MSSQL script storage: database existence and creation
 * statements, index DDL, and a size query that reads the latest sys.resource_stats sample.
 */
using System;
using System.Data.SqlClient;
using TorveNor.Data.ORMapper.DatabaseDrivers.MSSQL;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    internal class AzureScriptStorage : MSSQLScriptStorage
    {
        public override string GetCheckDataBaseScript(string databaseName)
        {
            // The name goes into a quoted literal, so single quotes are doubled; a null name
            // becomes empty.
            return string.Format("select count(*) from master.dbo.sysdatabases where name='{0}'", (databaseName ?? string.Empty).Replace("'", "''"));
        }

        public override string GetCreateDataBaseScript(string databaseName)
        {
            return string.Format("create database [{0}] ", (databaseName ?? string.Empty).Replace("]", "]]"));
        }

        /// <summary>
        /// Primary keys become a clustered primary key constraint and unique indexes a unique
        /// nonclustered constraint. Any other index becomes a standalone CREATE NONCLUSTERED INDEX;
        /// e.g. non-unique IX_a on t over a, b gives CREATE NONCLUSTERED INDEX [IX_a] ON [t] ([a],
        /// [b])WITH (...).
        /// </summary>
        public override string GetCreateIndex(TableStructure.TableIndex index, string tableName)
        {
            string indexCommand = string.Format("ALTER TABLE [{0}] ADD CONSTRAINT [{1}] ", tableName, index.IndexName);
            if (index.IndexIsPrimary)
                indexCommand += "PRIMARY KEY CLUSTERED (";
            else if (index.IndexIsUnique)
                indexCommand += "UNIQUE NONCLUSTERED (";
            else
                indexCommand = string.Format("CREATE NONCLUSTERED INDEX [{0}] ON [{1}] (", index.IndexName, tableName);
            for (int i = 0; i < index.Fields.Length; i++)
            {
                indexCommand += "[" + index.Fields[i] + "]";
                if (i != index.Fields.Length - 1)
                    indexCommand += ", ";
            }
            indexCommand += ")WITH (SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF)";
            return indexCommand;
        }

        public override string GetDatabaseSizeScript(string databaseName)
        {
            // Sorting by start_time descending and taking one row returns the most recent storage
            // figure in megabytes.
            return string.Format(@"SELECT TOP 1 storage_in_megabytes AS SizeMB FROM sys.resource_stats WHERE database_name = '{0}' ORDER BY start_time DESC",
                (databaseName ?? string.Empty).Replace("'", "''"));
        }
    }
}
