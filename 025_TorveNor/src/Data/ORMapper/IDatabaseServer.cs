/*
 * Runs queries, counts and updates, with optional transaction names that Commit and Rollback take
 * to match StartTransaction.
 */
using System.Data;


namespace TorveNor.Data.ORMapper
{
	public interface IDatabaseServer
	{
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
