/*
 * Startup check that verifies the ORM table index table and the folder parent cross-reference
 * table against their expected structures, wrapping any failure in a LoggedException.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
    public static class GeneratedTables
    {
        private static Log log = new Log("GeneratedTables");

        public static void CheckTableStucture()
        {
            // Tracks which table was being checked so the error names it; it stays null if reading
            // the first structure fails.
            string currentTableName = null;
            try
            {
                currentTableName = OrmTableIndex.GetTableStructure().TableName;
                OrmTableIndex.CheckTableStructure();

                TableStructure folderParentXref = FolderParentXref.GetTableStructure();
                currentTableName = folderParentXref.TableName;
                DynamicORM.DatabaseDriver.CheckTableStructure(DynamicORM.ConnectionString, folderParentXref, true);
            }
            catch (Exception ex)
            {
                throw new LoggedException(String.Format("Error creating '{0}' table", currentTableName), ex);
            }
        }

    }
}
