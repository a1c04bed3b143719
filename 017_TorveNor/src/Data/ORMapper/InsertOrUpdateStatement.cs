/*
 * Writes one row so that it exists afterwards with the given values, choosing insert or update at
 * run time. On PostgreSQL it sends a single insert-on-conflict statement. Otherwise the
 * assumeInsert flag picks the order. With the flag set it tries the insert and falls back to an
 * update keyed by the primary-key values. Without it, it updates first (or counts when there are
 * no values) and inserts only when no row matched. The Build methods assemble insert, update,
 * count and conflict statements from the shared Values and PrimaryKeyValues, and most Run methods
 * are overridable.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    [Serializable]
    [DataContract]
    public class InsertOrUpdateStatement : UpsertStatement
    {
        /// <summary>
        /// True means insert first and update on failure. False means update or count first, and
        /// insert when nothing matched.
        /// </summary>
        private bool assumeInsert;



        public InsertOrUpdateStatement() { }




        public InsertOrUpdateStatement(String tableName, bool assumeInsert)
        {
            this.tableName = tableName;
            this.assumeInsert = assumeInsert;
        }


        public InsertOrUpdateStatement(String tableName, string schemaName, bool assumeInsert) : base(tableName, schemaName)
        {
            this.assumeInsert = assumeInsert;
        }

        public InsertOrUpdateStatement(String tableName, string schemaName, bool assumeInsert, string identityColumn)
            : this(tableName, schemaName, assumeInsert)
        {
            this.identityColumn = identityColumn;
        }

        /// <summary>
        /// Null or empty arrays are skipped, leaving the lists empty.
        /// </summary>
        public InsertOrUpdateStatement(String tableName, FieldSetValue[] values, FieldSetValue[] primaryKeyValues, bool assumeInsert) : this(tableName, assumeInsert)
        {
            if (values != null && values.Length > 0)
                this.values.AddRange(values);
            if (primaryKeyValues != null && primaryKeyValues.Length > 0)
                this.primaryKeyValues.AddRange(primaryKeyValues);
        }

        public override long Execute(IDbConnection conn, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            // The driver type is checked before assumeInsert, so on PostgreSQL the flag has no
            // effect.
            if (driver is PostgreSqlDatabase)
            {
                return RunUpsertStatement(conn, tr, driver);
            }
            if (this.assumeInsert)
            {
                try
                {
                    // try insert, if fails, then try update
                    return RunInsertStatement(conn, tr, driver);
                }
                catch (Exception e)
                {
                    // The message check is case-insensitive. A deadlock error is rethrown
                    // unchanged and no update is attempted.
                    if (e.Message.ToLower().Contains("deadlocked"))
                    {
                        throw;
                    }
                    try
                    {
                        // With no values or no primary keys, the failed insert is reported as 0
                        // rows instead of as an error.
                        if (this.Values.Count == 0 )
                            return 0;

                        if (this.PrimaryKeyValues.Count == 0)
                            return 0;

                        long count = RunUpdateStatement(conn, tr, driver);

                        // The catch below takes this LoggedException and wraps it again, so the
                        // caller sees one exception that carries both the insert message and this
                        // one.
                        if (count == 0)
                            throw new LoggedException("Error running sql statement", e);
                        
                        return count;
                        
                    }
                    catch (Exception innerException)
                    {
                        throw new LoggedException("count not insert or update.  insert error message: " + e.Message + "\n update error message: " + innerException.Message, e);
                    }
                    
                }

            }
            else
            {
                // Example: with Values empty and one matching row, the count query gives 1 and the
                // method returns 1 without writing anything. With zero matches it goes on to
                // insert.
                long count = this.Values.Count > 0 ? RunUpdateStatement(conn, tr, driver) : RunCountStatement(conn, tr, driver);

                if (count != 0)
                {
                    // if count exists then do update
                    return count;
                }
                else
                {
                    return RunInsertStatement(conn, tr, driver);
                }
            }
        }
        /// <summary>
        /// Primary-key values are appended to the insert columns, except the one named by
        /// IdentityColumn.
        /// </summary>
        private InsertStatement BuildInsert()
        {
            InsertStatement istmt = new InsertStatement(this.tableName, this.schemaName, this.Values){IsTableNameQuoted = this.IsTableNameQuoted};


            foreach (FieldSetValue primaryKeyValue in this.PrimaryKeyValues)
            {
                // Values are compared by content, so a boxed key value equal to an existing value
                // is not added again.
                if (!string.Equals(primaryKeyValue.FieldName, this.IdentityColumn) && !istmt.Values.Contains(istmt.Values.Where(v => v.FieldName == primaryKeyValue.FieldName && object.Equals(v.Value, primaryKeyValue.Value)).FirstOrDefault()))
                {
                    istmt.Values.Add(primaryKeyValue);
                }
            }
            return istmt;
        }

        /// <summary>
        /// One round trip; the database decides between insert and update through the conflict
        /// clause.
        /// </summary>
        protected virtual long RunUpsertStatement(IDbConnection conn, IDbTransaction tr, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            InsertOnConflictStatement istmt = this.BuildInsertOnConflict();
            LogConstants.ORM.Debug("Going to run insert statement : \n {0}", istmt.GetSql(driver));
            return istmt.Execute(conn, tr, driver);
        }

        private InsertOnConflictStatement BuildInsertOnConflict()
        {
            return new InsertOnConflictStatement(this.tableName, this.schemaName, this.PrimaryKeyValues,this.Values){IsTableNameQuoted = this.IsTableNameQuoted};
        }

        /// <summary>
        /// Protected and virtual like RunUpsertStatement and RunUpdateStatement, so a subclass can
        /// replace a step; RunCountStatement is private.
        /// </summary>
        protected virtual long RunInsertStatement(IDbConnection conn, IDbTransaction tr, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            InsertStatement istmt = this.BuildInsert();
            LogConstants.ORM.Debug("Going to run insert statement : \n {0}", istmt.GetSql(driver));
            return istmt.Execute(conn, tr, driver);
        }

        private UpdateStatement BuildUpdate(IORMDatabaseInterface driver)
        {
            // Sets Values and filters with an AND of field = value for each primary key. Each
            // condition uses the driver's safe field name and the key's override converter.
            UpdateStatement ustmt = new UpdateStatement(this.tableName, this.schemaName, this.Values.ToArray()){IsTableNameQuoted = this.IsTableNameQuoted};
            AndWhereSet and = new AndWhereSet();
            foreach (FieldSetValue v in this.PrimaryKeyValues)
            {
                FieldWhereCondition fwc = new FieldWhereCondition(driver.GetSafeFieldName(v.FieldName, v.IsQuoted), QueryMatchType.Equals, v.Value)
                {
                    FieldConverter = v.OverrideConverter
                };
                and.WhereConditions.Add(fwc);
            }
            ustmt.WhereConditions.Add(and);
            return ustmt;
        }

        /// <summary>
        /// Uses the same key filter as BuildUpdate, on a plain select whose row count
        /// RunCountStatement reads.
        /// </summary>
        private SimpleSelectStatement BuildCount(IORMDatabaseInterface driver)
        {
            SimpleSelectStatement sstmt = new SimpleSelectStatement(this.tableName, this.schemaName);
            AndWhereSet and = new AndWhereSet();
            foreach (FieldSetValue v in this.PrimaryKeyValues)
            {
                FieldWhereCondition fwc = new FieldWhereCondition(driver.GetSafeFieldName(v.FieldName, v.IsQuoted), QueryMatchType.Equals, v.Value)
                {
                    FieldConverter = v.OverrideConverter
                };
                and.WhereConditions.Add(fwc);
            }
            sstmt.WhereSets.Add(and);
            return sstmt;
        }

        /// <summary>
        /// Returns 0 without a database call when Values is empty.
        /// </summary>
        protected virtual long RunUpdateStatement(IDbConnection conn, IDbTransaction tr, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            if (this.Values.Count ==0 )
                return 0;
            UpdateStatement ustmt = this.BuildUpdate(driver);
            LogConstants.ORM.Warn("*** SQL: {0}", ustmt.GetSql(driver));
            LogConstants.ORM.Debug("Going to run update statement : \n {0}", ustmt.GetSql(driver));
            return ustmt.Execute(conn, tr, driver);
        }

        private long RunCountStatement(IDbConnection conn, IDbTransaction tr, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            SimpleSelectStatement sstmt = this.BuildCount(driver);
            LogConstants.ORM.Debug("Going to run count statement : \n {0}", sstmt.GetSql(driver));
            return sstmt.GetQueryCount(conn, tr, driver);
        }
        public override String GetSql(IORMDatabaseInterface driver)
        {
            if (driver is PostgreSqlDatabase)
            {
                return BuildUpsert(driver);
            }
            string insert = BuildInsert().GetSql(driver);
            string update = BuildUpdate(driver).GetSql(driver);
            return String.Format("{0}\r\nif @@ROWCOUNT = 0\r\n{1}", update, insert);
        }

        private string BuildUpsert(IORMDatabaseInterface driver)
        {
            String sqlInsert = BuildInsert().GetSql(driver);
            // Key names are joined as given in FieldName and are not passed through
            // GetSafeFieldName. The set clause comes from the update's GetOnlySetsSql.
            String pkNames = String.Join(",", this.primaryKeyValues.Select(x => x.FieldName));
            String onConflict = $" ON CONFLICT ({pkNames}) UPDATE set ";
           return sqlInsert + onConflict + BuildUpdate(driver).GetOnlySetsSql(driver);
        }

        /// <summary>
        /// Insert pairs come first. An update pair is added only when no pair with its name exists
        /// yet, so a key that appears in both keeps the insert's pair.
        /// </summary>
        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            InsertStatement istmt = BuildInsert();
            UpdateStatement ustmt = BuildUpdate(driver);
            List<DataPair> ret = new List<DataPair>();
            ret.AddRange(istmt.GetParametersAsPairs(driver));

            DataPair[] updatePair = ustmt.GetParametersAsPairs(driver);
            for (int i = 0; i < updatePair.Length; i++)
            {
                DataPair eachUpdatePair = updatePair[i];
                if (ret.FirstOrDefault(x => x.Name == eachUpdatePair.Name) == null)
                {
                    ret.Add(eachUpdatePair);
                }
            }
            return ret.ToArray();
        }
    }
}
