/*
 * Builds and runs a SQL DELETE against one table, optionally schema-qualified, filtered by a list
 * of where sets. GetSql renders the table name through the driver and appends the where text.
 * Execute puts that text on a new command, lets each where set add its parameter values, and
 * returns the affected row count. GetParametersAsPairs exposes the same where conditions as
 * name/value pairs.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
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
    public class DeleteStatement : BaseNoReturnSql, IStatementHasParameters
    {

        private String tableName;

        private String schemaName;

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
        public List<AbstractWhereSet> WhereSets
        {
            get { return whereSets; }
            set { whereSets = value; }
        }
        /// <summary>
        /// Starts as an empty list; callers add where sets through WhereSets.
        /// </summary>
        List<AbstractWhereSet> whereSets = new List<AbstractWhereSet>();

        public DeleteStatement()
        {
        }        

        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        [DataMember]
        public bool IsTableNameQuoted { get; set; }

        /// <summary>
        /// The default timeout comes from ConnectionUtilities, and the statement's own
        /// CommandTimeout replaces it when set. ApplyValuesToCommand receives the same inherited
        /// sequence that GetSql passes to GetWhereString.
        /// </summary>
        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                cmd.CommandText = this.GetSql(driver);

                if (tr != null)
                    cmd.Transaction = tr;

                foreach (AbstractWhereSet set in whereSets)
                    set.ApplyValuesToCommand(cmd, driver, sequence);

                // make sure this is after the command is built
                if (CommandTimeout != null)
                    cmd.CommandTimeout = (int)CommandTimeout;

                return cmd.ExecuteNonQuery();
            }
        }
        public override String GetSql(IORMDatabaseInterface driver)
        {
            string tableDefinition, where;

                // The where sets are held in a WhereCondition[], which relies on array covariance
                // from AbstractWhereSet.
                WhereCondition[] cnds = whereSets.ToArray();
                where = ORMHelper.GetWhereString(cnds, driver, true, sequence);

            // Example: SchemaName "sales" and TableName "Orders" give the driver's safe form of
            // each, joined by a dot. The schema is always passed unquoted; only the table name
            // follows IsTableNameQuoted.
            tableDefinition = string.IsNullOrEmpty(SchemaName) 
                ? driver.GetSafeTableName(TableName, IsTableNameQuoted)
                : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(TableName, IsTableNameQuoted));
               

            string ret = "delete from " + tableDefinition + where;
            return ret;
        }


        /// <summary>
        /// No field values are passed, only each set's WhereConditions, so the pairs list the
        /// filter parameters in where-set order.
        /// </summary>
        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> ret = new List<DataPair>();
            foreach (AbstractWhereSet set in WhereSets)
                ret.AddRange(SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, null, set.WhereConditions));
            return ret.ToArray();
        }
    }
}
