/*
 * Reads ODBC schema metadata and turns it into table and view descriptors, opening a new
 * connection on each call. The two list methods read the Tables or Views schema collection and map
 * each row to a DBTableInfo made of an empty first argument, the schema (empty when DBNull) and
 * the table name. The two full methods read the Columns collection and build one DBColumnInfo per
 * row. They group those columns into DBFullTableInfo entries keyed by table name plus schema,
 * growing each entry's column array as more rows arrive. The view variant first reads the Views
 * collection and keeps only columns whose table name appears among the view names.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterMethodsOnClass(true, "Integration", "Database", "ODBC")]
    public class ExcelSteps
    {
        #region Externally Registered Steps
        [ExcludeMethodAsDefault]
        public DBTableInfo[] GetTableInfos(string connectionString)
        {
            List<DBTableInfo> tableInfo = new List<DBTableInfo>();
            // The Select is lazy, so AddRange must run inside the using block: it enumerates the
            // rows while the connection is still open, before disposal closes it.
            using (OdbcConnection connection = new OdbcConnection(connectionString))
            {
                connection.Open();
                DataTable sheets = connection.GetSchema(OdbcMetaDataCollectionNames.Tables);
                // The first constructor argument is always an empty string, whatever TABLE_CAT
                // holds. For example, a row with TABLE_SCHEM DBNull and TABLE_NAME "Orders" gives
                // ("", "", "Orders").
                tableInfo.AddRange(sheets
                                     .Rows
                                     .Cast<DataRow>()
                                     .Select(sheet =>
                                     new DBTableInfo("", sheet["TABLE_SCHEM"] == DBNull.Value ? string.Empty : sheet["TABLE_SCHEM"].ToString(), sheet["TABLE_NAME"].ToString())));
            }
            // Returns an empty array, never null, when the driver reports no tables.
            return tableInfo.ToArray();
        }

        [ExcludeMethodAsDefault]
        public DBTableInfo[] GetViewInfos(string connectionString)
        {
            List<DBTableInfo> tableInfo = new List<DBTableInfo>();
            using (OdbcConnection connection = new OdbcConnection(connectionString))
            {
                connection.Open();
                // Identical to GetTableInfos except that it reads the Views schema collection.
                DataTable sheets = connection.GetSchema(OdbcMetaDataCollectionNames.Views);
                tableInfo.AddRange(sheets
                                     .Rows
                                     .Cast<DataRow>()
                                     .Select(sheet =>
                                     new DBTableInfo("", sheet["TABLE_SCHEM"] == DBNull.Value ? string.Empty : sheet["TABLE_SCHEM"].ToString(), sheet["TABLE_NAME"].ToString())));
            }
            return tableInfo.ToArray();
        }

        /// <summary>
        /// Get DBTables with DBColumns
        /// </summary>
        [ExcludeMethodAsDefault]
        public DBFullTableInfo[] GetTableFullInfos(string connectionString)
        {
            List<DBFullTableInfo> tables = new List<DBFullTableInfo>();
            using (OdbcConnection connection = new OdbcConnection(connectionString))
            {
                connection.Open();
                // Rows are grouped by name and schema whatever their order, so columns of one
                // table need not be adjacent, and each table keeps its columns in the order the
                // driver returns them.
                DataTable columns = connection.GetSchema(OdbcMetaDataCollectionNames.Columns);
                foreach (DataRow column in columns.Rows)
                {
                    DBColumnInfo item = new DBColumnInfo();
                    item.Name = (string)column["COLUMN_NAME"];
                    item.DBType = (string)column["TYPE_NAME"];
                    // Only the ODBC value 1 (nullable) counts as true; 0 (no nulls) and 2
                    // (unknown) both give false. Unboxing needs an Int16, so a DBNull or a value
                    // of another type throws InvalidCastException.
                    item.IsNullable = (short)column["NULLABLE"] == 1;
                    // The framework type name comes from ODBCDatabase.GetDataTypeName, which
                    // receives both the connection string and the driver's type name.
                    item.Type = ODBCDatabase.GetDataTypeName(connectionString, (string)column["TYPE_NAME"]);
                    string tableName = (string)column["TABLE_NAME"];
                    // As in the table list, a DBNull TABLE_SCHEM becomes an empty string.
                    string schemaName = column["TABLE_SCHEM"] != null && column["TABLE_SCHEM"] != DBNull.Value ? (string)column["TABLE_SCHEM"] : string.Empty;
                    // The catalog is not part of the grouping key, so an entry's catalog comes
                    // from the first column seen for that table.
                    string catalogName = column["TABLE_CAT"] != null && column["TABLE_CAT"] != DBNull.Value ? (string)column["TABLE_CAT"] : string.Empty;
                    // For example, rows (Orders, dbo, Id) and then (Orders, dbo, Total): the first
                    // adds an entry with [Id]. The second finds that entry and replaces its array
                    // with [Id, Total]. Every append copies the whole array.
                    if (tables.Exists(t => t.TableName == tableName && t.SchemaName == schemaName))
                    {
                        tables.First(t => t.TableName == tableName && t.SchemaName == schemaName).ColumnInfo = tables
                                                                                                                    .First(t => t.TableName == tableName && t.SchemaName == schemaName)
                                                                                                                    .ColumnInfo
                                                                                                                    .Concat(new DBColumnInfo[] { item })
                                                                                                                    .ToArray();
                    }
                    else
                    {
                        tables.Add(new DBFullTableInfo(catalogName, schemaName, tableName) { ColumnInfo = new DBColumnInfo[] { item } });
                    }
                }
            }
            return tables.ToArray();
        }

        /// <summary>
        /// Get VIEWs with DBColumns
        /// </summary>
        [ExcludeMethodAsDefault]
        public DBFullTableInfo[] GetViewFullInfos(string connectionString)
        {
            List<DBFullTableInfo> tables = new List<DBFullTableInfo>();
            using (OdbcConnection connection = new OdbcConnection(connectionString))
            {
                connection.Open();
                DataTable views = connection.GetSchema(OdbcMetaDataCollectionNames.Views);
                // With no views, it returns an empty array at once and skips the Columns query.
                if (views.Rows.Count == 0)
                    return tables.ToArray();

                // View names are collected by TABLE_NAME only.
                string[] viewNames = views.Rows.Count == 0 ? new string[0] : views.Rows.Cast<DataRow>().Select(view => (string)view["TABLE_NAME"]).ToArray();
                DataTable columns = connection.GetSchema(OdbcMetaDataCollectionNames.Columns);
                foreach (DataRow column in columns.Rows)
                {
                    // Membership is tested on the table name alone; the schema only matters in the
                    // grouping below.
                    if (viewNames.Contains((string)column["TABLE_NAME"]))
                    {
                        DBColumnInfo item = new DBColumnInfo();
                        item.Name = (string)column["COLUMN_NAME"];
                        item.DBType = (string)column["TYPE_NAME"];
                        item.IsNullable = (short)column["NULLABLE"] == 1;
                        item.Type = ODBCDatabase.GetDataTypeName(connectionString, (string)column["TYPE_NAME"]);
                        string tableName = (string)column["TABLE_NAME"];
                        string schemaName = column["TABLE_SCHEM"] != null && column["TABLE_SCHEM"] != DBNull.Value ? (string)column["TABLE_SCHEM"] : string.Empty;
                        string catalogName = column["TABLE_CAT"] != null && column["TABLE_CAT"] != DBNull.Value ? (string)column["TABLE_CAT"] : string.Empty;
                        if (tables.Exists(t => t.TableName == tableName && t.SchemaName == schemaName))
                        {
                            tables.First(t => t.TableName == tableName && t.SchemaName == schemaName).ColumnInfo = tables
                                                                                                                        .First(t => t.TableName == tableName && t.SchemaName == schemaName)
                                                                                                                        .ColumnInfo
                                                                                                                        .Concat(new DBColumnInfo[] { item })
                                                                                                                        .ToArray();
                        }
                        else
                        {
                            tables.Add(new DBFullTableInfo(catalogName, schemaName, tableName) { ColumnInfo = new DBColumnInfo[] { item } });
                        }
                    }
                }
            }
            return tables.ToArray();
        }

        #endregion
    }
}
