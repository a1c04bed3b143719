/*
 * Builds and runs a SQL delete against one table, optionally schema-qualified, with rows filtered
 * by a list of where sets. GetSql renders the statement text through the driver. Execute puts that
 * text on a new command and has each where set bind its values to it. GetParametersAsPairs reports
 * the same where values as name/value pairs. The text and the bound values are both produced with
 * the same inherited sequence object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Data;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    [Serializable()] 
    [DataContract]
    public class DeleteStatement : BaseNoReturnSql, IStatementHasParameters
    {
        private String tableName;
        private String schemaName;
        List<AbstractWhereSet> whereSets = new List<AbstractWhereSet>();

        public DeleteStatement() { }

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
        public List<AbstractWhereSet> WhereSets { get => whereSets; set => whereSets = value; }

        /// <summary>
        /// Runs with no transaction by passing null to the overload below.
        /// </summary>
        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        [DataMember]
        public bool IsTableNameQuoted { get; set; }

        /// <summary>
        /// The connection timeout from ConnectionUtilities is the default, and a CommandTimeout set
        /// on the statement replaces it just before execution. Returns the affected-row count from
        /// ExecuteNonQuery.
        /// </summary>
        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();

                cmd.CommandText = GetSql(driver);
              
                // A null transaction leaves the command's Transaction as the provider set it.
                if (tr != null)
                    cmd.Transaction = tr;

                foreach (AbstractWhereSet m in whereSets)
                {
                    m.ApplyValuesToCommand(cmd, driver, sequence);
                }

                if (this.CommandTimeout.HasValue)
                {
                    cmd.CommandTimeout = this.CommandTimeout.Value;
                }

                return cmd.ExecuteNonQuery();
            }
        }
        public override string GetSql(IORMDatabaseInterface driver)
        {
            // An AbstractWhereSet array is assigned to WhereCondition[] through array covariance,
            // so every where set is also a WhereCondition.
            WhereCondition[] mySet = whereSets.ToArray();

            String whereString = ORMHelper.GetWhereString(mySet, driver, true, sequence);
            // With SchemaName "S" and TableName "T" this gives the driver's safe form of S, a dot,
            // then T. Only the table name follows IsTableNameQuoted; the schema is always passed
            // false.
            string safeSchemaName = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(TableName, this.IsTableNameQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(TableName, this.IsTableNameQuoted));

            return "delete from " + safeSchemaName + whereString;
        }

        /// <summary>
        /// Each where set's conditions are converted separately and appended in list order; no
        /// field values are passed because a delete assigns none.
        /// </summary>
        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> total = new List<DataPair>();

            foreach (AbstractWhereSet whereSet in this.WhereSets)
            {
                total.AddRange(SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, null, whereSet.WhereConditions));
            }

            return total.ToArray();
        }
    }
}
