/*
 * Base statement contract: driver-specific SQL text plus an optional command timeout.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    public interface SqlStatement
    {
		string GetSql(IORMDatabaseInterface driver);
        int? CommandTimeout { get; set; }
    }
}
