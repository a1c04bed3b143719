/*
 * Holds two ORM support types. TypeMatching pairs a CLR type with a driver-specific database type
 * value, a database type name, or both. OrmTableIndex models rows of the orm_table_index table,
 * which records index names per table. Its lookups skip that table itself: IsOrmIndex and
 * IsEmptyForTable return false for it, and GetAll returns an empty array.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	
	/// <summary>
	/// The database driver is expected to convert the types specified in the XML file for data field into data base specific data varaibles.
	/// </summary>
	public class TypeMatching<T> : ITypeMatching
	{
		private Type objectType;
        private string dataBaseType;
		private T dbType;
		
		private Log log = new Log("ORM");

		/// <summary>
		/// Sets only the CLR type and the T value, without checks; DataBaseType stays null.
		/// </summary>
		public TypeMatching(Type objType, T sqlType)
		{			
			dbType = sqlType;
			objectType = objType;
		}

	    /// <summary>
	    /// Rejects a null or empty type name and a null CLR type, logging each before throwing
	    /// ArgumentNullException; DBType stays default(T).
	    /// </summary>
	    public TypeMatching(string dbType, Type objType) 
        {
            if (string.IsNullOrEmpty(dbType))
            {
                log.Error("Argument dbType is null ");
                throw new ArgumentNullException("dbType");
            }

            if (objType == null)
            {
                log.Error("Argument objType is null ");
                throw new ArgumentNullException("objType");
            }

            this.dataBaseType = dbType;
            this.objectType = objType;
        }

	    public TypeMatching(string dbType, Type objectType, T sqlType) : this(dbType, objectType)
	    {
            // For a value-type T this check never throws, since a boxed value is never null.
            if (sqlType == null) throw new ArgumentNullException("sqlType");

            this.dbType = sqlType;
	    }

		public T DBType
		{
            get { return dbType;}
		}


        public string DataBaseType
        {
            get { return dataBaseType;}
        }
   
		public Type ObjectType
		{
			get { return objectType;}
		}

	
	}

	public class OrmTableIndex
	{
		public string Id { get; set; }
		public string TableName { get; set; }
		public string IndexName { get; set; }
		public string FieldList { get; set; }

		public OrmTableIndex(string tableName, string indexName)
		{
			TableName = tableName;
			IndexName = indexName;
		}

		public OrmTableIndex(string tableName, string indexName, string fieldList)
			: this(tableName, indexName)
		{
			FieldList = fieldList;
		}

		public static string OrmTableIndexTableName
		{
			get { return "orm_table_index"; }
		}

		public void Store()
		{
		    if (!TableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase))
			{
			}
		}

		public void Delete()
		{
		    if (!TableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase))
			{
			}
		}

		public bool IsOrmIndex(ServerInfo database)
		{
		    if (TableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase)) return false;
		    
            // Both names are lowercased and their single quotes doubled before they are embedded
            // in the query text; any matching row makes the result true.
            long ct =
                database.RunQueryForCount(
                    "select * from orm_table_index where table_name = '" + this.TableName.ToLower().Replace("'", "''") +
                    "' and index_name = '" + this.IndexName.ToLower().Replace("'", "''") + "'");
		    return ct > 0;
		}

	    public static OrmTableIndex[] GetAll(ServerInfo database, string tableName, IORMDatabaseInterface driver)
		{
		    if (tableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase)) return new OrmTableIndex[0];
		    
            // This lookup passes the lowercased table name as a parameter. Only index_name and
            // table_name are read from each row, so FieldList stays null in the results.
            System.Data.DataSet results =
                database.ExecuteWithResultsWithParams("select * from orm_table_index where table_name = @tableName ",
                                                      new CommandParam[]
                                                          {new CommandParam("@tableName", tableName.ToLower())}, driver);

		    System.Data.DataTable table = results.Tables[0];
		    System.Collections.Generic.List<OrmTableIndex> returnList = new System.Collections.Generic.List<OrmTableIndex>();
		    
            foreach (System.Data.DataRow row in table.Rows)
		    {
		        var indexName = row["index_name"] as string;
		        var resultTableName = row["table_name"] as string;
		        returnList.Add(new OrmTableIndex(resultTableName, indexName));
		    }
		    return returnList.ToArray();
		}

	    public static bool IsEmptyForTable(ServerInfo database, string tableName)
		{			
			// Returns true only when the table is not orm_table_index and no rows are recorded for
			// its lowercased name.
			if (!tableName.Equals(OrmTableIndexTableName, StringComparison.OrdinalIgnoreCase))
			{
				long ct = database.RunQueryForCount(
					"select * from orm_table_index where table_name = '" + tableName.ToLower().Replace("'", "''") + "'");
				if (ct == 0)
				{
					return true;
				}
			}
			return false;
			
		}

	}
}
