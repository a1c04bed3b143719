/*
 * Writes one row whether or not it already exists, and finds that row by its primary-key field
 * values. UpsertStatement holds the shared state: table, schema, identity column, the fields to
 * write and the key fields. InsertOrUpdateStatement does the work as separate commands, built
 * afresh from that state each time. It tries an insert then an update, or an update or count then
 * an insert, depending on assumeInsert. UpsertMergeStatement turns the same state into one
 * SQLBaseMergeStatemenet and runs it as a single command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Data;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    [Serializable()]
    [DataContract]
    public abstract class UpsertStatement : BaseNoReturnSql, IStatementHasParameters
    {
        public UpsertStatement() { }

        public UpsertStatement(String tableName, String schemaName)
        {
            this.tableName = tableName;
            this.schemaName = schemaName;
        }

        protected String tableName;
        protected String schemaName;
        /// <summary>
        /// Key fields with this name are left out of inserts, both in InsertOrUpdateStatement's
        /// insert and in the merge's not-matched values.
        /// </summary>
        protected String identityColumn;

        /// <summary>
        /// Fields written both on insert and on update.
        /// </summary>
        protected List<FieldSetValue> values = new List<FieldSetValue>();
        /// <summary>
        /// Each key value becomes an equality condition when finding the row. It is also written on
        /// insert unless it names the identity column.
        /// </summary>
        protected List<FieldSetValue> primaryKeyValues = new List<FieldSetValue>();

        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }      

        [DataMember]
        public String TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        [DataMember]
        public String SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        [DataMember]
        public List<FieldSetValue> Values
        {
            get { return values; }
            set { values = value; }
        }

        [DataMember]
        public String IdentityColumn
        {
            get { return identityColumn; }
            set { identityColumn = value; }
        }

        [DataMember]
        public List<FieldSetValue> PrimaryKeyValues
        {
            get { return primaryKeyValues; }
            set { primaryKeyValues = value; }
        }

        [DataMember]
        public bool IsTableNameQuoted { get; set; }
    }

    [Serializable()]
    [DataContract]
    public class InsertOrUpdateStatement : UpsertStatement
    {
        /// <summary>
        /// Chooses which command Execute runs first: true tries the insert, false tries the update
        /// or the count.
        /// </summary>
        bool assumeInsert = false;

        public InsertOrUpdateStatement() { }

        /// <summary>
        /// Sets the table directly instead of calling the base constructor, so SchemaName is left
        /// unset and names stay unqualified.
        /// </summary>
        public InsertOrUpdateStatement(String tableName, bool assumeInsert)
        {
            this.tableName = tableName;
            this.assumeInsert = assumeInsert;
        }

        public InsertOrUpdateStatement(String tableName, String schemaName, bool assumeInsert)
            : base(tableName, schemaName)
        {
            this.assumeInsert = assumeInsert;
        }

        public InsertOrUpdateStatement(String tableName, String schemaName, bool assumeInsert, String identityColumn)
            : this(tableName, schemaName, assumeInsert)
        {
            this.identityColumn = identityColumn;
        }


        public InsertOrUpdateStatement(String tableName, FieldSetValue[] values, FieldSetValue[] primaryKeyValues, bool assumeInsert)
            : this(tableName, assumeInsert)
        {
            if (values != null && values.Length > 0)
                this.values.AddRange(values);

            if (primaryKeyValues != null && primaryKeyValues.Length > 0)
                this.primaryKeyValues.AddRange(primaryKeyValues);
        }

        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        /// <summary>
        /// Insert-first path: a failure whose message contains "deadlocked", in any letter case, is
        /// rethrown as is, and any other failure falls back to an update. With no Values or no key
        /// values the fallback returns 0 and the insert error is not rethrown.
        /// </summary>
        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            if (assumeInsert)
            {
                long rows;
                try
                {
                    rows = RunInsertStatement(conn, tr, driver);
                    return rows;
                }
                catch (Exception insertFailed)
                {
                    if (insertFailed.Message.ToLower().Contains("deadlocked"))
                    {
                        throw;
                    }

                    try
                    {
                        if (this.Values.Count == 0)
                            return 0;

                        if (this.PrimaryKeyValues.Count == 0)
                        {
                            return 0;
                        }

                        // An update that matches no rows throws here, and the catch below wraps
                        // that exception too. The outer message then ends with "update error
                        // message: Error running sql statement", and the inner exception is the
                        // insert failure.
                        rows = RunUpdateStatement(conn, tr, driver);
                        if (rows == 0)
                            throw new Exception("Error running sql statement", insertFailed);

                        return rows;
                    }
                    catch (Exception updateFailed)
                    {
                        throw new Exception("count not insert or update.  insert error message: " + insertFailed.Message + "\n update error message: " + updateFailed.Message, insertFailed);
                    }
                }
            }
            else //assume value is in db
            {
                // Update-first path: with Values the update count decides. With no Values a count
                // of rows matching the key decides, so an existing row is left untouched. A zero
                // leads to the insert; for example, no Values and no matching row give count 0,
                // then an insert of just the non-identity key fields.
                long rows;
                if (this.Values.Count > 0)
                {
                    rows = RunUpdateStatement(conn, tr, driver);
                }
                else
                {
                    rows = RunCountStatement(conn, tr, driver);
                }

                return ((rows == 0) ? RunInsertStatement(conn, tr, driver) : rows);

            }
        }

        private InsertStatement BuildInsert()
        {
            InsertStatement workingStatement = new InsertStatement(tableName, schemaName, this.Values)
            {
                IsTableNameQuoted = this.IsTableNameQuoted
            };

            foreach (FieldSetValue value in this.PrimaryKeyValues)
            {
                // string.Equals compares ordinally and case-sensitively, so a key that differs
                // from IdentityColumn only in letter case is still inserted.
                if (string.Equals(value.FieldName, IdentityColumn))
                    continue;

                // Contains(null) is false, so a key is added only when no value has the same field
                // name and an equal value (compared by content). A same-named column with a different
                // value is still added, giving a duplicate column.
                if (!workingStatement.Values.Contains(workingStatement.Values.Where(v => v.FieldName == value.FieldName && object.Equals(v.Value, value.Value)).FirstOrDefault()))
                    workingStatement.Values.Add(value);
            }
            return workingStatement;
        }

        /// <summary>
        /// Logs the built SQL at debug level and runs it in the caller's transaction when one is
        /// given.
        /// </summary>
        virtual protected long RunInsertStatement(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            InsertStatement insert = this.BuildInsert();

            LogConstants.ORM.Debug("Going to run insert statement : \n {0}", insert.GetSql(driver));
            return insert.Execute(conn, tr, driver);
        }

        /// <summary>
        /// The update writes Values to rows where every key field equals its value, all in one AND
        /// set. Each condition keeps the key's override converter.
        /// </summary>
        private UpdateStatement BuildUpdate(IORMDatabaseInterface driver)
        {
            UpdateStatement workingStatement = new UpdateStatement(tableName, schemaName, this.Values.ToArray()){
                IsTableNameQuoted = this.IsTableNameQuoted
            };

            AbstractWhereSet andClause = new AndWhereSet();

            foreach (FieldSetValue value in this.PrimaryKeyValues)
            {
                FieldWhereCondition whClause = new FieldWhereCondition(driver.GetSafeFieldName(value.FieldName, value.IsQuoted), QueryMatchType.Equals, value.Value);
                whClause.FieldConverter = value.OverrideConverter;
                andClause.WhereConditions.Add(whClause);
            }

            workingStatement.WhereConditions.Add(andClause);

            return workingStatement;
        }

        /// <summary>
        /// Uses the same AND set of key equalities as BuildUpdate, on a select used only for
        /// counting.
        /// </summary>
        private SimpleSelectStatement BuildCount(IORMDatabaseInterface driver)
        {
            SimpleSelectStatement workingStatement = new SimpleSelectStatement(tableName, schemaName);

            AbstractWhereSet andClause = new AndWhereSet();

            foreach (FieldSetValue value in this.PrimaryKeyValues)
            {
                FieldWhereCondition whClause = new FieldWhereCondition(driver.GetSafeFieldName(value.FieldName, value.IsQuoted), QueryMatchType.Equals, value.Value);
                whClause.FieldConverter = value.OverrideConverter;
                andClause.WhereConditions.Add(whClause);
            }

            workingStatement.WhereSets.Add(andClause);

            return workingStatement;
        }

        /// <summary>
        /// Returns 0 with no database call when Values is empty.
        /// </summary>
        virtual protected long RunUpdateStatement(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            if (this.Values.Count == 0)
                return 0;

            UpdateStatement update = this.BuildUpdate(driver);
            LogConstants.ORM.Debug("Going to run update statement : \n {0}", update.GetSql(driver));
            return update.Execute(conn, tr, driver);
        }

        private long RunCountStatement(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            SimpleSelectStatement count = this.BuildCount(driver);
            LogConstants.ORM.Debug("Going to run count statement : \n {0}", count.GetSql(driver));
            // GetQueryCount returns the number of rows matching the key, so any positive value
            // means the row was found.
            return count.GetQueryCount(conn, tr, driver);
        }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            string insertSql = BuildInsert().GetSql(driver);
            string updateSql = BuildUpdate(driver).GetSql(driver);

            string retVal = $"{updateSql}\r\nif @@ROWCOUNT = 0\r\n{insertSql}";
            return retVal;
        }

        /// <summary>
        /// Insert parameters come first. An update parameter is added only if no pair with the same
        /// Name is already present, so the insert's pair wins: insert A, B and update B, C give A,
        /// B, C.
        /// </summary>
        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            InsertStatement insertStatement = this.BuildInsert();
            UpdateStatement updateStatement = this.BuildUpdate(driver);

            List<DataPair> total = new List<DataPair>();
            total.AddRange(insertStatement.GetParametersAsPairs(driver));

            foreach (DataPair eachUpdatePair in updateStatement.GetParametersAsPairs(driver))
            {
                DataPair found = total.FirstOrDefault(x => x.Name == eachUpdatePair.Name);
                if (found == null)
                {
                    total.Add(eachUpdatePair);
                }
            }

            return total.ToArray();
        }
    }

    [Serializable()]
    [DataContract]
    public class UpsertMergeStatement : UpsertStatement
    {
        public UpsertMergeStatement() { }

        public UpsertMergeStatement(String tableName)
        {
            this.tableName = tableName;
        }

        public UpsertMergeStatement(String tableName, String schemaName) : base(tableName, schemaName)
        {
        }

        /// <summary>
        /// Any failure, a deadlock included, is rethrown wrapped in a new Exception with the
        /// original as the inner exception. The two-argument Execute inherited from UpsertStatement
        /// forwards here.
        /// </summary>
        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {

            try
            {
                long rows = RunMergeStatement(conn, tr, driver);
                return rows;
            }
            catch (Exception insertFailed)
            {

                throw new Exception("could not merge.  error message: " + insertFailed.Message + "\n update error message: " + insertFailed.Message, insertFailed);

            }

        }


        protected virtual long RunMergeStatement(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            SQLBaseMergeStatemenet mergeStatement = this.CreateSQLStatement(driver);
            return mergeStatement.Execute(conn, tr, driver);
        }

        /// <summary>
        /// The key fields build one AND set of equalities, naming the target table through
        /// GetSafeFieldName. The same set object serves as both the merge search condition and the
        /// matched search condition.
        /// </summary>
        private SQLBaseMergeStatemenet CreateSQLStatement(IORMDatabaseInterface driver)
        {
            AndWhereSet andclauseMerge = new AndWhereSet();
            foreach (FieldSetValue value in this.PrimaryKeyValues)
            {
                FieldWhereCondition whClause = new FieldWhereCondition(driver.GetSafeFieldName(this.TableName, value.FieldName, value.IsQuoted, false), QueryMatchType.Equals, value.Value);
                whClause.FieldConverter = value.OverrideConverter;
                andclauseMerge.WhereConditions.Add(whClause);


            }

            // The insert values are Values plus any key field not already present with an equal
            // value, skipping IdentityColumn. This mirrors InsertOrUpdateStatement.BuildInsert but
            // compares values with ==.
            List<FieldSetValue> insertValues = new List<FieldSetValue>();
            insertValues.AddRange(this.Values);
            foreach (FieldSetValue value in this.PrimaryKeyValues)
            {
                if (string.Equals(value.FieldName, IdentityColumn))
                    continue;
                if (!insertValues.Contains(insertValues.Where(v => v.FieldName == value.FieldName && v.Value == value.Value).FirstOrDefault()))
                    insertValues.Add(value);
            }


            // The source is one row named ORM_SOURCE_MERGE_TABLE, whose fields are Values followed
            // by the key fields, in that order. With no Values there is no matched clause, so an
            // existing row is left as it is and only a missing row is inserted.
            SQLBaseMergeStatemenet baseMergeStatement = new SQLBaseMergeStatemenet()
            {
                TargetTable = this.TableName,
                SourceTable = new SQLBaseMergeStatemenet.SourceTableDefinition()
                {
                    TableName = "ORM_SOURCE_MERGE_TABLE",
                    FieldNames = this.Values.Concat(this.PrimaryKeyValues).Select(v => v.FieldName).ToArray(),
                    Values = new FieldSetValue[][] { this.Values.Concat(this.PrimaryKeyValues).ToArray() }
                },
                MergeSearchCondition = andclauseMerge,
                MergeNotMatchedByTarger = new SQLBaseMergeStatemenet.MergeNotMatched()
                {
                    Values = insertValues.ToArray()
                },
                MergeMatchedClause = ArrayUtilities.IsEmpty(this.Values.ToArray()) ? null : new SQLBaseMergeStatemenet.MergeMatched()
                {
                    Type = MergeMatchedType.Update,
                    Values = this.Values.ToArray()
                },
                MatchedSearchCondition = andclauseMerge
            };
            return baseMergeStatement;
        }



        public override string GetSql(IORMDatabaseInterface driver)
        {
            SQLBaseMergeStatemenet mergeStatement =this.CreateSQLStatement(driver);

            return mergeStatement.GetSql(driver);
        }

        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            // Only the Values fields become pairs; no where conditions are passed.
            List<DataPair> total = new List<DataPair>();
            total.AddRange(SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, this.values, null));

            return total.ToArray();
        }
    }

}
