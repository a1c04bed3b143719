/*
 * Database access with optional named transactions, dataset queries, count queries and update
 * queries that return a long.
 */
using System.Data;

namespace TorveNor.Data.ORMapper
{
	public interface IDatabaseServer
	{
		/// <summary>
		/// StartTransaction returns a ConnectionInfo; its name defaults to null, as it does in
		/// Commit and Rollback.
		/// </summary>
		ConnectionInfo StartTransaction(IsolationLevel l, string name = null);

		void Commit(string name = null);
		void Rollback(string name = null);

        bool InTransaction();

		DataSet RunQuery(ReturnSetSQLStatement statement);
		long RunQueryForCount(ReturnSetSQLStatement statement);
		DataSet RunQuery(string statement);
		long RunUpdateQuery(string query);
		long RunUpdateQuery(NoReturnSqlStatement query);
	}
}
