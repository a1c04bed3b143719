using System;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Profiler;

namespace TorveNor.Data.ORMapper
{
	///<summary>A basic implementation of a SQL statement that does not require return values</summary>
	[Serializable]
	[DataContract]
	public class SqlStatementCommand : BaseNoReturnSql, ReturnSetSQLStatement, SqlStatement, IValidationSource
	{
        public long GetQueryCount(IDbConnection conn)
        {
            return GetQueryCount(conn, DynamicORM.DatabaseDriver);
        }

        public IDataReader GetQueryResult(IDbConnection conn)
        {
            return GetQueryResult(conn, DynamicORM.DatabaseDriver);
        }

        public DataSet FillResult(IDbConnection conn)
        {
            return FillResult(conn, DynamicORM.DatabaseDriver);
        }
		
		private string statement;
        /// <summary>
        /// -1 means no limit; this class stores the value but never applies it.
        /// </summary>
        private int maxResultSetSize = -1;

        public SqlStatementCommand()
        { }

        public SqlStatementCommand(string statement)
        {
            this.statement = statement;
        }

		///<summary>Gets or sets SQL Statement property</summary>
		[DataMember]
		public string Statement
		{
			get
			{
				return this.statement;
			}
			set
			{
				this.statement = value;
			}
		}

        /// <summary>
        /// This will create an returns a result set and return the resulting count
        /// </summary>
        /// <returns></returns>
        public long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // Loads the whole result into memory just to count rows and reads only the first
            // table; a statement with no result set has no Tables[0].
            return this.FillResult(conn, driver).Tables[0].Rows.Count;
        }

        ///<summary>Sets the max number of results that can be returned</summary>
        [DataMember]
        public int MaxResultSetSize
        {
            get
            {
                return this.maxResultSetSize;
            }
            set
            {
                this.maxResultSetSize = value;
            }
        }
        ///<summary>Executes the SQL statement and returns the resulting result set as a IDataReader</summary>
        public IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // The command is disposed on leaving the block while the returned reader stays open on
            // the connection; the caller must dispose the reader.
            using (IDbCommand sqlCommand = conn.CreateCommand())
            {
                // The connection default is set first and replaced below when CommandTimeout has a
                // value.
                sqlCommand.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                sqlCommand.CommandText = this.GetSql(driver);

                if (CommandTimeout.HasValue)
                {
                    sqlCommand.CommandTimeout = CommandTimeout.Value;
                }
                return sqlCommand.ExecuteReader();
            }
        }

        ///<summary>Executes the SQL statement and returns the resulting result set as a DataSet</summary>
        public DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            DataSet result = new DataSet();
            // Constraints are off so loaded rows that break inferred keys or nullability do not
            // make Load throw.
            result.EnforceConstraints = false;

            using(IDbCommand sqlCommand = conn.CreateCommand())
            {
                sqlCommand.CommandTimeout = CommandTimeout.HasValue ? CommandTimeout.Value : ConnectionUtilities.GetConnectionTimeout();
                sqlCommand.Connection = conn;
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.CommandText = this.GetSql(driver);

                if (CommandTimeout.HasValue)
                {
                    sqlCommand.CommandTimeout = CommandTimeout.Value;
                }

                using(ProfilerService.StartProfile(ProfilerType.Database,sqlCommand.CommandText))
                {
                    using(IDataReader reader = sqlCommand.ExecuteReader())
                    {
                        // The single null table name lets Load name the table itself; only the
                        // first result set gets a name from this array.
                        result.Load(reader,LoadOption.OverwriteChanges,new string[] { null });
                    }
                }
                
                return result;
            }
        }

		///<summary>Gets the SQL statement</summary>
        public override string GetSql(IORMDatabaseInterface driver)
        {
            return this.statement;
        }

		///<summary>Executes the SQL statement</summary>
        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // A null transaction runs the statement outside any transaction.
            return this.Execute(conn, null, driver);
        }

		///<summary>Executes the SQL statement within an existing transaction</summary>
        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using(IDbCommand sqlCommand = conn.CreateCommand())
            {
                sqlCommand.CommandTimeout = CommandTimeout.HasValue ? CommandTimeout.Value : ConnectionUtilities.GetConnectionTimeout();
                sqlCommand.CommandText = this.statement;
                if(tr != null)
                {
                    sqlCommand.Transaction = tr;
                }

                if (CommandTimeout.HasValue)
                {
                    sqlCommand.CommandTimeout = CommandTimeout.Value;
                }


                // Returns the provider's affected-row count; for statements that affect no rows
                // this is commonly -1.
                return sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Return nothing as we have no parameters in this.
        /// </summary>
        /// <param name="driver"></param>
        /// <returns></returns>
        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            // Raw SQL carries no parameters, so an empty array rather than null is returned.
            return new DataPair[] { };
        }
    }
}
