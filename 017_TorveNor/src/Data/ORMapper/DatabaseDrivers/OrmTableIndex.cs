/*
 * Keeps a registry table, orm_table_index, of indexes recorded per table, storing table and index
 * names lower-cased. Before any read or write, the table's structure is checked once through the
 * database driver, guarded by the static NeedToCheckStructure flag. Store and Delete go through
 * new DynamicORM statements, while IsOrmIndex, GetAll and IsEmptyForTable query a ServerInfo
 * supplied by the caller. Each operation special-cases orm_table_index itself: it skips the write
 * or returns false or an empty array without querying.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TorveNor;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class OrmTableIndex
    {
        /// <summary>
        /// Shared across the process: it stays false after a successful check, and setting it back
        /// to true forces the next operation to check again.
        /// </summary>
        public static bool NeedToCheckStructure = true;

        public string Id { get; set; }
        public string TableName { get; set; }
        public string IndexName { get; set; }
        public string FieldList { get; set; }
        
        public static string OrmTableIndexTableName{ get { return "orm_table_index"; }}
  
        /// <summary>
        /// Describes the registry table: a key-typed id as the unique primary index, and separate
        /// non-unique indexes on table_name and index_name for lookups. field_list is sized 500
        /// through the fixed-length converter.
        /// </summary>
        public static TableStructure GetTableStructure()
        {
            TableStructure tableStruct = new TableStructure()
            { TableName = "orm_table_index" };
            tableStruct.Fields.Add(new TableStructure.TableFieldStructure("id", typeof(string),
                                   new KeyFieldConverter().GetSqlDataType(), false, "0"));
            tableStruct.Fields.Add(new TableStructure.TableFieldStructure("table_name", typeof(string),
                                    false, "0"));
            tableStruct.Fields.Add(new TableStructure.TableFieldStructure("index_name", typeof(string),
                                    false, "0"));
            FixedLengthStringFieldConverter str = new FixedLengthStringFieldConverter();
            str.SetSize(500);
            tableStruct.Fields.Add(new TableStructure.TableFieldStructure("field_list", typeof(string),
                                    str.GetSqlDataType(), true, "0"));
            tableStruct.Fields.Add(new TableStructure.TableFieldStructure("created_date", typeof(DateTime),
                                    true, null));
            tableStruct.Fields.Add(new TableStructure.TableFieldStructure("revision_number", typeof(string),
                                    true, "0"));
       
            tableStruct.Indexes.Add(new TableStructure.TableIndex(new string[] {"id"}, true){IndexIsPrimary = true});
            tableStruct.Indexes.Add(new TableStructure.TableIndex(new string[] { "table_name" }, false));
            tableStruct.Indexes.Add(new TableStructure.TableIndex(new string[] { "index_name" }, false));
           
            return tableStruct;
        }

        /// <summary>
        /// The flag is cleared only after the driver call returns, so a check that throws is
        /// retried on the next operation.
        /// </summary>
        public static void CheckTableStructure()
        {
            if (NeedToCheckStructure)
            {
                DynamicORM.DatabaseDriver.CheckTableStructure(DynamicORM.ConnectionString, GetTableStructure(), true);
                NeedToCheckStructure = false;
            }
        }

        /// <summary>
        /// FieldList stays null with this overload, which GetAll uses, and neither constructor sets
        /// Id.
        /// </summary>
        public OrmTableIndex(string tableName, string indexName)
        {
            this.TableName = tableName;
            this.IndexName = indexName;
        }

        public OrmTableIndex(string tableName, string indexName, string fieldList) : this(tableName, indexName)
        {
            this.FieldList = fieldList;
        }

        /// <summary>
        /// Each call inserts a new row with a fresh id and does not look for an existing pair, so
        /// storing the same index twice gives two rows.
        /// </summary>
        public void Store()
        {
            if (!TableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase))
            {
                Store(TableName, IndexName, FieldList);
            }
        }

        /// <summary>
        /// Removes every row matching both names, so duplicates from repeated Store calls are
        /// removed together.
        /// </summary>
        public void Delete()
        {
            if (!TableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase))
            {
                this.Delete(TableName, IndexName);
            }
        }

        /// <summary>
        /// True when at least one row matches both names. Values are lower-cased to match what
        /// Store writes, and single quotes are doubled for the literal, so O'Ref becomes 'o''ref'.
        /// </summary>
        public bool IsOrmIndex(ServerInfo database)
        {
            if (!TableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase))
            {
                CheckStructure();
                return database.RunQueryForCount(string.Format("select * from orm_table_index where table_name = '{0}' and index_name = '{1}'"
                                                         , this.TableName.ToLower().Replace("'", "''"), this.IndexName.ToLower().Replace("'", "''"))) > 0;
            }
            return false;
        }

        /// <summary>
        /// Returns one instance per registered row, carrying only the table and index names;
        /// field_list and id are not read back. The table name is passed as a parameter and
        /// lower-cased to match stored rows.
        /// </summary>
        public static OrmTableIndex[] GetAll(ServerInfo database, string tableName, IORMDatabaseInterface driver)
        {
            if (tableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase))
            {
                return new OrmTableIndex[0];
            }
            CheckStructure();
            DataSet ds = database.ExecuteWithResultsWithParams("select * from orm_table_index where table_name = @tableName "
                                                                , new CommandParam[] { new CommandParam("@tableName", tableName.ToLower()) }, driver);
           
            List<OrmTableIndex> indexes = new List<OrmTableIndex>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string iName = row["index_name"] as string;
                string tName = row["table_name"] as string;

                indexes.Add(new OrmTableIndex(tName, iName));
            }

            return indexes.ToArray();
        }

        /// <summary>
        /// True when no row is registered for the table.
        /// </summary>
        public static bool IsEmptyForTable(ServerInfo database, string tableName)
        {
            if (!tableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase))
            {
                CheckStructure();
                string query = String.Format("select * from orm_table_index where table_name = '{0}'",
                                             tableName.ToLower().Replace("'", "''"));

                return database.RunQueryForCount(query) == 0;
            }
            return false;
        }

        /// <summary>
        /// Lower-cases both names so that lookups, which also lower-case, find the row.
        /// created_date comes from DateUtilities.Now and revision_number from ZenriVia.VERSION.
        /// </summary>
        private void Store(string tableName, string indexName, string filedList)
        {
            CheckStructure();

            DynamicORM ORM = new DynamicORM();

            InsertStatement stat = new InsertStatement("orm_table_index");
            stat.Values.Add(new FieldSetValue("id", Guid.NewGuid().ToString(), ORMHelper.GetKeyFieldConverter()));
            stat.Values.Add(new FieldSetValue("table_name", tableName.ToLower()));
            stat.Values.Add(new FieldSetValue("index_name", indexName.ToLower()));
            stat.Values.Add(new FieldSetValue("created_date", DateUtilities.Now()));
            stat.Values.Add(new FieldSetValue("field_list", filedList));
            stat.Values.Add(new FieldSetValue("revision_number", ZenriVia.VERSION));

            ORM.RunUpdateQuery(stat);
        }

        private void Delete(string tableName, string indexName)
        {
            CheckStructure();

            DynamicORM ORM = new DynamicORM();

            DeleteStatement stat = new DeleteStatement { TableName = "orm_table_index" };
            stat.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("table_name", QueryMatchType.Equals, tableName.ToLower()),
                                                new FieldWhereCondition("index_name", QueryMatchType.Equals, indexName.ToLower())));

            ORM.RunUpdateQuery(stat);
        }

        private static void CheckStructure()
        {
            OrmTableIndex.CheckTableStructure();
        }
    }

   
}
