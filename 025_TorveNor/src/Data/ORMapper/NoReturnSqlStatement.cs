/*
 * A SqlStatement executed for a long result, with or without a transaction, plus a settable
 * ExecutionOrdinal.
 */
using System.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    public interface NoReturnSqlStatement : SqlStatement
	{
		long Execute(IDbConnection conn, IORMDatabaseInterface	driver);
		long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver);

	    int ExecutionOrdinal { get; set; }
	}
}
