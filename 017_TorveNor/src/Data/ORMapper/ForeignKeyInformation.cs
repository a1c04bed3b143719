/*
 * Holds three small carrier types for queries. SqlStatementQuery pairs raw SQL text with a flag
 * that says whether a result is expected, plus a timeout in seconds. SimpleSelectStatementQuery
 * and NoResultStatementQuery each wrap one statement object: the first wraps one that returns
 * rows, the second one that returns none. Only SqlStatementQuery is marked Serializable.
 */
using System;

namespace TorveNor.Data.ORMapper
{
    [Serializable]
    public class SqlStatementQuery
    {
        public string Sql { get => sql; set => sql = value; }
        public bool ExpectResult { get => expectResult; set => expectResult = value; }


        /// <summary>
        /// The parameterless constructor leaves Sql null, ExpectResult false and CommandTimeout 0
        /// until they are set through the properties.
        /// </summary>
        public SqlStatementQuery()
        {
        }
        public SqlStatementQuery(string sql, bool expectResult)
        {
            this.sql = sql;
            this.expectResult = expectResult;
        }

        private string sql;
        private bool expectResult;

        /// <summary>
        /// Timeout in seconds
        /// </summary>
        public int CommandTimeout { get; set; }
    }

    public class SimpleSelectStatementQuery
    {
        public ReturnSetSQLStatement Statement { get => statement; set => statement = value; }

        /// <summary>
        /// Without an argument, Statement stays null until it is assigned.
        /// </summary>
        public SimpleSelectStatementQuery()
        {

        }

        public SimpleSelectStatementQuery( ReturnSetSQLStatement statement)
        {
            this.statement = statement;
        }

        private ReturnSetSQLStatement statement;
    }

    public class NoResultStatementQuery
    {
        public NoReturnSqlStatement Statement { get => statement; set => statement = value; }

        public NoResultStatementQuery()
        {

        }

        public NoResultStatementQuery(NoReturnSqlStatement statement)
        {
            this.statement = statement;
        }

        private NoReturnSqlStatement statement;
    }
}
