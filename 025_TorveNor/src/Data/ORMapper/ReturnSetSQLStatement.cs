/*
 * A SqlStatement returning rows as a count, an IDataReader or a filled DataSet on a given
 * connection, with a settable result size cap.
 */
using System.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
	public interface ReturnSetSQLStatement : SqlStatement
    {
		long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver);
		IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver );
		DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver );
        int MaxResultSetSize {get;set;}
	}
}
