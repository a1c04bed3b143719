/*
 * Renders a common table expression as SQL text of the form "with name (columns) as (inner sql)",
 * wrapping another SqlStatement. Before rendering, GetSql gives its own sequence object to the
 * inner statement whenever that statement is also sequential, so both draw numbers from one shared
 * counter.
 */
using System;
using System.Linq;
using System.Web;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    [Serializable]
    [DataContract]
    public class CommonTableExpression : SqlStatement, ISequentialSqlStatement
    {
        /// <summary>
        /// Can't use ORMDatabaseCommand GetSql because it is as IPOCO but then we'll have reference issues. 
        /// </summary>
        [DataMember]
        public ORMCommandSequence Sequence
        {
            get
            {
                // DataContract deserialization skips field initializers, and a setter may pass
                // null, so the getter rebuilds the sequence lazily and callers never receive null.
                if (sequence == null)
                    sequence = new ORMCommandSequence();
                return sequence;
            }
            set
            {
                this.sequence = value;
            }
        }

        ORMCommandSequence sequence = new ORMCommandSequence();

        public CommonTableExpression(string expressionName, string[] columns, SqlStatement statement )
        {
            this.ExpressionName = expressionName;
            this.Columns = columns;
            this.Statement = statement;
        }

        
        [DataMember]
        public string ExpressionName { get; set; }
        [DataMember]
        public string[] Columns { get; set; }
        [DataMember]
        public SqlStatement Statement { get; set; }

        public string GetSql(IORMDatabaseInterface driver)
        {

            // With Columns {"a","b"} this gives "( a,b )". With no columns the list is left out
            // entirely.
            var cols = Columns.IsEmpty() ? "" : "( " + String.Join(",", Columns) + " )";

            
            // I hate myself for this hack.
            if (Statement is ISequentialSqlStatement)
            {
                ((Statement as ISequentialSqlStatement).Sequence) = Sequence;
            }
            // For name "t", columns "( a,b )" and inner SQL "select 1,2" this yields "with t ( a,b
            // ) as (select 1,2)". With no columns, two spaces separate the name and "as".
            var expression = string.Format("with {0} {1} as ({2})", ExpressionName, cols, Statement.GetSql(driver));


            return expression;
        }

        public int? CommandTimeout { get; set; }
    }
}
