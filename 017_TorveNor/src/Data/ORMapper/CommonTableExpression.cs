using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Emits the "with name (cols) as (statement)" prefix that other statements put in front of
    /// their own SQL.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class CommonTableExpression : SqlStatement, ISequentialSqlStatement
    {
        private string primaryTableName;
        private string primaryKeyFieldName;

        /// <summary>
        /// Gets the SQL for tests and logging. Use GetSql(IORMDatabaseInterface) when possible,
        /// because you might get the wrong SQL otherwise.
        /// </summary>
        /// <returns></returns>
        public string GetSql()
        {
            return GetSql(DynamicORM.DatabaseDriver);
        }

        private ORMCommandSequence sequence = new ORMCommandSequence();

        /// <param name="expressionName">The name to be assigned to the common table expression.  This is the name you will then
        /// use like a table in SQL statements.</param>
        /// <param name="columns">The names of the columns.  Define fields in the statement too so that you can 
        /// reference the expression name and column name as a field reference in SQL statements.</param>
        /// <param name="statement">The statement contained in the CTE.</param>
        public CommonTableExpression(string expressionName, string[] columns, SqlStatement statement)
        {
            this.ExpressionName = expressionName;
            this.Columns = columns;
            this.Statement = statement;
        }

        /// <param name="expressionName">The name to be assigned to the common table expression.  This is the name you will then
        /// use like a table in SQL statements.</param>
        /// <param name="columns">The names of the columns.  Define fields in the statement too so that you can 
        /// reference the expression name and column name as a field reference in SQL statements.</param>
        /// <param name="statement">The statement contained in the CTE.</param>
        public CommonTableExpression(string expressionName, string[] columns, SqlStatement statement, string tableName, string primaryKeyFieldName)
            : this(expressionName, columns, statement)
        {
            this.primaryTableName = tableName;
            this.primaryKeyFieldName = primaryKeyFieldName;
        }


        /// <summary>
        /// The name to be assigned to the common table expression.  This is the name you will then
        /// use like a table in SQL statements.
        /// </summary>
        [DataMember]
        public string ExpressionName { get; set; }

        /// <summary>
        /// The names of the columns.  Define fields in the statement too so that you can
        /// reference the expression name and column name as a field reference in SQL statements.
        /// </summary>
        [DataMember]
        public string[] Columns { get; set; }

        /// <summary>
        /// The statement contained in the CTE.
        /// </summary>
        [DataMember]
        public SqlStatement Statement { get; set; }

        [DataMember]
        public ORMCommandSequence Sequence
        {
            get
            {
                // needed for when the object is deserialized.  when it gets deserialized, the sequence variable initialization is skipped.
                if (this.sequence == null)
                {
                    this.sequence = new ORMCommandSequence();
                }

                return this.sequence;
            }
            set
            {
                this.sequence = value;
            }
        }

        public string GetSql(IORMDatabaseInterface driver)
        {
            // An empty or null column array omits the column list, giving "with x  as (...)".
            string columnList = ArrayUtilities.IsEmpty(this.Columns) ? "" : string.Format("( {0} )", string.Join(",", this.Columns));
            // The inner statement is given this CTE's sequence so its parameter names line up with
            // the outer statement. Calling GetSql therefore replaces the inner statement's
            // sequence.
            if (this.Statement is ISequentialSqlStatement)
            {
                (this.Statement as ISequentialSqlStatement).Sequence = this.Sequence;
            }
            return string.Format("with {0} {1} as ({2})", this.ExpressionName, columnList, this.Statement.GetSql(driver));
        }

        public int? CommandTimeout { get; set; }

        public string GetPrimaryTableName()
        {
            return this.primaryTableName;
        }

        public string GetPrimaryKeyFieldName()
        {
            return this.primaryKeyFieldName;
        }
    }
}
