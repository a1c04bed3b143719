/*
 * Writes one row through a single MERGE-style statement keyed by the primary-key values, or on
 * PostgreSQL through an insert-on-conflict statement. CreateSQLStatement turns Values and
 * PrimaryKeyValues into a one-row source table, a key search condition, an insert for unmatched
 * rows and, when there are values, an update for matched rows. Execute runs that statement and
 * GetSql renders it. Any failure during Execute is rethrown as a LoggedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    [Serializable]
    [DataContract]
    public class UpsertMergeStatement : UpsertStatement
    {
        public UpsertMergeStatement() { }
        
        public UpsertMergeStatement(String tableName)
        {
            this.tableName = tableName;
        }

		public UpsertMergeStatement(String tableName, string schemaName) : base(tableName, schemaName)
        {
        }

        /// <summary>
        /// Called only by the PostgreSQL branch of RunMergeStatement.
        /// </summary>
        protected virtual long RunUpsertStatement(IDbConnection conn, IDbTransaction tr, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            InsertOnConflictStatement istmt = this.BuildInsertOnConflict();
            LogConstants.ORM.Debug("Going to run insert statement : \n {0}", istmt.GetSql(driver));
            return istmt.Execute(conn, tr, driver);
        }

        /// <summary>
        /// Gives the key values and Values to an InsertOnConflictStatement and copies the
        /// table-name quoting flag.
        /// </summary>
        private InsertOnConflictStatement BuildInsertOnConflict()
        {
            return new InsertOnConflictStatement(this.tableName, this.schemaName, this.PrimaryKeyValues,this.Values){IsTableNameQuoted = this.IsTableNameQuoted};
        }

        /// <summary>
        /// Only the transaction overload is overridden; the two-argument Execute from
        /// UpsertStatement forwards here with a null transaction.
        /// </summary>
        public override long Execute(IDbConnection conn, IDbTransaction tr, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            try
            {
                return RunMergeStatement(conn, tr, driver);
            }
            catch (Exception e)
            {

                throw new LoggedException("could not merge.  error message: " + e.Message + "\n update error message: " + e.Message, e);
            }
        }

        protected virtual long RunMergeStatement(IDbConnection conn, IDbTransaction tr, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            if (driver is PostgreSqlDatabase)
            {
                return RunUpsertStatement(conn, tr, driver);
            }
            else
            {
                return this.CreateSQLStatement(driver).Execute(conn,tr,driver);
            }
        }
        
        private SQLBaseMergeStatemenet CreateSQLStatement(DatabaseDrivers.IORMDatabaseInterface driver)
        {


            var searchCndts = new AndWhereSet();

            foreach (FieldSetValue v in PrimaryKeyValues)
            {
                // Key fields are qualified with TableName through the driver. The one AndWhereSet
                // serves as both the merge search condition and the matched condition.
                FieldWhereCondition fwc = new FieldWhereCondition(driver.GetSafeFieldName(TableName, v.FieldName,v.IsQuoted), QueryMatchType.Equals, v.Value)
                {
                    FieldConverter = v.OverrideConverter
                };
                searchCndts.WhereConditions.Add(fwc);
            }

            var fieldSetList = new List<FieldSetValue>( );
            fieldSetList.AddRange(Values );

            foreach (FieldSetValue primaryKeyValue in this.PrimaryKeyValues)
            {
                // The insert list is Values plus each key, except IdentityColumn and except a key
                // whose field name and value already appear among the values.
                if (!string.Equals(primaryKeyValue.FieldName, this.IdentityColumn) && !fieldSetList.Contains(fieldSetList.FirstOrDefault(v => v.FieldName == primaryKeyValue.FieldName && v.Value == primaryKeyValue.Value)))
                {
                    fieldSetList.Add(primaryKeyValue);
                }
                
            }
            
            // The target is TableName alone, without schemaName. Source columns are Values
            // followed by PrimaryKeyValues, and the single source row holds the same fields in
            // that order, so names and values line up. With Values empty the matched clause is
            // null; otherwise matched rows get every entry of Values.
            var sqlStatement = new SQLBaseMergeStatemenet
            {
                TargetTable = this.TableName, // table a will be target/destination table for merge.
                SourceTable = new SQLBaseMergeStatemenet.SourceTableDefinition{
                                     TableName ="ORM_SOURCE_MERGE_TABLE",
                                     FieldNames = Values.Concat(PrimaryKeyValues).Select(v => v.FieldName).ToArray(),
                                     Values = new FieldSetValue[][]
                                      {
                                      Values.Concat( PrimaryKeyValues).ToArray()

                                     }
                               },
                MergeSearchCondition = searchCndts,
                MergeNotMatchedByTarger = new SQLBaseMergeStatemenet.MergeNotMatched
                {
                    Values = fieldSetList.ToArray()
                },
                MergeMatchedClause = !ArrayUtilities.IsEmpty(Values.ToArray()) ? new SQLBaseMergeStatemenet.MergeMatched
                                {
                                    Type = MergeMatchedType.Update,
                                    Values = Values.ToArray()
                                } : null,
                
                MatchedSearchCondition = searchCndts
            };
            return sqlStatement;
            
            
        }

        public override string GetSql(DatabaseDrivers.IORMDatabaseInterface driver)
        {
            return CreateSQLStatement(driver).GetSql(driver);
        }

        /// <summary>
        /// Only Values are converted; primary-key values and the search condition contribute no
        /// pairs.
        /// </summary>
        public override DataPair[] GetParametersAsPairs(DatabaseDrivers.IORMDatabaseInterface driver)
        {
            List<DataPair> ret = new List<DataPair>();
            ret.AddRange(SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, values, null));
            return ret.ToArray();
        }
    }
}
