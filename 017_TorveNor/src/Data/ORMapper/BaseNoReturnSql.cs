/*
 * Base for SQL statements that run for their side effect and a row count rather than for a result
 * set. Subclasses implement the Execute, GetSql and parameter methods that take a driver. The
 * shorter overloads here forward to those methods with DynamicORM.DatabaseDriver. Each statement
 * carries an ExecutionOrdinal and a command sequence, and CompareTo sorts statements by that
 * ordinal so they run in order.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public abstract class BaseNoReturnSql : IValidationSource, ISequentialSqlStatement, NoReturnSqlStatement, SqlStatement, IComparable, IStatementHasParameters
	{

        #region Abstract Methods

        public abstract long Execute(IDbConnection conn, IORMDatabaseInterface driver);

        public abstract long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver);

        public abstract string GetSql(IORMDatabaseInterface driver);

        public abstract DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver);

        #endregion


        #region ORMapper execution methods

        /// <summary>
        /// Relies on the shared driver held in DynamicORM.DatabaseDriver rather than one passed by
        /// the caller.
        /// </summary>
        public virtual long Execute(IDbConnection conn)
        {
            return Execute(conn, DynamicORM.DatabaseDriver);
        }

        public virtual long Execute(IDbConnection conn, IDbTransaction tr)
        {
            return Execute(conn, tr, DynamicORM.DatabaseDriver);
        }

        public virtual string GetSql()
        {
            return GetSql(DynamicORM.DatabaseDriver);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Data contract deserialization skips field initializers, so the getter below rebuilds the
        /// sequence whenever the field comes back null.
        /// </summary>
        protected ORMCommandSequence sequence = new ORMCommandSequence();
		[DataMember]
		public ORMCommandSequence Sequence 
		{ 
			get
			{
				if(sequence == null)
				{
					sequence = new ORMCommandSequence();
				}
				return this.sequence;
			}
			set
			{
				this.sequence = value;
			}
		}

		private int executionOrdinal;
		[DataMember]
		public int ExecutionOrdinal 
		{
			get
			{
				return this.executionOrdinal;
			}
			set
			{
				this.executionOrdinal = value;
			}
		}

		/// <summary>
		/// Orders by ExecutionOrdinal, so ordinals 2 and 5 give a negative result. Any object that
		/// is not a NoReturnSqlStatement, null included, compares as equal (0).
		/// </summary>
		public int CompareTo(Object obj)
		{
			if(obj is NoReturnSqlStatement)
			{
				return this.ExecutionOrdinal.CompareTo((obj as NoReturnSqlStatement).ExecutionOrdinal);
			}
			else
			{
				return 0;
			}
		}

        /// <summary>
        /// Used primarily with update statements, this prevents timeout issue by telling the db engine to wait X seconds before timing out
        /// </summary>
        [DataMember]
        public int? CommandTimeout {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Callers receive null rather than an empty array unless a subclass overrides this.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            return null;
        }
    }
}
